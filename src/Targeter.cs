using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the enemies within its tower's range, ground and air apart, in the order they came in
/// range, and picks the tower's target from them.
/// </summary>
public class Targeter : MonoBehaviour {
	public GameObject TheTarget;
	public List<GameObject> badguys = new List<GameObject> ();
	public List<GameObject> airenemies = new List<GameObject> ();

	private TowerMain TowerMainComponent;

	void Start () {
		TowerMainComponent = GetComponent<TowerMain> ();
	}

	void Update () {
		badguys.RemoveAll (enemy => !InRange (enemy));
		airenemies.RemoveAll (enemy => !InRange (enemy));
		foreach (GameObject enemy in GameObject.FindGameObjectsWithTag ("enemy")) {
			List<GameObject> enemies = enemy.GetComponent<Enemy> ().air ? airenemies : badguys;
			if (InRange (enemy) && !enemies.Contains (enemy)) {
				enemies.Add (enemy);
			}
		}
		// Ground enemies come first.
		if (TheTarget == null || !(badguys.Contains (TheTarget) || airenemies.Contains (TheTarget))) {
			if (badguys.Count > 0) {
				TheTarget = badguys [0];
			} else if (airenemies.Count > 0) {
				TheTarget = airenemies [0];
			} else {
				TheTarget = null;
			}
		}
	}

	// The distance is measured across the ground.
	bool InRange (GameObject enemy) {
		return enemy && enemy.tag == "enemy" && Vector3.Distance (new Vector3 (enemy.transform.position.x, 0, enemy.transform.position.z), new Vector3 (transform.position.x, 0, transform.position.z)) <= TowerMainComponent.range;
	}
}
