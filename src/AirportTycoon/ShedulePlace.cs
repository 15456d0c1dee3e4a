/*
 * Holds a place number and the schedule hour cell paired with it.
 */
using UnityEngine;

namespace AirportTycoon {
	public class ShedulePlace : MonoBehaviour
	{
		public int numberPlace;
		public SheduleHour hour;
	}
}
