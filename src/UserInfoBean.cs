/*
 * A user record derived from DataBase, with properties over private fields. The head image
 * defaults to a URL built from BUCKETROOTURL and the name defaults to APPNAME.
 * AdminUserDataController fills isonlywifi from PlayerPrefs and stores the bean through DBHelper,
 * and setting exposes that flag as text.
 */
using System.Collections;
using UnityEngine;

public class UserInfoBean : DataBase
{
    private int sex;     //       0   性别
    private string openid; //  string  openid
    private string province;//string  是   用户个人资料填写的省份
    private string city;//  string  是     普通用户个人资料填写的城市
    private string country;//   string  是    国家，如中国为CN
    /// <summary>
    /// The default URL is concatenated when each bean is constructed, from the BUCKETROOTURL value
    /// at that moment.
    /// </summary>
    private string _headimgurl = ExtConfig.BUCKETROOTURL + "config/appicon.png";//string  是   用户头像，最后一个数值代表正方形头像大小（有0、46、64、96、132数值可选，0代表640*640正方形头像），用户没有头像时该项为空。若用户更换头像，原有头像URL将失效。
    private System.Collections.ArrayList privilege = new System.Collections.ArrayList();//string  是    用户特权信息，json 数组，如微信沃卡用户为（chinaunicom）
    private string _unionid;//string  是   只有在用户将公众号绑定到微信开放平台帐号后，才会出现该字段。
    private string _username = ExtConfig.APPNAME;//string  marquee of UI
    /// <summary>
    /// AdminUserDataController sets 0 for the admin bean and forwards this value in message 24004.
    /// </summary>
    private int _type;          // 0 管理员 1 老师 2 学生
    private string _lasttime;

    private string _refreshtoken = string.Empty;

    /// <summary>
    /// A plain public field, not a property, written by the controller from PlayerPrefs with a
    /// default of 1.
    /// </summary>
    public int isonlywifi;

    public UserInfoBean()
    {
    }

    /// <summary>
    /// Null fields appear as empty text in the concatenation.
    /// </summary>
    public override string ToString()
    {
        return "UserBean:\nOpenid=" + openid +
            "\nsex = " + sex + "\nprovince = " + province +
            "\ncity = " + city + "\ncountry = " + country + "\nheadimage = " + headimgurl +
             "\nunionid = " + _unionid + "\nnickname = " + _username + "\ntype = " + type + "\nlastuser = " + lastuser
             + "\nlasttime = " + lasttime;
    }

    public int Sex
    {
        get
        {
            return sex;
        }

        set
        {
            sex = value;
        }
    }

    public string Openid
    {
        get
        {
            return openid;
        }

        set
        {
            openid = value;
        }
    }

    public string Province
    {
        get
        {
            return province;
        }

        set
        {
            province = value;
        }
    }

    public string City
    {
        get
        {
            return city;
        }

        set
        {
            city = value;
        }
    }

    public string Country
    {
        get
        {
            return country;
        }

        set
        {
            country = value;
        }
    }

    public string headimgurl
    {
        get
        {
            return _headimgurl;
        }

        set
        {
            _headimgurl = value;
        }
    }

    public System.Collections.ArrayList Privilege
    {
        get
        {
            return privilege;
        }

        set
        {
            privilege = value;
        }
    }

    public string unionid
    {
        get
        {
            return _unionid;
        }

        set
        {
            _unionid = value;
        }
    }



    public string username
    {
        get
        {
            return _username;
        }

        set
        {
            _username = value;
        }
    }

    public int type
    {
        get
        {
            return _type;
        }

        set
        {
            _type = value;
        }
    }

    /// <summary>
    /// AdminUserDataController's save sets this to 1.
    /// </summary>
    public int lastuser { get; set; }

    public string lasttime
    {
        get
        {
            return _lasttime;
        }

        set
        {
            _lasttime = value;
        }
    }

    public int tokenexpired { get; set; }

    public string refreshtoken
    {
        get
        {
            return _refreshtoken;
        }

        set
        {
            _refreshtoken = value;
        }
    }


    /// <summary>
    /// Returns isonlywifi as decimal text, so 1 becomes "1"; the private setter discards anything
    /// assigned.
    /// </summary>
    public string setting
    {
        get
        {
            string setstring = string.Empty;

            setstring += isonlywifi;

            return setstring;
        }

        private set
        {

        }
    }

    public object headImgTexture { get; set; }

}
