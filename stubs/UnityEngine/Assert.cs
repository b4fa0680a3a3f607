// Stand-in for the Unity engine: the UnityEngine.Assertions namespace, which src imports but calls nothing from.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
