/*
 * A mobile gangway drives to an airplane's gangway point, moves passengers off or on as spawned
 * characters, then drives back to base. Each frame, Update refreshes the passenger toggles when
 * its airplane is the one shown. It then runs the shared movement step and advances unloading or
 * uploading. Unloading lowers the passenger count at the level's speed and spawns a walker each
 * time the whole number drops. Uploading spawns walkers from the stand on a timer, and AddPeople
 * raises the count and pays per passenger. Arrival picks unloading or uploading by stage; each
 * ends by flagging the airplane and calling MoveToBase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.AI;

namespace AirportTycoon
{
    public class AutoGangway : Auto
    {
        public Transform CharacterPoint;
        /// <summary>
        /// Whole-number passenger count from the previous unloading frame; a change spawns one
        /// walker.
        /// </summary>
        int last;
        int uploadingPeople;
        /// <summary>
        /// Seconds left before the next boarding walker spawns.
        /// </summary>
        float time;
        void Start()
        {
            AutoStart();
        }

        void Update()
        {
            // The toggles are refreshed every frame, but only for the airplane currently selected
            // in AirplaneManager.
            if (airplane == AirplaneManager.Instance.currentAirplane)
            {
                if (airplane != null)
                {
                    AirplaneManager.Instance.droppedPassengers.SetOn(airplane.droppedPassengers);
                    AirplaneManager.Instance.droppedPassengers.SetInteractable(true);

                    // The toggle image index is 0 for a telescopic ladder stand and 1 otherwise.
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


                    AirplaneManager.Instance.uploadedPassengers.SetOn(airplane.uploadedPassengers);
                    AirplaneManager.Instance.uploadedPassengers.SetInteractable(true);
                    // The last call passes droppedPassengers, so the upload toggle follows whether
                    // passengers have been dropped.
                    AirplaneManager.Instance.uploadedPassengers.SetInteractable(airplane.droppedPassengers);

                }
            }

            AutoUpdate();

            if (isUnloading)
            {
                // Level is 1-based and indexes the speed table. At 4 passengers per second and 60
                // frames per second, each frame removes about 0.067 passengers.
                airplane.people -= Shop.Instance.shopParams.AutoLaddersUploadingSpeeds[this.Level - 1] * Time.deltaTime;

                // With last at 10, a drop from 10.02 to 9.95 truncates to 9 and spawns one walker.
                if (last != (int)airplane.people)
                {
                    last = (int)airplane.people;
                    GameObject character = Instantiate(Terminal.Instance.Characters[UnityEngine.Random.Range(0, Terminal.Instance.Characters.Length)], CharacterPoint.position, CharacterPoint.rotation);
                    // Each walker destroys itself after its own DestroyTimer.
                    Destroy(character, character.GetComponent<Character>().DestroyTimer);
                    character.GetComponent<Character>().MoveTo(airplane.stand.CharacterPoint);
                    character.GetComponent<Character>().autoGangway = this;

                }
                // Clamped at zero because the last frame's step can overshoot.
                if (airplane.people <= 0)
                {
                    airplane.people = 0;
                    isUnloading = false;
                    OnUnloadingEnd();
                }
                ParamUpdate();
                // The refresh earlier in this frame enabled the dropped toggle; it is locked again
                // here while unloading goes on.
                if (airplane == AirplaneManager.Instance.currentAirplane)
                {
                    AirplaneManager.Instance.droppedPassengers.SetInteractable(false);
                }
            }
            else if (isUploading)
            {
                time -= Time.deltaTime;

                // Walkers come only from reservedPassengers. With none left, the timer keeps
                // falling below zero, so the next reservation spawns at once.
                if (time <= 0 && airplane.reservedPassengers > 0)
                {
                    airplane.reservedPassengers--;
                    GameObject character = Instantiate(Terminal.Instance.Characters[UnityEngine.Random.Range(0, Terminal.Instance.Characters.Length)], airplane.stand.CharacterPoint.position, airplane.stand.CharacterPoint.rotation);
                    character.GetComponent<Character>().MoveTo(CharacterPoint);
                    character.GetComponent<Character>().autoGangway = this;
                    // The interval is the inverse of the level speed: at 4 per second a walker
                    // leaves every 0.25 seconds.
                    time = 1f / Shop.Instance.shopParams.AutoLaddersUploadingSpeeds[this.Level - 1];
                }

                ParamUpdate();
                if (airplane == AirplaneManager.Instance.currentAirplane)
                {
                    AirplaneManager.Instance.uploadedPassengers.SetInteractable(false);
                }
            }
        }

        protected override void StartServiced(Airplane airplane)
        {
            base.StartServiced(airplane);
            // isLeaderService on the airplane's view is true while this gangway serves it and
            // false after.
            airplane.myView.GetComponent<AirplaneView>().isLeaderService = true;
        }

        protected override void EndServiced(Airplane airplane)
        {
            base.EndServiced(airplane);
            airplane.myView.GetComponent<AirplaneView>().isLeaderService = false;
        }

        protected override void Moving()
        {
            base.Moving();

            // While the gangway drives to an airplane shown on screen, both passenger toggles are
            // locked.
            if (airplane == AirplaneManager.Instance.currentAirplane)
            {
                if (!isMoveToBase)
                {
                    AirplaneManager.Instance.droppedPassengers.SetInteractable(false);
                    AirplaneManager.Instance.uploadedPassengers.SetInteractable(false);
                }
            }
        }

        public void AddPeople()
        {
            airplane.people += 1;
            // The rating bonus is 5% per full 0.2 of rating. For example, a rating of 0.9 gives
            // stars = 4, which earns 1.2 per passenger.
            int stars = (int)(Terminal.Instance.rating / 0.2f);
            Shop.Instance.money += (1 + (stars * 0.05f));
            // Reaching peopleMax clamps the count and ends uploading, which sends the gangway back
            // to base.
            if (airplane.people >= airplane.peopleMax)
            {
                airplane.people = airplane.peopleMax;
                isUploading = false;
                OnUploadingEnd();
            }
            ParamUpdate();
        }


        public override void StartUnloading()
        {
            base.StartUnloading();
            // During unloading the stand's character point collider is on and the gangway's is
            // off; StartUploading swaps them.
            CharacterPoint.GetComponent<Collider>().enabled = false;
            airplane.stand.CharacterPoint.GetComponent<Collider>().enabled = true;
            time = 1f / Shop.Instance.shopParams.AutoLaddersUploadingSpeeds[this.Level - 1];
        }

        public override void StartUploading()
        {
            base.StartUploading();
            CharacterPoint.GetComponent<Collider>().enabled = true;
            airplane.stand.CharacterPoint.GetComponent<Collider>().enabled = false;
        }

        void OnUnloadingEnd()
        {
            // Set before the UI refresh, so the upload toggle, which follows droppedPassengers,
            // becomes usable in the same call.
            airplane.droppedPassengers = true;
            if (airplane == AirplaneManager.Instance.currentAirplane)
            {
                if (airplane != null)
                {
                    AirplaneManager.Instance.droppedPassengers.SetOn(airplane.droppedPassengers);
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
                    AirplaneManager.Instance.uploadedPassengers.SetOn(airplane.uploadedPassengers);
                    AirplaneManager.Instance.uploadedPassengers.SetInteractable(true);
                    AirplaneManager.Instance.uploadedPassengers.SetInteractable(airplane.droppedPassengers);

                }
            }

            ParamUpdate();
            // Once passengers are off, the gangway drives home and frees itself.
            MoveToBase();
        }

        void OnUploadingEnd()
        {
            // Mirrors OnUnloadingEnd for boarding: the airplane is flagged, the toggles are
            // refreshed and the gangway returns to base.
            airplane.uploadedPassengers = true;
            if (airplane == AirplaneManager.Instance.currentAirplane)
            {
                if(airplane != null)
                {
                    AirplaneManager.Instance.droppedPassengers.SetOn(airplane.droppedPassengers);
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
                    AirplaneManager.Instance.uploadedPassengers.SetOn(airplane.uploadedPassengers);
                    AirplaneManager.Instance.uploadedPassengers.SetInteractable(true);
                    AirplaneManager.Instance.uploadedPassengers.SetInteractable(airplane.droppedPassengers);

                }
            }
            ParamUpdate();
            MoveToBase();
        }

        protected override void SetTarget()
        {
            base.SetTarget();
            // Speed is BaseSpeed times the level's multiplier; a multiplier of 1.5 gives 15 with
            // the default BaseSpeed of 10.
            Target = airplane.GangwaysPoint;
            agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedAutoLadders[this.Level - 1];
            FindNewPath(Target.transform.position);
        }

        protected override void MoveToBase()
        {
            base.MoveToBase();
            // Same level-scaled speed as in SetTarget, applied after the base call enables the
            // agent.
            agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedAutoLadders[this.Level - 1];
        }

        protected override void MoveToTarget()
        {
            base.MoveToTarget();
            agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedAutoLadders[this.Level - 1];
        }

        protected override void EndPath()
        {
            base.EndPath();

            // Arriving at an airplane picks unloading or uploading by stage; arriving at base only
            // clears the return flag.
            if (!isMoveToBase)
            {
                if (stage == Shop.StagesOfLoading.DroppedPassengers)
                {
                    StartUnloading();
                }
                else if (stage == Shop.StagesOfLoading.UploadedPassengers)
                {
                    StartUploading();
                }
            }
            else
            {
                isMoveToBase = false;
            }
            // Target is read for its rotation before it is cleared. With Target null, AutoUpdate
            // parks the vehicle on later frames.
            iTween.RotateTo(gameObject, Target.transform.eulerAngles, 1);
            Target = null;
        }

        protected override void ParamUpdate()
        {
            base.ParamUpdate();
        }


        protected override string[] PreservedStrings()
        {
            string[] s = base.PreservedStrings();
            // Three more slots, 11 to 13, after the ones Auto writes.
            string[] strings = new string[s.Length + 3];

            for (int i = 0; i < s.Length; i++)

                strings[i] = s[i];
            strings[11] = SampleCoder.Convert.IntToString(last);
            strings[12] = SampleCoder.Convert.IntToString(uploadingPeople);
            strings[13] = SampleCoder.Convert.FloatToString(time);
            return strings;
        }

        protected override List<PreservableObject>[] PreservedSubjects()
        {
            return null;
        }

        protected override void RestoreStrings(string[] stored)
        {
            base.RestoreStrings(stored);
            last = SampleCoder.Convert.StringToInt(stored[11]);
            uploadingPeople = SampleCoder.Convert.StringToInt(stored[12]);
            time = SampleCoder.Convert.StringToFloat(stored[13]);
            // Walkers are not saved, so the seats not yet filled are reserved again.
            if (isUploading) { airplane.reservedPassengers = airplane.peopleMax - airplane.people; }
        }

        protected override void RestoreSubjects(List<int>[] records)
        {
        }
    }
}
