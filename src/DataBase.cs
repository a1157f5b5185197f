/// <summary>
/// 数据库
/// </summary>
public class DataBase
{
    private string linkid;
    private object _value;
    public DataBase()
    {

    }
    /// <summary>
    /// Registers value under id in the DataManager; if the id is already registered, the earlier
    /// value stays.
    /// </summary>
    public DataBase(string id, object value)
    {
        linkid = id;
        Singleton<DataManager>.Instance.RegisterData(id, value);
    }
    public DataBase(string id)
    {
        linkid = id;
        _value = Singleton<DataManager>.Instance.GetData(linkid);
    }
    /// <summary>
    /// Reads query the DataManager every time, so updates made through another DataBase with the
    /// same id show here. Assigning null removes the id.
    /// </summary>
    public object Value
    {
        get
        {
            return Singleton<DataManager>.Instance.GetData(linkid);
        }
        set
        {
            _value = value;
            Singleton<DataManager>.Instance.UpdateData(linkid, value);
        }
    }
}
