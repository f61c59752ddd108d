// Stands in for the Unity engine's namespaces that the code names in using lines: a plain stand-in, not the engine.
namespace UnityEngine.SceneManagement
{
}

namespace UnityEngine.Assertions
{
}

namespace UnityEngine.Serialization
{
}
