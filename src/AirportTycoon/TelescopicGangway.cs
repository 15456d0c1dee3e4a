/*
 * Airplane service item that moves passengers off and onto the current airplane at a rate set by
 * its upgrade level. Each frame it shows the airplane's unload and board status on the
 * AirplaneManager toggles, then advances whichever transfer is running. Boarding moves people from
 * the airplane's terminal reservation into the cabin and pays money for each whole passenger. When
 * a transfer finishes, it marks the airplane and refreshes the toggles at once.
 */
using UnityEngine;

namespace AirportTycoon
{
    public class TelescopicGangway : AirplaneItem
    {
        /// <summary>
        /// Integer passenger count at the last payment. A new payment happens only when the
        /// whole-number part of people changes.
        /// </summary>
        public int last;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (this.airplane == AirplaneManager.Instance.currentAirplane && this.airplane != null)
            {
                // The boarding toggle is enabled and then overridden by droppedPassengers, so
                // boarding is allowed only after unloading has finished. Image index 0 is used for
                // a telescopic-ladder stand and 1 for any other stand.
                AirplaneManager.Instance.droppedPassengers.SetOn(this.airplane.droppedPassengers);
                AirplaneManager.Instance.droppedPassengers.SetInteractable(true);

                if (airplane.stand.isTelescopicLadder)
                {
                    AirplaneManager.Instance.droppedPassengers.SetImage(0);
                    AirplaneManager.Instance.uploadedPassengers.SetImage(0);
                }
                else
                {
                    AirplaneManager.Instance.droppedPassengers.SetImage(1);
                    AirplaneManager.Instance.uploadedPassengers.SetImage(1);
                }
                AirplaneManager.Instance.uploadedPassengers.SetOn(this.airplane.uploadedPassengers);
                AirplaneManager.Instance.uploadedPassengers.SetInteractable(true);
                AirplaneManager.Instance.uploadedPassengers.SetInteractable(airplane.droppedPassengers);
            }
            if (isUnloading)
            {
                // Level 1 reads index 0 of the speed table. The count is clamped at 0, and
                // OnUnloadingEnd runs before the flag is cleared.
                airplane.people -= Shop.Instance.shopParams.TelescopicLaddersUploadingSpeeds[Level-1] * Time.deltaTime;
                if (airplane.people <= 0)
                {
                    airplane.people = 0;
                    OnUnloadingEnd();
                    isUnloading = false;
                }
                ParamUpdate();
                if (this.airplane == AirplaneManager.Instance.currentAirplane)
                {
                    // Disables the unload toggle for the rest of the transfer, overriding the
                    // enable done earlier in this frame.
                    AirplaneManager.Instance.droppedPassengers.SetInteractable(false);
                }
            }
            else if (isUploading)
            {
                airplane.people += Shop.Instance.shopParams.TelescopicLaddersUploadingSpeeds[Level-1] * Time.deltaTime;
                // The same amount leaves the airplane's reservation, so the terminal total from
                // GetPassengers does not count these people twice.
                airplane.reservedPassengers -= Shop.Instance.shopParams.TelescopicLaddersUploadingSpeeds[Level-1] * Time.deltaTime;
                if (last != (int)airplane.people)
                {
                    last = (int)airplane.people;
                    // Stars are whole fifths of the rating. A rating of 0.65 gives 3 stars, so
                    // each passenger pays 1 + 3 × 0.05 = 1.15.
                    int stars = (int)(Terminal.Instance.rating / 0.2f);
                    Shop.Instance.money += 1+stars*0.05f;
                }
                if (airplane.people >= airplane.peopleMax)
                {
                    airplane.people = airplane.peopleMax;
                    OnUploadingEnd();
                    isUploading = false;
                }
                ParamUpdate();
                if (this.airplane == AirplaneManager.Instance.currentAirplane)
                {
                    AirplaneManager.Instance.uploadedPassengers.SetInteractable(false);
                }
            }
        }
        /// <summary>
        /// Flags the airplane view as being served by the gangway for the length of the service.
        /// EndServiced clears the flag again.
        /// </summary>
        protected override void StartServiced(Airplane airplane)
        {
            base.StartServiced(airplane);
            airplane.myView.GetComponent<AirplaneView>().isLeaderService = true;
        }
        protected override void EndServiced(Airplane airplane)
        {
            base.EndServiced(airplane);
            airplane.myView.GetComponent<AirplaneView>().isLeaderService = false;
        }

        public override void StartUnloading()
        {
            // Binds whichever airplane is current at the moment of the call before the base class
            // starts the transfer.
            airplane = AirplaneManager.Instance.currentAirplane;
            base.StartUnloading();
        }

        public override void StartUploading()
        {
            airplane = AirplaneManager.Instance.currentAirplane;
            // Seeds last with the current count so the first payment comes when the count reaches
            // the next whole passenger.
            last = (int)airplane.people;
            base.StartUploading();
        }
        void OnUnloadingEnd()
        {
            Debug.Log("UnloadingEnd");
            // The flag is set before the UI refresh, so the boarding toggle becomes interactable
            // in the same call.
            this.airplane.droppedPassengers = true;
            if (this.airplane == AirplaneManager.Instance.currentAirplane && this.airplane != null)
            {
                AirplaneManager.Instance.droppedPassengers.SetOn(this.airplane.droppedPassengers);
                AirplaneManager.Instance.droppedPassengers.SetInteractable(true);

                if (airplane.stand.isTelescopicLadder)
                {
                    AirplaneManager.Instance.droppedPassengers.SetImage(0);
                    AirplaneManager.Instance.uploadedPassengers.SetImage(0);
                }
                else
                {
                    AirplaneManager.Instance.droppedPassengers.SetImage(1);
                    AirplaneManager.Instance.uploadedPassengers.SetImage(1);
                }
                AirplaneManager.Instance.uploadedPassengers.SetOn(this.airplane.uploadedPassengers);
                AirplaneManager.Instance.uploadedPassengers.SetInteractable(true);
                AirplaneManager.Instance.uploadedPassengers.SetInteractable(airplane.droppedPassengers);
            }
        }
        void OnUploadingEnd()
        {
            // Marks boarding as finished, then refreshes the toggles the same way OnUnloadingEnd
            // does.
            this.airplane.uploadedPassengers = true;
            if (this.airplane == AirplaneManager.Instance.currentAirplane && this.airplane != null)
            {
                AirplaneManager.Instance.droppedPassengers.SetOn(this.airplane.droppedPassengers);
                AirplaneManager.Instance.droppedPassengers.SetInteractable(true);

                if (airplane.stand.isTelescopicLadder)
                {
                    AirplaneManager.Instance.droppedPassengers.SetImage(0);
                    AirplaneManager.Instance.uploadedPassengers.SetImage(0);
                }
                else
                {
                    AirplaneManager.Instance.droppedPassengers.SetImage(1);
                    AirplaneManager.Instance.uploadedPassengers.SetImage(1);
                }
                AirplaneManager.Instance.uploadedPassengers.SetOn(this.airplane.uploadedPassengers);
                AirplaneManager.Instance.uploadedPassengers.SetInteractable(true);
                AirplaneManager.Instance.uploadedPassengers.SetInteractable(airplane.droppedPassengers);
            }
            Debug.Log("UploadingEnd");
        }
    }
}
