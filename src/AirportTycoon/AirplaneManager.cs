/*
 * Spawns airplanes for contracts and drives the shared info panel for whichever plane the player
 * selects. NewPlane builds three objects per plane (the flying instance, a static preview model
 * and a clickable list view), adds the plane to allAirplanes and subscribes PlaneViewUpdate and
 * RemoveAirplane to its events. Clicking a view calls SetPlaneViewOwner, which sets
 * currentAirplane, moves the camera, fills the panel and rebinds the next-state button.
 * RemoveAirplane settles money and rating when a plane flies away and destroys all three objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace AirportTycoon
{	
public class AirplaneManager : PreservableObject
{
	/// <summary>
	/// PlaneViewUpdate treats five or more entries here as a full runway queue and then disables
	/// the next-state button.
	/// </summary>
	[HideInInspector]
	public List<Airplane> takeOffRun = new List<Airplane>();
	public Transform Stands;
	public AirplaneType[] airplaneTypes;
	public PathsManager Paths;

	[HideInInspector]
	public List<Airplane> allAirplanes;
	List<int> allAirplanesType;
	List<int> allIndex;

	[HideInInspector]
	public Airplane currentAirplane;

	

	private static AirplaneManager _instance;

	/// <summary>
	/// Looks the manager up with FindObjectOfType on first access and caches it; yields null if the
	/// scene has none.
	/// </summary>
	public static AirplaneManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<AirplaneManager> ();
			}
			return _instance;
		}
	}

	void Start ()
	{
		LoadAll ();
	}
	void OnDestroy()
	{
	}

	public Airplane NewPlane (Contract contract)
	{
		// contract.airplaneType is 1-based, so type 1 reads airplaneTypes[0]; the integer
		// Random.Range excludes its upper bound, picking one of the type's prefabs.
		int planeIndex = UnityEngine.Random.Range (0, airplaneTypes [contract.airplaneType-1].Airplanes.Length);
		GameObject plane = Instantiate (airplaneTypes [contract.airplaneType-1].Airplanes [planeIndex], Paths.Landing.gameObject.transform.position, Paths.Landing.gameObject.transform.rotation);

		MeshRenderer rend = plane.GetComponent<MeshRenderer> ();
		Material[] mat = rend.materials;
		// Slot 0 keeps the prefab's material; slot i is tinted with airlineColors[i], so the
		// contract needs at least as many colors as the mesh has materials.
		for (int i = 1; i < rend.materials.Length; i++) {
			Color color = contract.airlineColors [i];
			Material m = mat [i];
			Material mClone = new Material (m);
			mClone.color = color;
			mat [i] = mClone;
		}
		rend.materials = mat;

		plane.transform.parent = this.transform;

		Airplane newAirplane = plane.GetComponent<Airplane> ();
		newAirplane.planeType = contract.airplaneType;
		newAirplane.planeIndex = planeIndex;
		newAirplane.peopleMax = airplaneTypes [contract.airplaneType-1].People;
		newAirplane.baggageMax = airplaneTypes [contract.airplaneType-1].Baggage;
		newAirplane.fuelMax = airplaneTypes [contract.airplaneType-1].Fuel;
		// Arriving load is max times a random fraction from the contract's range, truncated:
		// peopleMax 100 with a draw of 0.634 gives 63.
		newAirplane.people = (int)(newAirplane.peopleMax * UnityEngine.Random.Range (contract.peopleArriving.x, contract.peopleArriving.y));
		newAirplane.baggage = (int)(newAirplane.baggageMax * UnityEngine.Random.Range (contract.baggageArriving.x, contract.baggageArriving.y));
		newAirplane.fuel = (int)(newAirplane.fuelMax * UnityEngine.Random.Range (contract.fuelArriving.x, contract.fuelArriving.y));
		newAirplane.codename = contract.codename;
		// Bonus timer and money start at their maximum.
		newAirplane.bonusTimer = newAirplane.bonusTimerMax = contract.bonusTime;
		newAirplane.bonusMoney = newAirplane.bonusMoneyMax = contract.bonusMoney;
		newAirplane.contract = contract;
		newAirplane.currentState = Airplane.AirplaneStates.ARRIVAL;

		//MODEL
		newAirplane.myModel = Instantiate(airplaneTypes [contract.airplaneType-1].Airplanes [planeIndex], ImagePoint.transform.position, ImagePoint.transform.rotation);
		// The preview copy loses its Airplane and Propeller components so it is display only;
		// Destroy takes effect at the end of the frame.
		Destroy (newAirplane.myModel.GetComponent<Airplane> ());
		Propeller[] prop = newAirplane.myModel.GetComponentsInChildren<Propeller>(true);
		foreach (Propeller p in prop)
		{
			Destroy (p);
		}
		MeshRenderer modelRend = newAirplane.myModel.GetComponent<MeshRenderer> ();
		// Reusing the tinted materials keeps the preview in the airline colors.
		modelRend.materials = rend.materials;
		newAirplane.myModel.transform.SetParent (ImagePoint.transform);
		newAirplane.myModel.SetActive (false);
		//VIEW
		newAirplane.myView = Instantiate (planeViewSample, planeViewSample.transform.parent);
		// planeViewSample is a template cloned under its own parent, so each clone must be
		// activated explicitly.
		newAirplane.myView.SetActive (true);
		newAirplane.myView.GetComponent<AirplaneView> ().airplane = newAirplane;
		// Listeners run in the order added: first open the panel with a click sound, then make
		// this plane the selected one.
		newAirplane.myView.GetComponent<Button> ().onClick.AddListener(() =>
		{
			planeInfoPanel.SetActive(true);
			SoundManager.Instance.Click();
		});
		newAirplane.myView.GetComponent<Button> ().onClick.AddListener(() =>
		{
			SetPlaneViewOwner(newAirplane); });


		// Any plane's status change refreshes the panel, and its fly-away triggers settlement and
		// cleanup.
		newAirplane.OnStatusUpdate += PlaneViewUpdate;
		newAirplane.OnFlyAway += RemoveAirplane;
		allAirplanes.Add (newAirplane);


		return newAirplane;
	}
	public void SetButton(Airplane airplane)
	{
		// Mirrors the plane's handling flags into the toggles; the ladder type chooses image 0 or
		// 1 for both passenger toggles.
		droppedPassengers.SetOn (airplane.droppedPassengers);
		droppedPassengers.SetInteractable (true);
		if (airplane.stand.isTelescopicLadder) {
			droppedPassengers.SetImage (0);
			uploadedPassengers.SetImage (0);
		} else {
			droppedPassengers.SetImage (1);
			uploadedPassengers.SetImage (1);
		}
		unloadedBuggage.SetOn (airplane.unloadedBuggage);
		unloadedBuggage.SetInteractable (true);
		refueled.SetOn (airplane.refueled);
		refueled.SetInteractable (true);
		uploadedBuggage.SetOn (airplane.uploadedBuggage);
		uploadedBuggage.SetInteractable (true);
		uploadedPassengers.SetOn (airplane.uploadedPassengers);
		uploadedPassengers.SetInteractable (true);
		// Set again after the loop above: loading baggage only after unloading, boarding only
		// after passengers are dropped.
		uploadedBuggage.SetInteractable (airplane.unloadedBuggage);
		uploadedPassengers.SetInteractable (airplane.droppedPassengers);
	}

	void SetPlaneViewOwner (Airplane airplane)
	{
		currentAirplane = airplane;
		SoundManager.Instance.EngineOn (airplane.isJet);
		// While a landing is already in progress the camera is left where it is.
		if (airplane.currentState == Airplane.AirplaneStates.LANDING) {
			if (!airplane.isLanding)
			{
			MyCamera.Instance.MoveToRunway ();
			}
		}
		else if (airplane.currentState == Airplane.AirplaneStates.ARRIVAL) {
			SoundManager.Instance.EngineOff ();
			MyCamera.Instance.MoveToRunway ();
		}
		else if (airplane.currentState == Airplane.AirplaneStates.CHOOSE_A_STAND) {
			MyCamera.Instance.MoveToTerminal ();
		}
		else if (airplane.currentState == Airplane.AirplaneStates.NONE) {
			MyCamera.Instance.MoveToRunway();
			Debug.Log ("NONE");
		}
		else if (airplane.currentState == Airplane.AirplaneStates.HANDLING) {
			SoundManager.Instance.EngineOff ();
			MyCamera.Instance.FollowCurrent ();
		}
		else {
			MyCamera.Instance.FollowCurrent();
		}

		planeInfoNameText.text = airplane.codename;
		peopleText.text = airplane.people.ToString ("0") + "/" + airplane.peopleMax.ToString ("0");
		baggageText.text = airplane.baggage.ToString ("0") + "/" + airplane.baggageMax.ToString ("0");
		fuelText.text = airplane.fuel.ToString ("0") + "/" + airplane.fuelMax.ToString ("0");

		// Every selection closes the handling window and the shop; the next-state button reopens
		// the window.
		HandlingWindow.SetActive (false);
		Shop.Instance.ShopWindow.SetActive (false);
		if (airplane.currentState == Airplane.AirplaneStates.HANDLING)
		{
			SetButton (airplane);
		}

		// Only the selected plane is flagged as viewed.
		allAirplanes.ForEach (p => { p.isViewed = (p == airplane); });
		// Clearing first leaves the button bound only to the latest selection; the closure
		// captures that airplane.
		planeInfoButtonNextState.onClick.RemoveAllListeners ();
		planeInfoButtonNextState.onClick.AddListener (() =>
		{
			// While handling is unfinished the button toggles the handling window instead of
			// advancing the state.
			if (airplane.currentState == Airplane.AirplaneStates.HANDLING && !airplane.isReady ()) {
				HandlingWindow.SetActive (!HandlingWindow.activeSelf);
			} else {
				airplane.NextState ();
			}
		});
	}

	/// <summary>
	/// Swapped between greenButton and defaultButton to highlight when the next step is available.
	/// </summary>
	public Image ButtonImage;
	public Sprite greenButton;
	public Sprite defaultButton;

	void PlaneViewUpdate (string stateName, bool nextStateAvailable)
	{
		// Text and interactability come from the event's sender, then are overridden by
		// currentAirplane's state, which may be a different plane.
		planeInfoStatusText.text = stateName;
		planeInfoButtonNextState.interactable = nextStateAvailable;
		ButtonImage.sprite = defaultButton;
		if (currentAirplane != null) {
			if (currentAirplane.currentState == Airplane.AirplaneStates.HANDLING) {
				if (currentAirplane.isReady ()) {
					// With five planes queued the status still reads MOVE TO RUNWAY in green, but
					// the button is disabled.
					if (takeOffRun.Count <5) {
						HandlingWindow.SetActive (false);
						planeInfoStatusText.text = "MOVE TO RUNWAY";
						ButtonImage.sprite = greenButton;
					} else {
						planeInfoStatusText.text = "MOVE TO RUNWAY";
						ButtonImage.sprite = greenButton;
						planeInfoButtonNextState.interactable = false;
					}
				} else {
					ButtonImage.sprite = defaultButton;
				}
			}
			else if (currentAirplane.currentState == Airplane.AirplaneStates.LANDING) {
				if (currentAirplane.isLanding) {
					planeInfoStatusText.text = "MOVING TO APRON";
				}
			}
			else if (currentAirplane.currentState == Airplane.AirplaneStates.MOVING_TO_RUNWAY) {
				planeInfoStatusText.text = "MOVE TO RUNWAY";
				planeInfoButtonNextState.interactable = false;
			}
			else if (currentAirplane.currentState == Airplane.AirplaneStates.CHOOSE_A_STAND) {
				planeInfoStatusText.text = "CHOOSE A STAND";
				ButtonImage.sprite = greenButton;
			}
			else if (currentAirplane.currentState == Airplane.AirplaneStates.TAKE_OFF_RUN) {
				planeInfoStatusText.text = "MOVE TO RUNWAY";
				planeInfoButtonNextState.interactable = false;
			}
			else if (currentAirplane.currentState == Airplane.AirplaneStates.DEPARTURE) {
				planeInfoStatusText.text = "TAKE OFF";
			}
			else if (currentAirplane.currentState == Airplane.AirplaneStates.NONE) {
				planeInfoStatusText.text = "TAKE OFF";
				planeInfoButtonNextState.interactable = false;

			}
			else {
				ButtonImage.sprite = defaultButton;
			}
		}
	}

	void RemoveAirplane (Airplane airplane)
	{
		if (airplane == currentAirplane) {
			SoundManager.Instance.EngineOff ();
		}
		// A plane leaving while still in ARRIVAL earns nothing and costs 0.1 rating.
		if (airplane.currentState != Airplane.AirplaneStates.ARRIVAL) {
			// The rating is cut into 0.2 steps, each adding 5% to the payout: rating 0.9 gives
			// 0.9/0.2 = 4.5, truncated to 4, so a 100 bonus pays 120.
			int bonus = (int)(Terminal.Instance.rating / 0.2f);
			airplane.contract.RemoveAirplane (airplane);
			Shop.Instance.money += airplane.bonusMoney * (1 + bonus * 0.05f);
			// Leftover bonus time means the plane finished in time and gains rating; no clamp is
			// applied to the rating here.
			if (airplane.bonusTimer > 0) {
				Terminal.Instance.rating += 0.1f;
				SoundManager.Instance.Win ();
			} else {
				Terminal.Instance.rating -= 0.1f;
				SoundManager.Instance.Lose ();
			}
		} else {
			Terminal.Instance.rating -= 0.1f;
			SoundManager.Instance.Lose ();
		}

		// The info panel closes whichever plane it was showing, and currentAirplane is not
		// cleared.
		allAirplanes.Remove (airplane);
		planeInfoPanel.SetActive (false);
		Destroy (airplane.myModel);
		Destroy (airplane.myView);
		Destroy (airplane.gameObject);
	}

	void SaveAll ()
	{
		var airplanesData = allAirplanes.Select (p => p.GetFullData ()).ToList ();
	}

	void LoadAll ()
	{
		// Called from Start, so planes registered earlier would be dropped.
		allAirplanes = new List<Airplane> ();
	}

	[Header("GUI")]
	public GameObject planeViewSample;
	public GameObject planeInfoPanel;
	public Text planeInfoNameText;
	public Text planeInfoStatusText;
	public Button planeInfoButtonNextState;

	public GameObject ImagePoint;

	public Text peopleText;
	public Text baggageText;
	public Text fuelText;

	[Header("HANDLING")]
	public GameObject HandlingWindow;
	/// <summary>
	/// Toggles mirroring the five handling steps, filled by SetButton.
	/// </summary>
	public AirplaneState droppedPassengers;
	public AirplaneState unloadedBuggage;
	public AirplaneState refueled;
	public AirplaneState uploadedBuggage;
	public AirplaneState uploadedPassengers;

	[HideInInspector]
	public bool isRanwayEngaged;

	//----------------[Pres]---------------//
	protected override string[] PreservedStrings ()
	{
		return null;
	}

	protected override void RestoreStrings (string[] stored)
	{
	}

	protected override List<PreservableObject>[] PreservedSubjects ()
	{
		return null;
	}

	protected override void RestoreSubjects (List<int> [] records)
	{
	}
    private bool StartFrame = true;
}
}
