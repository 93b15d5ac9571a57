/*
 * Holds the tower's coin pop-up object, which is hidden when Main is built.
 */
using UnityEngine;

public class TowerCoins : MonoBehaviour {
	public GameObject CoinsCollect;
}
