using UnityEngine;
using UnityEngine.SceneManagement;

namespace AirportTycoon
{
    /// <summary>
    /// Game-scene UI controller for loading screen, help labels, game speed and pause, and the
    /// restart and menu transitions. It also hooks the developer console's clear-prefs and
    /// add-money events for its lifetime. First launch is detected through a PlayerPrefs key, and
    /// help labels are shown only then.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        private static UIManager _instance;
        /// <summary>
        /// Finds the scene's UIManager the first time it is read and caches it.
        /// </summary>
        public static UIManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<UIManager>();
                }
                return _instance;
            }
        }

        public GameObject Loading;
        public GameObject[] helpLabels;

        [HideInInspector]
        public bool isFirst;

        /// <summary>
        /// Reading this writes the key, so it returns true only on the first read ever made on the
        /// device. Start reads it once and keeps the result in isFirst.
        /// </summary>
        bool first
        {
            get
            {
                bool hasKey = PlayerPrefs.HasKey("first");
                PlayerPrefs.SetInt("first", 1);
                return !hasKey;
            }
        }
        public GameObject ShopWindow;
        // Use this for initialization
        void Start()
        {
            // Time.timeScale is global and survives scene loads, so a pause left over from an
            // earlier scene is cleared here.
            Time.timeScale = 1;
            AnalyticsWizard.Instance.GetComponent<AnalyticsWindow>().ApplyWindow(6);
            DevConsole.OnClearPrefs += ClearPrefs;
            DevConsole.OnAddMoney += AddMoney;
            isFirst = first;

            for(int i=0; i < helpLabels.Length; i++)
            {
                helpLabels[i].SetActive(isFirst);
            }

        }

        public void Speed(float speed)
        {
            Time.timeScale = speed;
        }

        void OnDestroy()
        {
            // Unsubscribes so the console events do not call a destroyed manager.
            DevConsole.OnClearPrefs -= ClearPrefs;
            DevConsole.OnAddMoney -= AddMoney;
        }

        public void ClearPrefs()
        {
            // Wipes every saved setting and progress value, then reloads scene 0.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            SceneManager.LoadSceneAsync(0);
        }
        public void AddMoney(int money)
        {
            Shop.Instance.money += money;
        }

        public void HelpOn()
        {
            for(int i=0;i< helpLabels.Length; i++)
            {
                // Only labels whose parent is currently active are switched on.
                if (helpLabels[i].transform.parent.gameObject.activeInHierarchy)
                {
                    helpLabels[i].GetComponent<HelpTimer>().EnableOn();
                }
            }
        }
        public void PauseOn()
        {
            Time.timeScale = 0;
        }
        public void PauseOff()
        {
            Time.timeScale = 1;
            // The analytics window argument depends on whether the shop window is open when the
            // game unpauses.
            if (ShopWindow.activeInHierarchy)
            {
                AnalyticsWizard.Instance.GetComponent<AnalyticsWindow>().ApplyWindow(5);
            }
            else
            {
                AnalyticsWizard.Instance.GetComponent<AnalyticsWindow>().ApplyWindow(6);
            }
        }
        public void Restart()
        {
            SampleSaveManager.Instance.ClearAll();
            Shop.Instance.ClearAll();
            // Deleting the "Time" key makes LoadTime treat the next session as a new game and
            // issue the first contracts.
            PlayerPrefs.DeleteKey("Time");
            Loading.SetActive(true);
            SceneManager.LoadSceneAsync(1);
        }
        public void Menu()
        {
            // Progress is saved before leaving for scene 0.
            SampleSaveManager.Instance.SaveAll();
            Loading.SetActive(true);
            SceneManager.LoadSceneAsync(0);
        }
    }
}
