/*
 * Each instance is one offered flight contract. It rolls its terms from the level settings in
 * ContractManager, shows them on an offer card with a hidden, airline-tinted plane preview, and
 * after acceptance can be dragged onto a timetable grid. GetContractView starts a drag copy,
 * DublicateUpdate moves it each frame, and on mouse release PutContractView snaps it to free
 * slots, records arrivalTime and row, and marks the grid points it covers. SheduleUpdate then
 * sends one plane per day at the booked time, and the contract tears itself down once
 * airplaneCount planes have come back. The grid, hovered slot, scroll view and list membership all
 * live on the shared ContractManager, and the preserve overrides at the end rebuild this state
 * from saved strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace AirportTycoon
{
	public class Contract : PreservableObject
	{
		/// <summary>
		/// Index into ContractManager.airlines; only this index is saved, so the airline name and
		/// colours are looked up again on load.
		/// </summary>
		private int airlineNumber;
		/// <summary>
		/// Index into contractLevels; RestoreStrings reads time of day, cargo and requirement
		/// values back from it, so those fields are never saved themselves.
		/// </summary>
		private int level;
		public string airline;
		public string codename;
		public int airplaneType;
		public TimeOfDay[] timeOfDay;
		public Vector2 peopleArriving;
		public Vector2 baggageArriving;
		public Vector2 fuelArriving;
		/// <summary>
		/// Booked length in minutes; NewContract always rounds it down to a multiple of 15.
		/// </summary>
		public int bonusTime;
		public int bonusMoney;
		public int passengerBonus;
		public int bagageBonus;
		/// <summary>
		/// Rounded down to whole hundreds when rolled.
		/// </summary>
		public int fine;
		private GameObject planeObj;
		public int starsLevel;
		public int terminalLevel;
		public int towerLevel;
		/// <summary>
		/// Total planes this contract sends; RemoveAirplane ends the contract when arrivedCount
		/// reaches it.
		/// </summary>
		public int airplaneCount;
		public int arrivedCount;
		/// <summary>
		/// The booked time of day; slot maths uses its second field, one slot per 900 seconds.
		/// </summary>
		public AirportTime arrivalTime = new AirportTime();

		public Color[] airlineColors;
		/// <summary>
		/// Seconds since creation, used by UpdateNotApply to expire offers that are never accepted.
		/// </summary>
		private float liveTime;
		/// <summary>
		/// Timetable row (second index of points) chosen on the last successful drop; saved and
		/// reused on load.
		/// </summary>
		private int row;
		/// <summary>
		/// Countdown before auto-scroll starts; reset to 0.5 whenever the dragged copy moves at
		/// least one unit in a frame.
		/// </summary>
		private float stopTime = 0.5f;

		/// <summary>
		/// Offer card in the contracts list, made only in NewContract.
		/// </summary>
		private ContractView contractView;
		/// <summary>
		/// Accepted card; after placement it is the same object as the timetable block.
		/// </summary>
		private ApplyContractView applyContractView;
		[HideInInspector]
		public ApplyContractView dublicateContractView;
		[HideInInspector]
		public ApplyContractView activeContractView;

		/// <summary>
		/// Offset from the mouse to the grabbed card, so the copy does not jump to centre on the
		/// pointer.
		/// </summary>
		private Vector3 deltaPosition;
		/// <summary>
		/// Holds the copy's position from the previous frame, not the mouse position, despite its
		/// name.
		/// </summary>
		private Vector3 oldMousePosition;

		[HideInInspector]
		public int timeCount;

		/// <summary>
		/// Planes sent for this contract that have not yet been removed; DeleteUpdate waits for it
		/// to be empty.
		/// </summary>
		private List<Airplane> airplanes = new List<Airplane>();
		/// <summary>
		/// Set when today's plane has been sent, cleared as soon as the clock leaves the booked
		/// time.
		/// </summary>
		public bool isArrived;


		/// <summary>
		/// Level must be a valid index into contractLevels, and the level's airplane types are
		/// 1-based type numbers, as the airplaneType - 1 lookups below show.
		/// </summary>
		public void NewContract(int Level)
		{
			level = Level;
			// The integer overload excludes the upper bound, so every airline index can come up.
			airlineNumber = Random.Range(0, ContractManager.Instance.airlines.Length);
			airline = ContractManager.Instance.airlines[airlineNumber].name;
			// The integer range 65 to 90 gives three random uppercase letters A to Z after the
			// fixed prefix.
			codename = "OMR - " +
				((char)Random.Range(65, 91)) +
				((char)Random.Range(65, 91)) +
				((char)Random.Range(65, 91));

			airlineColors = ContractManager.Instance.airlines[airlineNumber].colors;
			airplaneType = ContractManager.Instance.contractLevels[Level].airplaneTypes[Random.Range(0, ContractManager.Instance.contractLevels[Level].airplaneTypes.Length)];
			timeOfDay = ContractManager.Instance.contractLevels[Level].timeOfDay;
			peopleArriving = ContractManager.Instance.contractLevels[Level].peopleArriving;
			baggageArriving = ContractManager.Instance.contractLevels[Level].baggageArriving;
			fuelArriving = ContractManager.Instance.contractLevels[Level].fuelArriving;

			// Truncating toward zero keeps the length a whole number of slots; for example a roll
			// of 50 gives timeCount 3 and bonusTime 45.
			float rolledBonusTime = Random.Range(ContractManager.Instance.contractLevels[Level].bonusTime.x, ContractManager.Instance.contractLevels[Level].bonusTime.y);
			timeCount = (int)(rolledBonusTime / 15);
			bonusTime = timeCount * 15;

			// The float overload includes both ends, and the cast drops the fraction.
			bonusMoney = (int)Random.Range(ContractManager.Instance.contractLevels[Level].bonusMoney.x, ContractManager.Instance.contractLevels[Level].bonusMoney.y);

			// The integer overload excludes its maximum, so the +1 makes y reachable; a range of
			// (2, 5) yields 2, 3, 4 or 5.
			passengerBonus = Random.Range((int)ContractManager.Instance.contractLevels[Level].passengerBonus.x, (int)ContractManager.Instance.contractLevels[Level].passengerBonus.y + 1);
			// Baggage bonus always mirrors the passenger bonus.
			bagageBonus = passengerBonus;

			// Truncates to whole hundreds; a roll of 1234.5 becomes 12 and then 1200.
			fine = (int)(Random.Range(ContractManager.Instance.contractLevels[Level].fine.x, ContractManager.Instance.contractLevels[Level].fine.y) / 100) * 100;

			starsLevel = ContractManager.Instance.contractLevels[Level].starsLevel;
			terminalLevel = ContractManager.Instance.contractLevels[Level].terminalLevel;
			towerLevel = ContractManager.Instance.contractLevels[Level].towerLevel;

			// Same inclusive trick as the passenger bonus, so both ends of airplaneCount can
			// occur.
			airplaneCount = Random.Range((int)ContractManager.Instance.contractLevels[Level].airplaneCount.x, (int)ContractManager.Instance.contractLevels[Level].airplaneCount.y + 1);
			arrivedCount = 0;

			// The offer card goes under the contracts list and points back here so its controls
			// can reach this contract.
			GameObject card = Instantiate(ContractManager.Instance.contractPrefab, ContractManager.Instance.contracts);
			card.SetActive(true);
			contractView = card.GetComponent<ContractView>();
			contractView.airlines.text = airline;
			contractView.codename.text = codename;
			contractView.starsLevel.text = starsLevel.ToString();
			contractView.contract = this;


			// airplaneType is 1-based, so the model list is taken from the entry one lower.
			int planeIndex = Random.Range(0, AirplaneManager.Instance.airplaneTypes[airplaneType - 1].Airplanes.Length);
			planeObj = Instantiate(AirplaneManager.Instance.airplaneTypes[airplaneType - 1].Airplanes[planeIndex], ContractManager.Instance.planePoint.position, ContractManager.Instance.planePoint.rotation, ContractManager.Instance.planePoint);
            // The preview keeps the model but loses its Airplane component.
            Destroy(planeObj.GetComponent<Airplane>());

			// Larger type numbers give a smaller preview. For example, with 4 types, type 1 is
			// scaled by 4 and type 4 by 1.
			float size = AirplaneManager.Instance.airplaneTypes.Length - airplaneType + 1;
			planeObj.transform.localScale = new Vector3(size, size, size);
			// Renderer.materials returns an array of instance materials, so the tinted ones take
			// effect only after the array is assigned back below.
			MeshRenderer rend = planeObj.GetComponent<MeshRenderer>();
			Material[] mat = rend.materials;
			// Material 0 keeps its original look. Each later slot takes the airline colour with
			// the same index, so airlineColors needs at least as many entries as the renderer has
			// materials.
			for(int i = 1; i < rend.materials.Length; i++)
			{
				Color color = airlineColors[i];
				Material oldMat = mat [i];

				Material tinted = new Material (oldMat);
				tinted.color = color;
				mat [i] = tinted;
			}

			// Hidden until Update shows it while this is the current contract.
			planeObj.SetActive(false);
			rend.materials = mat;

		}

		void Update()
		{
			// Only the contract ContractManager marks as current shows its preview, so changing
			// currentContract swaps the visible plane.
			planeObj.SetActive (ContractManager.Instance.currentContract == this);
		}

		/// <summary>
		/// Used for accepted contracts: liveTime keeps growing but nothing expires them, and a drag
		/// in progress keeps following the mouse.
		/// </summary>
		public void UpdateApply()
		{
			liveTime += Time.deltaTime;

			if (dublicateContractView != null) {
				DublicateUpdate ();
			}
		}

		public void UpdateNotApply()
		{
			// Star icon lights when the terminal rating times five, truncated, reaches starsLevel;
			// a rating of 0.7 gives 3, so it meets level 3 but not 4.
			contractView.starOn.SetActive((int)(Terminal.Instance.rating*5) >= starsLevel);

			liveTime += Time.deltaTime;

			// contractLiveTime is in minutes; a value of 5 expires the offer after 300 seconds.
			if(liveTime >= ContractManager.Instance.contractLiveTime*60)
			{
				Destroy();
				Debug.Log(codename + " Delete");
			}
		}

		public void AddAirplane(Airplane airplane)
		{
			airplanes.Add(airplane);
		}

		/// <summary>
		/// Called once per plane leaving this contract; it also bumps a running total kept in
		/// PlayerPrefs under "AirplaneCount".
		/// </summary>
		public void RemoveAirplane(Airplane airplane)
		{
			arrivedCount ++;

			PlayerPrefs.SetInt("AirplaneCount", PlayerPrefs.GetInt("AirplaneCount", 0) + 1);

			airplanes.Remove(airplane);

			// Destroy removes the cards and tells the manager, but the component itself stays
			// until DeleteUpdate finds no planes left.
			if(arrivedCount >= airplaneCount)Destroy();
		}

		/// <summary>
		/// Removes this contract and its preview only once every plane has gone, so planes still
		/// flying can report back through RemoveAirplane.
		/// </summary>
		public void DeleteUpdate()
		{
			if(airplanes.Count == 0)
				Delete();
		}

		public void SheduleUpdate()
		{
			// Re-pointed each frame so the block's controls always reach this contract.
			applyContractView.contract = this;

			// GetComponentsInChildren includes the block's own view as element 0; elements 1 and 2
			// are the side copies, kept one container width off each side so a block running past
			// one end of the grid also shows at the other end.
			ApplyContractView[] views = applyContractView.transform.GetComponentsInChildren<ApplyContractView>();
			if (views.Length > 0) {
				views [1].GetComponent<RectTransform> ().anchoredPosition = -new Vector3 (ContractManager.Instance.container.GetComponent<RectTransform> ().rect.width, 0, 0);
				views [2].GetComponent<RectTransform> ().anchoredPosition = new Vector3 (ContractManager.Instance.container.GetComponent<RectTransform> ().rect.width, 0, 0);
			}

			// Re-centres the block on its booked slots every frame.
			DrawView(applyContractView, arrivalTime);
	
			if (dublicateContractView != null) {
				DublicateUpdate ();
			}

			// Outside the booked minute the arrived flag is cleared, so the plane is sent again
			// when the clock reaches the booked time the next day.
			if(!TimeKeeper.Instance.currentTime.Equals(arrivalTime)) {
				isArrived = false;
				return;
			}

			// isArrived limits this to a single plane per day, even though the time check stays
			// true for the whole booked minute.
			if (!isArrived) {
				AddAirplane(AirplaneManager.Instance.NewPlane(this));
				isArrived = true;
			}
		}

		/// <summary>
		/// Runs each frame while a copy is dragged: it follows the mouse inside the timetable,
		/// scrolls it when held still near an edge, and drops on mouse release.
		/// </summary>
		public void DublicateUpdate()
		{
			Vector3 mousePosition = Input.mousePosition;

			bool isCanMove = true;

			// Outside the rectangle given by sheduleCorners the copy stays where it was but the
			// drag goes on.
			if (mousePosition.x < ContractManager.Instance.sheduleCorners [0].x) {
				isCanMove = false;
			}

			if (mousePosition.x > ContractManager.Instance.sheduleCorners [3].x) {
				isCanMove = false;
			}

			if (mousePosition.y < ContractManager.Instance.sheduleCorners [0].y) {
				isCanMove = false;
			}

			if (mousePosition.y > ContractManager.Instance.sheduleCorners [1].y) {
				isCanMove = false;
			}

			if (isCanMove) {
				dublicateContractView.gameObject.transform.position = mousePosition +deltaPosition;
			} 

			// A copy that moved less than one unit since last frame counts as held still.
			if ((oldMousePosition - dublicateContractView.gameObject.transform.position).magnitude < 1f) {
				stopTime -= Time.deltaTime;
			} else {
				stopTime = 0.5f;
			}

			// After half a second held still, a pointer within 10% of the content's width or
			// height from an edge scrolls by 0.01 per frame, clamped to 0..1, so a full sweep
			// takes about 100 frames.
			if (stopTime <= 0f) {
				if (mousePosition.x < ContractManager.Instance.sheduleContentCorners [0].x + ContractManager.Instance.widthSheduleContent * 0.1f) {
					ContractManager.Instance.sheduleRect.horizontalNormalizedPosition -= 0.01f;
					if (ContractManager.Instance.sheduleRect.horizontalNormalizedPosition < 0f) {
						ContractManager.Instance.sheduleRect.horizontalNormalizedPosition = 0f;
					}
				}

				if (mousePosition.x > ContractManager.Instance.sheduleContentCorners [3].x - ContractManager.Instance.widthSheduleContent * 0.1f) {
					ContractManager.Instance.sheduleRect.horizontalNormalizedPosition += 0.01f;
					if (ContractManager.Instance.sheduleRect.horizontalNormalizedPosition > 1f) {
						ContractManager.Instance.sheduleRect.horizontalNormalizedPosition = 1f;
					}
				}

				// Near the lower edge (corner 0) the view scrolls down; the next check scrolls up
				// near the upper edge (corner 1).
				if (mousePosition.y > ContractManager.Instance.sheduleContentCorners [0].y -ContractManager.Instance.heigthSheduleContent * 0.1f
					&& mousePosition.y < ContractManager.Instance.sheduleContentCorners [0].y + ContractManager.Instance.heigthSheduleContent * 0.1f) {
					ContractManager.Instance.sheduleRect.verticalNormalizedPosition -= 0.01f;
					if (ContractManager.Instance.sheduleRect.verticalNormalizedPosition < 0) {
						ContractManager.Instance.sheduleRect.verticalNormalizedPosition = 0;
					}
				}
					
				if (mousePosition.y > ContractManager.Instance.sheduleContentCorners [1].y -ContractManager.Instance.heigthSheduleContent * 0.1f) {
					ContractManager.Instance.sheduleRect.verticalNormalizedPosition += 0.01f;
					if (ContractManager.Instance.sheduleRect.verticalNormalizedPosition > 1) {
						ContractManager.Instance.sheduleRect.verticalNormalizedPosition = 1;
					}
				}

			}


			// Saved after any move so the next frame's stillness check compares against it.
			oldMousePosition = dublicateContractView.gameObject.transform.position;

			// Dropping is handled here because the copy has raycasts disabled, so the drop is seen
			// only through the mouse button. Let go outside the timetable, and not over the
			// contracts list, the last slot hovered no longer counts and the card goes back.
			if (Input.GetMouseButtonUp (0)) {
				if (!isCanMove && !ContractManager.Instance.isContracts)
					ContractManager.Instance.currentPoint = null;
				PutContractView ();
			}
		}

		/// <summary>
		/// Linear search; an empty timeOfDay array always returns false.
		/// </summary>
		public bool TimeContains(TimeOfDay time)
		{
			for (int i = 0; i < timeOfDay.Length; i++)
			{
				if (time == timeOfDay[i])
					return true;
			}

			return false;
		}

		/// <summary>
		/// Tears down every card and block and reports to ContractManager, but leaves this
		/// component, its plane list and the preview for Delete.
		/// </summary>
		public void Destroy()
		{
			if(contractView != null)
				Destroy(contractView.gameObject);

			if(activeContractView != null)
				Destroy(activeContractView.gameObject);

			if(applyContractView != null)
				Destroy(applyContractView.gameObject);

			if(dublicateContractView != null)
				Destroy(dublicateContractView.gameObject);

			ContractManager.Instance.DeleteContract(this);

			if(applyContractView != null)
				Destroy(applyContractView.gameObject);
			
		}

		/// <summary>
		/// Final removal; both the preview plane and this contract's own GameObject are destroyed.
		/// </summary>
		public void Delete()
		{
			ContractManager.Instance.RemoveContract(this);
			Destroy (planeObj);
			Destroy (gameObject);
		}

		/// <summary>
		/// Creates the accepted card in the applied list; GetContractView later clones it for
		/// dragging.
		/// </summary>
		public void ApplyContract()
		{
			GameObject card = Instantiate(ContractManager.Instance.applyContractPrefab, ContractManager.Instance.applyContractsView);
			card.SetActive(true);
			applyContractView = card.GetComponent<ApplyContractView>();
			applyContractView.contract = this;
		}

		/// <summary>
		/// Starts a drag. Clearing currentPoint means a release with no slot hovered sends the card
		/// back.
		/// </summary>
		public void GetContractView(ApplyContractView master)
		{
			ContractManager.Instance.currentContract = this;
			ContractManager.Instance.currentPoint = null;

			oldMousePosition = Vector3.zero;

			// With no master card the copy is centred on the mouse.
			if (master != null)
				deltaPosition = master.transform.position - Input.mousePosition;
			else
				deltaPosition = Vector3.zero;

			// The copy is a clone of the accepted card, parented under the scroll content so it
			// scrolls with the grid.
			GameObject card = Instantiate(applyContractView.gameObject, ContractManager.Instance.sheduleContent);
			dublicateContractView = card.GetComponent<ApplyContractView> ();

			// Side copies are added only when the card has exactly three children, so a clone that
			// already carries them does not get a second pair.
			if (dublicateContractView.transform.childCount == 3) {
				GameObject leftCopy = Instantiate (ContractManager.Instance.applyContractPrefab, dublicateContractView.transform);
				GameObject rightCopy = Instantiate (ContractManager.Instance.applyContractPrefab, dublicateContractView.transform);
				leftCopy.SetActive (true);
				rightCopy.SetActive (true);

				leftCopy.GetComponent<RectTransform> ().anchorMax = new Vector2 (0.5f, 0.5f);
				leftCopy.GetComponent<RectTransform> ().anchorMin = new Vector2 (0.5f, 0.5f);
				rightCopy.GetComponent<RectTransform> ().anchorMax = new Vector2 (0.5f, 0.5f);
				rightCopy.GetComponent<RectTransform> ().anchorMin = new Vector2 (0.5f, 0.5f);

				leftCopy.GetComponent<RectTransform> ().anchoredPosition = -new Vector3 (ContractManager.Instance.container.GetComponent<RectTransform> ().rect.width, 0, 0);
				rightCopy.GetComponent<RectTransform> ().anchoredPosition = new Vector3 (ContractManager.Instance.container.GetComponent<RectTransform> ().rect.width, 0, 0);
			}

			// Every copy, including the side ones, must point here so clicks on any of them reach
			// this contract.
			ApplyContractView[] views = dublicateContractView.GetComponentsInChildren<ApplyContractView> ();
			foreach (ApplyContractView view in views) {
				view.contract = this;
			}
			// Raycasts are turned off so pointer events reach the slots under the copy, which is
			// how currentPoint gets set.
			dublicateContractView.GetComponent<Image>().raycastTarget = false;

			// The original stays hidden during the drag; each drop path either shows it again or
			// destroys it.
			applyContractView.gameObject.SetActive(false);

			// The scroll view is disabled so dragging does not also scroll it; every drop path
			// turns it back on.
			ContractManager.Instance.sheduleRect.enabled = false;
		}

		public void PutToSchedule()
		{
			PutContractView (arrivalTime);
		}

		/// <summary>
		/// Places a view centred on its booked slots in its row. Each slot is 15
		/// minutes, so second 5400 starts at slot 6.
		/// </summary>
		public void DrawView(ApplyContractView applyContractView,AirportTime airportTime)
		{
			// Truncates to a slot index; a negative second yields a negative start.
			int start = (int)((airportTime.second)/(15*60));
			int end = timeCount + start;

			// With start below zero, the left end is a virtual point start slots before points[0],
			// and the block is centred between it and points[end].
			if (start < 0) {
				applyContractView.transform.position = ContractManager.Instance.points[0, row].transform.position 
					+ new Vector3(ContractManager.Instance.widthShedulePoint, 0, 0) * start +
					(ContractManager.Instance.points[end, row].transform.position
						- (ContractManager.Instance.points[0, row].transform.position + new Vector3(ContractManager.Instance.widthShedulePoint, 0, 0) * start)) / 2;

			} else if (end >= ContractManager.Instance.points.GetLength(0)) {
				// Past the grid end, the right end is a virtual point (end - N) slots beyond the
				// last point, N being the slot count; adding half a slot here makes it match the
				// plain case after the final shift.
				applyContractView.transform.position = ContractManager.Instance.points[start, row].transform.position +
					(ContractManager.Instance.points[ContractManager.Instance.points.GetLength(0) - 1, row].transform.position +
						new Vector3(ContractManager.Instance.widthShedulePoint, 0, 0) *
						(end - ContractManager.Instance.points.GetLength(0)) -
						ContractManager.Instance.points[start, row].transform.position)
					/ 2;
				applyContractView.transform.position += new Vector3(1, 0, 0) * ContractManager.Instance.widthShedulePoint / 2;
			} else {
				applyContractView.transform.position = ContractManager.Instance.points[start, row].transform.position +
					(ContractManager.Instance.points[end, row].transform.position -
						ContractManager.Instance.points[start, row].transform.position)
					/ 2;
			}

			// With points spaced one widthShedulePoint apart, the midpoint of points[start] and
			// points[end] less half a slot is the centre of slots start to end - 1.
			applyContractView.transform.position -= new Vector3(1, 0, 0) * ContractManager.Instance.widthShedulePoint / 2;
		}

		/// <summary>
		/// Places the copy at a given time on the current row without checking that the slots are
		/// free; used when loading and for the first contract.
		/// </summary>
		public void PutContractView(AirportTime airportTime)
		{
			dublicateContractView.transform.SetParent (ContractManager.Instance.container);

			int start = (int)(airportTime.second/(15*60));
			int end = timeCount + start;

			// A negative start covers the first end slots plus the last -start slots of the row.
			if (start < 0) {
				dublicateContractView.transform.position = ContractManager.Instance.points[0, row].transform.position 
					+ new Vector3(ContractManager.Instance.widthShedulePoint, 0, 0) * start +
					(ContractManager.Instance.points[end, row].transform.position
						- (ContractManager.Instance.points[0, row].transform.position + new Vector3(ContractManager.Instance.widthShedulePoint, 0, 0) * start)) / 2;

				for (int i = 0; i < end; i++) {
					ContractManager.Instance.points [i, row].contractView = dublicateContractView;
				}

				for (int i = ContractManager.Instance.points.GetLength (0) + start; i < ContractManager.Instance.points.GetLength (0); i++) {
					ContractManager.Instance.points [i, row].contractView = dublicateContractView;
				}

			} else if (end >= ContractManager.Instance.points.GetLength(0)) {
				dublicateContractView.transform.position = ContractManager.Instance.points[start, row].transform.position +
					(ContractManager.Instance.points[ContractManager.Instance.points.GetLength(0) - 1, row].transform.position
						+ new Vector3(ContractManager.Instance.widthShedulePoint, 0, 0) * (end - ContractManager.Instance.points.GetLength(0))
						- ContractManager.Instance.points[start, row].transform.position) / 2;

				// A block running past the end covers start to N - 1 and then wraps to slots 0
				// through end - N - 1.
				for (int i = start; i < ContractManager.Instance.points.GetLength (0); i++) {
					ContractManager.Instance.points [i, row].contractView = dublicateContractView;
				}

				for (int i = 0; i < end - ContractManager.Instance.points.GetLength (0); i++) {
					ContractManager.Instance.points [i, row].contractView = dublicateContractView;
				}

				dublicateContractView.transform.position += new Vector3 (1, 0, 0) * ContractManager.Instance.widthShedulePoint / 2;

			} else {
				for (int i = start; i < end; i++) {
					ContractManager.Instance.points [i, row].contractView = dublicateContractView;
				}

				dublicateContractView.transform.position = ContractManager.Instance.points [start, row].transform.position +
				(ContractManager.Instance.points [end, row].transform.position -
				ContractManager.Instance.points [start, row].transform.position) / 2;
			}

			dublicateContractView.transform.position -= new Vector3(1, 0, 0) * ContractManager.Instance.widthShedulePoint / 2;

			activeContractView = dublicateContractView;
			activeContractView.GetComponent<Image>().raycastTarget = true;

			dublicateContractView = null;

			// The old card is replaced by the placed copy, which becomes both the active and the
			// applied view. A block built in place (first contract, load) is already both.
			if (applyContractView != activeContractView)
				Destroy(applyContractView.gameObject);

			applyContractView = activeContractView;
			applyContractView.contract = this;

			// The manager moves this contract into its scheduled set.
			ContractManager.Instance.MoveToSchedule(this);

			ContractManager.Instance.sheduleRect.enabled = true;
		}

		/// <summary>
		/// Handles a drop: it finds the slot under the grabbed point, searches nearby for room,
		/// then places the block, returns it to the applied list, or puts the card back.
		/// </summary>
		public void PutContractView()
		{
			if (ContractManager.Instance.currentPoint == null) {
				applyContractView.gameObject.SetActive(true);
				Destroy(dublicateContractView.gameObject);
				ContractManager.Instance.sheduleRect.enabled = true;
				return;
			}

			Vector3 mPos = Input.mousePosition;

			Vector3[] corners = new Vector3[4];
			dublicateContractView.GetComponent<RectTransform>().GetWorldCorners(corners);
			// Distance from the copy's left edge to the pointer, turned into the slot index within
			// the block that was grabbed; with 20-unit slots and the pointer 50 units in,
			// magnitude is 2, so hovering slot 10 tries a block starting at slot 8.
			float deltaX = mPos.x - corners[0].x;

			int magnitude = (int)(deltaX/ContractManager.Instance.widthShedulePoint);

			int start = ContractManager.Instance.currentPoint.i;
			// The row is taken from the hovered slot even when the drop later fails.
			row = ContractManager.Instance.currentPoint.j;

			int offset = 0;
			int fitOffset = 0;
			bool fits = false;
			// Offsets up to 10 slots are tried in each direction. When both directions fit at the
			// same distance, the earlier one wins because the later check overwrites fitOffset.
			while (!fits && offset <= 10) {
				if(CanPut(start - magnitude + offset , start - magnitude + timeCount + offset, row)) {
					fits = true;
					fitOffset = offset;
				}
				
				if(CanPut(start - magnitude - offset , start - magnitude + timeCount - offset, row)) {
					fits = true;
					fitOffset = -offset;

				}

				offset ++;
			}
		


			// isContracts marks a drop over the contracts list, which wins even when the slots
			// fit.
			if (fits && !ContractManager.Instance.isContracts) {
				dublicateContractView.transform.SetParent (ContractManager.Instance.container);

				// The found offset moves the block along the row; the range check that follows
				// decides whether it wraps.
				start = start - magnitude + fitOffset;
				int end = start + timeCount;

				if (start < 0) {
					dublicateContractView.transform.position = ContractManager.Instance.points[0, row].transform.position 
					+ new Vector3(ContractManager.Instance.widthShedulePoint, 0, 0) * start +
					(ContractManager.Instance.points[end, row].transform.position
					- (ContractManager.Instance.points[0, row].transform.position + new Vector3(ContractManager.Instance.widthShedulePoint, 0, 0) * start)) / 2;
						
					for (int i = 0; i < end; i++) {
						ContractManager.Instance.points [i, row].contractView = dublicateContractView;
					}
					// A block starting before the first slot books its time in the last slots of
					// the previous day, so start -2 gives (N - 2) * 900 seconds.
					arrivalTime.second = (ContractManager.Instance.points.GetLength(0) + start)*15*60;
					for (int i = ContractManager.Instance.points.GetLength (0) + start; i < ContractManager.Instance.points.GetLength (0); i++) {
						ContractManager.Instance.points [i, row].contractView = dublicateContractView;
					}

				} else if (end >= ContractManager.Instance.points.GetLength(0)) {
					dublicateContractView.transform.position = ContractManager.Instance.points[start, row].transform.position +
					(ContractManager.Instance.points[ContractManager.Instance.points.GetLength(0) - 1, row].transform.position
					+ new Vector3(ContractManager.Instance.widthShedulePoint, 0, 0) * (end - ContractManager.Instance.points.GetLength(0))
					- ContractManager.Instance.points[start, row].transform.position) / 2;
					
					// A block wrapping past the end still books the time of its first slot.
					arrivalTime.second = start*15*60;

					for (int i = start; i < ContractManager.Instance.points.GetLength (0); i++) {
						ContractManager.Instance.points [i, row].contractView = dublicateContractView;
					}

					for (int i = 0; i < end - ContractManager.Instance.points.GetLength (0); i++) {
						ContractManager.Instance.points [i, row].contractView = dublicateContractView;
					}

					dublicateContractView.transform.position += new Vector3 (1, 0, 0) * ContractManager.Instance.widthShedulePoint / 2;

				} else {
					arrivalTime.second = start*15*60;

					for (int i = start; i < end; i++) {
						ContractManager.Instance.points [i, row].contractView = dublicateContractView;
					}

					dublicateContractView.transform.position = ContractManager.Instance.points [start, row].transform.position +
					(ContractManager.Instance.points [end, row].transform.position -
					ContractManager.Instance.points [start, row].transform.position) / 2;

				}

				dublicateContractView.transform.position -= new Vector3(1, 0, 0) * ContractManager.Instance.widthShedulePoint / 2;
				activeContractView = dublicateContractView;
				activeContractView.GetComponent<Image>().raycastTarget = true;

				dublicateContractView = null;

				// The accepted card is replaced by the placed block, which becomes
				// applyContractView.
				Destroy(applyContractView.gameObject);

				applyContractView = activeContractView;
				applyContractView.contract = this;

				ContractManager.Instance.MoveToSchedule(this);
				
			} else if(ContractManager.Instance.isContracts) {
				// Dropping on the list takes the contract off the timetable: a fresh card goes to
				// the applied list and the drag copy is thrown away.
				GameObject card = Instantiate(ContractManager.Instance.applyContractPrefab, ContractManager.Instance.applyContractsView);
				card.SetActive(true);

				Destroy(applyContractView.gameObject);

				applyContractView = card.GetComponent<ApplyContractView>();
				applyContractView.contract = this;

				Destroy(dublicateContractView.gameObject);

				ContractManager.Instance.MoveToApplyed(this);
			} else {
				// No free room within ten slots: the original card comes back.
				applyContractView.gameObject.SetActive(true);
				Destroy(dublicateContractView.gameObject);
			}

			ContractManager.Instance.sheduleRect.enabled = true;
		}
		
		/// <summary>
		/// Returns true only if every slot the block would cover in the row is free. It uses the
		/// same wrap rules as placement.
		/// </summary>
		private bool CanPut(int start, int end, int row)
		{
			// A negative start is checked as two parts, the head of the row and its tail, matching
			// PutContractView.
			if (start < 0) {
				for (int i = 0; i < end; i++) {
					if(!ContractManager.Instance.points [i, row].isActive())
						return false;
				}

				for (int i = ContractManager.Instance.points.GetLength(0) + start; i < ContractManager.Instance.points.GetLength(0); i++) {
					if(!ContractManager.Instance.points [i, row].isActive())
						return false;
				}

			} else if (end >= ContractManager.Instance.points.GetLength(0)) {
				for (int i = start; i < ContractManager.Instance.points.GetLength (0); i++) {
					if(!ContractManager.Instance.points [i, row].isActive())
						return false;
				}

				for (int i = 0; i < end - ContractManager.Instance.points.GetLength (0); i++) {
					if(!ContractManager.Instance.points [i, row].isActive())
						return false;
				}
			} else {
				for (int i = start; i < end; i++) {
					if (!ContractManager.Instance.points [i, row].isActive())
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Debug text of the rolled terms; baggage bonus and booked time are left out.
		/// </summary>
		public override string ToString ()
		{
			string formatted = "";

			formatted += "AirLine: " + airline + "\n";
			formatted += "Codename: " + codename + "\n";
			formatted += "AirplaneType: " + airplaneType.ToString() + "\n";
			formatted += "TimeOfDay: " + "\n";
			for (int i = 0; i < timeOfDay.Length; i++) {
				formatted += timeOfDay [i] + "\n";
			}
			formatted += "People: " + peopleArriving.ToString() + "\n";
			formatted += "Baggage: " + baggageArriving.ToString() + "\n";
			formatted += "Fuel: " + fuelArriving.ToString() + "\n";
			formatted += "BonusTime: " + bonusTime.ToString() + "\n";
			formatted += "BonusMoney: " + bonusMoney.ToString() + "\n";
			formatted += "PassangerBonus: " + passengerBonus.ToString() + "\n";
			formatted += "Fine: " + fine.ToString() + "\n";
			formatted += "Stars: " + starsLevel.ToString() + "\n";
			formatted += "Terminal: " + terminalLevel.ToString() + "\n";
			formatted += "Tower: " + towerLevel.ToString() + "\n";
			formatted += "Airplane: " + airplaneCount.ToString() + "\n";

			return formatted;
		}

		/// <summary>
		/// Index positions must stay in step with RestoreStrings; level-derived fields and
		/// timeCount are not stored but rebuilt from level and bonusTime.
		/// </summary>
		protected override string[] PreservedStrings ()
		{
			string[] result =  new string[14];
			result [0] = SampleCoder.Convert.IntToString (airlineNumber);
			result [1] = codename;
			result [2] = SampleCoder.Convert.IntToString(airplaneType);
			result [3] = SampleCoder.Convert.IntToString(level);
			result [4] = SampleCoder.Convert.IntToString(bonusTime);
			result [5] = SampleCoder.Convert.IntToString(bonusMoney);
			result [6] = SampleCoder.Convert.IntToString(passengerBonus);
			result [7] = SampleCoder.Convert.IntToString(fine);
			result [8] = SampleCoder.Convert.IntToString(airplaneCount);
			result [9] = SampleCoder.Convert.IntToString(arrivedCount);
			result [10] = SampleCoder.Convert.IntToString(row);
			result [11] = SampleCoder.Convert.FloatToString(arrivalTime.second);
			result [12] = SampleCoder.Convert.BoolToString(isArrived);

			return result;
		}

		/// <summary>
		/// contractView is assigned only in NewContract, so the object must have run NewContract
		/// before this restore.
		/// </summary>
		protected override void RestoreStrings (string[] stored)
		{
			level = SampleCoder.Convert.StringToInt(stored[3]);
			airlineNumber = SampleCoder.Convert.StringToInt(stored[0]);
			airline = ContractManager.Instance.airlines[airlineNumber].name;
			codename = stored[1];
			airlineColors = ContractManager.Instance.airlines[airlineNumber].colors;
			airplaneType = SampleCoder.Convert.StringToInt(stored[2]);
			timeOfDay = ContractManager.Instance.contractLevels[level].timeOfDay;
			peopleArriving = ContractManager.Instance.contractLevels[level].peopleArriving;
			baggageArriving = ContractManager.Instance.contractLevels[level].baggageArriving;
			fuelArriving = ContractManager.Instance.contractLevels[level].fuelArriving;
			bonusTime = SampleCoder.Convert.StringToInt(stored[4]);
			// Rebuilds the slot count the same way NewContract derives it.
			timeCount = bonusTime/15;
			bonusMoney = SampleCoder.Convert.StringToInt(stored[5]);
			passengerBonus = SampleCoder.Convert.StringToInt(stored[6]);
			bagageBonus = passengerBonus;
			fine = SampleCoder.Convert.StringToInt(stored[7]);
			starsLevel = ContractManager.Instance.contractLevels[level].starsLevel;
			terminalLevel = ContractManager.Instance.contractLevels[level].terminalLevel;
			towerLevel = ContractManager.Instance.contractLevels[level].towerLevel;
			airplaneCount = SampleCoder.Convert.StringToInt(stored[8]);
			arrivedCount = SampleCoder.Convert.StringToInt(stored[9]);
			row = SampleCoder.Convert.StringToInt(stored[10]);
			arrivalTime = new AirportTime();
			arrivalTime.second = SampleCoder.Convert.StringToFloat(stored[11]);
			isArrived = SampleCoder.Convert.StringToBool(stored[12]);

			contractView.airlines.text = airline;
			contractView.codename.text = codename;
			contractView.starsLevel.text = starsLevel.ToString();
			contractView.contract = this;

			// The preview model is rolled again, so it can differ from the one shown before
			// saving.
			int planeIndex = Random.Range(0, AirplaneManager.Instance.airplaneTypes[airplaneType - 1].Airplanes.Length);
			planeObj = Instantiate(AirplaneManager.Instance.airplaneTypes[airplaneType - 1].Airplanes[planeIndex], ContractManager.Instance.planePoint.position, ContractManager.Instance.planePoint.rotation, ContractManager.Instance.planePoint);
			Destroy(planeObj.GetComponent<Airplane>());

			float size = AirplaneManager.Instance.airplaneTypes.Length - airplaneType + 1;
			planeObj.transform.localScale = new Vector3(size, size, size);
			MeshRenderer rend = planeObj.GetComponent<MeshRenderer>();
			Material[] mat = rend.materials;
			for(int i = 1; i < mat.Length; i++)
			{
				Color color = airlineColors[i];
				Material oldMat = mat[i];

				Material tinted = new Material(oldMat);
				tinted.color = color;
				mat[i] = tinted;
			}

			planeObj.SetActive(false);
			rend.materials = mat;


			if (applyContractView != null) {
				applyContractView.contract = this;
			}

			// List membership decides the rebuild: applied contracts get a card, scheduled ones a
			// block placed at the saved time and row, and deleted ones lose all their views.
			if (ContractManager.Instance.applyContracts.Contains (this)) {
				ApplyContract ();
			} else if (ContractManager.Instance.sheduleContracts.Contains (this)) {
				Debug.Log ("Load Contract");
				GameObject card = Instantiate (ContractManager.Instance.applyContractPrefab, ContractManager.Instance.container);
				card.SetActive (true);

				applyContractView = card.GetComponent<ApplyContractView> ();
				applyContractView.contract = this;

				if (applyContractView.transform.childCount == 3) {
					GameObject leftCopy = Instantiate (ContractManager.Instance.applyContractPrefab, applyContractView.transform);
					GameObject rightCopy = Instantiate (ContractManager.Instance.applyContractPrefab, applyContractView.transform);
					leftCopy.SetActive (true);
					rightCopy.SetActive (true);

					leftCopy.GetComponent<RectTransform> ().anchorMax = new Vector2 (0.5f, 0.5f);
					leftCopy.GetComponent<RectTransform> ().anchorMin = new Vector2 (0.5f, 0.5f);
					rightCopy.GetComponent<RectTransform> ().anchorMax = new Vector2 (0.5f, 0.5f);
					rightCopy.GetComponent<RectTransform> ().anchorMin = new Vector2 (0.5f, 0.5f);

					leftCopy.GetComponent<RectTransform> ().anchoredPosition = -new Vector3 (ContractManager.Instance.container.GetComponent<RectTransform> ().rect.width, 0, 0);
					rightCopy.GetComponent<RectTransform> ().anchoredPosition = new Vector3 (ContractManager.Instance.container.GetComponent<RectTransform> ().rect.width, 0, 0);
				}

				ApplyContractView[] views = applyContractView.GetComponentsInChildren<ApplyContractView> ();
				foreach (ApplyContractView view in views) {
					view.contract = this;
				}
				applyContractView.GetComponent<Image> ().raycastTarget = true;

				applyContractView.gameObject.SetActive (true);
				// Set as the drag copy so PutToSchedule places this block rather than a clone.
				dublicateContractView = applyContractView;
				PutToSchedule ();
			} else if (ContractManager.Instance.deleteContracts.Contains (this)) {
				if (contractView != null)
					Destroy (contractView.gameObject);

				if (activeContractView != null)
					Destroy (activeContractView.gameObject);

				if (applyContractView != null)
					Destroy (applyContractView.gameObject);

				if (dublicateContractView != null)
					Destroy (dublicateContractView.gameObject);
			}

		}

		/// <summary>
		/// Books 06:00 on the current row, places the block without the free-slot check and sends
		/// the first plane at once; isArrived stops SheduleUpdate sending another while the clock
		/// still matches the booked time.
		/// </summary>
		public void FirstContract()
		{
			Debug.Log("First");

			arrivalTime = new AirportTime ();
			arrivalTime.hour = 6;
			arrivalTime.minute = 0;

			Debug.Log("А");
			GameObject card = Instantiate (ContractManager.Instance.applyContractPrefab, ContractManager.Instance.container);
			card.SetActive (true);

			applyContractView = card.GetComponent<ApplyContractView> ();
			applyContractView.contract = this;

			if (applyContractView.transform.childCount == 3) {
				GameObject leftCopy = Instantiate (ContractManager.Instance.applyContractPrefab, applyContractView.transform);
				GameObject rightCopy = Instantiate (ContractManager.Instance.applyContractPrefab, applyContractView.transform);
				leftCopy.SetActive (true);
				rightCopy.SetActive (true);

				leftCopy.GetComponent<RectTransform> ().anchorMax = new Vector2 (0.5f, 0.5f);
				leftCopy.GetComponent<RectTransform> ().anchorMin = new Vector2 (0.5f, 0.5f);
				rightCopy.GetComponent<RectTransform> ().anchorMax = new Vector2 (0.5f, 0.5f);
				rightCopy.GetComponent<RectTransform> ().anchorMin = new Vector2 (0.5f, 0.5f);

				leftCopy.GetComponent<RectTransform> ().anchoredPosition = -new Vector3 (ContractManager.Instance.container.GetComponent<RectTransform> ().rect.width, 0, 0);
				rightCopy.GetComponent<RectTransform> ().anchoredPosition = new Vector3 (ContractManager.Instance.container.GetComponent<RectTransform> ().rect.width, 0, 0);
			}

			ApplyContractView[] views = applyContractView.GetComponentsInChildren<ApplyContractView> ();
			foreach (ApplyContractView view in views) {
				view.contract = this;
			}
			applyContractView.GetComponent<Image> ().raycastTarget = true;

			applyContractView.gameObject.SetActive (true);
			dublicateContractView = applyContractView;
			PutToSchedule ();

			AddAirplane (AirplaneManager.Instance.NewPlane (this));
			isArrived = true;
			applyContractView.contract = this;
		}

		/// <summary>
		/// The plane list is saved as subject list 0; RestoreSubjects reads it back from
		/// records[0].
		/// </summary>
		protected override System.Collections.Generic.List<PreservableObject>[] PreservedSubjects ()
		{
			return new List<PreservableObject>[]{ airplanes.Select (w => (PreservableObject)w).ToList()};
		}

		protected override void RestoreSubjects (System.Collections.Generic.List<int>[] records)
		{
			// Each saved record becomes a new plane for this contract, which is added to the list
			// and then filled with its saved state.
			foreach (int i in records[0]) {
				Airplane airplane = AirplaneManager.Instance.NewPlane (this);
				AddAirplane (airplane);
				SampleSaveManager.LoadSubject (i, airplane);
			}
		}
	}
}
