/*
 * Holds the gem template and the Sounds component, both assigned when Main is built.
 */
using UnityEngine;

public class GlobalScript : MonoBehaviour {
	public GameObject Gem;
	public Sounds SoundsComponent;
}
