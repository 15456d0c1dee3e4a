/*
 * Mirrors one Airplane onto its UI card every frame. Start fills in the codename and hooks the
 * card's own Button so that a click hides the help label. Update tints the background and fills
 * the progress bar from the bonus timer, prints the bonus money, and then turns on the state
 * highlight that matches the airplane's current state. During handling, the passenger, baggage and
 * fuel icons are coloured by progress. Start and Update both read the airplane field, so it must
 * be assigned before the first frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AirportTycoon
{
	public class AirplaneView : MonoBehaviour {
		/// <summary>
		/// This is set from code, not the Inspector, and Start and Update dereference it.
		/// </summary>
		[HideInInspector]
		public Airplane airplane;
		public Text CodenameText;
		public Image Progress;
		public Image BackGround;
		public Color StartColor;
		public Color EndColor;

		#region Объекты для подсветки состояния самолета

		public GameObject WaitLanding;
		public GameObject Landing;
		public GameObject Wait;
		public GameObject Serviced;
		public GameObject Move;
		public GameObject WaitTakeOff;
		public GameObject TakeOff;
		#endregion

		#region Объекты для подсветки обслуживания самолета
		public Image PassangerImage;
		public Image BaggageImage;
		public Image FuelImage;
		#endregion

	    #region Объекты интерфейса информации
	    public Text bonusMoney;
		#endregion

		public Color RedColor = Color.red;
		public Color YellowColor = Color.yellow;
		public Color GreenColor = Color.green;

		#region Особенности самолета
		/// <summary>
		/// A service flag turns the matching handling icon from red to yellow while its task is
		/// still unfinished.
		/// </summary>
		[HideInInspector]
		public bool isBagageService = false;
		[HideInInspector]
		public bool isLeaderService = false;
		[HideInInspector]
		public bool isFuelService = false;
		#endregion

		public GameObject HelpLabel;
		void Start () 
		{
			CodenameText.text = airplane.codename;
	        // This needs a Button on the same GameObject; clicking the card dismisses the help
	        // label.
	        GetComponent<Button>().onClick.AddListener(()=> { HelpLabel.SetActive(false); });
		}

		void Update ()
		{
			// A ratio of 1 gives StartColor and 0 gives EndColor; for example, bonusTimer 30 of
			// bonusTimerMax 60 blends the two halfway and fills the bar to 0.5.
			BackGround.color = Color.Lerp(EndColor, StartColor, (airplane.bonusTimer / airplane.bonusTimerMax));
			Progress.fillAmount = airplane.bonusTimer / airplane.bonusTimerMax;
	        // The format "0" rounds to a whole number, so 12.6 shows as 13.
	        bonusMoney.text = airplane.bonusMoney.ToString("0");

			// A state outside this chain leaves the highlights as the last frame set them.
			if (airplane.currentState == Airplane.AirplaneStates.NONE)
			{
				WaitLanding.SetActive(true);
				Landing.SetActive(false);
				Wait.SetActive(false);
				Serviced.SetActive(false);
				Move.SetActive(false);
				WaitTakeOff.SetActive(false);
				TakeOff.SetActive(false);
			}
			else if (airplane.currentState == Airplane.AirplaneStates.LANDING)
			{
				WaitLanding.SetActive(false);
				Landing.SetActive(true);
				Wait.SetActive(false);
				Serviced.SetActive(false);
				Move.SetActive(false);
				WaitTakeOff.SetActive(false);
				TakeOff.SetActive(false);
			}
			else if (airplane.currentState == Airplane.AirplaneStates.MOVING_TO_APRON)
			{
				// Taxiing to the apron keeps the landing highlight on.
				WaitLanding.SetActive(false);
				Landing.SetActive(true);
				Wait.SetActive(false);
				Serviced.SetActive(false);
				Move.SetActive(false);
				WaitTakeOff.SetActive(false);
				TakeOff.SetActive(false);
			}
			else if (airplane.currentState == Airplane.AirplaneStates.CHOOSE_A_STAND)
			{
				WaitLanding.SetActive(false);
				Landing.SetActive(false);
				Wait.SetActive(true);
				Serviced.SetActive(false);
				Move.SetActive(false);
				WaitTakeOff.SetActive(false);
				TakeOff.SetActive(false);
			}
			else if (airplane.currentState == Airplane.AirplaneStates.MOVING_TO_STAND)
			{
				WaitLanding.SetActive(false);
				Landing.SetActive(false);
				Wait.SetActive(false);
				Serviced.SetActive(false);
				Move.SetActive(true);
				WaitTakeOff.SetActive(false);
				TakeOff.SetActive(false);
			}
			else if (airplane.currentState == Airplane.AirplaneStates.HANDLING)
			{
				WaitLanding.SetActive(false);
				Landing.SetActive(false);
				Wait.SetActive(false);
				Serviced.SetActive(true);
				Move.SetActive(false);
				WaitTakeOff.SetActive(false);
				TakeOff.SetActive(false);

				// Each icon is green once its task is done, yellow while its service flag is set,
				// and red otherwise.
				if (airplane.refueled)
					FuelImage.color = GreenColor;
				else
					if (isFuelService)
					FuelImage.color = YellowColor;
				else
						FuelImage.color = RedColor;
				
				if (airplane.uploadedBuggage)
					BaggageImage.color = GreenColor;
				else
					if (isBagageService)
					BaggageImage.color = YellowColor;
				else
					BaggageImage.color = RedColor;
				
				if (airplane.uploadedPassengers)
					PassangerImage.color = GreenColor;
				else
					if (isLeaderService)
					PassangerImage.color = YellowColor;
				else
					PassangerImage.color = RedColor;
				
			}
			else if (airplane.currentState == Airplane.AirplaneStates.MOVING_TO_RUNWAY)
			{
				WaitLanding.SetActive(false);
				Landing.SetActive(false);
				Wait.SetActive(false);
				Serviced.SetActive(false);
				Move.SetActive(true);
				WaitTakeOff.SetActive(false);
				TakeOff.SetActive(false);
			}
			else if (airplane.currentState == Airplane.AirplaneStates.TAKE_OFF_RUN)
			{
				WaitLanding.SetActive(false);
				Landing.SetActive(false);
				Wait.SetActive(false);
				Serviced.SetActive(false);
				// The take-off run shows the move highlight, not TakeOff.
				Move.SetActive(true);
				WaitTakeOff.SetActive(false);
				TakeOff.SetActive(false);
			}
			else if (airplane.currentState == Airplane.AirplaneStates.DEPARTURE)
			{
				WaitLanding.SetActive(false);
				Landing.SetActive(false);
				Wait.SetActive(false);
				Serviced.SetActive(false);
				Move.SetActive(false);
				WaitTakeOff.SetActive(true);
				TakeOff.SetActive(false);
			}

			// This runs after the chain above, so in NONE the net result is TakeOff alone,
			// overriding the WaitLanding set there.
			if (airplane.currentState == Airplane.AirplaneStates.NONE)
			{
				WaitLanding.SetActive(false);
				Landing.SetActive(false);
				Wait.SetActive(false);
				Serviced.SetActive(false);
				Move.SetActive(false);
				WaitTakeOff.SetActive(false);
				TakeOff.SetActive(true);
			}
		}
	}
}
