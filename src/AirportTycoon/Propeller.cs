/*
 * Spins a propeller about its local z axis at speed turns per second. It eases to a stop while the
 * parent Airplane is in HANDLING and back to full speed otherwise.
 */
using UnityEngine;
using AirportTycoon;


namespace AirportTycoon { 
	public class Propeller : MonoBehaviour {

		float speed;
		Airplane airplane;
		Vector3 vector;
		private float MaxSpeed = 100;

		void Start () {
			this.airplane = this.GetComponentInParent<Airplane> ();
			this.vector = new Vector3(0, 0, 1);
			this.speed = this.MaxSpeed;
		}

		void Update () {

			if (this.airplane != null) {
				if (this.airplane.currentState != Airplane.AirplaneStates.HANDLING) {
					// Speed changes by a quarter of MaxSpeed per second, so a full spin-up or stop
					// takes about four seconds.
					if (this.speed < this.MaxSpeed)
						this.speed += this.MaxSpeed / 4 * Time.deltaTime;
					else
						this.speed = this.MaxSpeed;
				} else {
					if (this.speed > 0)
						this.speed -= this.MaxSpeed / 4 * Time.deltaTime;
					else
						this.speed = 0;
				}
				transform.Rotate (this.vector, this.speed * 360 * Time.deltaTime);
			} else
			{
				this.airplane = this.GetComponentInParent<Airplane> ();
				transform.Rotate (this.vector, this.MaxSpeed * 360 * Time.deltaTime);
			}
		}
	}
}
