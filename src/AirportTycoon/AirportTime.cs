/*
 * Keeps a clock as a single float of seconds and derives the day, hour and minute from it. Each
 * setter splits the time into parts and rebuilds it with one part replaced, keeping the rest,
 * including fractional seconds. Formatting and time of day both use the derived hour.
 */
using UnityEngine;

namespace AirportTycoon
{
	public class AirportTime
	{
		float currentTime;

		public float second {
			get {
				return currentTime;
			}
			set {
				currentTime = value;
			}
		}

		public int day {
			get {
				// There are 86400 seconds per day; for example, 90061 gives day 1, hour 1 and
				// minute 1 with 1 second left over.
				return (int)(currentTime / 86400f);
			}
			set {
				int tempDay = day;
				int tempHour = hour;
				int tempMinute = minute;
				// These are the leftover seconds below one minute, kept so that only the day
				// changes.
				float tempS = currentTime - tempDay * 86400f - tempHour * 3600f - tempMinute * 60;

				currentTime = value * 86400f + tempHour * 3600f + tempMinute * 60 + tempS;
			}
		}

		public int hour {
			get {
				float tempTime = currentTime - day * 86400f;
				return (int)(tempTime / 3600f);
			}
			set {
				int tempDay = day;
				int tempHour = hour;
				int tempMinute = minute;
				float tempS = currentTime - tempDay * 86400f - tempHour * 3600f - tempMinute * 60;

				currentTime = tempDay * 86400f + value * 3600f + tempMinute * 60 + tempS;
			}
		}

		public int minute {
			get {
				float tempTime = currentTime - day * 86400f - hour * 3600f;
				return (int)(tempTime / 60f);
			}
			set {
				int tempDay = day;
				int tempHour = hour;
				int tempMinute = minute;
				float tempS = currentTime - tempDay * 86400f - tempHour * 3600f - tempMinute * 60;

				currentTime = tempDay * 86400f + tempHour * 3600f + value * 60 + tempS;
			}
		}

		public string ToString(bool isAmerican)
		{
			string result = string.Empty;
			if (isAmerican)
			{
				if (hour == 0)
				{
					// Hour 0 (midnight) shows as 12 A.M., and hour 13 falls through to the last
					// branch as 01 P.M.
					result = 12.ToString("00") + ":" + minute.ToString("00") + " A.M.";
				}
				else if (hour < 12)
				{
					result = hour.ToString("00") + ":" + minute.ToString("00") + " A.M.";
				}
				else if (hour == 12)
				{
					result = hour.ToString("00") + ":" + minute.ToString("00") + " P.M.";
				}
				else
				{
					result = (hour - 12).ToString("00") + ":" + minute.ToString("00") + " P.M.";
				}
			}
			else
			{
				result = hour.ToString("00") + ":" + minute.ToString("00");
			}
			return result;
		}

		public TimeOfDay GetTimeOfDay()
		{
			if (hour < 6 || hour >= 23)
				return TimeOfDay.night;
			else if (hour >= 6 && hour < 9)
				return TimeOfDay.morning;
			else if (hour >= 9 && hour < 21)
				return TimeOfDay.day;
			else if (hour >= 20 && hour < 23)
				return TimeOfDay.evening;
			else
				return TimeOfDay.day;
		}

		public bool Equals(AirportTime other)
		{
			// This ignores the day and the seconds, so equal clock times on different days match.
			return other.hour == hour && other.minute == minute;
		}
	}

	[System.Serializable]
	public class TimeFormat
    {
		public int hour;
		public int minute;
		public bool isAmericanSystem = true;
	}
}
