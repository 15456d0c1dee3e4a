/*
 * Generates, tracks, displays and saves airline contracts. Contracts created here each get a
 * Contract component on a child GameObject of the manager and are filed in the offered, accepted,
 * scheduled or deleted list, besides the master allContracts list. Update drives each stage list
 * every frame with that stage's update method, and the Apply, Move, Delete and Remove methods
 * shift contracts between lists. SetCurrentContract fills the detail panel for one contract and
 * gates Accept on rating, terminal and tower levels. Schedule cell sizes are measured after layout
 * and cached in PlayerPrefs, and on load each saved contract is recreated into the list of its
 * saved group.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;



namespace AirportTycoon
{
	public class ContractManager : PreservableObject
	{
		private static ContractManager _instance;
		public Airline[] airlines;
		public ContractLevel[] contractLevels;
		public float contractLiveTime = 3;
		public GameObject contractPrefab;
		public GameObject applyContractPrefab;

		public Transform contracts;
		public Transform applyContractsView;
		public RectTransform timePoint;
		public GameObject currContract;

		public Contract currentContract;

		public CurentContractView curentContractView;

		public Transform sheduleContent;
		public Transform sheduleView;
		public ScrollRect sheduleRect;
		public Transform container;
		public Color enabledColor;
		public Color disabledColor;
		public Transform planePoint;

		[HideInInspector]
		public float widthSheduleContent;
		[HideInInspector]
		public float heigthSheduleContent;

		[HideInInspector]
		public float widthShedulePoint;
		[HideInInspector]
		public float heigthShedulePoint;

		[HideInInspector]
		public float widthShedulePointCanvas;
		[HideInInspector]
		public float heigthShedulePointCanvas;

		[HideInInspector]
		public ShedulePoint currentPoint;

		[HideInInspector]
		public bool isContracts = false;

		public GameObject scheduleMain;



		//contract database
		public List<Contract> allContracts = new List<Contract>();
		/// <summary>
		/// The stage lists mirror each contract's stage; allContracts holds offered, accepted and
		/// scheduled ones, and DeleteContract takes a contract out of allContracts when moving it
		/// to deleteContracts.
		/// </summary>
		public List<Contract> notApplyContracts = new List<Contract>();
		public List<Contract> applyContracts = new List<Contract>();
		public List<Contract> sheduleContracts = new List<Contract>();
		public List<Contract> deleteContracts = new List<Contract>();


		/// <summary>
		/// Lazily found with FindObjectOfType and cached; while no ContractManager is in the scene
		/// it returns null and searches again on the next call.
		/// </summary>
		public static ContractManager Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<ContractManager> ();
				}
				return _instance;
			}
		}

		[HideInInspector]
		public Vector3[] sheduleCorners = new Vector3[4];
		[HideInInspector]
		public Vector3[] sheduleContentCorners = new Vector3[4];

		[HideInInspector]
		public ShedulePoint[,] points = new ShedulePoint[24 * 4, 7];


		void Start ()
		{
			sheduleContent.GetComponent<RectTransform> ().GetWorldCorners (sheduleCorners);
			sheduleView.GetComponent<RectTransform> ().GetWorldCorners (sheduleContentCorners);
			// GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so corners 0
			// to 3 span the bottom edge (width) and corners 0 to 1 the left edge (height).
			widthSheduleContent = (sheduleContentCorners [0] - sheduleContentCorners [3]).magnitude;
			heigthSheduleContent = (sheduleContentCorners [0] - sheduleContentCorners [1]).magnitude;
			// World-space point sizes are only known after layout, so sizes measured in an earlier
			// session are reused until waitNextFrame measures again; canvas sizes fall back to
			// timePoint's own rect when never stored.
			if (PlayerPrefs.HasKey ("widthShedulePoint")) {
				widthShedulePoint = PlayerPrefs.GetFloat ("widthShedulePoint");
				heigthShedulePoint = PlayerPrefs.GetFloat ("heigthShedulePoint");
			}



			widthShedulePointCanvas = PlayerPrefs.GetFloat ("widthShedulePointCanvas", timePoint.rect.width);
			heigthShedulePointCanvas = PlayerPrefs.GetFloat ("heigthShedulePointCanvas", timePoint.rect.height);
		}

		public void NextFrame()
		{
			StartCoroutine (waitNextFrame ());
		}

		/// <summary>
		/// Measures the timePoint cell in world space at the end of the frame, stores world and
		/// canvas sizes in PlayerPrefs for the next Start, then hides the schedule panel; NextFrame
		/// and LoadContract both start it.
		/// </summary>
		private IEnumerator waitNextFrame()
		{
			yield return new WaitForEndOfFrame ();
			Vector3[] corners = new Vector3[4];
			timePoint.GetWorldCorners (corners);
			widthShedulePoint = (corners [0] - corners [3]).magnitude;
			heigthShedulePoint = (corners [0] - corners [1]).magnitude;

			PlayerPrefs.SetFloat ("widthShedulePoint", widthShedulePoint);
			PlayerPrefs.SetFloat ("heigthShedulePoint", heigthShedulePoint);

			PlayerPrefs.SetFloat ("widthShedulePointCanvas", timePoint.rect.width);
			PlayerPrefs.SetFloat ("heigthShedulePointCanvas", timePoint.rect.height);

			scheduleMain.SetActive(false);
		}



		/// <summary>
		/// Each stage list gets its own per-frame update method, in the order offered, accepted,
		/// scheduled, deleted.
		/// </summary>
		void Update ()
		{
			for (int i = 0; i < notApplyContracts.Count; i++) {
				notApplyContracts [i].UpdateNotApply ();
			}

			for (int i = 0; i < applyContracts.Count; i++) {
				applyContracts [i].UpdateApply ();
			}

			for (int i = 0; i < sheduleContracts.Count; i++) {
				sheduleContracts [i].SheduleUpdate ();
			}

			for (int i = 0; i < deleteContracts.Count; i++) {
				deleteContracts [i].DeleteUpdate ();
			}
		}

		public void ContractEnter()
		{
			isContracts = true;
		}

		public void ContractExit()
		{
			isContracts = false;
		}

		/// <summary>
		/// Picks a difficulty tier from a cumulative probability table chosen by range; for range
		/// 4, val 0.6 falls below 0.75 and gives tier 3, so that table's odds are 5, 5, 15, 50, 15
		/// and 10 percent for tiers 0 to 5. A range above 5 or below 0 uses the last table, and
		/// ranges 0 to 3 give tiers from 0 to at most 3.
		/// </summary>
		private int GetDifficult(int range)
		{
			float val = UnityEngine.Random.value;
			if(range == 0)
			{
				if(val < 0.8f)
					return 0;
				else
					return 1;
			}
			else if(range == 1)
			{
				if(val < 0.5f)
					return 0;
				else
				if(val < 0.85f)
					return 1;
				else
					return 2;
			}
			else if(range == 2)
			{
				if(val < 0.2f)
					return 0;
				else
				if(val < 0.7f)
					return 1;
				else
				if(val < 0.95f)
					return 2;
				else
					return 3;
			}
			else if(range == 3)
			{
				if(val < 0.1f)
					return 0;
				else
				if(val < 0.35f)
					return 1;
				else
				if(val < 0.85f)
					return 2;
				else
					return 3;
			}
			else if(range == 4)
			{
				if(val < 0.05f)
					return 0;
				else
				if(val < 0.1f)
					return 1;
				else
				if(val < 0.25f)
					return 2;
				else
				if(val < 0.75f)
					return 3;
				else
				if(val < 0.9f)
					return 4;
				else
					return 5;
			}
			else if(range == 5)
			{
				if(val < 0.05f)
					return 0;
				else
				if(val < 0.1f)
					return 1;
				else
				if(val < 0.15f)
					return 2;
				else
				if(val < 0.3f)
					return 3;
				else
				if(val < 0.8f)
					return 4;
				else
					return 5;
			}
			else
			{
				if(val < 0.05f)
					return 0;
				else
				if(val < 0.1f)
					return 1;
				else
				if(val < 0.15f)
					return 2;
				else
				if(val < 0.25f)
					return 3;
				else
				if(val < 0.5f)
					return 4;
				else
					return 5;
			}
		}

		/// <summary>
		/// Creates a level 0 contract that goes straight to the schedule list, skipping the offered
		/// and accepted stages, and runs the contract's own first-contract setup only after it is
		/// registered.
		/// </summary>
		public void FirstContract()
		{
			Debug.Log ("FirstGeneration");

			GameObject contractObject = new GameObject ("Contract");
			Contract contract = contractObject.AddComponent<Contract> ();
			contract.NewContract (0);

			contractObject.transform.parent = this.gameObject.transform;
			sheduleContracts.Add (contract);
			allContracts.Add (contract);

			contract.FirstContract ();
		}

		/// <summary>
		/// Creates a random batch of offered contracts; the airplane count from PlayerPrefs selects
		/// the GetDifficult table, and tier d becomes a level from 3d to 3d+2 because Random.Range
		/// with ints excludes its upper bound. Example: 12 airplanes use table 2, val 0.8 gives
		/// tier 2, and the level is 6, 7 or 8.
		/// </summary>
		public void GenerateNewContracts()
		{
			Debug.Log ("Generate");
			for(int i = 0; i < UnityEngine.Random.Range(1, 5) ; i++)
			{

			int count = PlayerPrefs.GetInt ("AirplaneCount", 0);

				int level = 0;
				int difficult = 0;

				if(count < 5)
				{
					difficult = GetDifficult(0);
				}
				else
				if(count < 10)
				{
					difficult = GetDifficult(1);
				}
				else
				if(count < 20)
				{
					difficult = GetDifficult(2);
				}
				else
				if(count < 35)
				{
					difficult = GetDifficult(3);
				}
				else
				if(count < 55)
				{
					difficult = GetDifficult(4);
				}
				else
				if(count < 80)
				{
					difficult = GetDifficult(5);
				}
				else
				{
					difficult = GetDifficult(6);
				}
				Debug.Log("Diff = " + difficult);
				if(difficult == 0)
				{
					level = UnityEngine.Random.Range (0, 3);
				}
				else
				if(difficult == 1)
				{
					level = UnityEngine.Random.Range (3, 6);
				}
				else
				if(difficult == 2)
				{
					level = UnityEngine.Random.Range (6, 9);
				}
				else
				if(difficult == 3)
				{
					level = UnityEngine.Random.Range (9, 12);
				}
				else
				if(difficult == 4)
				{
					level = UnityEngine.Random.Range (12, 15);
				}
				else
				if(difficult == 5)
				{
					level = UnityEngine.Random.Range (15, 18);
				}
				else
				{
					level = UnityEngine.Random.Range (18, 21);
				}

				Debug.Log("New Contracts; Level= "+level);
				GameObject contractObject = new GameObject ("Contract");
				Contract contract = contractObject.AddComponent<Contract> ();
				contract.NewContract (level);

				// New offers are parented under the manager and start in notApplyContracts, so the
				// detail panel shows Accept for them.
				contractObject.transform.parent = this.gameObject.transform;
				notApplyContracts.Add (contract);
				allContracts.Add (contract);
			}
		}

		/// <summary>
		/// Refreshes the panel buttons after the move, since the contract is now accepted: Accept
		/// hides and Decline shows.
		/// </summary>
		public void ApplyCurrentContract()
		{
			ApplyContract (currentContract);
			this.curentContractView.acceptButton.SetActive (notApplyContracts.Contains (currentContract));
			this.curentContractView.declineButton.SetActive (applyContracts.Contains (currentContract)||sheduleContracts.Contains(currentContract));
		}

		/// <summary>
		/// Calls ApplyContract on currentContract and moves the given contract from the offered to
		/// the accepted list; ApplyCurrentContract passes currentContract, so there both refer to
		/// the same object.
		/// </summary>
		public void ApplyContract(Contract contract)
		{
			currentContract.ApplyContract ();
			notApplyContracts.Remove (contract);
			applyContracts.Add (contract);
		}

		/// <summary>
		/// Shows the first contract of allContracts in the detail panel, or hides the panel when
		/// there are none; DeleteContract calls it so the panel does not keep a removed contract.
		/// </summary>
		public void SetFirstContractViev()
		{
			Debug.Log ("ContractViev " + (allContracts.Count > 0 ? allContracts [0] : null));
			if (allContracts.Count > 0)
			{
				Debug.Log ("Active");
				currContract.SetActive (true);
				SetCurrentContract (allContracts [0]);
			}
			else
			{
				Debug.Log ("NotActive");
				currContract.SetActive (false);

			}
		}

		/// <summary>
		/// Adds to the schedule only once even if called repeatedly, and removing from
		/// applyContracts does nothing when the contract was not there.
		/// </summary>
		public void MoveToSchedule(Contract contract)
		{
			if (!sheduleContracts.Contains (contract))
				sheduleContracts.Add (contract);
			applyContracts.Remove (contract);
		}

		/// <summary>
		/// The contract returns to the accepted list only if it was really in the schedule, so a
		/// contract from another stage is left alone.
		/// </summary>
		public void MoveToApplyed(Contract contract)
		{
			if (sheduleContracts.Remove (contract))
				applyContracts.Add (contract);
		}


		/// <summary>
		/// Fills every field of the detail panel from the contract and compares its requirements
		/// against the live terminal and tower.
		/// </summary>
		public void SetCurrentContract(Contract contract)
		{
			currentContract = contract;
			this.curentContractView.airline.text = currentContract.airline;
			this.curentContractView.codename.text = currentContract.codename;
			this.curentContractView.bonusMoney.text = currentContract.bonusMoney.ToString ();
			this.curentContractView.passengerBonus.text =  currentContract.passengerBonus.ToString ();
			this.curentContractView.baggageBonus.text = currentContract.bagageBonus.ToString ();
			this.curentContractView.declinePrice.text = currentContract.fine.ToString ();

			string time = string.Empty;
			string str = string.Empty;

			// timeOfDay must hold at least one entry; slots are joined with commas, so morning and
			// night give Morning, Night, and a value matching none of the four adds an empty part.
			if(currentContract.timeOfDay[0] == TimeOfDay.morning)
			{
				 str = "Morning";
			}
			else
			if(currentContract.timeOfDay[0] == TimeOfDay.day)
			{
				 str = "Afternoon";
			}
			else
			if(currentContract.timeOfDay[0] == TimeOfDay.evening)
			{
				 str = "Evening";
			}
			else
			if(currentContract.timeOfDay[0] == TimeOfDay.night)
			{
				 str = "Night";
			}
			time += str;
			for(int i = 1; i < currentContract.timeOfDay.Length; i++)
			{
				str = string.Empty;
				if(currentContract.timeOfDay[i] == TimeOfDay.morning)
				{
					 str = "Morning";
				}
				else
				if(currentContract.timeOfDay[i] == TimeOfDay.day)
				{
					 str = "Afternoon";
				}
				else
				if(currentContract.timeOfDay[i] == TimeOfDay.evening)
				{
					 str = "Evening";
				}
				else
				if(currentContract.timeOfDay[i] == TimeOfDay.night)
				{
					 str = "Night";
				}
				time += ", "+str;
			}
			this.curentContractView.timeOfDay.text = time;

			// bonusTime is in minutes: 135 gives 2 h 15 m.
			int hours = currentContract.bonusTime / 60;
			int minutes = currentContract.bonusTime - hours * 60;

			this.curentContractView.bonusTime.text = hours.ToString () + " h " + minutes.ToString () + " m";
			// Rating becomes whole stars by truncation, so a rating of 0.78 shows as 3 against the
			// required starsLevel.
			this.curentContractView.starsLevel.text = ((int)(Terminal.Instance.rating * 5)).ToString () + "/" + currentContract.starsLevel.ToString ();
			this.curentContractView.terminalLevel.text = Terminal.Instance.Level.ToString () + "/" + currentContract.terminalLevel.ToString();
			this.curentContractView.towerLevel.text = Tower.Instance.Level.ToString () + "/" + currentContract.towerLevel.ToString();



			// All three indicators start on; any unmet requirement flips its pair to off and
			// clears enable, so Accept is clickable only when rating, terminal and tower all meet
			// the contract.
			bool enable = true;

			this.curentContractView.starsLevelOn.SetActive (true);
			this.curentContractView.starsLevelOff.SetActive (false);
			this.curentContractView.towerLevelOn.SetActive (true);
			this.curentContractView.towerLevelOff.SetActive (false);
			this.curentContractView.terminalLevelOn.SetActive (true);
			this.curentContractView.terminalLevelOff.SetActive (false);


			if ((int)(Terminal.Instance.rating * 5) < currentContract.starsLevel) {
				enable = false;
				this.curentContractView.starsLevelOn.SetActive (false);
				this.curentContractView.starsLevelOff.SetActive (true);
			}


			if (Terminal.Instance.Level < currentContract.terminalLevel) {
				enable = false;
				this.curentContractView.terminalLevelOn.SetActive (false);
				this.curentContractView.terminalLevelOff.SetActive (true);
			}


			if (Tower.Instance.Level < currentContract.towerLevel) {
				enable = false;
				this.curentContractView.towerLevelOn.SetActive (false);
				this.curentContractView.towerLevelOff.SetActive (true);
			}
			this.curentContractView.acceptButton.GetComponent<Button>().interactable = enable;

			// Accept is visible only for offered contracts and Decline only for accepted or
			// scheduled ones.
			curentContractView.acceptButton.SetActive (notApplyContracts.Contains (currentContract));
			curentContractView.declineButton.SetActive (applyContracts.Contains (currentContract)||sheduleContracts.Contains(currentContract));
		}

		public void DeclineCurrentContract()
		{
			// Declining costs the contract's fine; with too little money nothing is charged or
			// destroyed, and the no-money analytics and window are shown instead.
			if (Shop.Instance.money >= currentContract.fine) {
				Shop.Instance.money -= currentContract.fine;
				currentContract.Destroy ();
				this.curentContractView.declineWindow.SetActive (false);
				
			} else {
				AnalyticsWizard.Instance.NoMoney();
				AnalyticsWizard.Instance.GetComponent<AnalyticsWindow>().ApplyWindow(7);
				Shop.Instance.NoMoney.SetActive(true);
			}
		}

		/// <summary>
		/// Unlike RemoveContract, the contract stays in deleteContracts, so it keeps getting
		/// DeleteUpdate each frame and is saved in the fourth group.
		/// </summary>
		public void DeleteContract(Contract contract)
		{
			notApplyContracts.Remove (contract);
			applyContracts.Remove (contract);
			allContracts.Remove (contract);
			sheduleContracts.Remove (contract);
			deleteContracts.Add (contract);
			// The panel must not keep a removed contract live.
			if (contract == currentContract)
				SetFirstContractViev ();

		}

		/// <summary>
		/// Drops the contract from all five lists, so the manager no longer updates or saves it.
		/// </summary>
		public void RemoveContract(Contract contract)
		{
			notApplyContracts.Remove (contract);
			applyContracts.Remove (contract);
			allContracts.Remove (contract);
			sheduleContracts.Remove (contract);
			deleteContracts.Remove (contract);
		}


		/// <summary>
		/// No strings are saved for the manager itself; its state is carried by the contract
		/// subjects.
		/// </summary>
		protected override string[] PreservedStrings() {
			return null;
		}
		protected override void RestoreStrings(string[] stored) {

		}

		/// <summary>
		/// Group order is offered, accepted, scheduled, deleted; RestoreSubjects maps index i back
		/// to the same list through LoadContract, so both must keep this order. allContracts is not
		/// saved and is rebuilt on load.
		/// </summary>
		protected override List<PreservableObject>[] PreservedSubjects() {
			return new List<PreservableObject>[]{notApplyContracts.Select<Contract, PreservableObject>(w=>w).ToList(),applyContracts.Select<Contract, PreservableObject>(w=>w).ToList(),sheduleContracts.Select<Contract, PreservableObject>(w=>w).ToList(),deleteContracts.Select<Contract, PreservableObject>(w=>w).ToList()};
		}

		/// <summary>
		/// Reads the first four groups; for each saved id it creates a contract in group i's list
		/// and passes it with that id to SampleSaveManager.LoadSubject.
		/// </summary>
		protected override void RestoreSubjects(List<int>[] records) {
			for (int i = 0; i < 4; i++) {
				foreach (int id in records[i]) {

					SampleSaveManager.LoadSubject(id, LoadContract(i));
				}
			}		  
		}

		/// <summary>
		/// Builds a level 0 contract under the manager, files it by type (0 offered, 1 accepted, 2
		/// scheduled, 3 deleted; other values reach only allContracts), and restarts the point-size
		/// measurement, which also hides the schedule panel.
		/// </summary>
		private Contract LoadContract(int type)
		{
			GameObject contractObject = new GameObject ("Contract");
			Contract contract = contractObject.AddComponent<Contract> ();
			contract.NewContract (0);

			contractObject.transform.parent = this.gameObject.transform;
			if (type == 0) 
			{
				notApplyContracts.Add (contract);
			} 
			else if (type == 1) 
			{
				applyContracts.Add (contract);
			} 
			else if (type == 2)
			{
				sheduleContracts.Add (contract);
			}
			else if (type == 3)
			{
				deleteContracts.Add (contract);
			}
			allContracts.Add (contract);

			StartCoroutine (waitNextFrame ());
				
			return contract;
		}
	}
}
