/*
 * Holds one logged request: its URL, parameter string, request type, tag and error message, each
 * in a private field behind a lowercase property with no checks.
 */
using UnityEngine;

public class CountBean : DataBase
{
    public CountBean() { }
    /// <summary>
    /// None of the backing fields has an initializer, so the strings read null and requesttype
    /// reads 0 until they are set.
    /// </summary>
    private string _url;
    private string _paramsStr;
    private int _requestType;
    private string _tag;
    private string _errormsg;
    /// <summary>
    /// 请求的URL地址
    /// </summary>
    public string url
    {
        get { return _url; }
        set { this._url = value; }
    }

    /// <summary>
    /// 请求的参数
    /// </summary>
    public string paramsstr
    {
        get { return _paramsStr; }
        set { _paramsStr = value; }
    }
    /// <summary>
    /// 请求类型[1:API,2:APP]
    /// </summary>
    public int requesttype
    {
        get { return _requestType; }
        set { _requestType = value; }
    }
    /// <summary>
    /// 请求的Tag
    /// </summary>
    public string tag
    {
        get { return _tag; }
        set { _tag = value; }
    }
    /// <summary>
    /// 请求时抛出的异常
    /// </summary>
    public string errormsg
    {
        get { return _errormsg; }
        set { _errormsg = value; }
    }
}
