/*
 * A button that hides its own object when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class bubble : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<Button> ().onClick.AddListener (HideBubble);

	}
	void HideBubble(){
		gameObject.SetActive (false);
	}
}
