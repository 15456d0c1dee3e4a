using UnityEngine;

public class HelpTimer : MonoBehaviour {

	float time;
	public float EndTime = 5;

	// Use this for initialization
	public void Start () {
		time = EndTime;
	}

	public void EnableOn()
	{
		gameObject.SetActive (true);
		time = EndTime;
	}

	void OnEnable()
	{
		time = EndTime;
	}
	
	// Update is called once per frame
	void Update () {
		// Unscaled time lets the popup hide even while the game is paused.
		time -= Time.unscaledDeltaTime;
		if (time <= 0)
			gameObject.SetActive (false);
	}
	void OnDisable()
	{
		gameObject.SetActive (false);
	}
}
