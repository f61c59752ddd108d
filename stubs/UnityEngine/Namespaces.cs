// Stands in for the Unity engine's namespaces that the code names in using lines: a plain stand-in, not the engine.
// A namespace shows in the built assembly only with a type in it, so each holds one empty internal marker.
namespace UnityEngine.SceneManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Serialization
{
    internal static class NamespaceMarker
    {
    }
}
