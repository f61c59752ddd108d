using System;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// One clock for the whole client: raises OnceASecond every second of real time. Made on first
    /// use and kept across scene loads.
    /// </summary>
    public class SingleTimer : MonoBehaviour
    {
        private static SingleTimer _instance;

        private float _nextTick;

        public event Action OnceASecond;

        public static SingleTimer Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("SingleTimer");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<SingleTimer>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            _nextTick = Time.realtimeSinceStartup + 1f;
        }

        void Update()
        {
            if (Time.realtimeSinceStartup < _nextTick)
                return;

            _nextTick += 1f;
            if (OnceASecond != null)
                OnceASecond();
        }
    }
}
