using UnityEngine;
using UnityEngine.UI;

public class Money : MonoBehaviour {

	/// <summary>
	/// Adds to the saved coins and shows the total on this object's text.
	/// </summary>
	public void AddMoney (int amount) {
		int Coins = ES2.Load<int> ("coinsdata.es?encrypt=true&password=SAVE_PASSWORD") + amount;
		ES2.Save (Coins, "coinsdata.es?encrypt=true&password=SAVE_PASSWORD");
		GetComponent<Text> ().text = Coins.ToString ();
	}
}
