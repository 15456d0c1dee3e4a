/*
 * Drives the game clock and a periodic autosave, and keeps per-frequency arrival times across
 * saves. Update skips its first frame, then counts elapsed time and calls
 * SampleSaveManager.SaveAll every 180 seconds; arrival times start from each frequency's
 * firstSpawn and are saved as strings with the clock.
 */
using UnityEngine;
using AirportTycoon;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace AirportTycoon
{
	public class DebugAirportGameController : PreservableObject
	{
		static DebugAirportGameController _instance;
		public static DebugAirportGameController Instance
		{
			get
			{
				if(_instance==null)
				{
					_instance = FindObjectOfType<DebugAirportGameController>();
				}
				return _instance;
			}
		}
	public AirplaneFrequency[] frequency;
	float saveTime = 3 * 60;

	[HideInInspector]
	public float time;
	private float[] arrivalTimes;
	public static Action<int> OnArrivalTime;
	public bool first = true;
	

	/// <summary>
	/// Raises OnArrivalTime at once with a random count from 1 to 4, if anything subscribed.
	/// </summary>
	public void DebugArriveNow()
	{
			int num = UnityEngine.Random.Range(1, 5);
		if(OnArrivalTime!=null)
			OnArrivalTime(num);
	}

	void Start () {
		arrivalTimes = new float[frequency.Length];
		for(int i = 0; i < arrivalTimes.Length; i++)
		{
			arrivalTimes[i] = frequency[i].firstSpawn;
		}
	}
	void Update () {
	if(first)
	{
			first = false;
			return;
	}
		saveTime -= Time.deltaTime;
		if(saveTime < 0)
		{
			saveTime = 3 * 60;
			SampleSaveManager.Instance.SaveAll ();
		}
		time += Time.deltaTime;

	}

	protected override string[] PreservedStrings() {
		string[] ret = new string[2];
		List<float> times = new List<float>();
		for(int i = 0; i < arrivalTimes.Length; i++)
		{
			times.Add(arrivalTimes[i]);
		}
		ret[0] = SampleCoder.Convert.ListFloatToString(times);
		ret[1] = SampleCoder.Convert.FloatToString(time);

		return ret;
	}
	/// <summary>
	/// Order matches PreservedStrings: index 0 holds the arrival list, index 1 the clock.
	/// </summary>
	protected override void RestoreStrings(string[] stored) {
		arrivalTimes = SampleCoder.Convert.StringToListFloat(stored[0]).ToArray();
		time = SampleCoder.Convert.StringToFloat(stored[1]);

	}
	protected override List<PreservableObject>[] PreservedSubjects() {
		return null;
	}
	protected override void RestoreSubjects(List<int>[] records) {
		
	}
}
}
