/*
 * Extends a resource load request so that every TextAsset is taken out of a loaded AssetBundle and
 * kept.
 */
using UnityEngine;

/// <summary>
/// 资源加载请求信息
/// </summary>
public class XluaLoadInfo : ResloadInfo
{
    //加载成功得到的数据
    public TextAsset[] xluas;

    public XluaLoadInfo()
    {

    }

    public TextAsset[] load()
    {
        AssetBundle bundle = data as AssetBundle;
        xluas = bundle.LoadAllAssets<TextAsset>();
        // Unload(false) releases the bundle but keeps the loaded text assets.
        bundle.Unload(false);
        return xluas;
    }
}
