/***
 * UI控制层 的 基类
 * 自己注册自己需要的事件，并重写handleMsg方法来处理这些消息，这样即可与mvc的C层交互控制
 * **/
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class UIControllerBase : MonobehaviorListener
{
    /// <summary>
    /// Ids this controller is registered for with UIManager; OnDestroy unregisters all of them.
    /// </summary>
    public ushort[] msgids;

    private void Awake()
    {
    }
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Union merges without duplicates and throws if msgids is still null, so subclasses assign it
    /// before the first call.
    /// </summary>
    public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = this.msgids.Union(msgids).ToArray();
        UIManager.Instance.RegisterMessage(listener, msgids);
    }

    public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = this.msgids.Except(msgids).ToArray();
        UIManager.Instance.UnRegisterMessage(listener, msgids);

    }
    public MsgUIBehaviour GetUI(string path)
    {
        // Names are looked up as this object's name plus path, e.g. "Shop" and "Title" give
        // "Shop/Title". Returns null if the name is not registered.
        return UIManager.Instance.GetUI(this.name+ "/" + path);
    }
    public void SendMsg(MessageBase msg)
    {
        UIManager.Instance.SendMsg(msg);
    }
    public void RefreshRawImageTexture(RawImage rawImage, Texture2D texture)
    {
        this.StopCoroutine(_RefreshImage(rawImage, texture));
        this.StartCoroutine(_RefreshImage(rawImage, texture));
    }
    /// <summary>
    /// The old texture is queued for destruction in 1 second, and the new one is assigned a frame
    /// later.
    /// </summary>
    IEnumerator _RefreshImage(RawImage rawImage, Texture2D texture)
    {
        Destroy(rawImage.texture, 1);
        yield return null;
        rawImage.texture = texture;
    }
    public void RefreshRawImageMaterial(RawImage rawImage, Material material)
    {
        this.StopCoroutine(_RefreshMaterial(rawImage, material));
        this.StartCoroutine(_RefreshMaterial(rawImage, material));
    }
    /// <summary>
    /// The old material is destroyed only a frame after the swap.
    /// </summary>
    IEnumerator _RefreshMaterial(RawImage rawImage, Material material)
    {
        Material mat = rawImage.material;
        rawImage.material = material;
        yield return null;
        Destroy(mat);
    }
    private void OnDestroy()
    {
        if (msgids != null)
        {
            Debug.Log(name);
            UnRegisterSelf(this,  msgids);
        }
    }
}
