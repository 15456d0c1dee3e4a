/*
 * Shows one contract as a bar whose width scales with the contract's time count. A pointer press
 * is passed to the contract through GetContractView. Setting contract fills the three labels and
 * resizes the bar.
 */
using UnityEngine;
using UnityEngine.UI;
namespace AirportTycoon
{
	public class ApplyContractView : MonoBehaviour {
		public Text airlanes;
		public Text codename;
		public Text bonusTime;
		private int setCount;
		private Contract _contract;
		public Contract contract{
			get{ return _contract; }
			set{ 
				airlanes.text = value.airline;
				codename.text = value.codename;
				bonusTime.text = value.bonusTime.ToString();
                RectTransform rect = GetComponent<RectTransform>();
                // A positive timePoint width refreshes the cell size in ContractManager and in
                // PlayerPrefs; otherwise the size ContractManager already holds is used. A 40 by
                // 30 cell with timeCount 3 gives a 120 by 30 bar.
                if (ContractManager.Instance.timePoint.rect.width > 0)
                {
                    ContractManager.Instance.widthShedulePointCanvas = ContractManager.Instance.timePoint.rect.width;
                    ContractManager.Instance.heigthShedulePointCanvas = ContractManager.Instance.timePoint.rect.height;

                    PlayerPrefs.SetFloat("widthShedulePointCanvas", ContractManager.Instance.timePoint.rect.width);
                    PlayerPrefs.SetFloat("heigthShedulePointCanvas", ContractManager.Instance.timePoint.rect.height);
                }
				rect.sizeDelta = new Vector2 (ContractManager.Instance.widthShedulePointCanvas*value.timeCount, ContractManager.Instance.heigthShedulePointCanvas); 
				setCount++;
				_contract = value;
			}
		}

		public void OnPointerDown(){
			contract.GetContractView (this);
		}

	}
}
