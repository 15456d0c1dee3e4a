/*
 * Control tower service item whose Update only calls ParamUpdate each frame, with a lazily cached
 * scene instance.
 */
using UnityEngine;

namespace AirportTycoon
{

    public class Tower : AirplaneItem
    {
        private static Tower _instance;
        /// <summary>
        /// Finds the scene's Tower the first time it is read and caches it.
        /// </summary>
        public static Tower Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<Tower>();
                }
                return _instance;
            }
        }
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            ParamUpdate();
        }
    }
}
