/// <summary>
/// One row of the packetconfig table. The tag column is Tags written as text, so a change made
/// through Tags is saved with the row.
/// </summary>
public class PacketResConfig
{
    public string packetid { get; set; }
    public string packetname { get; set; }
    public string url { get; set; }
    public string scenetemplate { get; set; }
    public string packeticonpath { get; set; }
    public int maxver { get; set; }
    public int minver { get; set; }

    public string tag
    {
        get { return Tags.ToString(); }
        set { Tags = new TagBase(value ?? string.Empty); }
    }

    /// <summary>
    /// A field, so the database layer does not map it.
    /// </summary>
    public TagBase Tags;

    public PacketResConfig()
    {
        Tags = new TagBase(string.Empty);
    }
}

/// <summary>
/// A row of the orderlist table.
/// </summary>
public class OrderBean
{
    public string id { get; set; }
}
