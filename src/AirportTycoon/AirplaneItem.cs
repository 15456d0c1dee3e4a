/*
 * Base for ground equipment that services an airplane. Assigning a plane to the airplane property
 * marks the item engaged, copies the shop's current stage and hides the shop window. Assigning
 * null frees the item and ends service. Subclasses hook in through StartServiced, EndServiced,
 * SetTarget and ParamUpdate, and the link and progress flags are saved and restored.
 */
using Gamelogic.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AirportTycoon
{
    public class AirplaneItem : PreservableObject
    {
        public Sprite sprite;
        [HideInInspector] public bool engaged;
        public Airplane _airplane;
        protected Shop.StagesOfLoading stage;
        [HideInInspector] public bool isUnloading;
        [HideInInspector] public bool isUploading;
        [HideInInspector]public int Level = 1; 

        /// <summary>
        /// StartServiced runs before _airplane is replaced, so it can still see the previous plane
        /// there. EndServiced receives the plane being released.
        /// </summary>
        [HideInInspector] public Airplane airplane
        {
            get { return _airplane; }
            set
            {
                if (value == null)
                {
                    engaged = false;
                    EndServiced(_airplane);
                    _airplane = value;
                }
                else
                {
                    StartServiced(value);
                    _airplane = value;
                    engaged = true;

                    stage = Shop.Instance.currentStage;
                    SetTarget();
                }
            }
        }
        /// <summary>
        /// Runs on every non-null assignment. By default it only closes the shop window.
        /// </summary>
        protected virtual void SetTarget()
        {
            Shop.Instance.ShopWindow.SetActive(false);
        }


        protected virtual void StartServiced(Airplane airplane)
        {
        }
        protected virtual void EndServiced(Airplane airplane)
        {
        }

        public virtual void StartUnloading()
        {
            isUnloading = true;
        }

        public virtual void StartUploading()
        {
            isUploading = true;
        }

        protected override string[] PreservedStrings()
        {
            string[] result = new string[5];
            // The plane is saved as its index in AirplaneManager.allAirplanes, or -1 when there is
            // none. Restore reads that list by index, so the list must already be rebuilt in the
            // same order.
            if (airplane != null) { result[0] = SampleCoder.Convert.IntToString(AirplaneManager.Instance.allAirplanes.IndexOf(airplane)); }
            else { result[0] = SampleCoder.Convert.IntToString(-1); }
            result[1] = SampleCoder.Convert.BoolToString(engaged);
            result[2] = SampleCoder.Convert.IntToString((int)stage);
            result[3] = SampleCoder.Convert.BoolToString(isUnloading);
            result[4] = SampleCoder.Convert.BoolToString(isUploading);
            return result;
        }
        protected override List<PreservableObject>[] PreservedSubjects()
        {
            return null;
        }
        protected override void RestoreStrings(string[] stored)
        {
            int airplaneIndex = SampleCoder.Convert.StringToInt(stored[0]);
            if (airplaneIndex >= 0) { _airplane = AirplaneManager.Instance.allAirplanes[airplaneIndex];}
            else { _airplane = null; }
            engaged = SampleCoder.Convert.StringToBool(stored[1]);
            stage = (Shop.StagesOfLoading)SampleCoder.Convert.StringToInt(stored[2]);
            isUnloading = SampleCoder.Convert.StringToBool(stored[3]);
            isUploading = SampleCoder.Convert.StringToBool(stored[4]);
            // Servicing resumes when either flag is set. Restoring the airplane here writes
            // _airplane directly, which skips the setter and so skips SetTarget and the stage
            // capture.
            if (isUnloading || isUploading) { StartServiced(airplane); }
        }
        protected override void RestoreSubjects(List<int>[] records)
        {
        }

        /// <summary>
        /// Shows the plane's people, baggage and fuel as rounded current/max values, e.g. 12.6 of
        /// 40 people shows 13/40. It writes only for the plane the manager has selected.
        /// </summary>
        protected virtual void ParamUpdate()
        {
            if (airplane != null && airplane == AirplaneManager.Instance.currentAirplane)
            {
                AirplaneManager.Instance.peopleText.text = airplane.people.ToString("0") + "/" + airplane.peopleMax.ToString("0");
                AirplaneManager.Instance.baggageText.text = airplane.baggage.ToString("0") + "/" + airplane.baggageMax.ToString("0");
                AirplaneManager.Instance.fuelText.text = airplane.fuel.ToString("0") + "/" + airplane.fuelMax.ToString("0");
            }
        }
    }
}
