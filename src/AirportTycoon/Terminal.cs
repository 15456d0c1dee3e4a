/*
 * Passenger terminal that fills with waiting passengers over time up to a level-based capacity,
 * and holds the airport rating shown as stars. Passengers counts only free passengers. The total
 * shown and capped also adds every airplane's reservedPassengers, so reserving moves people out of
 * the free pool without changing the total. Passengers and rating are saved at fixed slots after
 * the base item's saved strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace AirportTycoon
{

    public class Terminal : AirplaneItem
    {
        private static Terminal _instance;
        /// <summary>
        /// Finds the scene's Terminal the first time it is read and caches it.
        /// </summary>
        public static Terminal Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<Terminal>();
                }
                return _instance;
            }
        }

        public float Passengers;
        public GameObject[] Characters;
        public Text PassangersText;
        public Transform Stars;
        private float _rating;
        public GameObject ladderForBaggage;
        [HideInInspector]
        public float rating
        {
            get
            {
                return _rating;
            }
            set
            {
                _rating = value;
                if(_rating < 0)
                {
                    _rating = 0;
                }
                if (_rating > 1)
                {
                    _rating = 1;
                }
                DrawStars();
            }
        }

        private float MaxPassengers = 30;
        // Use this for initialization
        void Start()
        {

        }

        void DrawStars()
        {
            // For example, a rating of 0.7 gives 3 full stars and a fourth star filled 5 × (0.7 −
            // 0.6) = 0.5. At rating 1 all five stars are full, and the childCount check stops a
            // write past the last star.
            int stars = (int)(rating / 0.2f);
            for (int i= 0; i < stars; i++)
            {
                Stars.GetChild(i).GetComponent<Image>().fillAmount = 1;
            }
            float last = 5 * (rating - stars*0.2f);
            if (stars < Stars.childCount)
                Stars.GetChild(stars).GetComponent<Image>().fillAmount = last;
        }

        // Update is called once per frame
        void Update()
        {
            // Free passengers grow at one fifth of the level's uploading speed per second. Level 1
            // uses index 0.
            Passengers += Shop.Instance.shopParams.TerminalUploadingSpeeds[Level-1]*(Time.deltaTime /5f);
            MaxPassengers = Shop.Instance.shopParams.CapacityTerminal[Level - 1];
            if (GetPassengers() > MaxPassengers)
            {
                float reserved = 0;
                for(int i=0;i< AirplaneManager.Instance.allAirplanes.Count; i++)
                {
                    reserved += AirplaneManager.Instance.allAirplanes[i].reservedPassengers;
                }
                // Caps the total at capacity by shrinking only the free pool. With capacity 30, 10
                // reserved and 35 in total, Passengers becomes 20.
                Passengers = MaxPassengers - reserved;
            }
            ParamUpdate();
            PassangersText.text = ((int)GetPassengers()).ToString() + "/" + Shop.Instance.shopParams.CapacityTerminal[Level - 1];
        }
        /// <summary>
        /// Free passengers plus every airplane's reservation, which is the figure shown and
        /// compared to capacity.
        /// </summary>
        public float GetPassengers()
        {
            float total = Passengers;
            for (int i = 0; i < AirplaneManager.Instance.allAirplanes.Count; i++)
            {
                total += AirplaneManager.Instance.allAirplanes[i].reservedPassengers;
            }
            return total;
        }

        /// <summary>
        /// Moves a full plane load from the free pool into the airplane's reservation. Boarding
        /// later drains that reservation.
        /// </summary>
        public void Reserved(Airplane airplane)
        {
            Passengers -= airplane.peopleMax;
            airplane.reservedPassengers += airplane.peopleMax;
        }
        public bool CanReserved(Airplane airplane)
        {
            // Needs strictly more free passengers than the plane holds. With 20 free and a 20-seat
            // plane, it returns false.
            if(Passengers > airplane.peopleMax)
            {
                return true;
            }
            return false;
        }
        protected override string[] PreservedStrings()
        {
            string[] stored = base.PreservedStrings();

            // Slots 5 and 6 assume the base array has five entries, and they must match the
            // indices read in RestoreStrings.
            string[] newArray = new string[stored.Length + 2];
            for (int i = 0; i < stored.Length; i++)
            {
                newArray[i] = stored[i];
            }
            newArray[5] = SampleCoder.Convert.FloatToString(Passengers);
            newArray[6] = SampleCoder.Convert.FloatToString(rating);

            return newArray;
        }
        protected override List<PreservableObject>[] PreservedSubjects()
        {
            return null;
        }
        protected override void RestoreStrings(string[] stored)
        {
            base.RestoreStrings(stored);
            Passengers = SampleCoder.Convert.StringToFloat(stored[5]);
            // Restoring through the rating property clamps the value and redraws the stars.
            rating = SampleCoder.Convert.StringToFloat(stored[6]);
        }
        protected override void RestoreSubjects(List<int>[] records)
        {
        }
    }
}
