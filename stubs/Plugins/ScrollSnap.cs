// Stand-in for UnityEngine.UI.Extensions (Unity UI Extensions): the ScrollSnap carousel, signatures only.
namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour {
        public int CurrentPage() => 0;
        public void ChangePage(int page) {}
        public void NextScreen() {}
    }
}
