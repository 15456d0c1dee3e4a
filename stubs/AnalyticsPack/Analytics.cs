// Stand-in for the analytics plug-in (namespace AnalyticsPack): MonoSingleton<T>, Analytics with
// its CurrentMenu, and the Menu windows the scripts report. It sends nothing; each window set is
// written to the log.
using UnityEngine;

namespace AnalyticsPack
{
    /// <summary>The windows the scripts report (AnalyticsWindow casts ints 1, 5, 6 and 7 to it).</summary>
    public enum Menu
    {
        None = 0,
        MainMenu = 1,
        Shop = 5,
        Game = 6,
        NoMoney = 7,
    }

    /// <summary>Instance is the one component of T in the scene, or a new one on a new GameObject.</summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                Object current = instance;
                if (current == null)
                {
                    instance = Object.FindObjectOfType<T>();
                    current = instance;
                    if (current == null)
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }
    }

    public class Analytics : MonoSingleton<Analytics>
    {
        Menu currentMenu;

        /// <summary>The window the player is in; each set is logged.</summary>
        public Menu CurrentMenu
        {
            get { return currentMenu; }
            set
            {
                currentMenu = value;
                Debug.Log("Analytics: window " + value);
            }
        }
    }
}
