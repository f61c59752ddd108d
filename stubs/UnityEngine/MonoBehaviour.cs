// Stands in for the Unity engine's MonoBehaviour: a plain replacement, not the engine.
namespace UnityEngine
{
    public class MonoBehaviour
    {
    }
}
