/*
 * Drives a service vehicle over the NavMesh to a target object and back to its base point. While
 * it moves, the agent is on and the obstacle off; when it stops, they swap. AutoUpdate runs each
 * frame from a subclass's Update. It repaths when the path is incomplete, calls EndPath once on
 * arrival and calls Moving while under way. Path searches run in a coroutine that retries every
 * frame until a complete path exists. Position, target and state go into string slots 5 to 10
 * after the base class's slots, and are rebuilt on restore.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;
using System.Collections;

namespace AirportTycoon
{
    public class Auto : AirplaneItem
    {
        [HideInInspector]
        public Transform BackPoint;

        public float BaseSpeed = 10f;
        [HideInInspector]
        public NavMeshAgent agent;
        [HideInInspector]
        public NavMeshObstacle meshObstacle;
        public GameObject Target;
        /// <summary>
        /// Lets EndPath run once per arrival; it resets whenever the vehicle is moving or still far
        /// from the target.
        /// </summary>
        private bool isEndPath;
        protected bool isMoveToBase;
        protected Vector3 LoadPosition;

        private Coroutine findPathCoroutine;
        /// <summary>
        /// Seconds left before Moving forces a new path search; starts at 5 and is reset to 5.
        /// </summary>
        private float timer = 5;

        public NavMeshPathStatus pathStatus;
        void Start()
        {
            AutoStart();
        }


        protected void AutoStart()
        {
            agent = GetComponent<NavMeshAgent>();
            meshObstacle = GetComponent<NavMeshObstacle>();
            agent.Warp(transform.position);
        }

        protected override void StartServiced(Airplane airplane)
        {
            base.StartServiced(airplane);
        }

        protected override void EndServiced(Airplane airplane)
        {
            base.EndServiced(airplane);
        }

        protected void AutoUpdate()
        {
            pathStatus = agent.path.status;
            if (Target != null)
                if (pathStatus != NavMeshPathStatus.PathComplete)
                {
                    FindNewPath(Target.transform.position);
                }
            // The agent counts as stopped when it is enabled with no path and none pending, or
            // when its speed is exactly zero.
            if ((agent.enabled && !agent.hasPath && !agent.pathPending) || agent.velocity.magnitude == 0)
            {
                if (Target != null)
                {
                    // Arrival tolerance is twice the stopping distance plus one unit: with a
                    // stopping distance of 2, anything within 5 units counts as arrived.
                    if (Vector3.Distance(gameObject.transform.position, Target.transform.position) <= (agent.stoppingDistance * 2) + 1)
                    {
                        if (!isEndPath)
                        {
                            isEndPath = true;
                            EndPath();
                        }
                    }
                    else
                    {
                        isEndPath = false;
                        MoveToTarget();
                    }
                }
                else
                {
                    // With no target the vehicle parks, obstacle on and agent off. A null
                    // component reference is fetched instead, so that switch waits for a later
                    // frame.
                    if (meshObstacle != null)
                        meshObstacle.enabled = true;
                    else
                        meshObstacle = GetComponent<NavMeshObstacle>();

                    if (agent != null)
                        agent.enabled = false;
                    else
                        agent = GetComponent<NavMeshAgent>();
                }
            }
            else
            {
                Moving();
                isEndPath = false;
            }
        }



        public void FindNewPath(Vector3 target)
        {
            // Only one search runs at a time. A new request stops the running one, so the newest
            // target wins and a target that is never reached holds off no later request.
            if (findPathCoroutine != null)
                StopCoroutine(findPathCoroutine);
            findPathCoroutine = StartCoroutine(FindNewPathCoroutine(target));
        }

        private IEnumerator FindNewPathCoroutine(Vector3 target)
        {
            // CalculatePath can give a partial or invalid path. The loop recomputes once per frame
            // and stays here for as long as the target cannot be reached.
            NavMeshPath path = new NavMeshPath();
            agent.CalculatePath(target, path);
            while (path.status != NavMeshPathStatus.PathComplete)
            {
                agent.CalculatePath(target, path);
                yield return null;
            }

            // Cleared before OnFindPath so a later FindNewPath does not try to stop a search that
            // has already finished.
            findPathCoroutine = null;
            OnFindPath(path);
        }

        /// <summary>
        /// The default hands the complete path to the agent; subclasses can override what happens
        /// with it.
        /// </summary>
        public virtual void OnFindPath(NavMeshPath path)
        {
            agent.SetPath(path);
        }


        protected virtual void Moving()
        {
            // Every five seconds of movement the path is recomputed, so a target that has moved is
            // still followed.
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                timer = 5;
                if (Target != null)
                {
                    FindNewPath(Target.transform.position);
                }
            }
        }


        protected virtual void MoveToBase()
        {
            if (meshObstacle != null)
                meshObstacle.enabled = false;
            else
                meshObstacle = GetComponent<NavMeshObstacle>();

            if (agent != null)
                agent.enabled = true;
            else
                agent = GetComponent<NavMeshAgent>();


            // Returning to base drops the served airplane and marks the vehicle free.
            airplane = null;

            Target = BackPoint.gameObject;
            engaged = false;
            isMoveToBase = true;
            FindNewPath(Target.transform.position);
        }

        protected virtual void MoveToTarget()
        {
            if (meshObstacle != null)
                meshObstacle.enabled = false;
            else
                meshObstacle = GetComponent<NavMeshObstacle>();

            if (agent != null)
                agent.enabled = true;
            else
                agent = GetComponent<NavMeshAgent>();

            FindNewPath(Target.transform.position);
        }

        protected virtual void EndPath()
        {
            if (meshObstacle != null)
                meshObstacle.enabled = true;
            else
                meshObstacle = GetComponent<NavMeshObstacle>();

            if (agent != null)
                agent.enabled = false;
            else
                agent = GetComponent<NavMeshAgent>();
        }

        protected override void SetTarget()
        {
            base.SetTarget();
            isMoveToBase = false;

            if (meshObstacle != null)
                meshObstacle.enabled = false;
            else
                meshObstacle = GetComponent<NavMeshObstacle>();

            if (agent != null)
                agent.enabled = true;
            else
                agent = GetComponent<NavMeshAgent>();
        }



        protected override string[] PreservedStrings()
        {
            string[] s = base.PreservedStrings();
            // Six extra slots, filled at indices 5 to 10. With no target, slots 7 and 8 hold empty
            // strings and slot 10 records that case.
            string[] strings = new string[s.Length + 6];

            for (int i = 0; i < s.Length; i++)
                strings[i] = s[i];

            strings[5] = SampleCoder.Convert.VecToString(transform.position);
            strings[6] = SampleCoder.Convert.QuaternionToString(transform.rotation);

            if (Target != null)
            {
                strings[7] = SampleCoder.Convert.VecToString(Target.transform.position);
                strings[8] = SampleCoder.Convert.QuaternionToString(Target.transform.rotation);
            }
            else
            {
                strings[7] = string.Empty;
                strings[8] = string.Empty;
            }

            strings[9] = SampleCoder.Convert.BoolToString(isMoveToBase);
            strings[10] = SampleCoder.Convert.BoolToString(Target == null);
            return strings;
        }

        protected override List<PreservableObject>[] PreservedSubjects()
        {
            return null;
        }

        protected override void RestoreStrings(string[] stored)
        {
            base.RestoreStrings(stored);
            AutoStart();
            transform.position = SampleCoder.Convert.StringToVec(stored[5]);
            transform.rotation = SampleCoder.Convert.StringToQuaternion(stored[6]);
            // The agent is warped as well as the transform, so the NavMesh agent starts from the
            // restored position.
            agent.Warp(SampleCoder.Convert.StringToVec(stored[5]));
            isMoveToBase = SampleCoder.Convert.StringToBool(stored[9]);
            if (!SampleCoder.Convert.StringToBool(stored[10]))
            {
                // The target object is not saved, so a new empty GameObject is made at the stored
                // pose and used as the target.
                Target = new GameObject("Target");
                LoadPosition = SampleCoder.Convert.StringToVec(stored[7]);
                Target.transform.position = LoadPosition;
                Target.transform.rotation = SampleCoder.Convert.StringToQuaternion(stored[8]);

                // Servicing resumes only when the vehicle was heading to an airplane, not when it
                // was returning to base.
                if (airplane != null && !isMoveToBase)
                    StartServiced(airplane);
                MoveToTarget();
            }
            else
                Target = null;
            // Set to true so that, if the vehicle loads already near its target, EndPath does not
            // fire until it has moved.
            isEndPath = true;
        }

        protected override void RestoreSubjects(List<int>[] records)
        {
        }
    }
}
