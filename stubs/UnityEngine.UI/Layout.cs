// Stand-in for Unity's UI package (UnityEngine.UI): ScrollRect and GridLayoutGroup, and the
// engine's Canvas (namespace UnityEngine).
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        // 0 is the bottom end of the content, 1 the top.
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        [SerializeField] private int m_ConstraintCount = 2;

        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
