using System;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// One clock for the whole client: raises OnceASecond every second of real time.
    /// GlobalClassesUpdater drives it each frame through DoUpdate.
    /// </summary>
    public class SingleTimer
    {
        private static SingleTimer _instance;

        private float _nextTick = -1f;

        public event Action OnceASecond;

        public static SingleTimer Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SingleTimer();
                return _instance;
            }
        }

        public void DoUpdate()
        {
            float now = Time.realtimeSinceStartup;
            if (_nextTick < 0f)
                _nextTick = now + 1f;
            if (now < _nextTick)
                return;

            _nextTick += 1f;
            if (OnceASecond != null)
                OnceASecond();
        }
    }
}
