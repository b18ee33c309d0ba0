// Stand-ins for packages the scripts import (not their code). TextMesh Pro's text component keeps
// its text; DOTween, UnityEngine.UI and UnityEngine.Audio are imported but nothing in them is used,
// so each holds one empty placeholder type that lets the `using` lines resolve.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}

namespace DG.Tweening
{
    internal static class Placeholder { }
}

namespace UnityEngine.UI
{
    internal static class Placeholder { }
}

namespace UnityEngine.Audio
{
    internal static class Placeholder { }
}
