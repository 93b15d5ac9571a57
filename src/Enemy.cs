using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Enemy : MonoBehaviour {
	public bool air;
	public bool alive = true;
	public float health;
	public Slider HealthBar;
	public float speed;
	public float OriginalSpeed;
	public bool isFrozen;
	public float FrozenTime;
	public GameObject IceBox;

	private Coroutine UnfreezeCoroutine;

	void Start () {
		OriginalSpeed = speed;
	}

	public void EnemyKill () {
		Destroy (gameObject);
	}

	/// <summary>
	/// Counts FrozenTime down to 0 in scaled time.
	/// </summary>
	public void UnfreezeEnemy () {
		UnfreezeCoroutine = StartCoroutine (CountDownFrozenTime ());
	}

	/// <summary>
	/// Stops a running count-down, so the next hit adds to the time left.
	/// </summary>
	public void StopUnfreezeEnemy () {
		if (UnfreezeCoroutine != null) {
			StopCoroutine (UnfreezeCoroutine);
		}
	}

	IEnumerator CountDownFrozenTime () {
		while (FrozenTime > 0) {
			yield return null;
			FrozenTime -= Time.deltaTime;
		}
		FrozenTime = 0;
	}

	/// <summary>
	/// Waits until the enemy's frozen time has run out, then thaws it.
	/// </summary>
	public IEnumerator freezeEnemy (GameObject enemy, float OriginalSpeed) {
		Enemy EnemyComponent = enemy.GetComponent<Enemy> ();
		while (EnemyComponent.FrozenTime > 0) {
			yield return null;
		}
		EnemyComponent.speed = OriginalSpeed;
		EnemyComponent.IceBox.SetActive (false);
		EnemyComponent.isFrozen = false;
	}
}
