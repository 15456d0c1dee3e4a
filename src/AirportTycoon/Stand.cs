/*
 * Parking spot that shows a selection circle while the current airplane is choosing a stand. When
 * clicked, it assigns itself to that airplane and moves the airplane to its next state. The
 * engaged flag marks it as taken, which hides the circle and makes later clicks do nothing.
 */
using UnityEngine;
namespace AirportTycoon
{

    public class Stand : MonoBehaviour
    {
        public int pathIn;
        public int pathOut;
        public GameObject Circle;
        [HideInInspector]
        public bool engaged;
        [HideInInspector]
        public bool isTelescopicLadder;

        public GameObject telescopicLadder;
        public Transform CharacterPoint;
        // Use this for initialization
        void Start()
        {
            Circle.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            // Ladder visibility follows isTelescopicLadder every frame. The circle is left
            // unchanged when there is no current airplane.
            telescopicLadder.SetActive(isTelescopicLadder);
            if (AirplaneManager.Instance != null && AirplaneManager.Instance.currentAirplane != null)
            {
                if (!engaged && AirplaneManager.Instance.currentAirplane.currentState == Airplane.AirplaneStates.CHOOSE_A_STAND)
                {
                    Circle.SetActive(true);
                }
                else { Circle.SetActive(false); }
            }
        }

        private void OnMouseDown()
        {
            // Hands SetCurrent to SceneMouse as a callback instead of running it at once.
            SceneMouse.Instance.AddListener(() => SetCurrent());
        }

        private void SetCurrent()
        {
              // The conditions are checked again here because they may have changed since the
              // click. The stand == null test keeps an airplane from taking a second stand.
              if (AirplaneManager.Instance.currentAirplane != null && !engaged && AirplaneManager.Instance.currentAirplane.currentState == Airplane.AirplaneStates.CHOOSE_A_STAND && AirplaneManager.Instance.currentAirplane.stand == null)
            {
                engaged = true;
                AirplaneManager.Instance.currentAirplane.stand = this;
                AirplaneManager.Instance.currentAirplane.NextState();
            }
        }
    }
}
