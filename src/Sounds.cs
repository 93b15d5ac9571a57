/*
 * Holds two audio clips; the scene builder leaves both of them unset.
 */
using UnityEngine;

public class Sounds : MonoBehaviour {
	public AudioClip BubblePop;
	public AudioClip EnemyDeathSound;
}
