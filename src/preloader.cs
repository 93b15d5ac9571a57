/*
 * Persistent loading screen: it survives scene loads, forwards Preload to Main, defaults the map
 * to meadow_island, and fills a slider over five scaled seconds before zooming its first child
 * out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class preloader : MonoBehaviour {
	public Slider slider;

	void Awake(){
		DontDestroyOnLoad (gameObject);
	}
	void Start(){
		StartCoroutine(LoadingBarAnimation());
		if (SceneManager.GetActiveScene ().name == "Preload") {
			SceneManager.LoadScene ("Main");
		}
		if (PlayerPrefs.GetString ("map") == string.Empty) {
			PlayerPrefs.SetString ("map", "meadow_island");
		}
	}

	public void LoadingBar(){
		StartCoroutine(LoadingBarAnimation());
	}
	public IEnumerator LoadingBarAnimation(){
		float speed = 5f;
		float t = 0f;
		slider.value = 0;
		// Clamped lerp sets exactly 1, ending the loop.
		while (slider.value != 1f) {
			slider.value = Mathf.Lerp (0, 1f, t / speed);
			t += Time.deltaTime;
			yield return null;
		}
		transform.GetChild (0).GetComponent<UIAnimations> ().ZoomOut ();
		yield break;
	}
}
