/// <summary>
/// Base of the hot-update controllers.
/// </summary>
public class HotfixControllerBase : MessageCenterListener
{
}
