/*
 * Holds the named flight-phase paths and forwards semaphore queries and commands to every
 * Semaphore in the array.
 */
using UnityEngine;

namespace AirportTycoon
{
public class PathsManager : MonoBehaviour {
	
	static private PathsManager _instance;
	
	public Path Landing;
	public Path MoveToApron;
	public Path MoveToStand;
	public Path TakeOffRun;
	public Path Departure;
	
	/*Светофоры для ожидания самолетов*/
	public Semaphore[] Semaphores;
	
	
	public static PathsManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<PathsManager>();
			}
			return _instance;
		}
	}
	
	private void Start () {

	}

	private void Update () {
	
	}
	
	/*Включен ли указанный светофор?*/
	public bool isEngaged(string name,Airplane plane)
	{
		foreach(Semaphore semaphore in Semaphores)
		{
			// Reports engaged as soon as any semaphore says so, and an empty array yields false.
			if(semaphore.isEngaged(name,plane))
			{
				return true;
			}
		}
		return false;
	}
	
	/*Включить светофор*/
	public void On(string name,Airplane plane)
	{
		foreach(Semaphore semaphore in Semaphores)
		{
			// Unlike isEngaged, there is no early exit: every semaphore in the array receives the
			// name and plane.
			semaphore.On(name,plane);
		}
	}
	
	/*Выключить Светофор*/
	public void Off (string name)
	{
		foreach(Semaphore semaphore in Semaphores)
		{
			semaphore.Off(name);
		}
	}
}
}
