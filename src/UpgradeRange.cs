using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; attaching it adds no behaviour beyond marking the object with this
/// component.
/// </summary>
public class UpgradeRange : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
}
