/*
 * Lists times of day for a location; timeOfDayEquals reports whether one is listed.
 */
using UnityEngine;

namespace AirportTycoon { 
	public class Location : MonoBehaviour {

		public TimeOfDay[] timeOfDay;

		public bool timeOfDayEquals(TimeOfDay time) {
			for (int i = 0; i < timeOfDay.Length; i++)
				if (timeOfDay[i] == time)
					return true;
			return false;
		}
	}
}
