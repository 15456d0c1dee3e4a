/*
 * Shows one hour cell of a schedule. Start labels the header with numberHour, formatted by the
 * start time's clock system. Update greys the cell and its header, and clears isActive, when the
 * current contract has a dublicateContractView and TimeContains rejects this cell's timeOfDay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AirportTycoon {
	public class SheduleHour : MonoBehaviour
	{
		public int numberHour;
		public Text header;
		public TimeOfDay timeOfDay;
		private Image image;
		private Image headerImage;
		public bool isActive = true;

		// Use this for initialization
		private void Start () {
			AirportTime airportTime = new AirportTime ();
			airportTime.hour = this.numberHour;
			this.header.text = airportTime.ToString (TimeKeeper.Instance.startTime.isAmericanSystem);
			this.image = this.GetComponentInChildren<Image> ();
			// The header's parent is searched, so this is the first Image on that parent or its
			// children.
			this.headerImage = this.header.transform.parent.GetComponentInChildren<Image> ();
		}
		
		// Update is called once per frame
		private void Update () {
			// With no current contract, the cell keeps its last colours and state.
			if (ContractManager.Instance.currentContract != null) {
				if (ContractManager.Instance.currentContract.dublicateContractView != null) {
					this.image.raycastTarget = ContractManager.Instance.currentContract.dublicateContractView != null;
				} else {
					this.image.raycastTarget = false;
				}
				if (ContractManager.Instance.currentContract.dublicateContractView != null) {
					if (!ContractManager.Instance.currentContract.TimeContains(timeOfDay)) {
						this.image.color = ContractManager.Instance.disabledColor;
						this.headerImage.color = ContractManager.Instance.disabledColor;
						isActive = false;
					} else {
						this.image.color = Color.white;
						this.headerImage.color = Color.white;
						isActive = true;
					}
				} else {
					this.image.color = Color.white;
					this.headerImage.color = Color.white;
					isActive = true;
				}
			}
		}
	}
}
