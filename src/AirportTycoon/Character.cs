/*
 * Moves a character over the NavMesh toward a target given to MoveTo and, once its agent has
 * neither a path nor one pending, removes it with a smoke effect. If the linked gangway is
 * uploading at that moment, a smoke-and-coins effect plays and one person is added to the plane
 * through the gangway.
 */
using UnityEngine;
using UnityEngine.AI;

namespace AirportTycoon
{
    public class Character : MonoBehaviour
    {
        [HideInInspector] public NavMeshAgent agent;
        [HideInInspector] public NavMeshObstacle meshObstacle;
        [HideInInspector] public AutoGangway autoGangway;
        public GameObject Smoke, SmokeAndMonet;
        public float DestroyTimer = 7f;
        private bool isEndPath;
        private void Start()
        {
            agent = GetComponent<NavMeshAgent>();
        }
        private void Update()
        {
            if (agent != null)
            {
                // With no path and none pending the agent has arrived or was never sent, and
                // isEndPath lets EndPath run only once per arrival.
                if (!agent.hasPath && !agent.pathPending)
                {
                    if(!isEndPath)
                        EndPath();
                }
                else
                    isEndPath = false;
            }
        }
        public void MoveTo(Transform target)
        {
            // MoveTo can be called before Start has fetched the agent, so it is looked up here
            // too.
            if (agent == null)
                agent = GetComponent<NavMeshAgent>();
            agent.SetDestination(target.position);
        }
        public void EndPath()
        {
            // autoGangway has to be assigned before the path ends, because it is read here without
            // a null check.
            if (autoGangway.isUploading)
            {
                //выпрыгиваем дым и монеты
                var boom = Instantiate(SmokeAndMonet, transform.position, transform.rotation);
                // The spawned effect lives as long as the prefab's particle system main duration.
                Destroy(boom, SmokeAndMonet.GetComponent<ParticleSystem>().main.duration);
                //добовляем человека в самолет
                autoGangway.AddPeople();
            }
            else
            {
                //выпрыгиваем дым
                var boom = Instantiate(Smoke, transform.position, transform.rotation);
                Destroy(boom, Smoke.GetComponent<ParticleSystem>().main.duration);
            }
            // Unity destroys the object at the end of the frame, so the flag below is still set.
            Destroy(gameObject);
            isEndPath = true;
        }
    }
}
