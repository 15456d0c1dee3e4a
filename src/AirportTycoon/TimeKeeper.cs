/*
 * Runs the in-game clock and loads the time-of-day location scenes. Start loads three scenes
 * additively, collects their Location objects, and only then lets SetTimeOfDay switch them on and
 * off. Each frame Update advances the clock, moves the timeline marker and updates the labels. It
 * generates contracts when the day changes, switches locations when the time-of-day period
 * changes, and blends skybox, light colour and light rotation through fixed hour bands. LoadTime
 * and SaveTime keep the clock's seconds in PlayerPrefs, and a missing saved time starts a new
 * game's contracts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace AirportTycoon
{
    public class TimeKeeper : MonoBehaviour
    {
        private static TimeKeeper _instance;
        /// <summary>
        /// Finds the scene's TimeKeeper the first time it is read and caches it.
        /// </summary>
        public static TimeKeeper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TimeKeeper>();
                }
                return _instance;
            }
        }

        public AirportTime currentTime;
        public TimeFormat startTime;
        public Text[] timeLabels;

        TimeOfDay timeOfDay;

        Location[] locations;

        /// <summary>
        /// False until the additive scenes have loaded and locations is filled. Until then,
        /// SetTimeOfDay does nothing.
        /// </summary>
        bool locationIsLoading;

        public Material dayEveningMaterial;
        public Material eveningNightMaterial;

        public Material dayMaterial;
        public Material nightMaterial;

        public Light dirLight;

        public Color dayColor;
        public Color eveningColor;
        public Color nightColor;

        public Transform rotationDay;
        public Transform rotationEvening;
        public Transform rotationNight;

        int currentDay;

        public RectTransform timeLineParent;
        public RectTransform timeLine;
        // Use this for initialization
        void Start()
        {
            StartCoroutine(LoadingScene());
        }

        IEnumerator LoadingScene()
        {
            locationIsLoading = false;
            UIManager.Instance.Loading.SetActive(true);
            // Build indices 2, 3 and 4 load side by side with the current scene. The loop waits
            // for all three before anything searches them.
            AsyncOperation scene1 = SceneManager.LoadSceneAsync(2, LoadSceneMode.Additive);
            AsyncOperation scene2 = SceneManager.LoadSceneAsync(3, LoadSceneMode.Additive);
            AsyncOperation scene3 = SceneManager.LoadSceneAsync(4, LoadSceneMode.Additive);

            while (!scene1.isDone || !scene2.isDone || !scene3.isDone)
            {
                yield return null;
            }
            // Makes the first loaded scene active again after the additive loads.
            SceneManager.SetActiveScene(SceneManager.GetSceneAt(0));
            locations = FindObjectsOfType<Location>();
            // A clock built from startTime is used only when LoadTime has not already created one.
            if (currentTime == null)
            {
                currentTime = new AirportTime();
                currentTime.hour = startTime.hour;
                currentTime.minute = startTime.minute;

                timeOfDay = currentTime.GetTimeOfDay();
                currentDay = currentTime.day;
            }
            // The flag is set before SetTimeOfDay so this call actually switches the locations.
            locationIsLoading = true;
            SetTimeOfDay(timeOfDay);
            UIManager.Instance.Loading.SetActive(false);
            ContractManager.Instance.NextFrame();
        }

        public void SetTimeOfDay(TimeOfDay timeOfDay)
        {
            if (locationIsLoading)
            {
                // Each location is active only while its time of day matches, so one set of
                // locations shows at a time.
                foreach (var location in locations)
                {
                    location.gameObject.SetActive(location.timeOfDayEquals(timeOfDay));
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Each real second adds 60 to the clock's seconds, and Time.deltaTime already reflects
            // the game speed set through Time.timeScale.
            currentTime.second += Time.deltaTime*60;
            // Minutes since midnight. At 12:00 it is 720, which places the marker at half the
            // timeline width.
            float currentMinutes = currentTime.hour*60 + currentTime.minute;
            float x = timeLineParent.rect.width * (currentMinutes / 1440);
            timeLine.anchoredPosition = new Vector2(x, 0);


            // On a day change, the contract sound plays and new contracts are generated once.
            if (currentDay != currentTime.day)
            {
                currentDay = currentTime.day;
                SoundManager.Instance.NewContract();
                ContractManager.Instance.GenerateNewContracts();
            }
            if (timeLabels != null)
            {
                for (int i = 0; i < timeLabels.Length; i++)
                {
                    if (timeLabels[i] != null)
                    {
                        // Null labels are skipped. The 12-hour or 24-hour format comes from
                        // startTime.
                        timeLabels[i].text = currentTime.ToString(startTime.isAmericanSystem);
                    }
                }
            }
            // Locations are switched only when the period changes, not every frame.
            if (timeOfDay != currentTime.GetTimeOfDay())
            {
                timeOfDay = currentTime.GetTimeOfDay();
                SetTimeOfDay(timeOfDay);
            }
            // Night is 23:00 to 03:00. The bands after it blend night to evening from 3 to 6,
            // evening to day from 6 to 9, day from 9 to 19, day to evening from 19 to 21, and
            // evening to night from 21 to 23.
            if(currentTime.hour < 3 || currentTime.hour >= 23)
            {
                RenderSettings.skybox = nightMaterial;
                dirLight.color = nightColor;
                dirLight.transform.rotation = rotationNight.rotation;
            }
            else if(currentTime.hour >=3 && currentTime.hour < 6)
            {
                AirportTime hour6 = new AirportTime();
                hour6.hour = 6;

                AirportTime hour3 = new AirportTime();
                hour3.hour = 3;

                // elapsed / spanLength is the fraction of this span that has passed, running from
                // 0 to 1. Only hour and minute are copied, so the blend moves in whole-minute steps.
                float spanLength = hour6.second - hour3.second;

                AirportTime current = new AirportTime();
                current.hour = currentTime.hour;
                current.minute = currentTime.minute;

                float elapsed = current.second - hour3.second;

                RenderSettings.skybox = eveningNightMaterial;
                // Blend falls from 1 to 0 across this band, the reverse of the 21 to 23 band,
                // which uses the same material. At fraction 0.5, blend is 0.5 and the light sits
                // halfway between night and evening.
                eveningNightMaterial.SetFloat("_Blend", Mathf.Lerp(1,0, elapsed/spanLength));
                dirLight.color = Color.Lerp(nightColor, eveningColor, elapsed / spanLength);
                dirLight.transform.rotation = Quaternion.Lerp(rotationNight.rotation, rotationEvening.rotation, elapsed / spanLength);
            }
            else if (currentTime.hour >= 6 && currentTime.hour < 9)
            {
                RenderSettings.skybox = dayEveningMaterial;

                AirportTime hour9 = new AirportTime();
                hour9.hour = 9;

                AirportTime hour6 = new AirportTime();
                hour6.hour = 6;

                float spanLength = hour9.second - hour6.second;

                AirportTime current = new AirportTime();
                current.hour = currentTime.hour;
                current.minute = currentTime.minute;

                float elapsed = current.second - hour6.second;

                // Blend falls from 1 to 0 on the way to day. The 19 to 21 band runs the same
                // material from 0 to 1.
                dayEveningMaterial.SetFloat("_Blend", Mathf.Lerp(1, 0, elapsed / spanLength));
                dirLight.color = Color.Lerp(eveningColor, dayColor, elapsed / spanLength);
                dirLight.transform.rotation = Quaternion.Lerp(rotationEvening.rotation, rotationDay.rotation, elapsed / spanLength);
            }
            else if (currentTime.hour >= 9 && currentTime.hour < 19)
            {
                // Fixed day skybox, colour and sun rotation, with no blending.
                RenderSettings.skybox = dayMaterial;
                dirLight.color = dayColor;
                dirLight.transform.rotation = rotationDay.rotation;
            }
            else if (currentTime.hour >= 19 && currentTime.hour < 21)
            {
                RenderSettings.skybox = dayEveningMaterial;

                AirportTime hour21 = new AirportTime();
                hour21.hour = 21;

                AirportTime hour19 = new AirportTime();
                hour19.hour = 19;

                float spanLength = hour21.second - hour19.second;

                AirportTime current = new AirportTime();
                current.hour = currentTime.hour;
                current.minute = currentTime.minute;

                float elapsed = current.second - hour19.second;

                // Blend rises from 0 to 1 as day turns into evening.
                dayEveningMaterial.SetFloat("_Blend", Mathf.Lerp(0, 1, elapsed / spanLength));
                dirLight.color = Color.Lerp(dayColor, eveningColor, elapsed / spanLength);
                dirLight.transform.rotation = Quaternion.Lerp(rotationDay.rotation, rotationEvening.rotation, elapsed / spanLength);
            }
            else if (currentTime.hour >= 21 && currentTime.hour < 23)
            {
                RenderSettings.skybox = eveningNightMaterial;

                AirportTime hour23 = new AirportTime();
                hour23.hour = 23;

                AirportTime hour21 = new AirportTime();
                hour21.hour = 21;

                float spanLength = hour23.second - hour21.second;

                AirportTime current = new AirportTime();
                current.hour = currentTime.hour;
                current.minute = currentTime.minute;

                float elapsed = current.second - hour21.second;

                // Blend rises from 0 to 1 as evening turns into night.
                eveningNightMaterial.SetFloat("_Blend", Mathf.Lerp(0, 1, elapsed / spanLength));
                dirLight.color = Color.Lerp(eveningColor, nightColor, elapsed / spanLength);
                dirLight.transform.rotation = Quaternion.Lerp(rotationEvening.rotation, rotationNight.rotation, elapsed / spanLength);
            }
            else
            {
                RenderSettings.skybox = nightMaterial;
                dirLight.color = nightColor;
                dirLight.transform.rotation = rotationNight.rotation;
            }
        }

        public void SaveTime()
        {
            // Only the clock's seconds are written. LoadTime rebuilds currentTime from that single
            // value.
            PlayerPrefs.SetFloat("Time", currentTime.second);
        }

        public void LoadTime()
        {
            // The fallback value is startTime converted to an AirportTime, used when no time has
            // been saved yet.
            AirportTime time = new AirportTime();
            time.hour = this.startTime.hour;
            time.minute = this.startTime.minute;
            if (currentTime == null)
            {
                currentTime = new AirportTime();
            }
            currentTime.second = PlayerPrefs.GetFloat("Time", time.second);

            // A missing "Time" key marks a new game, which gets its first contract and a fresh set
            // of contracts.
            if (!PlayerPrefs.HasKey("Time"))
            {
                ContractManager.Instance.FirstContract();
                ContractManager.Instance.GenerateNewContracts();
            }
            timeOfDay = currentTime.GetTimeOfDay();
            currentDay = currentTime.day;
            // Before the location scenes finish loading, this call changes nothing, and
            // LoadingScene applies the stored time of day afterwards.
            SetTimeOfDay(timeOfDay);
        }
    }
}
