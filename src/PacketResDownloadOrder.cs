/// <summary>
/// An order of type downloadResOrder. deleteself empties its resource list. deleteNeedHandleRes
/// walks the list backward so RemoveAt leaves unvisited indexes valid, and marks each entry whose
/// path matches as using the remote copy.
/// </summary>
public class PacketResDownloadOrder : DownloadOrderBase {


	public PacketResDownloadOrder()
	{
		type = OrderType.downloadResOrder;
	}
    public override void deleteself()
    {
        needhandleRes.Clear();
    }

    public override void deleteNeedHandleRes(string name)
    {
        for (int i = needhandleRes.Count-1; i >= 0; i--)
        {
            PacketResInfo temp = needhandleRes[i] as PacketResInfo;
            if (temp.path == name)
            {
                temp.state = ResState.ResState_UseRemote;
                needhandleRes.RemoveAt(i);
            }
        }
    }
}
