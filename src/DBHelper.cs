/*
 * Reads and writes the app's local SQLite tables (bookinfo, packetconfig, zipinfo, userinfos,
 * countcache and others) through static methods over the shared SimpleSQLManager in dbManager.
 * Most methods run one statement, or a few inside a transaction, and turn the affected row count
 * into a Boolean. Query methods return the rows as lists of bean objects, or as dictionaries keyed
 * by an id column. dbManager must be assigned before any call, and olddbManager before mergeDB,
 * which copies every bookinfo row from the old database into the current one through CreateApp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SimpleSQL;
using LitJson;
using UnityEngine;

public class DBHelper
{
    /// <summary>
    /// Null until assigned elsewhere, so any method here called before then throws a
    /// NullReferenceException.
    /// </summary>
    public static SimpleSQLManager dbManager;
    /// <summary>
    /// Only mergeDB reads this manager, as the source of the rows to copy.
    /// </summary>
    public static SimpleSQLManager olddbManager;

    static string constr = string.Empty;
    /// <summary>
    /// Rebuilds the connection string on every call from the persistent data folder and also stores
    /// it in constr. For example, a folder P gives "URI=file:P/ARBook.db".
    /// </summary>
    public static string getConstr()
    {
        string dbPath = Application.persistentDataPath + "/ARBook.db";
        constr = "URI=file:" + dbPath;
        return constr;
    }
    /// <summary>
    /// Only the columns CreateApp writes are carried over. A row that clashes with a unique key of
    /// the current table is replaced by insert or replace rather than added twice.
    /// </summary>
    public static void mergeDB()
    {
        string sql = "select * from bookinfo";
        List<SubAppBean> listOldBooks = olddbManager.Query<SubAppBean>(sql);
        for (int i = 0; i < listOldBooks.Count; i++)
        {
            CreateApp(listOldBooks[i]);
        }
    }
    /*----------update app info -----------------*/

    /// <summary>
    /// update app info 
    /// </summary>
    /// <param name="appid"></param>
    /// <param name="datas"></param>
    /// <returns></returns>
    public static Boolean UpdateApps(string appid, Dictionary<string, object> datas)
    {
        // Each key of datas is placed straight into the SQL as a column name, so keys must be
        // bookinfo columns. Values go in as parameters converted to strings, and appid is appended
        // last to match the trailing where clause. For example, {name: "A", isBuy: 1} gives
        // "update  bookinfo set name=?,isBuy=? where appid = ?" with the values "A", "1" and
        // appid.
        string sql = "update  bookinfo set ";
        int curindex = 0;
        List<object> values = new List<object>();
        foreach (var item in datas)
        {
            sql += item.Key + "=?";
            values.Add(Convert.ToString(item.Value));
            curindex++;
            // A comma goes between pairs, and after the last pair the where clause is added
            // instead, so it appears exactly once.
            if (curindex < datas.Count)
            {
                sql += ",";
            }
            else
            {
                sql += " where appid = ?";
                values.Add(appid);
            }
        }
        Debug.Log(sql);
        int n = dbManager.Execute(sql, values.ToArray());
        Debug.Log(sql+"\n m=="+n);
        return n>0;
    }

    /// <summary>
    /// delete information from "bookinfo" ,not information from table "localapp" 
    /// </summary>
    /// <param name="appid"></param>
    /// <returns></returns>
    public static Boolean DelApp(string appid)
    {
        // Returns false when no bookinfo row has this appid, so callers can tell a missing app
        // from a removed one.
        string sql = "Delete from bookinfo where appid=?";
        int m = DBHelper.dbManager.Execute(sql, appid);
        return m > 0;
    }

    /// <summary>
    /// delete information from "packetconfig" 
    /// </summary>
    /// <param name="packetid"></param>
    /// <returns></returns>
    public static Boolean DelPacketConfig(string packetid)
    {
        string sql = "Delete from packetconfig where packetid=?";
        int m = DBHelper.dbManager.Execute(sql, packetid);
        return m > 0;
    }

    public static Boolean DellocalApp(string appid)
    {
        string sql = "Delete from localappinfo where appid=?";
        int m = DBHelper.dbManager.Execute(sql, appid);
        return m > 0;
    }

    public static Boolean clearData()
    {
        // The four deletes share one transaction that is committed after all have run. The result
        // is true when any of the four tables held rows.
        DBHelper.dbManager.BeginTransaction();
        string sql = "Delete from bookinfo";
        int m = DBHelper.dbManager.Execute(sql);
        sql = "Delete from userinfos";
        m += DBHelper.dbManager.Execute(sql);
        sql = "Delete from countcache";
        m += DBHelper.dbManager.Execute(sql);
        sql = "Delete from orderlist";
        m += DBHelper.dbManager.Execute(sql);
        DBHelper.dbManager.Commit();
        return m > 0;
    }
    /*--------------------------Get app info ---------------------*/
    /// <summary>
    /// get an application is from application list 
    /// </summary>
    /// <param name="appid"></param>
    /// <returns></returns>
    public static SubAppBean GetSingleAppByAppID(string appid)
    {
        // An empty appid is queried as "0". The first matching row is returned, or null when none
        // match.
        if (appid == string.Empty)
        {
            appid = "0";
        }
        Debug.Log("GetSingleBook select * from bookinfo where appid=" + appid);
        List<SubAppBean> applist = DBHelper.dbManager.Query<SubAppBean>("select * from bookinfo where appid=?", appid);
        if (applist.Count > 0)
        {
            Debug.Log("applist[0] appid= " + applist[0].appid);
            return applist[0];
        }
        return null;
    }

    public static List<ZIPManager.ZIPParam> GetZIPInfos()
    {
        string sql = "select * from zipinfo";
        return DBHelper.dbManager.Query<ZIPManager.ZIPParam>(sql);
    }

    public static List<SubAppBean> GetApps(int isbuy)
    {
        // isbuy is an int, so it is written into the SQL as a number; for example, 1 gives "where
        // isBuy = 1".
        string sql = "select * from bookinfo where isBuy = " + isbuy;
        return DBHelper.dbManager.Query<SubAppBean>(sql);
    }

    ///<summary>
    ///not consider order.so don't try to use it to synchronize local data and cloud data.
    /// </summary>
    public static  Dictionary<string, SubAppBean> GetAppsDic()
    {
        string sql = "select * from bookinfo";
        List<SubAppBean> applist = DBHelper.dbManager.Query<SubAppBean>(sql);
        Dictionary<string, SubAppBean> searchApp = new Dictionary<string, SubAppBean>();
        for(ushort i = 0; i < applist.Count; i++)
        {
            // Rows that share an appid overwrite each other, so the dictionary keeps the last one
            // read.
            searchApp[applist[i].appid] = applist[i];
        }

        return searchApp;
    }

    ///<summary>
    ///not consider order.so don't try to use it to synchronize local data and cloud data.
    /// </summary>
    public static Dictionary<string, PacketResConfig> GetPacketsDic()
    {
        string sql = "select * from packetconfig";
        List<PacketResConfig> packetreslist = DBHelper.dbManager.Query<PacketResConfig>(sql);
        Dictionary<string, PacketResConfig> searchPacket= new Dictionary<string, PacketResConfig>();
        for (ushort i = 0; i < packetreslist.Count; i++)
        {
            // As with apps, a repeated packetid keeps only the last row read.
            searchPacket[packetreslist[i].packetid] = packetreslist[i];
        }

        return searchPacket;
    }

    ///<summary>
    ///save app decompress  
    /// </summary>
    public static Boolean SaveDecompress(ZIPManager.ZIPParam param)
    {
        // isDecompress is always stored as 1. A row clashing on a unique key is replaced, so
        // saving the same job twice keeps one record.
        int i= DBHelper.dbManager.Execute("insert or replace into zipinfo (id,inpath,outpath,type,isAsync,isDecompress) values (?,?,?,?,?,?)"
            , param.id, param.inpath, param.outpath, param.type, param.isAsync,1);
        return i > 0;
    }

    public static Boolean DeleteInfoByID(string table,string id)
    {
        Debug.Log("Delete from "+table+" where id = '" + id + "'");
        // The table name goes straight into the SQL and must name a table with an id column; only
        // id is passed as a parameter.
        int i = DBHelper.dbManager.Execute("Delete from "+table+" where id = ?", id);
        return i > 0;
    }

    static public Boolean CreateApp(SubAppBean book)
    {
            // Returns true whatever Execute reports, even when no row was written.
            dbManager.Execute("insert or replace into bookinfo (name,type,tag,money,intruduction,isBuy,appid,dlurl) values (?,?,?,?,?,?,?,?)",
            book.name, book.type, book.tag, book.money, book.intruduction, book.isBuy, book.appid,book.dlurl);
        return true;
    }
    static public Boolean InsertOrReplacePacketConfigInfo(PacketResConfig config)
    {
        int i = dbManager.Execute("insert or replace into packetconfig (packetid,packetname,tag,url,scenetemplate,packeticonpath,maxver,minver) values (?,?,?,?,?,?,?,?)",
            config.packetid, config.packetname, config.tag, config.url, config.scenetemplate, config.packeticonpath, config.maxver,config.minver);
        return i>0;
    }

    static public Boolean CreateOrder(OrderBean ob)
    {
        Debug.Log(ob.id);
        return true;
    }

    static public Boolean DelOrder(OrderBean ob)
    {
        return true;
    }

    static public Boolean DelOrder(string id)
    {
        return true;
    }

    static public Boolean CleanupOrder(string id)
    {
        return true;
    }

    static public Boolean UpdateOrderProgress(string id, float progress)
    {
        return true;
    }

    static public List<OrderBean> GetOrderList(string creatorID)
    {
        return null;
    }

    static public List<OrderBean> GetOrderList()
    {
        return null;
    }
    /// <summary>
    /// save new user for current track
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    static public Boolean CreateUserinfo(UserInfoBean user)
    {
        Debug.Log("save " + user.ToString());
        // lastuser is always written as 1. A row clashing on a unique key is replaced rather than
        // added.
        int i = dbManager.Execute("insert or replace into userinfos (unionid,username,headimgurl,refreshtoken,lasttime,type,lastuser) values (?,?,?,?,?,?,?)",
            user.unionid, user.username, user.headimgurl, user.refreshtoken, user.lasttime, user.type,1);
        return i > 0;
    }

    static public UserInfoBean GetLastUser(int type)
    {
        // Only the row with the highest id is read. If its type differs, null comes back even when
        // an older row of the requested type exists. For example, with rows id 3 type 1 and id 4
        // type 2, GetLastUser(1) gives null and GetLastUser(2) gives row 4.
        List<UserInfoBean> lastuser = dbManager.Query<UserInfoBean>("select * from userinfos order by id desc limit 1");
        if (lastuser.Count > 0)
        {
            if(lastuser[0].type == type)
                return lastuser[0];
            return null;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// delete a user from table "userinfo" 
    /// </summary>
    ///<param name="unionid"></param>
    ///<returns></returns>
    static public Boolean DelUserinfo(string  unionid)
    {
        int rt = dbManager.Execute("Delete from userinfos where unionid=?", unionid);
        return rt > 0;
    }

    /// <summary>
    /// delete all users from table userinfo
    /// </summary>
    /// <returns></returns>
    static public Boolean DelAllUserinfo()
    {
        int rt = DBHelper.dbManager.Execute("Delete from userinfos ");
        return rt > 0;
    }
    /// <summary>
    /// cache count data
    /// </summary>
    /// <param name="cb"></param>
    /// <returns></returns>
    static public Boolean saveCountCache(CountBean cb)
    {
        // A plain insert, so repeated saves with the same tag add separate rows.
        int i = dbManager.Execute("insert into countcache (tag,url,paramsstr,requesttype,errormsg) values (?,?,?,?,?)",
            cb.tag, cb.url, cb.paramsstr, cb.requesttype, cb.errormsg);
        return i > 0;
    }

    static public Boolean DelCountCache(CountBean cb)
    {
        // Removes every cached row carrying this bean's tag, not only the one row the bean was
        // read from.
        int rt = dbManager.Execute("Delete from countcache where tag=?", cb.tag);
        return rt > 0;
    }

    static public List<CountBean> getAllCountCache()
    {
        string sql = "select * from countcache";
        return DBHelper.dbManager.Query<CountBean>(sql);
    }
}
