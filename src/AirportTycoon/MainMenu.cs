/*
 * Drives the main menu. On Start it resets the time scale, picks one of three background scenes at
 * random, tints the sky to match, and loads that scene additively behind the menu while the
 * loading overlay shows. StartGame replaces everything with scene 1. ClearPrefs, hooked to the
 * Adverts event, wipes saved prefs and reloads scene 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using AirportTycoon;

namespace AirportTycoon { 
	public class MainMenu : MonoBehaviour {
		public GameObject Loading;

		public Image sky;
		public Color Day;
		public Color Evening;
		public Color Night;

		public void Start () {
			Time.timeScale = 1;
			AnalyticsWizard.Instance.GetComponent<AnalyticsWindow>().ApplyWindow(1);
			Adverts.OnClearPrefs += ClearPrefs;
			Loading.SetActive (true);
			StartCoroutine (LoadScene());
		}

		IEnumerator LoadScene() {
			Loading.SetActive (true);

			int sceneNumber = Random.Range(2, 5); //Exclusive

			if (sceneNumber == 2)
				sky.color = Day;
			else if (sceneNumber == 3)
				sky.color = Night;
			else if (sceneNumber == 4)
				sky.color = Evening;

			AsyncOperation async = SceneManager.LoadSceneAsync (sceneNumber, LoadSceneMode.Additive);
			while(!async.isDone)
				yield return null;
				
			// The background scene loads after the menu, so index 1 picks it.
			SceneManager.SetActiveScene (SceneManager.GetSceneAt (1));
			Loading.SetActive (false);
		}
			
		public void ClearPrefs() {
			PlayerPrefs.DeleteAll ();
			PlayerPrefs.Save();
			SceneManager.LoadSceneAsync(0);
		}

		public void StartGame () {
			Loading.SetActive (true);
			SceneManager.LoadSceneAsync (1);
		}

		public void OnDestroy() {
			// Unsubscribes so the static event no longer calls into a destroyed menu.
			Adverts.OnClearPrefs -= ClearPrefs;
		}
	}
}
