/*
 * Moves airplanes along named iTween paths. Each Path holds several routes, and each route is a
 * sequence of parts. Move starts one part on a plane, records the plane's place in the route,
 * marks the route engaged and returns the next part index, or -1 after the last part; iTween then
 * calls OnPartEnd on the plane. Semaphore entries reserve a set of named parts for one plane at a
 * time.
 */
using UnityEngine;

namespace AirportTycoon { 
	public class Path : MonoBehaviour {

		public PathPart[] paths;

		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
			
		}

		/// <summary>
		/// A part of -1 is the end marker that Move returns, so it maps to no name.
		/// </summary>
		public string PartName(int path, int part) {
			if (part == -1)
				return null;
			return paths[path].parts[part].name;
		}

		public Vector3 PathCoord(int path, int part) {
			return iTweenPath.GetPath (PartName (path, part))[0];
		}

		public Vector3 EndPath(int path) {
			// Returns the final waypoint of the route's final part.
			return iTweenPath.GetPath (PartName (path, paths[path].parts.Length - 1))[iTweenPath.GetPath (PartName (path, paths[path].parts.Length - 1)).Length - 1];
		}

		public int Move(Airplane plane, int path, int part) {
			paths [path].engaged = true;

			string name = paths[path].parts[part].name;
			float speed = paths[path].parts[part].speed;
			bool orientToPath = paths[path].parts[part].orientToPath;
			bool reversed = paths[path].parts[part].reversed;
			iTween.EaseType easeType = paths[path].parts[part].easeType;


			plane.currentPart = part;
			plane.currentPath = path;
			plane.pathCoord = plane.gameObject.transform.position;

			PathsManager.Instance.On (name, plane);

			// Speed is scaled by the shop's airplane speed at the tower's level; level 1 reads
			// index 0.
			if (!reversed)
				iTween.MoveTo(plane.gameObject, iTween.Hash("path", iTweenPath.GetPath(name), "speed", speed * Shop.Instance.shopParams.SpeedAirplane[Tower.Instance.Level - 1], "oncomplete", "OnPartEnd", "orienttopath", orientToPath, "axis", "y", "easetype", easeType));
			else
				iTween.MoveTo(plane.gameObject, iTween.Hash("path", iTweenPath.GetPathReversed(name), "speed", speed * Shop.Instance.shopParams.SpeedAirplane[Tower.Instance.Level - 1], "oncomplete", "OnPartEnd", "orienttopath", orientToPath, "axis", "y", "easetype", easeType));

			// Example: with 3 parts, part 1 returns 2 and part 2 returns -1.
			if (part + 1 < paths[path].parts.Length)
				return (part + 1);
			else
				return -1;
		}

		void OnTriggerEnter(Collider other) {
			if (other.tag == "Airplane")
				other.GetComponent<Airplane> ().Landing ();
		}
	}

	[System.Serializable]
	public class PathPart {
		[HideInInspector]
		public bool engaged = false;
		public Part[] parts;
	}

	[System.Serializable]
	public class Part {
		public string name;
		public float speed;
		public bool orientToPath;
		public bool reversed;
		public iTween.EaseType easeType = iTween.EaseType.easeOutSine;
	}

	[System.Serializable]
	public class Semaphore {
		public bool engaged = false;
		public Airplane airplane = null;
		public string[] Paths;

		/// <summary>
		/// The plane holding the lock is never blocked by it; any other plane is blocked only while
		/// engaged and only when name is one of Paths.
		/// </summary>
		public bool isEngaged(string name, Airplane plane){
			if (airplane == plane)
				return false;
			
			bool act = false;
			foreach (string n in Paths) {
				if (n == name)
					act = true;
			}
			return (act && engaged);
		}

		public void On(string name, Airplane plane){
			bool act = false;
			foreach (string n in Paths){
				if (n == name)
					act = true;
			}

			if (act) {
				engaged = true;
				airplane = plane;
			}
		}

		/// <summary>
		/// Clears the lock for any listed name, whichever plane holds it.
		/// </summary>
		public void Off(string name){
			bool act = false;
			foreach (string n in Paths){
				if (n == name)
					act = true;
			}

			if (act) {
				engaged = false;
				airplane = null;
			}
		}
	}
}
