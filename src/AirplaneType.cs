/*
 * Serializable per-type airplane settings: loads, bonus values, start time and prefabs.
 */
using UnityEngine;

[System.Serializable]
public class AirplaneType
{
	public int People;
	public int Baggage;
	public int Fuel;
	public float bonusTime;
	public float bonusMoney;
	public float startTime;
	public GameObject[] Airplanes;
}
