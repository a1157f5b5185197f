/*
 * Data model for one sub-app entry: name, price, links, purchase and favourite flags, list index
 * and release details, plus a TagBase that collects type tags. The constructor seeds the tag set,
 * and setting type adds to it, so tags must exist before type is assigned.
 */
using UnityEngine;

/// <summary>
/// SubApp数据模型
/// </summary>
public class SubAppBean : DataBase
{
    private string _name = string.Empty;
    private ushort _type;
    private int _money = 60;
    private string _dlurl = string.Empty;
    private string _intruduction = "内容简介";
    private string _appid = string.Empty;
    private string _updateTag = string.Empty;
    private int _isBuy = 1;
    private int _iscollected = 1;
    private int _listid;
    public string releaseid = string.Empty;
    public Texture2D iconTexture;
    public string sizeinfo;
    public string[] previewImageUrls;
    public string version;
    public string authorname;
    public string releasedate;
    public string releasenote;
    public ErrorTipsBean errorbean;
    /// <summary>
    /// 子应用名称
    /// </summary>
    public string name
    {
        get { return _name; }
        set { _name = value; }
    }
    /// <summary>
    /// 应用类型
    /// </summary>
    public ushort type
    {
        get { return _type; }
        set
        {
            _type = value;
            // Each assignment adds another type to tags; earlier types are not removed.
            tags.AddType(new TypeBase(_type));
        }
    }
    /// <summary>
    /// 子应用售价
    /// </summary>
    public int money
    {
        get { return _money; }
        set { _money = value; }
    }
    /// <summary>
    /// 子应用下载链接
    /// </summary>
    public string dlurl
    {
        get { return _dlurl; }
        set { _dlurl = value; }
    }
    /// <summary>
    /// 子应用简介
    /// </summary>
    public string intruduction
    {
        get { return _intruduction; }
        set { _intruduction = value; }
    }
    /// <summary>
    /// 子应用的AppId
    /// </summary>
    public string appid
    {
        get { return _appid; }
        set { _appid = value; }
    }
    /// <summary>
    /// 子应用版本对比标识
    /// </summary>
    public string updateTag
    {
        get
        {
            // When empty, the value is built on first read from dlurl and appid, so "u" and "7"
            // give "u$7". Once built it is kept, so later dlurl or appid changes do not reach it.
            if (_updateTag.Equals(string.Empty) || _updateTag == string.Empty)
            {
                _updateTag = _dlurl + "$" + _appid;
            }
            return _updateTag;
        }
        set { _updateTag = value; }
    }
    /// <summary>
    /// 是否已购买
    /// </summary>
    public int isBuy
    {
        get { return _isBuy; }
        set { _isBuy = value; }
    }
    /// <summary>
    /// 是否已收藏
    /// </summary>
    public int isCollected
    {
        get { return _iscollected; }
        set { _iscollected = value; }
    }
    /// <summary>
    /// 列表中的ID(用于PackageList的currentindex)
    /// </summary>
    public int listid
    {
        get { return _listid; }
        set
        {
            _listid = value;
        }
    }
    public string tag
    {
        get
        {
            return tags.ToString();
        }
        set
        {
            // Setting tag replaces the whole TagBase and drops the types added before.
            tags = new TagBase(value);
        }
    }
    /// <summary>
    /// The private setter means only the tag property replaces this.
    /// </summary>
    public TagBase tags { get; private set; }


    public SubAppBean()
    {
        TypeBase apptype = new TypeBase(1);
        TypeBase resstate = new TypeBase(304);
        // The tag text "<type id as int>|<typeID>" is handed to TagBase, and the second type is
        // added to the result.
        this.tag = (int)apptype.getTypeID() + "|" + apptype.typeID;
        this.tags.AddType(resstate);
    }
}
