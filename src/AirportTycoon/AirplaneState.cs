/*
 * Drives one stage button of an airplane panel: switches between the active, greyed-out and on
 * looks, swaps the button's sprite, and passes clicks to the shop singleton with this button's
 * stage.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AirportTycoon
{
	public class AirplaneState : MonoBehaviour
	{
		public Button button;
		public GameObject ButtonOn;
		public GameObject ButtonInteractebleOff;
		public Sprite[] images;
		public Shop.StagesOfLoading stage;
		public Image peopleOff;

		public void SetInteractable(bool interactable)
		{
			// While the on look is showing, interactability changes leave the visibility
			// untouched.
			if (!ButtonOn.activeInHierarchy)
			{
				button.gameObject.SetActive(interactable);
				ButtonInteractebleOff.SetActive(!interactable);
			}
		}

		public void SetOn(bool on)
		{
			ButtonInteractebleOff.SetActive(false);
			button.gameObject.SetActive(!on);
			ButtonOn.SetActive(on);
		}

		public void SetImage(int i)
		{
			// An index past the end of the sprite array is ignored.
			if (i < images.Length)
			{
				Image image = button.transform.GetChild(0).GetComponent<Image>();
				image.sprite = images[i];
			}
		}

		public void OpenStage()
		{
			Shop.Instance.OpenStage(stage);
		}

		public void SetPeopleOn(bool on)
		{
		}
	}
}
