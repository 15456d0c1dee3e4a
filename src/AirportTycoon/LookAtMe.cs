/*
 * Turns this object every frame to face opposite the main camera's forward direction.
 */
using UnityEngine;

namespace AirportTycoon { 
	public class LookAtMe : MonoBehaviour {
		void Update () {
			this.gameObject.transform.LookAt (this.gameObject.transform.position - Camera.main.transform.forward);
		}
	}
}
