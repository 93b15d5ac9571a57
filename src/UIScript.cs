/*
 * Drives the menu and in-game UI. On Start it reads saved progress and PlayerPrefs to place the
 * tutorial marker, mark the current island and choose which premium or rare-gems popup to open.
 * Button handlers convert gems into coins, toggle music with a volume fade and cycle the time
 * scale. RestartGame clears save files, records the best round for the current map and reloads
 * Main after the loader appears. PlayerPrefs keys such as map, premium and PremiumDeathCount
 * persist between sessions, and popups open and close through UIAnimations.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UnityEngine.Events;
using UnityEngine.EventSystems;

using System.Collections.Generic;
using UnityEngine.Purchasing;
public class UIScript : MonoBehaviour {
	public Button MenuButton;
	public GameObject MenuUI;

	public Text MeadowIslandHighScore;
	public Text CandyIslandHighScore;
	public Text MiniIslandHighScore;

	public GameObject IntroTutorial;
	public GameObject LoadingScreen;
	public GameObject Review;

	public GameObject[] PremiumWindow;
	public GameObject RareGemsWindow;

	public GameObject PremiumButton;

	public GameObject IAPCanvas;
	public GameObject MeadowIsland;
	public GameObject CandyIsland;
	public GameObject MiniIsland;
	public Button MeadowIslandButton;
	public Button CandyIslandButton;
	public Button MiniIslandButton;
	public GameObject SpeedButton;
    public static GameObject IAPGems;

	/// <summary>
	/// World position of the tile the tutorial points at, converted to screen space at the end of
	/// Start.
	/// </summary>
	private Vector3 IntroTutorialTilePosition;

	public Text GemConversionText;
	void Start(){
        

		// The tutorial stays visible only when the saved round is 1.
		if (ES2.Load<int> ("gamedata.es?tag=round&encrypt=true&password=SAVE_PASSWORD") != 1) {
			IntroTutorial.SetActive (false);
		}
		// An empty map, as on first launch, uses the meadow tile; an unrecognised map name leaves
		// the position at Vector3.zero.
		if (PlayerPrefs.GetString ("map") == string.Empty) {
			IntroTutorialTilePosition = new Vector3(-1f,-0.25f,-3f);
		}
		if (PlayerPrefs.GetString ("map") == "meadow_island") {
			IntroTutorialTilePosition = new Vector3(-1f,-0.25f,-3f);
			// The current island's panel is shown fully opaque but not interactive, and its select
			// button is hidden so it can't be picked again.
			MeadowIsland.GetComponent<CanvasGroup> ().alpha = 1f;
			MeadowIsland.GetComponent<CanvasGroup> ().interactable = false;
			MeadowIslandButton.gameObject.SetActive (false);
		}
		if (PlayerPrefs.GetString ("map") == "candy_island") {
			IntroTutorialTilePosition = new Vector3(0f,-0.25f,-2f);
			CandyIsland.GetComponent<CanvasGroup> ().alpha = 1f;
			CandyIsland.GetComponent<CanvasGroup> ().interactable = false;
			CandyIslandButton.gameObject.SetActive (false);
		}
		if (PlayerPrefs.GetString ("map") == "mini_island") {
			IntroTutorialTilePosition = new Vector3(0f,-0.25f,-5f);
			MiniIsland.GetComponent<CanvasGroup> ().alpha = 1f;
			MiniIsland.GetComponent<CanvasGroup> ().interactable = false;
			MiniIslandButton.gameObject.SetActive (false);
		}

		// Replaces any inspector value; ShowLoader needs an object tagged Loading to exist.
		LoadingScreen = GameObject.FindWithTag ("Loading");


		// Places a screen-space UI marker over a world point, which needs Camera.main.
		IntroTutorial.transform.position = Camera.main.WorldToScreenPoint(IntroTutorialTilePosition);

		// Only after the rare-gems window was dismissed, for non-premium players, once
		// PremiumDeathCount exceeds 3: a count of 4 opens one random window and resets the count
		// to 0.
		if (PlayerPrefs.GetInt ("RareGemsWindow") == 1 && PlayerPrefs.GetInt ("premium") != 1 && PlayerPrefs.GetInt ("PremiumDeathCount") > 3) {
			// The int overload excludes the max, so every index can be drawn; PremiumWindow must
			// hold at least one entry.
			int RandomPremiumWindow = UnityEngine.Random.Range (0, PremiumWindow.Length);
			PremiumWindow [RandomPremiumWindow].SetActive (true);
			PremiumWindow [RandomPremiumWindow].GetComponent<UIAnimations> ().ZoomIn ();
			PlayerPrefs.SetInt ("PremiumDeathCount", 0);
		}
		// Shown on every launch until CloseRareGemsWindow stores the flag.
		if (PlayerPrefs.GetInt ("RareGemsWindow") != 1) {
			RareGemsWindow.SetActive (true);
		}
		// Premium players get the relabelled button and the speed control; for everyone else the
		// speed button is hidden.
		if (PlayerPrefs.GetInt ("premium") == 1) {
			PremiumButton.transform.GetChild (0).gameObject.GetComponent<Text> ().text = "Premium Active";
			SpeedButton.SetActive (true);
		} else {
			SpeedButton.SetActive (false);
		}

	}
	/// <summary>
	/// Quitting counts toward the premium-popup threshold, as a restart does.
	/// </summary>
	void OnApplicationQuit(){
		int DeathCount = PlayerPrefs.GetInt ("PremiumDeathCount");
		PlayerPrefs.SetInt ("PremiumDeathCount", DeathCount + 1);
	}

	/// <summary>
	/// Shows the loader's first child with a zoom-in and restarts its bar; when the bar fills,
	/// preloader zooms that child out again.
	/// </summary>
	void ShowLoader(){
		LoadingScreen.transform.GetChild (0).gameObject.SetActive (true);
		LoadingScreen.transform.GetChild (0).GetComponent<UIAnimations> ().ZoomIn ();
		LoadingScreen.GetComponent<preloader> ().LoadingBar ();
	}
	public void AddBonusCoins(){
		// Opens the store page before granting the coins.
		Application.OpenURL ("itms-apps://itunes.apple.com/app/protect-the-tree/idAPP_STORE_ID");

		// Adds 500 to money.
		PlayerPrefs.SetInt ("money", PlayerPrefs.GetInt ("money") + 500);
		// DontAskAgain sets the same flag without the reward.
		PlayerPrefs.SetInt ("RateDontAskAgain",1);
	}
	public void DontAskAgain(){
		PlayerPrefs.SetInt ("RateDontAskAgain",1);
	}
	/// <summary>
	/// Shows the gem total from the ES2 gems file in the object tagged TotalGems.
	/// </summary>
	public void UpdateGems(){
		GameObject TotalGems = GameObject.FindWithTag ("TotalGems");
		TotalGems.GetComponent<Text> ().text = ES2.Load<int> ("gemsdata.es?encrypt=true&password=SAVE_PASSWORD").ToString ();
	}
	/// <summary>
	/// Trades 20 gems for 200 coins and uses up one stored conversion.
	/// </summary>
	public void CoinPackage1(){
		int Gems = ES2.Load<int> ("gemsdata.es?encrypt=true&password=SAVE_PASSWORD");
		int Coins = ES2.Load<int> ("coinsdata.es?encrypt=true&password=SAVE_PASSWORD");
		int GemConversion = PlayerPrefs.GetInt ("GemConversion");
		// With no conversions left nothing happens, not even the shop popup.
		if (GemConversion > 0) {
			if (Gems < 20) {
				// Too few gems opens the IAP-tagged object's third child (index 2) instead.
				GameObject IAP = GameObject.FindWithTag ("IAP");
				IAP.transform.GetChild (2).transform.gameObject.SetActive (true);
				IAP.transform.GetChild (2).GetComponent<UIAnimations> ().ZoomIn ();
			} else {
				ES2.Save (Gems - 20, "gemsdata.es?encrypt=true&password=SAVE_PASSWORD");
				UpdateGems ();
				// This package also writes the new total to the PlayerPrefs money key.
				PlayerPrefs.SetInt ("money", Coins + 200);
				ES2.Save (Coins + 200, "coinsdata.es?encrypt=true&password=SAVE_PASSWORD");

				// Re-reading after the write keeps the label equal to what was stored; 3
				// conversions become 2 and the label shows 2.
				PlayerPrefs.SetInt ("GemConversion", GemConversion - 1);
				GemConversion = PlayerPrefs.GetInt ("GemConversion");
				GemConversionText.text = "CONVERSIONS REMAINING: " + GemConversion.ToString ();
			}
		}
	}
	/// <summary>
	/// Same flow as CoinPackage1 at 100 gems for 1000 coins: 150 gems and 300 coins become 50 gems
	/// and 1300 coins.
	/// </summary>
	public void CoinPackage2(){
		int Gems = ES2.Load<int> ("gemsdata.es?encrypt=true&password=SAVE_PASSWORD");
		int Coins = ES2.Load<int> ("coinsdata.es?encrypt=true&password=SAVE_PASSWORD");
		int GemConversion = PlayerPrefs.GetInt ("GemConversion");
		if (GemConversion > 0) {
			if (Gems < 100) {
				GameObject IAP = GameObject.FindWithTag ("IAP");
				IAP.transform.GetChild (2).transform.gameObject.SetActive (true);
				IAP.transform.GetChild (2).GetComponent<UIAnimations> ().ZoomIn ();
			} else {
				ES2.Save (Gems - 100, "gemsdata.es?encrypt=true&password=SAVE_PASSWORD");
				UpdateGems ();
				ES2.Save (Coins + 1000, "coinsdata.es?encrypt=true&password=SAVE_PASSWORD");

				PlayerPrefs.SetInt ("GemConversion", GemConversion - 1);
				GemConversion = PlayerPrefs.GetInt ("GemConversion");
				GemConversionText.text = "CONVERSIONS REMAINING: " + GemConversion.ToString ();
			}
		}
	}
	/// <summary>
	/// Same flow at 200 gems for 2000 coins.
	/// </summary>
	public void CoinPackage3(){
		int Gems = ES2.Load<int> ("gemsdata.es?encrypt=true&password=SAVE_PASSWORD");
		int Coins = ES2.Load<int> ("coinsdata.es?encrypt=true&password=SAVE_PASSWORD");
		int GemConversion = PlayerPrefs.GetInt ("GemConversion");
		if (GemConversion > 0) {
			if (Gems < 200) {
				GameObject IAP = GameObject.FindWithTag ("IAP");
				IAP.transform.GetChild (2).transform.gameObject.SetActive (true);
				IAP.transform.GetChild (2).GetComponent<UIAnimations> ().ZoomIn ();
			} else {
				ES2.Save (Gems - 200, "gemsdata.es?encrypt=true&password=SAVE_PASSWORD");
				UpdateGems ();
				ES2.Save (Coins + 2000, "coinsdata.es?encrypt=true&password=SAVE_PASSWORD");

				PlayerPrefs.SetInt ("GemConversion", GemConversion - 1);
				GemConversion = PlayerPrefs.GetInt ("GemConversion");
				GemConversionText.text = "CONVERSIONS REMAINING: " + GemConversion.ToString ();
			}
		}
	}
	/// <summary>
	/// Zooms out every active premium window; ZoomOut deactivates each one once its fade ends.
	/// </summary>
	public void ClosePremiumWindow(){
		foreach (GameObject Window in PremiumWindow) {
			if (Window.activeSelf) {
				Window.GetComponent<UIAnimations> ().ZoomOut ();
			}
		}
	}
	/// <summary>
	/// The stored flag hides the rare-gems window on later launches and lets Start offer premium
	/// windows.
	/// </summary>
	public void CloseRareGemsWindow(){
		PlayerPrefs.SetInt ("RareGemsWindow", 1);
	}
	public void RestartGame () {
		ES2.Save (1000, "gamedata.es?tag=treehealth&encrypt=true&password=SAVE_PASSWORD");
		// Coins restart at 250, then the game and enemy save files are removed.
		ES2.Save (250, "coinsdata.es?encrypt=true&password=SAVE_PASSWORD");

		ES2.Delete("gamedata.es");
		ES2.Delete("enemy.es");

		// Towers leave UniqueObjectManager.CreatedObjects before the save call, so that call runs
		// without them in the list.
		GameObject[] AllTowers = GameObject.FindGameObjectsWithTag ("Tower");
		foreach(GameObject Tower in AllTowers)
		{
            UniqueObjectManager.CreatedObjects.Remove(Tower);
		}
		GameObject.FindGameObjectWithTag ("SaveManager").GetComponent<UniqueSaveManager> ().Save ();

		// A restart counts as a death toward the premium-popup threshold.
		int DeathCount = PlayerPrefs.GetInt ("PremiumDeathCount");
		PlayerPrefs.SetInt ("PremiumDeathCount", DeathCount + 1);

		// The loader object persists across scene loads, so it stays up while Main reloads.
		ShowLoader ();
		// Each map keeps its own best-round key; CurrentRound 12 over a stored 9 writes 12, while
		// a lower round leaves it.
		int CurrentRound = PlayerPrefs.GetInt ("CurrentRound");
		if (PlayerPrefs.GetString ("map") == "meadow_island") {
			int BestRound = PlayerPrefs.GetInt ("BestRound");
			if (CurrentRound > BestRound) {
				PlayerPrefs.SetInt ("BestRound", CurrentRound);
			}
		}
		if (PlayerPrefs.GetString ("map") == "candy_island") {
			int BestRound = PlayerPrefs.GetInt ("CandyBestRound");
			if (CurrentRound > BestRound) {
				PlayerPrefs.SetInt ("CandyBestRound", CurrentRound);
			}
		}
		if (PlayerPrefs.GetString ("map") == "mini_island") {
			int BestRound = PlayerPrefs.GetInt ("MiniBestRound");
			if (CurrentRound > BestRound) {
				PlayerPrefs.SetInt ("MiniBestRound", CurrentRound);
			}
		}
		// Reload waits two scaled seconds in RestartMap, giving the loader time to show.
		StartCoroutine(RestartMap());
	}
	/// <summary>
	/// BackgroundMusic 0, the default, means music on; each call flips the flag, swaps the two icon
	/// children and fades the main camera's AudioSource.
	/// </summary>
	public void BackgroundMusic(GameObject MusicButton){
		if (PlayerPrefs.GetInt ("BackgroundMusic") == 0) {
			MusicButton.transform.GetChild (0).transform.gameObject.SetActive (false);
			MusicButton.transform.GetChild (1).transform.gameObject.SetActive (true);
			PlayerPrefs.SetInt ("BackgroundMusic", 1);
			StartCoroutine(DisableBackgroundMusic());
		} else {
			PlayerPrefs.SetInt ("BackgroundMusic", 0);
			MusicButton.transform.GetChild (0).transform.gameObject.SetActive (true);
			MusicButton.transform.GetChild (1).transform.gameObject.SetActive (false);
			StartCoroutine(EnableBackgroundMusic());
		}
	}
	public void ChangeTimeScale(Text TimeScaleText){
		StartCoroutine (ChangeTimeScaleCR (TimeScaleText));
	}
	/// <summary>
	/// Cycles 1, 1.5, 2, 2.5 and back to 1; these floats are exact, so == matches. Any other scale,
	/// such as 0, is left unchanged. Nothing yields before the break, so the change applies at once
	/// inside StartCoroutine.
	/// </summary>
	IEnumerator ChangeTimeScaleCR(Text TimeScaleText){
		if (Time.timeScale == 1) {
			Time.timeScale = 1.5f;
			TimeScaleText.text = "x1.5";
			yield break;
		}
		if (Time.timeScale == 1.5f) {
			Time.timeScale = 2f;
			TimeScaleText.text = "x2";
			yield break;
		}
		if (Time.timeScale == 2f) {
			Time.timeScale = 2.5f;
			TimeScaleText.text = "x2.5";
			yield break;
		}
		if (Time.timeScale == 2.5f) {
			Time.timeScale = 1f;
			TimeScaleText.text = "x1";
			yield break;
		}
		yield break;
	}
	IEnumerator DisableBackgroundMusic(){
		float speed = 1f;
		float t = 0f;
		// Fades from 0.3 toward 0 over about one scaled second, so a higher timeScale makes it
		// shorter.
		while (1f > t) {
			Camera.main.GetComponent<AudioSource>().volume = Mathf.Lerp(0.3f,0f,t/speed);
			t += Time.deltaTime;
			yield return null;
		}

		yield break;
	}
	IEnumerator EnableBackgroundMusic(){
		float speed = 1f;
		float t = 0f;
		while (1f > t) {
			// Fades in from 0 toward 0.5 over the same interval.
			Camera.main.GetComponent<AudioSource>().volume = Mathf.Lerp(0f,0.5f,t/speed);
			t += Time.deltaTime;
			yield return null;
		}

		yield break;
	}
	IEnumerator RestartMap(){
		// Scaled wait: at x2 it lasts about one real second.
		yield return new WaitForSeconds(2f);
		SceneManager.LoadScene ("Main");
		yield break;
	}
	/// <summary>
	/// Refreshes the per-map high scores; the premium label is set here but never set back.
	/// </summary>
	public void UpdateMenuData(){
		MeadowIslandHighScore.text = PlayerPrefs.GetInt ("BestRound").ToString ();
		CandyIslandHighScore.text = PlayerPrefs.GetInt ("CandyBestRound").ToString ();
		MiniIslandHighScore.text = PlayerPrefs.GetInt ("MiniBestRound").ToString ();
		if (PlayerPrefs.GetInt ("premium") == 1) {
			PremiumButton.transform.GetChild (0).gameObject.GetComponent<Text> ().text = "Premium Active";
		}
	}

}
