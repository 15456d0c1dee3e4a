/*
 * Handles clicks on a scene-wide Button. A one-shot action registered with AddListener consumes
 * the next click alone. Otherwise the click stops camera following, reports TapResume and applies
 * analytics window 5 if the shop window is open, and hides every ForClose object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace AirportTycoon
{
public class SceneMouse : MonoBehaviour {
	
	static SceneMouse _instance;
	
	public GameObject[] ForClose;
	Button button;
	private UnityAction action;
	public static SceneMouse Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<SceneMouse>();
			}
			return _instance;
		}
	}
	
	void Start () {
		button = GetComponent<Button>();
		button.onClick.AddListener(()=> Click());
	}

	/*Добавить пользовательский метод, вызовется один раз*/
	public void AddListener(UnityAction call)
	{
		// Replaces any pending action, so only the latest one is kept.
		action = call;
	}
	
	public void Click()
	{
		if(action != null)
		{
			action();
			action = null;
			
			return;
		}
		
		MyCamera.Instance.StopFollow();
		if(UIManager.Instance.ShopWindow.activeInHierarchy)
		{
			AnalyticsWizard.Instance.TapResume();
			AnalyticsWizard.Instance.GetComponent<AnalyticsWindow>().ApplyWindow(5);
		}
		
		if(ForClose != null && ForClose.Length > 0)
		{
			foreach(var item in ForClose)
			{
				item.SetActive(false);
			}
		}
	}
}
}
