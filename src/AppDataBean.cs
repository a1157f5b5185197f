/// <summary>
/// Holds a URL and a packet id, both starting as empty strings.
/// </summary>
public class AppDataBean
{
    public AppDataBean()
    {
        Url = string.Empty;
        Packetid = string.Empty;
    }
    public string Url { get; set; }
    public string Packetid { get; set; }
}
