/*
 * Drives one airplane through its airport visit as a state machine: arrival, landing, taxiing,
 * ground handling at a stand, take-off and flying away. Each state has start, update and stop
 * hooks, the current state's update runs from Update, and NextState moves to the next enum value.
 * Movement goes through PathsManager, whose Move result is kept in nextPart, and OnPartEnd, when a
 * part ends, either continues the current path or advances the state. Runway, path and stand
 * occupancy is shared through flags on AirplaneManager and PathsManager, which the hooks take and
 * release in sequence. Progress is written to and read back from a fixed array of 27 strings.
 */
using Gamelogic.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AirportTycoon
{
    public class Airplane : PreservableObject
    {
        public GameObject GangwaysPoint;
        public GameObject BaggagePoint;
        public GameObject FuelPoint;
        [HideInInspector]public int planeType;
        [HideInInspector] public int planeIndex;
        [HideInInspector] public string codename;
        /// <summary>
        /// bonusTimer counts down in AnyStateUpdate, and bonusMoney only starts to drain once it
        /// reaches zero.
        /// </summary>
        [HideInInspector] public float bonusTimer = 0;
        [HideInInspector] public float bonusTimerMax = 0;
        [HideInInspector] public float bonusMoney;
        [HideInInspector] public float bonusMoneyMax;

        [HideInInspector]public GameObject myView;
        [HideInInspector] public GameObject myModel;

        public enum AirplaneStates
        {
            ARRIVAL,
            LANDING,
            MOVING_TO_APRON,
            CHOOSE_A_STAND,
            MOVING_TO_STAND,
            HANDLING,
            MOVING_TO_RUNWAY,
            TAKE_OFF_RUN,
            DEPARTURE,
            NONE
        }

        /// <summary>
        /// The stage most recently begun through StartStage. It is set before that stage's
        /// equipment is assigned.
        /// </summary>
        [HideInInspector]public Shop.StagesOfLoading currentStage;

        /// <summary>
        /// None of these five flags is set in this class. isReady requires all five, and each one
        /// is saved.
        /// </summary>
        [HideInInspector]public bool droppedPassengers = false;
        [HideInInspector]public bool unloadedBuggage = false;
        [HideInInspector]public bool refueled = false;
        [HideInInspector]public bool uploadedBuggage = false;
        [HideInInspector]public bool uploadedPassengers = false;

        /// <summary>
        /// Recomputed by each update hook and passed out only through OnStatusUpdate, together with
        /// the state name.
        /// </summary>
        [HideInInspector] bool isReadyForNextState;
        [HideInInspector] public bool isViewed;
        /// <summary>
        /// Saved and restored but not changed here. Terminal.Reserved receives this plane when
        /// boarding starts.
        /// </summary>
        public float reservedPassengers;

        /// <summary>
        /// The first assignment builds the state machine, so a state must be assigned before this
        /// is read or Update runs.
        /// </summary>
        public AirplaneStates currentState 
        { 
            get { return stateMachine.CurrentState; }
            set 
            {
                if (stateMachine == null) { InitStateMachine(); }
                stateMachine.CurrentState = value; 
            }
        }

        /// <summary>
        /// The part index returned by the last Move call. For landing, apron, take-off-run and
        /// departure paths, a value above zero means parts remain. Stand paths treat any value from
        /// zero up as another part, and a negative value as the end of the path.
        /// </summary>
        int nextPart;

        /// <summary>
        /// Receives the state name with underscores turned into spaces, e.g. "MOVING TO APRON",
        /// plus isReadyForNextState. It is invoked without a null check whenever isViewed is true,
        /// so it must be subscribed then.
        /// </summary>
        public System.Action<string, bool> OnStatusUpdate;
        /// <summary>
        /// Raised after the last departure part, and also on every frame in which a plane still in
        /// ARRIVAL has run out of bonusTimer.
        /// </summary>
        public System.Action<Airplane> OnFlyAway;

        /// <summary>
        /// NONE is registered without hooks, so its shared AnyStateUpdate is called here. Every
        /// other update hook calls AnyStateUpdate itself.
        /// </summary>
        void Update()
        {
            stateMachine.Update();
            if (currentState == AirplaneStates.NONE) { AnyStateUpdate(); }
        }

        /// <summary>
        /// When a save restores this as true, a plane saved in MOVING_TO_APRON is sent back to
        /// LANDING from the start.
        /// </summary>
        bool MovingToApronStart;
        /// <summary>
        /// True while the plane is held because its next path or part is engaged. Update then
        /// retries the step every frame through WaitNextPath.
        /// </summary>
        bool waitNextPath;
        [HideInInspector] public float people;
        [HideInInspector] public float peopleMax;
        [HideInInspector] public float baggage;
        [HideInInspector] public float baggageMax;
        [HideInInspector] public float fuel;
        [HideInInspector] public float fuelMax;
        [HideInInspector] public Stand stand;

        /// <summary>
        /// Restore point for the position. It is set where ARRIVAL, CHOOSE_A_STAND and HANDLING
        /// begin, and RestoreStrings moves the plane back to it.
        /// </summary>
        [HideInInspector] public Vector3 pathCoord;

        public GameObject[] Wheels;
        public GameObject Smoke;

        [HideInInspector]public bool isLanding = false; 

        /// <summary>
        /// Index into the apron or take-off-run paths. Stand paths are chosen by stand.pathIn and
        /// stand.pathOut instead.
        /// </summary>
        public int currentPath = 0;
        /// <summary>
        /// Saved in slot 22. On restore it also replaces nextPart, so movement resumes at that
        /// part.
        /// </summary>
        public int currentPart = 0;
        /// <summary>
        /// Set only by RestoreStrings. While it is true, start hooks skip their opening Move call,
        /// and MovingToApron and TakeOffRun do not advance currentPath, so a restored plane carries
        /// on from its saved path instead of starting over. The start hooks clear it.
        /// </summary>
        private bool Loading = false;
        public bool isJet;

        [HideInInspector]public Contract contract;

        /// <summary>
        /// Repeats the step of the current moving state for a held plane. The step either moves on
        /// or sets waitNextPath again. Other states are ignored.
        /// </summary>
        void WaitNextPath()
        {
            if (waitNextPath)
            {
                if (currentState == AirplaneStates.MOVING_TO_APRON) { MovingToApron(); return; }
                if (currentState == AirplaneStates.MOVING_TO_STAND) { MovingToStand();   return; }
                if (currentState == AirplaneStates.MOVING_TO_RUNWAY) { MovingToRunway(); return; }
                if (currentState == AirplaneStates.TAKE_OFF_RUN) { TakeOffRun(); return; }
            }
        }

        Gamelogic.Extensions.StateMachine<AirplaneStates> stateMachine;
        /// <summary>
        /// Registers a hook set per state. ARRIVAL has no stop hook and NONE has no hooks at all,
        /// so DEPARTURE's stop hook is where the departure flight starts.
        /// </summary>
        void InitStateMachine()
        {
            stateMachine = new Gamelogic.Extensions.StateMachine<AirplaneStates>(); 
            stateMachine.AddState(AirplaneStates.ARRIVAL, OnArrivalStart, OnArrivalUpdate);
            stateMachine.AddState(AirplaneStates.LANDING, OnLandingStart, OnLandingUpdate, OnLandingStop);
            stateMachine.AddState(AirplaneStates.MOVING_TO_APRON, OnMovingToApronStart, OnMovingToApronUpdate, OnMovingToApronStop);
            stateMachine.AddState(AirplaneStates.CHOOSE_A_STAND, OnChoseAStandStart, OnChoseAStandUpdate, OnChoseAStandStop);
            stateMachine.AddState(AirplaneStates.MOVING_TO_STAND, OnMovingToStandStart, OnMovingToStandUpdate, OnMovingToStandStop);
            stateMachine.AddState(AirplaneStates.HANDLING, OnHandlingStart, OnHandlingUpdate, OnHandlingStop);
            stateMachine.AddState(AirplaneStates.MOVING_TO_RUNWAY, OnMovingToRunwayStart, OnMovingToRunwayUpdate, OnMovingToRunwayStop);
            stateMachine.AddState(AirplaneStates.TAKE_OFF_RUN, OnTakeOffRunStart, OnTakeOffRunUpdate, OnTakeOffRunStop);
            stateMachine.AddState(AirplaneStates.DEPARTURE, OnDepartureStart, OnDepartureUpdate, OnDepartureStop);
            stateMachine.AddState(AirplaneStates.NONE);
        }


        /// <summary>
        /// Advances in enum order, so the order of AirplaneStates is the flight sequence: e.g.
        /// HANDLING (5) becomes MOVING_TO_RUNWAY (6). The assignment goes through the currentState
        /// setter into the state machine.
        /// </summary>
        public void NextState()
        {
            currentState = (AirplaneStates)((int)currentState+1);
        }

        /// <summary>
        /// Shared per-frame work. It counts bonusTimer down, then drains bonusMoney by a random 10
        /// to 15 per second and clamps it at zero. For example, 60 bonus money at 60 frames per
        /// second loses about 0.17 to 0.25 per frame and is gone in 4 to 6 seconds. The model is
        /// shown only while isViewed is true.
        /// </summary>
        public void AnyStateUpdate()
        {
            if (bonusTimer > 0) { bonusTimer -= Time.deltaTime; }
            else
            { 
                // This fires again on every frame in which the plane is still in ARRIVAL with no
                // timer left.
                if(currentState == AirplaneStates.ARRIVAL) { if (OnFlyAway != null) { OnFlyAway(this); } }
                if (bonusMoney > 0) { bonusMoney -= UnityEngine.Random.Range(10f, 15f) * Time.deltaTime; }
                else { bonusMoney = 0; }
            }
            
            if (isViewed){ OnStatusUpdate(currentState.ToString().Replace('_', ' '), isReadyForNextState); }
            myModel.SetActive(isViewed);
        }

        void Awake()
        {
        }

        /// <summary>
        /// Records the spawn position as the restore point. As with every camera and sound call in
        /// this class, the camera moves only for the selected plane.
        /// </summary>
        void OnArrivalStart()
        {
            pathCoord = transform.position;
            if (AirplaneManager.Instance.currentAirplane == this) { MyCamera.Instance.MoveToRunway(); }
        }

        /// <summary>
        /// The plane is ready to land only while the runway flag on AirplaneManager is clear.
        /// </summary>
        void OnArrivalUpdate()
        {
            if (AirplaneManager.Instance.isRanwayEngaged)
            {
                isReadyForNextState = false;
            }
            else
            {
                isReadyForNextState = true;
            }
            AnyStateUpdate();
        }

        /// <summary>
        /// Takes the runway flag before moving, so waiting ARRIVAL planes stop reporting ready,
        /// then starts landing path 0 at part 0. This hook ignores Loading.
        /// </summary>
        void OnLandingStart()
        {
            if (AirplaneManager.Instance.currentAirplane == this) { SoundManager.Instance.Arrive(); }
            AirplaneManager.Instance.isRanwayEngaged = true;
            isReadyForNextState = false;
            nextPart = PathsManager.Instance.Landing.Move(this, 0, 0);
            Loading = false;
        }

        void OnLandingUpdate()
        {
            isReadyForNextState = false;
            AnyStateUpdate();
        }

        /// <summary>
        /// Frees landing path 0. The runway itself stays taken until the plane reaches apron path
        /// 1.
        /// </summary>
        void OnLandingStop()
        {
            PathsManager.Instance.Landing.paths[0].engaged = false;
        }

        /// <summary>
        /// Starts apron path 0 from part 0 unless the plane is being restored. A restored plane is
        /// moved on by WaitNextPath instead.
        /// </summary>
        void OnMovingToApronStart()
        {
            if (AirplaneManager.Instance.currentAirplane == this) { SoundManager.Instance.EngineOn(isJet); }
            if (!Loading)
            {
                waitNextPath = false;
                nextPart = PathsManager.Instance.MoveToApron.Move(this, 0, 0);
            }
        }

        void OnMovingToApronUpdate()
        {
            isReadyForNextState = false;
            WaitNextPath();
            AnyStateUpdate();
        }

        void OnMovingToApronStop()
        {
        }

        /// <summary>
        /// The plane stops on the last apron path, which is not released until the stand move
        /// begins. RestoreStrings re-engages that path for a plane saved in this state.
        /// </summary>
        void OnChoseAStandStart()
        {
            if (AirplaneManager.Instance.currentAirplane == this) { MyCamera.Instance.MoveToTerminal(); }
            waitNextPath = false;
            pathCoord = transform.position;
            Loading = false;
        }

        void OnChoseAStandUpdate()
        {
            AnyStateUpdate();
        }

        void OnChoseAStandStop()
        {
        }

        /// <summary>
        /// stand must already be set. The first part of stand.pathIn is looked up by name. If it is
        /// free, the last apron path is released and the move starts; otherwise nextPart is set to
        /// 0 so WaitNextPath retries that first part.
        /// </summary>
        void OnMovingToStandStart()
        {
            if (AirplaneManager.Instance.currentAirplane == this) { MyCamera.Instance.FollowCurrent(); }
            waitNextPath = false;
            if (!Loading)
            {
                string partName = PathsManager.Instance.MoveToStand.PartName(stand.pathIn, 0);
                if (!PathsManager.Instance.isEngaged(partName, this))
                {
                    PathsManager.Instance.MoveToApron.paths[PathsManager.Instance.MoveToApron.paths.Length - 1].engaged = false;
                    waitNextPath = false;
                    nextPart = PathsManager.Instance.MoveToStand.Move(this, stand.pathIn, 0);
                }
                else
                {
                    nextPart = 0;
                    waitNextPath = true;
                }
            }
            Loading = false;
        }

        void OnMovingToStandUpdate()
        {
            isReadyForNextState = false;
            WaitNextPath();
            AnyStateUpdate();
        }

        void OnMovingToStandStop()
        {
        }

        /// <summary>
        /// Taxiing is over. The engine sound stops, the position is kept for restore, and the
        /// handling button is set up for the selected plane.
        /// </summary>
        void OnHandlingStart()
        {
            if (AirplaneManager.Instance.currentAirplane == this) { SoundManager.Instance.EngineOff(); }
            waitNextPath = false;
            pathCoord = transform.position;
            if (AirplaneManager.Instance.currentAirplane == this) { AirplaneManager.Instance.SetButton(this); }
            Loading = false;
        }

        /// <summary>
        /// Begins one handling stage, where number indexes the Shop equipment list for that stage.
        /// Assigning the item's airplane runs AirplaneItem's setter, which marks the item engaged,
        /// copies Shop's current stage and hides the shop window. At a stand with a telescopic
        /// gangway, both passenger stages use the gangway instead of a ladder.
        /// </summary>
        public void StartStage(Shop.StagesOfLoading stage, int number)
        {
            currentStage = stage;
            if (currentStage == Shop.StagesOfLoading.DroppedPassengers)
            {
                if (stand.isTelescopicLadder)
                {
                    stand.telescopicLadder.GetComponent<TelescopicGangway>().StartUnloading();
                    return;
                }
                else
                {
                    Shop.Instance.shopParams.AutoLaddersManager.allItems[number].airplane = this;
                    return;
                }                
            }
            // Both baggage stages draw from the same carrier list.
            if (currentStage == Shop.StagesOfLoading.UnloadedBuggage) { Shop.Instance.shopParams.BuggageCarriersManager.allItems[number].airplane = this; return; }
            if (currentStage == Shop.StagesOfLoading.Refueled) { Shop.Instance.shopParams.RefuelersManager.allItems[number].airplane = this; return; }
            if (currentStage == Shop.StagesOfLoading.UploadedBuggage) { Shop.Instance.shopParams.BuggageCarriersManager.allItems[number].airplane = this; return; }
            // Boarding starts only if the terminal can reserve passengers for this plane.
            // Otherwise nothing is assigned, although currentStage has already changed.
            if (currentStage == Shop.StagesOfLoading.UploadedPassengers)
            {
                if (stand.isTelescopicLadder)
                {
                    if (Terminal.Instance.CanReserved(this))
                    {
                        Terminal.Instance.Reserved(this);
                        stand.telescopicLadder.GetComponent<TelescopicGangway>().StartUploading();
                    }
                }
                else
                {
                    if (Terminal.Instance.CanReserved(this))
                    {
                        Terminal.Instance.Reserved(this);
                        Shop.Instance.shopParams.AutoLaddersManager.allItems[number].airplane = this;
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Handling always reports ready. Whether the stages are done is checked by isReady, not
        /// here.
        /// </summary>
        void OnHandlingUpdate()
        {
            isReadyForNextState = true;
            AnyStateUpdate();
        }

        /// <summary>
        /// Queues the plane in AirplaneManager.takeOffRun. OnDepartureStop removes it again.
        /// </summary>
        void OnHandlingStop()
        {
            AirplaneManager.Instance.takeOffRun.Add(this);
        }

        /// <summary>
        /// Leaves the stand along stand.pathOut, addressed through the MoveToStand paths. If the
        /// first part is engaged, nextPart stays 0 and WaitNextPath retries.
        /// </summary>
        void OnMovingToRunwayStart()
        {
            if (AirplaneManager.Instance.currentAirplane == this) { SoundManager.Instance.EngineOn(isJet); }
            if (AirplaneManager.Instance.currentAirplane == this) { MyCamera.Instance.FollowCurrent(); }
            Debug.Log("MOVING_TO_RUNWAY + " + stand.pathOut);
            waitNextPath = false;
            nextPart = 0; 
            string partName = PathsManager.Instance.MoveToStand.PartName(stand.pathOut, nextPart);
            if (!PathsManager.Instance.isEngaged(partName, this))
            {
                nextPart = PathsManager.Instance.MoveToStand.Move(this, stand.pathOut, 0);
            }
            else
            {
                waitNextPath = true;
            }
            Loading = false;
        }

        void OnMovingToRunwayUpdate()
        {
            isReadyForNextState = false;
            WaitNextPath();
            AnyStateUpdate();
        }

        /// <summary>
        /// The stand is freed only once the plane reaches the take-off run.
        /// </summary>
        void OnMovingToRunwayStop()
        {
            stand.engaged = false;
        }

        /// <summary>
        /// Starts take-off-run path 0 unless the plane is being restored.
        /// </summary>
        void OnTakeOffRunStart()
        {
            if (!Loading)
            {
                waitNextPath = false;
                nextPart = PathsManager.Instance.TakeOffRun.Move(this, 0, 0);
            }
            Loading = false;
        }

        void OnTakeOffRunUpdate()
        {
            isReadyForNextState = false;
            WaitNextPath();
            AnyStateUpdate();
        }

        void OnTakeOffRunStop()
        {
        }

        void OnDepartureStart()
        {
            Loading = false;
        }

        /// <summary>
        /// Departure waits for a free runway, just as ARRIVAL does.
        /// </summary>
        void OnDepartureUpdate()
        {
            if (!AirplaneManager.Instance.isRanwayEngaged)
            {
                isReadyForNextState = true;
            }
            else
            {
                isReadyForNextState = false;
            }
            AnyStateUpdate();
        }

        /// <summary>
        /// The departure flight begins when DEPARTURE is left. The plane leaves the takeOffRun
        /// queue, takes the runway, starts departure path 0 and frees the last take-off-run path.
        /// The camera moves whichever plane is selected. From here on, OnPartEnd handles the plane
        /// in state NONE.
        /// </summary>
        void OnDepartureStop()
        {
            isReadyForNextState = false;
            AnyStateUpdate();
            AirplaneManager.Instance.takeOffRun.Remove(this);
            AirplaneManager.Instance.isRanwayEngaged = true; 
            MyCamera.Instance.MoveToRunway();
            nextPart = PathsManager.Instance.Departure.Move(this, 0, 0);
            PathsManager.Instance.TakeOffRun.paths[PathsManager.Instance.TakeOffRun.paths.Length - 1].engaged = false;
        }

        public class AirplaneData
        {
            public AirplaneData(Airplane source)
            {
            }
        }
        public AirplaneData GetFullData()
        {
            AirplaneData result = new AirplaneData(this);

            return result;
        }

        /// <summary>
        /// Continues movement after a part ends, depending on the state. LANDING and NONE chain the
        /// Landing and Departure parts while nextPart is above zero. At zero or below, LANDING
        /// advances to MOVING_TO_APRON, while NONE frees departure path 0 and the runway and raises
        /// OnFlyAway.
        /// </summary>
        public void OnPartEnd()
        {
            if (currentState == AirplaneStates.LANDING) { if (nextPart > 0) { nextPart = PathsManager.Instance.Landing.Move(this, 0, nextPart); } else { NextState(); } return; }
            if (currentState == AirplaneStates.MOVING_TO_APRON) { MovingToApron(); return; }
            if (currentState == AirplaneStates.MOVING_TO_STAND) { MovingToStand(); return; }
            if (currentState == AirplaneStates.MOVING_TO_RUNWAY) { MovingToRunway(); return; }
            if (currentState == AirplaneStates.TAKE_OFF_RUN) { TakeOffRun(); return; }
            if (currentState == AirplaneStates.NONE)
            {
                if (nextPart > 0)
                {
                    nextPart = PathsManager.Instance.Departure.Move(this, 0, nextPart); return;
                }
                else
                {
                    PathsManager.Instance.Departure.paths[0].engaged = false;
                    AirplaneManager.Instance.isRanwayEngaged = false;
                    if (OnFlyAway != null) { OnFlyAway(this); }
                    return;
                }
            }            
        }

        /// <summary>
        /// Steps through the MoveToApron paths. When a path has no parts left and the plane is
        /// neither restoring nor held, currentPath advances. A free path releases the one behind
        /// it; an engaged one holds the plane. Reaching path 1 frees the runway. For example, with
        /// three paths, finishing path 2 makes currentPath 3 and the state advances to
        /// CHOOSE_A_STAND, without releasing the last path.
        /// </summary>
        void MovingToApron()
        {
            if (nextPart <= 0 && !Loading && !waitNextPath)
            {
                nextPart = 0;
                currentPath++;
            }
            Loading = false;
            if (currentPath < PathsManager.Instance.MoveToApron.paths.Length)
            {
                // After a restore currentPath is not -1: only a plane waiting for path 1 or later
                // is stepped back.
                if(currentPath < 0) { currentPath = 0; }
                if (!PathsManager.Instance.MoveToApron.paths[currentPath].engaged)
                {
                    if (currentPath > 0) { PathsManager.Instance.MoveToApron.paths[currentPath - 1].engaged = false; }
                    if (currentPath == 1) { AirplaneManager.Instance.isRanwayEngaged = false; }
                    waitNextPath = false;
                    nextPart = PathsManager.Instance.MoveToApron.Move(this, currentPath, nextPart);
                }
                else
                {
                    waitNextPath = true;
                }
            }
            else
            {
                Loading = false;
                Debug.Log("Next " + this.codename);
                NextState();
            }
        }

        /// <summary>
        /// Walks the parts of stand.pathIn by name. If the next part is free, the part behind it is
        /// released and the move continues; otherwise the plane is held. A negative nextPart ends
        /// the path and advances to HANDLING.
        /// </summary>
        void MovingToStand()
        {
            if (nextPart >= 0)
            {
                string partName = PathsManager.Instance.MoveToStand.PartName(stand.pathIn, nextPart);
                if (!PathsManager.Instance.isEngaged(partName, this))
                {
                    // Moving onto part 1 also frees the last apron path. This covers a plane whose
                    // first stand move began from WaitNextPath.
                    if (nextPart == 1) { PathsManager.Instance.MoveToApron.paths[PathsManager.Instance.MoveToApron.paths.Length - 1].engaged = false; }
                    PathsManager.Instance.Off(PathsManager.Instance.MoveToStand.PartName(stand.pathIn, nextPart - 1));
                    waitNextPath = false;
                    nextPart = PathsManager.Instance.MoveToStand.Move(this, stand.pathIn, nextPart);
                }
                else
                {
                    waitNextPath = true;
                }
            }
            else
            {
                NextState();
            }
        }

        /// <summary>
        /// The same part-by-part walk as MovingToStand, along stand.pathOut. When the path is done,
        /// the state moves on to TAKE_OFF_RUN.
        /// </summary>
        void MovingToRunway()
        {
            Debug.Log("MOVING_TO_RUNWAY + " + stand.pathOut);
            if (nextPart >= 0)
            {
                string partName = PathsManager.Instance.MoveToStand.PartName(stand.pathOut, nextPart);
                if (!PathsManager.Instance.isEngaged(partName, this))
                {
                    PathsManager.Instance.Off(PathsManager.Instance.MoveToStand.PartName(stand.pathOut, nextPart - 1));
                    waitNextPath = false;
                    nextPart = PathsManager.Instance.MoveToStand.Move(this, stand.pathOut, nextPart);
                }
                else
                {
                    waitNextPath = true;
                }
            }
            else
            {
                NextState();
            }
        }

        /// <summary>
        /// Steps through the TakeOffRun paths the same way MovingToApron does. Entering path 1
        /// frees the final part of stand.pathOut: e.g. with a pathOut of 4 parts, part 3 is
        /// released. Past the last path the state becomes DEPARTURE.
        /// </summary>
        void TakeOffRun()
        {
            if (nextPart <= 0 && !Loading && !waitNextPath)
            {
                nextPart = 0;
                currentPath++;
            }
            if (currentPath < PathsManager.Instance.TakeOffRun.paths.Length)
            {
                if (!PathsManager.Instance.TakeOffRun.paths[currentPath].engaged)
                {
                    if (currentPath == 1)
                    {
                        int lastPart = PathsManager.Instance.MoveToStand.paths[stand.pathOut].parts.Length - 1;
                        string partName = PathsManager.Instance.MoveToStand.PartName(stand.pathOut, lastPart);
                        PathsManager.Instance.Off(partName);
                    }
                    if (currentPath > 0) { PathsManager.Instance.TakeOffRun.paths[currentPath - 1].engaged = false; }
                    waitNextPath = false;
                    nextPart = PathsManager.Instance.TakeOffRun.Move(this, currentPath, nextPart);
                }
                else
                {
                    waitNextPath = true;
                }
            }
            else
            {
                NextState();
            }
        }

        /// <summary>
        /// Touchdown effect that acts only during LANDING. It sets isLanding, lets the camera
        /// follow the selected plane and puts a Smoke copy under each wheel, each destroyed after
        /// half a second.
        /// </summary>
        public void Landing()
        {
            if(currentState == AirplaneStates.LANDING)
            {
            isLanding = true;
                if (AirplaneManager.Instance.currentAirplane == this) { MyCamera.Instance.FollowCurrent(); }
                foreach (var item in Wheels)
            {
                Destroy(Instantiate(Smoke, item.transform.position, item.transform.rotation, item.transform), 0.5f);
            }
            }
        }

        /// <summary>
        /// The slot order must match RestoreStrings exactly. The stand is stored as its sibling
        /// index under its parent, or -1 when there is none.
        /// </summary>
        protected override string[] PreservedStrings()
        {
            string[] result = new string[27];
            result[0] = codename;
            result[1] = SampleCoder.Convert.FloatToString(bonusTimer);
            result[2] = SampleCoder.Convert.BoolToString(droppedPassengers);
            result[3] = SampleCoder.Convert.BoolToString(unloadedBuggage);
            result[4] = SampleCoder.Convert.BoolToString(refueled);
            result[5] = SampleCoder.Convert.BoolToString(uploadedBuggage);
            result[6] = SampleCoder.Convert.BoolToString(uploadedPassengers);

            result[7] = SampleCoder.Convert.BoolToString(isReadyForNextState);
            result[8] = SampleCoder.Convert.BoolToString(isViewed);

            result[9] = SampleCoder.Convert.IntToString(nextPart);
            result[10] = SampleCoder.Convert.IntToString(currentPath);
            result[11] = SampleCoder.Convert.BoolToString(MovingToApronStart);
            result[12] = SampleCoder.Convert.BoolToString(waitNextPath);
            result[13] = SampleCoder.Convert.FloatToString(people);
            result[14] = SampleCoder.Convert.FloatToString(peopleMax);
            result[15] = SampleCoder.Convert.FloatToString(baggage);
            result[16] = SampleCoder.Convert.FloatToString(baggageMax);
            result[17] = SampleCoder.Convert.FloatToString(fuel);
            result[18] = SampleCoder.Convert.FloatToString(fuelMax);

            // Restored through AirplaneManager.Stands.GetChild, so stands must stay under that
            // parent in the same order.
            if (stand != null) { result[19] = SampleCoder.Convert.IntToString(stand.transform.parent.GetChildren().IndexOf(stand.transform)); }
            else { result[19] = SampleCoder.Convert.IntToString(-1); }

            result[20] = SampleCoder.Convert.IntToString((int)currentState);
            result[21] = SampleCoder.Convert.VecToString(pathCoord);

            result[22] = SampleCoder.Convert.IntToString(currentPart);

            result[23] = SampleCoder.Convert.QuaternionToString(transform.rotation);
                        
            MeshRenderer comp = gameObject.GetComponent<MeshRenderer>();
            Material[] materials = comp.materials;
            result[24] = SampleCoder.Convert.MaterialsToString(materials);

            result[25] = SampleCoder.Convert.FloatToString(reservedPassengers);
            result[26] = SampleCoder.Convert.FloatToString(bonusMoney);
            return result;
        }
        /// <summary>
        /// Rebuilds the plane from a save. The position comes from pathCoord, and Loading is set so
        /// the restored state's start hook skips its opening move. waitNextPath is then forced so
        /// that WaitNextPath continues the move.
        /// </summary>
        protected override void RestoreStrings(string[] stored)
        {
            codename = stored[0];
            bonusTimer = SampleCoder.Convert.StringToFloat(stored[1]);
            droppedPassengers = SampleCoder.Convert.StringToBool(stored[2]);
            unloadedBuggage = SampleCoder.Convert.StringToBool(stored[3]);
            refueled = SampleCoder.Convert.StringToBool(stored[4]);
            uploadedBuggage = SampleCoder.Convert.StringToBool(stored[5]);
            uploadedPassengers = SampleCoder.Convert.StringToBool(stored[6]);

            isReadyForNextState = SampleCoder.Convert.StringToBool(stored[7]);
            isViewed = SampleCoder.Convert.StringToBool(stored[8]);

            nextPart = SampleCoder.Convert.StringToInt(stored[9]);
            currentPath = SampleCoder.Convert.StringToInt(stored[10]);

            MovingToApronStart = SampleCoder.Convert.StringToBool(stored[11]);
            waitNextPath = SampleCoder.Convert.StringToBool(stored[12]);
            // A plane saved waiting for its next path (waitNextPath) has currentPath already
            // stepped on to that path, while its part and position are still on the previous one,
            // so only then is the index stepped back by one: it reruns that path, and MovingToApron
            // or TakeOffRun steps on when it ends. A moving plane keeps its path, because the
            // forced waitNextPath below blocks their increment. For example, a waiting 2 becomes 1.
            if (waitNextPath) { currentPath--; }
            people = SampleCoder.Convert.StringToFloat(stored[13]);
            peopleMax = SampleCoder.Convert.StringToFloat(stored[14]);
            baggage = SampleCoder.Convert.StringToFloat(stored[15]);
            baggageMax = SampleCoder.Convert.StringToFloat(stored[16]);
            fuel = SampleCoder.Convert.StringToFloat(stored[17]);
            fuelMax = SampleCoder.Convert.StringToFloat(stored[18]);
            int standIndex = SampleCoder.Convert.StringToInt(stored[19]);
            // A restored stand is marked engaged again, since it was taken when the save was made.
            if (standIndex >= 0) { stand = AirplaneManager.Instance.Stands.GetChild(standIndex).GetComponent<Stand>(); stand.engaged = true; }
            else { stand = null; }

            pathCoord = SampleCoder.Convert.StringToVec(stored[21]);

            currentPart = SampleCoder.Convert.StringToInt(stored[22]);
            // The saved nextPart is replaced by currentPart, so movement resumes at the part the
            // plane was on.
            nextPart = currentPart;

            transform.position = pathCoord;
            transform.rotation = SampleCoder.Convert.StringToQuaternion(stored[23]);
            Loading = true;

            // The state is applied after the position and stand are set, because its start hook
            // can read the stand.
            AirplaneStates savedState = (AirplaneStates)SampleCoder.Convert.StringToInt(stored[20]);
            if (savedState == AirplaneStates.CHOOSE_A_STAND) { PathsManager.Instance.MoveToApron.paths[PathsManager.Instance.MoveToApron.paths.Length - 1].engaged = true; }
            else
            {
                // A plane saved just after landing returns to LANDING at path and part 0. ARRIVAL
                // and LANDING also clear Loading, since their start hooks never resume a path.
                if (savedState == AirplaneStates.MOVING_TO_APRON) { if (MovingToApronStart) { savedState = AirplaneStates.LANDING; currentPath = 0; currentPart = 0; Loading = false; } }
                else
                {
                    if (savedState == AirplaneStates.LANDING) { Loading = false; }
                    else { if (savedState == AirplaneStates.ARRIVAL) { Loading = false; } }
                }
            }

            currentState = savedState;
            // Set after the start hook has run, so that hook's own reset of waitNextPath does not
            // undo it.
            waitNextPath = true;

            Color[] colors =  SampleCoder.Convert.StringToColors(stored[24]);
            MeshRenderer comp = gameObject.GetComponent<MeshRenderer>();
            Material[] newmaterials = comp.materials;
            // Material 0 is kept as it is. Each later material is copied and tinted from colors,
            // offset by one: e.g. material 2 takes colors[1]. The same array is applied to the
            // model and to this renderer.
            for (int i = 1; i < comp.materials.Length; i++)
            {
                Material item = newmaterials[i];
                Material tinted = new Material(item);
                tinted.color = colors[i - 1];
                newmaterials[i] = tinted;
            }
            myModel.GetComponent<MeshRenderer>().materials = newmaterials;
            comp.materials = newmaterials;


            reservedPassengers = SampleCoder.Convert.StringToFloat(stored[25]);
            bonusMoney = SampleCoder.Convert.StringToFloat(stored[26]);
        }

        protected override List<PreservableObject>[] PreservedSubjects()
        {
            return null;
        }
        protected override void RestoreSubjects(List<int>[] records)
        {
        }

        /// <summary>
        /// True only when all five handling stages are flagged done. Any missing stage returns
        /// false.
        /// </summary>
        public bool isReady()
        {
            if (!droppedPassengers) { return false; }
            if (!unloadedBuggage) { return false; }
            if (!refueled) { return false; }
            if (!uploadedBuggage) { return false; }
            if (!uploadedPassengers) { return false; }
            return true;
        }
    }
}
