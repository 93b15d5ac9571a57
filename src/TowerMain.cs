/*
 * Tower component that finds the tagged GlobalScript on Start; Remove frees the tower's Vectrosity
 * lines, destroys it, drops it from UniqueObjectManager.CreatedObjects, then saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vectrosity;


public class TowerMain : MonoBehaviour
{
	public GlobalScript GlobalScriptComponent;
	public GameObject GlobalScript;
	public string TowerName;
	public int cost;
	public int RefundAmount;
	public int range;
	public int level;
	// Use this for initialization
	void Start ()
	{
		GlobalScript = GameObject.FindWithTag ("GlobalScript");
		GlobalScriptComponent = GlobalScript.GetComponent<GlobalScript> ();
	}

	public IEnumerator Remove ()
	{
		if (TowerName == "Laser") {
			VectorLine.Destroy (ref gameObject.GetComponent<Laser> ().Line);
		}
		if (gameObject.GetComponent<turret> ()) {
			VectorLine.Destroy (ref gameObject.GetComponent<turret> ().Line);
			VectorLine.Destroy (ref gameObject.GetComponent<turret> ().FreezeLine);
		}
		Destroy (gameObject);
		// Unity defers Destroy until the end of the frame, so gameObject is still a valid key
		// here.
		UniqueObjectManager.CreatedObjects.Remove (this.gameObject);
		// Saving after the removal keeps this tower out of the save.
		GameObject.FindWithTag ("SaveManager").GetComponent<UniqueSaveManager> ().Save ();
		yield return null;
	}

}
