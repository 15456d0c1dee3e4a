/*
 * Drives a baggage tug and its towed trailer between an airplane, the terminal's baggage ladder
 * and its base, moving baggage at a per-second rate. In the unloading stage it drives to the
 * plane, drains the plane's baggage into its own, empties it at the ladder and returns to base. In
 * the uploading stage it first fills up at the ladder, then drives to the plane and fills the
 * plane before returning to base. Flags set before each trip are read by EndPath on arrival to
 * choose the next phase, and Update advances whichever phase is active each frame. While moving,
 * the trailer follows TrailerPoint with its own NavMeshAgent; when parked, it becomes a
 * NavMeshObstacle.
 */
namespace AirportTycoon
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.AI;

	public class BaggageCarrier : Auto
	{
		public GameObject[] trailerPrefabs;
		/// <summary>
		/// Spawned at runtime from a random prefab. Child 1 is the loaded look and child 0 the
		/// empty look, and every switch shows one and hides the other.
		/// </summary>
		GameObject Trailer;
		public Transform TrailerPoint;
		/// <summary>
		/// These are toggled as a pair: the agent is enabled and the obstacle disabled while
		/// driving, and the reverse once EndPath runs.
		/// </summary>
		NavMeshAgent trailerAgent;
		NavMeshObstacle trailerObstacle;
		public GameObject Smoke, SmokeAndMoney;

		/// <summary>
		/// Ladder flags mark the ladder phase, where only this carrier's own baggage changes and
		/// the plane's count is untouched.
		/// </summary>
		bool isUploadingLadder, isUnloadingLadder;

		/// <summary>
		/// Baggage on this trailer: it rises while draining the plane or filling at the ladder, and
		/// falls while emptying at the ladder or filling the plane.
		/// </summary>
		public float baggage;
		/// <summary>
		/// Trip flags set just before MoveToLadder; EndPath turns them into the matching ladder
		/// phase and clears them.
		/// </summary>
		public bool isMoveToUnloading, isMoveToUploading;
		/// <summary>
		/// Integer part of the watched baggage value when the last effect fired, so one burst fires
		/// per whole unit crossed.
		/// </summary>
		private int last;

		// Use this for initialization
		void Start()
		{
			if (Trailer == null)
			{
				// Start and RestoreStrings both guard on null, so only one trailer is ever
				// spawned.
				Trailer = Instantiate(trailerPrefabs[Random.Range(0, trailerPrefabs.Length)], TrailerPoint.transform.position, TrailerPoint.transform.rotation);
			}

			AutoStart();

			trailerAgent = Trailer.GetComponent<NavMeshAgent>();
			trailerObstacle = Trailer.GetComponent<NavMeshObstacle>();
		}

		// Update is called once per frame
		void Update()
		{
			// While this carrier's plane is the selected one, the two toggles mirror the plane's
			// unloaded and uploaded flags each frame.
			if (airplane == AirplaneManager.Instance.currentAirplane && airplane != null)
			{
				AirplaneManager.Instance.unloadedBuggage.SetOn(airplane.unloadedBuggage);
				AirplaneManager.Instance.unloadedBuggage.SetInteractable(true);
				AirplaneManager.Instance.uploadedBuggage.SetOn(airplane.uploadedBuggage);
				AirplaneManager.Instance.uploadedBuggage.SetInteractable(true);

				// This overrides the line two above, so the upload toggle is usable only once
				// unloading is recorded.
				AirplaneManager.Instance.uploadedBuggage.SetInteractable(airplane.unloadedBuggage);
			}

			AutoUpdate();

			// The trailer's agent chases TrailerPoint every frame, making it trail the tug while
			// driving.
			if (trailerAgent.enabled)
			{
				trailerAgent.SetDestination(TrailerPoint.position);
			}

			if (isUnloading)
			{
				// Rates are per second, indexed by Level - 1 so Level 1 uses the first entry; at
				// rate 3 and 60 fps, about 0.05 moves per frame.
				airplane.baggage -= Shop.Instance.shopParams.BuggageCarriersUploadingSpeeds[Level - 1] * Time.deltaTime;
				baggage += Shop.Instance.shopParams.BuggageCarriersUploadingSpeeds[Level - 1] * Time.deltaTime;

				// For example, the plane dropping from 10.02 to 9.98 changes (int) from 10 to 9
				// and spawns one puff.
				if (last != (int)airplane.baggage)
				{
					last = (int)airplane.baggage;
					// Integer Random.Range excludes its maximum, so x is -2..1 and z is -1..0.
					var pos = new Vector3(Random.Range(-2, 2), 0, Random.Range(-1, 1));

					Destroy(Instantiate(Smoke, Trailer.transform.position + pos, Trailer.transform.rotation), Smoke.GetComponent<ParticleSystem>().main.duration);
				}

				// Clamp to exactly zero before ending, so the overshoot of the last frame is
				// discarded.
				if (airplane.baggage <= 0)
				{
					airplane.baggage = 0;
					isUnloading = false;

					OnUnloadingEnd();
				}

				ParamUpdate();

				// This runs after the sync block above in the same frame, so the unload toggle
				// stays disabled for the whole transfer.
				if (airplane == AirplaneManager.Instance.currentAirplane)
				{
					AirplaneManager.Instance.unloadedBuggage.SetInteractable(false);
				}
			}
			else if (isUploading)
			{
				airplane.baggage += Shop.Instance.shopParams.BuggageCarriersUploadingSpeeds[Level - 1] * Time.deltaTime;
				baggage -= Shop.Instance.shopParams.BuggageCarriersUploadingSpeeds[Level - 1] * Time.deltaTime;

				if (last != (int)airplane.baggage)
				{
					last = (int)airplane.baggage;
					var pos = new Vector3(Random.Range(-2, 2), 1, Random.Range(-1, 1));
					// For example, a rating of 0.9 gives 4 stars, so each whole unit loaded pays 1
					// + 4 × 0.05 = 1.2.
					var stars = (int)(Terminal.Instance.rating / 0.2f);
					Shop.Instance.money += 1 + stars * 0.05f;
					// The money effect is given the Smoke prefab's duration as its lifetime.
					Destroy(Instantiate(SmokeAndMoney, Trailer.transform.position + pos, Trailer.transform.rotation), Smoke.GetComponent<ParticleSystem>().main.duration);
				}

				if (airplane.baggage >= airplane.baggageMax)
				{
					airplane.baggage = airplane.baggageMax;
					isUploading = false;

					OnUploadingEnd();
				}

				ParamUpdate();

				if (airplane == AirplaneManager.Instance.currentAirplane)
				{
					AirplaneManager.Instance.uploadedBuggage.SetInteractable(false);
				}
			}
			else
			{
				// Ladder phases change only this carrier's baggage; the plane's count is
				// untouched.
				if (isUnloadingLadder)
				{
					baggage -= Shop.Instance.shopParams.BuggageCarriersUploadingSpeeds[Level - 1] * Time.deltaTime;

					if (last != (int)baggage)
					{
						last = (int)baggage;
						var pos = new Vector3(Random.Range(-2, 2), 1, Random.Range(-1, 1));

						Destroy(Instantiate(Smoke, Trailer.transform.position + pos, Trailer.transform.rotation), Smoke.GetComponent<ParticleSystem>().main.duration);
					}

					if (baggage <= 0)
					{
						baggage = 0;
						isUnloadingLadder = false;
						OnUnloadingLadderEnd();
					}
				}
				else
				{
					if (isUploadingLadder)
					{
						baggage += Shop.Instance.shopParams.BuggageCarriersUploadingSpeeds[Level - 1] * Time.deltaTime;

						if (last != (int)baggage)
						{
							last = (int)baggage;
							var pos = new Vector3(Random.Range(-2, 2), 1, Random.Range(-1, 1));

							Destroy(Instantiate(Smoke, Trailer.transform.position + pos, Trailer.transform.rotation), Smoke.GetComponent<ParticleSystem>().main.duration);
						}

						// The carrier fills to the plane's capacity, which is the amount the plane
						// will later take.
						if (baggage >= airplane.baggageMax)
						{
							baggage = airplane.baggageMax;
							isUploadingLadder = false;
							OnUploadingLadderEnd();
						}

						if (airplane == AirplaneManager.Instance.currentAirplane)
						{
							AirplaneManager.Instance.uploadedBuggage.SetInteractable(false);
						}
					}
				}
			}
		}

		protected override void StartServiced(Airplane airplane)
		{
			base.StartServiced(airplane);

			// This flag stays set on the plane's view from the start until the end of service.
			airplane.myView.GetComponent<AirplaneView>().isBagageService = true;
		}

		protected override void EndServiced(Airplane airplane)
		{
			base.EndServiced(airplane);

			airplane.myView.GetComponent<AirplaneView>().isBagageService = false;
		}

		protected override void Moving()
		{
			base.Moving();

			// The toggles are locked while the tug heads to the plane; trips to base and to the
			// ladder for unloading are exempt.
			if (airplane != null && airplane == AirplaneManager.Instance.currentAirplane && !isMoveToBase && !isMoveToUnloading)
			{
				AirplaneManager.Instance.unloadedBuggage.SetInteractable(false);
				AirplaneManager.Instance.uploadedBuggage.SetInteractable(false);
			}
		}

		public override void StartUnloading()
		{
			base.StartUnloading();

			// Switch the trailer to its loaded look as unloading begins.
			Trailer.transform.GetChild(0).gameObject.SetActive(false);
			Trailer.transform.GetChild(1).gameObject.SetActive(true);
		}

		/// <summary>
		/// Callers must set isMoveToUnloading or isMoveToUploading first, since EndPath reads these
		/// on arrival at the ladder.
		/// </summary>
		void MoveToLadder()
		{
			if (meshObstacle != null)
			{
				meshObstacle.enabled = false;
			}
			else
			{
				meshObstacle = GetComponent<NavMeshObstacle>();
			}

			if (agent != null)
			{
				agent.enabled = true;
			}
			else
			{
				agent = GetComponent<NavMeshAgent>();
			}

			if (trailerObstacle != null)
			{
				trailerObstacle.enabled = false;
			}
			else
			{
				trailerObstacle = Trailer.GetComponent<NavMeshObstacle>();
			}

			if (trailerAgent != null)
			{
				trailerAgent.enabled = true;
			}
			else
			{
				trailerAgent = Trailer.GetComponent<NavMeshAgent>();
			}

			Target = Terminal.Instance.ladderForBaggage;
			// Drive speed is BaseSpeed scaled by the level's shop multiplier; each trip start
			// recomputes it.
			agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedBuggageCarriers[Level - 1];
			FindNewPath(Target.transform.position);
		}

		void OnUnloadingEnd()
		{
			airplane.unloadedBuggage = true;

			if (airplane == AirplaneManager.Instance.currentAirplane && airplane != null)
			{
				AirplaneManager.Instance.unloadedBuggage.SetOn(airplane.unloadedBuggage);
				AirplaneManager.Instance.unloadedBuggage.SetInteractable(true);
				AirplaneManager.Instance.uploadedBuggage.SetOn(airplane.uploadedBuggage);
				AirplaneManager.Instance.uploadedBuggage.SetInteractable(true);

				AirplaneManager.Instance.uploadedBuggage.SetInteractable(airplane.unloadedBuggage);
			}

			ParamUpdate();

			// Set before moving so that EndPath at the ladder turns arrival into the
			// unloading-at-ladder phase.
			isMoveToUnloading = true;
			MoveToLadder();
		}

		void OnUploadingEnd()
		{
			// The trailer is empty again after filling the plane.
			Trailer.transform.GetChild(0).gameObject.SetActive(true);
			Trailer.transform.GetChild(1).gameObject.SetActive(false);

			airplane.uploadedBuggage = true;

			if (airplane == AirplaneManager.Instance.currentAirplane && airplane != null)
			{
				AirplaneManager.Instance.unloadedBuggage.SetOn(airplane.unloadedBuggage);
				AirplaneManager.Instance.unloadedBuggage.SetInteractable(true);
				AirplaneManager.Instance.uploadedBuggage.SetOn(airplane.uploadedBuggage);
				AirplaneManager.Instance.uploadedBuggage.SetInteractable(true);
				AirplaneManager.Instance.uploadedBuggage.SetInteractable(airplane.unloadedBuggage);
			}

			ParamUpdate();

			MoveToBase();
		}

		void OnUnloadingLadderEnd()
		{
			Trailer.transform.GetChild(0).gameObject.SetActive(true);
			Trailer.transform.GetChild(1).gameObject.SetActive(false);

			MoveToBase();
		}

		/// <summary>
		/// With full baggage, head to the plane's baggage point; arriving there with no trip flag
		/// in the UploadedBuggage stage starts uploading.
		/// </summary>
		void OnUploadingLadderEnd()
		{
			base.SetTarget();

			if (trailerObstacle != null)
			{
				trailerObstacle.enabled = false;
			}
			else
			{
				trailerObstacle = Trailer.GetComponent<NavMeshObstacle>();
			}

			if (trailerAgent != null)
			{
				trailerAgent.enabled = true;
			}
			else
			{
				trailerAgent = Trailer.GetComponent<NavMeshAgent>();
			}

			Target = airplane.BaggagePoint;
			agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedBuggageCarriers[Level - 1];
			FindNewPath(Target.transform.position);
		}

		/// <summary>
		/// Picks the first leg of service by stage: straight to the plane for unloading, or to the
		/// ladder first for uploading.
		/// </summary>
		protected override void SetTarget()
		{
			base.SetTarget();

			if (stage == Shop.StagesOfLoading.UnloadedBuggage)
			{
				base.SetTarget();

				if (trailerObstacle != null)
				{
					trailerObstacle.enabled = false;
				}
				else
				{
					trailerObstacle = Trailer.GetComponent<NavMeshObstacle>();
				}

				if (trailerAgent != null)
				{
					trailerAgent.enabled = true;
				}
				else
				{
					trailerAgent = Trailer.GetComponent<NavMeshAgent>();
				}

				Target = airplane.BaggagePoint;
			}
			else
			{
				if (stage == Shop.StagesOfLoading.UploadedBuggage)
				{
					isMoveToUploading = true;
					// MoveToLadder already sets the ladder as Target, so the lines below repath to
					// that same point.
					MoveToLadder();
				}
			}

			agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedBuggageCarriers[Level - 1];
			FindNewPath(Target.transform.position);
		}

		protected override void MoveToBase()
		{
			if (trailerObstacle != null)
			{
				trailerObstacle.enabled = false;
			}
			else
			{
				trailerObstacle = Trailer.GetComponent<NavMeshObstacle>();
			}

			if (trailerAgent != null)
			{
				trailerAgent.enabled = true;
			}
			else
			{
				trailerAgent = Trailer.GetComponent<NavMeshAgent>();
			}

			base.MoveToBase();
			agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedBuggageCarriers[Level - 1];
		}

		/// <summary>
		/// Parks the trailer, then dispatches on the trip flags in priority order: ladder
		/// unloading, ladder uploading, service at the plane, or arrival at base.
		/// </summary>
		protected override void EndPath()
		{
			base.EndPath();

			if (trailerObstacle != null)
			{
				trailerObstacle.enabled = true;
			}
			else
			{
				trailerObstacle = Trailer.GetComponent<NavMeshObstacle>();
			}

			if (trailerAgent != null)
			{
				trailerAgent.enabled = false;
			}
			else
			{
				trailerAgent = Trailer.GetComponent<NavMeshAgent>();
			}

			if (isMoveToUnloading)
			{
				isMoveToUnloading = false;
				isUnloadingLadder = true;
			}
			else
			{
				if (isMoveToUploading)
				{
					isMoveToUploading = false;
					isUploadingLadder = true;
					Trailer.transform.GetChild(0).gameObject.SetActive(false);
					Trailer.transform.GetChild(1).gameObject.SetActive(true);
				}
				else
				{
					if (!isMoveToBase)
					{
						if (stage == Shop.StagesOfLoading.UnloadedBuggage)
						{
							StartUnloading();
						}
						else
						{
							if (stage == Shop.StagesOfLoading.UploadedBuggage)
							{
								// Seeds last with the plane's current unit, so the first uploading
								// frame pays no money for a unit it did not load.
								last = (int)airplane.baggage;
								StartUploading();
							}
						}
					}
					else
					{
						isMoveToBase = false;
						// At base, the tug turns to the target's heading, and the coroutine aligns
						// the trailer afterwards.
						iTween.RotateTo(gameObject, Target.transform.eulerAngles, 1);
						StartCoroutine(TrailerPosition());
					}
				}
			}

			// Target is cleared after every arrival, so each new trip must set its own target.
			Target = null;
		}

		IEnumerator TrailerPosition()
		{
			// The one-second wait matches the tug's one-second rotation before the trailer is
			// tweened into TrailerPoint.
			yield return new WaitForSeconds(1);
			iTween.RotateTo(Trailer, TrailerPoint.eulerAngles, 1);
			iTween.MoveTo(Trailer, TrailerPoint.position, 1);
		}

		protected override void ParamUpdate()
		{
			base.ParamUpdate();
		}

		protected override void MoveToTarget()
		{
			if (trailerObstacle != null)
			{
				trailerObstacle.enabled = false;
			}
			else
			{
				trailerObstacle = Trailer.GetComponent<NavMeshObstacle>();
			}

			if (trailerAgent != null)
			{
				trailerAgent.enabled = true;
			}
			else
			{
				trailerAgent = Trailer.GetComponent<NavMeshAgent>();
			}

			base.MoveToTarget();
			agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedBuggageCarriers[Level - 1];
		}

		protected override string[] PreservedStrings()
		{
			var baseVals = base.PreservedStrings();

			// The fixed indices 11 to 16 assume the base array has 11 entries, so the six new
			// slots are exactly those.
			var extendedVals = new string[baseVals.Length + 6];
			for (int i = 0; i < baseVals.Length; i++)
			{
				extendedVals[i] = baseVals[i];
			}

			extendedVals[11] = SampleCoder.Convert.BoolToString(isUploadingLadder);
			extendedVals[12] = SampleCoder.Convert.BoolToString(isUnloadingLadder);

			extendedVals[13] = SampleCoder.Convert.FloatToString(baggage);

			extendedVals[14] = SampleCoder.Convert.BoolToString(isMoveToUnloading);
			extendedVals[15] = SampleCoder.Convert.BoolToString(isMoveToUploading);

			extendedVals[16] = SampleCoder.Convert.IntToString(last);

			return extendedVals;
		}

		protected override List<PreservableObject>[] PreservedSubjects()
		{
			return null;
		}

		protected override void RestoreStrings(string[] stored)
		{
			// This repeats Start's setup, and the null guard prevents a second trailer if Start
			// runs later.
			if (Trailer == null)
			{
				Trailer = Instantiate(trailerPrefabs[Random.Range(0, trailerPrefabs.Length)], TrailerPoint.transform.position, TrailerPoint.transform.rotation);
			}

			AutoStart();

			trailerAgent = Trailer.GetComponent<NavMeshAgent>();
			trailerObstacle = Trailer.GetComponent<NavMeshObstacle>();

			base.RestoreStrings(stored);

			isUploadingLadder = SampleCoder.Convert.StringToBool(stored[11]);
			isUnloadingLadder = SampleCoder.Convert.StringToBool(stored[12]);

			baggage = SampleCoder.Convert.StringToFloat(stored[13]);

			// Position and rotation are snapped, and the agent is warped so its internal position
			// matches the moved trailer.
			Trailer.transform.position = TrailerPoint.transform.position;
			Trailer.transform.rotation = TrailerPoint.transform.rotation;
			trailerAgent.Warp(TrailerPoint.transform.position);

			// No per-frame state is stored for the trailer's look, so it is inferred from whether
			// any baggage is carried.
			if (baggage > 0)
			{
				Trailer.transform.GetChild(0).gameObject.SetActive(false);
				Trailer.transform.GetChild(1).gameObject.SetActive(true);
			}
			else
			{
				Trailer.transform.GetChild(0).gameObject.SetActive(true);
				Trailer.transform.GetChild(1).gameObject.SetActive(false);
			}

			isMoveToUnloading = SampleCoder.Convert.StringToBool(stored[14]);
			isMoveToUploading = SampleCoder.Convert.StringToBool(stored[15]);

			last = SampleCoder.Convert.StringToInt(stored[16]);
		}

		protected override void RestoreSubjects(List<int>[] records)
		{
		}
	}
}
