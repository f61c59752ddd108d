// Stands in for the Unity engine's AsyncOperation: a plain stand-in, not the engine.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool finished;

        public bool isDone
        {
            get { return finished; }
        }

        public float progress
        {
            get { return finished ? 1f : 0f; }
        }

        public int priority { get; set; }

    }
}
