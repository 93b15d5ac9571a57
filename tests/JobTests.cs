/*
 * Exercises each game job by driving the scenes built at start-up and checking the objects, texts,
 * preferences and save files they leave behind. The constructor wipes the engine, the preferences,
 * every .es file in the working directory and the tower list, then starts the scenes, so each test
 * sees a new player. The helpers find objects by name, and Press fires a button's click handlers
 * directly. Time moves only through Scenes.Wait, so each assertion is placed on one side of a
 * deadline the test brackets.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// One test a job, and the rules the jobs rest on, through the scenes as the start builds them.
/// Each test starts from a clean engine, no preferences and no save files, after the first frame.
/// </summary>
public class JobTests
{
	/// <summary>
	/// Save paths for the gem and coin totals, shared by tests that seed values with ES2.Save and
	/// read results with ES2.Load.
	/// </summary>
	const string Gems = "gemsdata.es?encrypt=true&password=SAVE_PASSWORD";
	const string Coins = "coinsdata.es?encrypt=true&password=SAVE_PASSWORD";

	public JobTests ()
	{
		// The order matters: state is cleared before Scenes.Start, so the start-up code reads
		// empty preferences and finds no save files.
		Engine.Reset ();
		PlayerPrefs.DeleteAll ();
		foreach (string save in Directory.GetFiles (".", "*.es")) File.Delete (save);
		UniqueObjectManager.CreatedObjects.Clear ();
		Scenes.Start ();
	}

	/// <summary>
	/// GameObject.Find only returns active objects, so these helpers throw a NullReferenceException
	/// when the named object is inactive or gone; tests that expect absence call Find directly and
	/// assert null.
	/// </summary>
	static UIScript UI => GameObject.Find ("UI").GetComponent<UIScript> ();
	static T Get<T> (string name) where T : Component => GameObject.Find (name).GetComponent<T> ();
	/// <summary>
	/// Invokes the button's onClick handlers with no pointer event, so a button can be pressed even
	/// if something covers it.
	/// </summary>
	static void Press (string name) => Get<Button> (name).onClick.Invoke ();

	[Fact]
	public void Loading_forwards_to_Main_and_the_panel_fades_after_five_seconds ()
	{
		Assert.Equal ("Main", SceneManager.GetActiveScene ().name);
		Assert.Equal ("meadow_island", PlayerPrefs.GetString ("map"));
		// 4.9 then 0.4 seconds brackets the five-second mark: the panel is still there at 4.9 and
		// gone at 5.3.
		Scenes.Wait (4.9f);
		Assert.NotNull (GameObject.Find ("LoadingPanel"));
		Scenes.Wait (0.4f);
		Assert.Null (GameObject.Find ("LoadingPanel"));
	}

	[Fact]
	public void Menu_set_up_for_a_new_player ()
	{
		Scenes.Wait (0.1f);
		Assert.False (UI.IntroTutorial.activeSelf);
		Assert.False (UI.MeadowIsland.GetComponent<CanvasGroup> ().interactable);
		Assert.False (UI.MeadowIslandButton.gameObject.activeSelf);
		Assert.True (UI.CandyIslandButton.gameObject.activeSelf);
		Assert.True (UI.RareGemsWindow.activeSelf);
		Assert.DoesNotContain (UI.PremiumWindow, window => window.activeSelf);
		Assert.False (UI.SpeedButton.activeSelf);
	}

	[Fact]
	public void Menu_set_up_follows_the_saved_round_the_map_and_premium ()
	{
		ES2.Save (1, "gamedata.es?tag=round&encrypt=true&password=SAVE_PASSWORD");
		PlayerPrefs.SetString ("map", "candy_island");
		PlayerPrefs.SetInt ("RareGemsWindow", 1);
		PlayerPrefs.SetInt ("PremiumDeathCount", 9);
		PlayerPrefs.SetInt ("premium", 1);
		Scenes.Wait (0.1f);
		Assert.True (UI.IntroTutorial.activeSelf);
		Assert.Equal (new Vector3 (0, -2, 10.25f), UI.IntroTutorial.transform.position);
		Assert.False (UI.CandyIslandButton.gameObject.activeSelf);
		Assert.True (UI.MeadowIslandButton.gameObject.activeSelf);
		Assert.False (UI.RareGemsWindow.activeSelf);
		Assert.DoesNotContain (UI.PremiumWindow, window => window.activeSelf);
		Assert.Equal ("Premium Active", UI.PremiumButton.transform.GetChild (0).GetComponent<Text> ().text);
		Assert.True (UI.SpeedButton.activeSelf);
	}

	[Theory]
	[InlineData (4, true)]
	[InlineData (3, false)]
	public void Premium_offer_comes_after_more_than_three_deaths (int deaths, bool offered)
	{
		PlayerPrefs.SetInt ("RareGemsWindow", 1);
		PlayerPrefs.SetInt ("PremiumDeathCount", deaths);
		Scenes.Wait (0.1f);
		Assert.Equal (offered, UI.PremiumWindow.Any (window => window.activeSelf));
		// An offered premium window resets the death count to 0; otherwise the count stays
		// unchanged, so 3 stays 3.
		Assert.Equal (offered ? 0 : deaths, PlayerPrefs.GetInt ("PremiumDeathCount"));
	}

	[Fact]
	public void Missile_tower_turns_to_its_target_pays_each_hit_and_kills ()
	{
		Enemy enemy = Scenes.Enemy (3, 0, 100);
		Scenes.Wait (1.5f);
		// Euler angles come back in the 0 to 360 range; the overload with a precision compares to
		// two decimal places.
		Assert.Equal (90, Get<Missile> ("MissileTower").TurretMesh.transform.rotation.eulerAngles.y, 2);
		Assert.Equal (60, enemy.health);
		Assert.Equal ("2", Get<Text> ("Money").text);
		Scenes.Wait (2);
		// Unity's overloaded == reports a destroyed object as null even though the C# reference is
		// not, which is why this compares with == instead of Assert.Null.
		Assert.True (enemy == null);
		// Money goes from 2 at 1.5 seconds to 6 after the kill, and the coin save holds the same
		// 6.
		Assert.Equal ("6", Get<Text> ("Money").text);
		Assert.Equal (6, ES2.Load<int> (Coins));
		Assert.Equal (1, PlayerPrefs.GetInt ("EnemiesKilled"));
	}

	[Fact]
	public void Second_missile_flies_while_the_first_is_out ()
	{
		// A 0.2-second delay, with the enemy farther out at 5.5, makes the second missile launch
		// before the first lands.
		Get<Missile> ("MissileTower").FireDelay = 0.2f;
		MissileProjectile second = Get<MissileProjectile> ("Missile2");
		Enemy enemy = Scenes.Enemy (5.5f, 0, 100);
		Scenes.Wait (0.5f);
		Assert.True (second.fired && second.gameObject.activeSelf);
		Scenes.Wait (0.6f);
		Assert.Equal (20, enemy.health);
	}

	[Fact]
	public void Targeter_prefers_ground_enemies_in_range_then_aims_up_at_air_ones ()
	{
		Enemy air = Scenes.Enemy (0, 3, 40, true);
		Enemy ground = Scenes.Enemy (0, -3, 40);
		Enemy far = Scenes.Enemy (6.5f, 0, 40);
		Scenes.Wait (1.5f);
		// By 1.5 seconds the enemy below the tower is gone while the one above keeps its full 40
		// health.
		Assert.True (ground == null);
		Assert.Equal (40, air.health);
		Scenes.Wait (1);
		Assert.True (air == null);
		// 345 degrees about x is -15 degrees, a turret tilted upward. The enemy at 6.5 still has
		// 40 health at 3.5 seconds, so it was never hit.
		Assert.Equal (345, Get<Missile> ("MissileTower").TurretMesh.transform.rotation.eulerAngles.x, 2);
		Scenes.Wait (1);
		Assert.Equal (40, far.health);
	}

	[Fact]
	public void Flamethrower_burns_ground_enemies_and_passes_over_air_ones ()
	{
		Enemy ground = Scenes.Enemy (20, 1, 50);
		Enemy air = Scenes.Enemy (20, 1.5f, 50, true);
		Scenes.Wait (1);
		// The flamethrower sits near x = 20; the enemy slightly higher there keeps its 50 health.
		Assert.True (ground == null);
		Assert.Equal (50, air.health);
		Assert.Equal (1, PlayerPrefs.GetInt ("EnemiesKilled"));
	}

	[Fact]
	public void Freezer_halves_the_speed_then_thaws_after_its_frozen_time ()
	{
		Enemy enemy = Scenes.Enemy (40, 1, 100);
		Scenes.Wait (0.1f);
		// Speed 2 is halved to 1 on the first freeze. It is still frozen at 1.9 seconds and back
		// to 2 by 2.1.
		Assert.Equal (1, enemy.speed);
		Assert.True (enemy.isFrozen);
		Assert.True (enemy.IceBox.activeSelf);
		Scenes.Wait (1.8f);
		Assert.True (enemy.isFrozen);
		Scenes.Wait (0.2f);
		Assert.Equal (2, enemy.speed);
		Assert.False (enemy.isFrozen);
		Assert.False (enemy.IceBox.activeSelf);
	}

	[Fact]
	public void Freezer_passes_over_air_and_slowed_enemies_and_a_new_hit_adds_to_the_time_left ()
	{
		Enemy air = Scenes.Enemy (40, 1, 100, true);
		Enemy slowed = Scenes.Enemy (40, 0.5f, 100);
		// The speed is set below its starting value before any frame runs, and the freezer then
		// leaves it at 0.4.
		slowed.speed = 0.4f;
		Enemy enemy = Scenes.Enemy (40, 1.5f, 100);
		Scenes.Wait (1);
		Assert.False (air.isFrozen || slowed.isFrozen);
		Assert.Equal (0.4f, slowed.speed);
		// Moving the enemy out and back at 1.0 and 1.1 seconds gives it a second hit. At 3.6 it is
		// still slowed, past the roughly two seconds one hit gave in the test above, and by 4.1 it
		// is back to 2.
		enemy.transform.position = new Vector3 (45, 0, 1);
		Scenes.Wait (0.1f);
		enemy.transform.position = new Vector3 (40, 0, 1);
		Scenes.Wait (2.5f);
		Assert.Equal (0.5f, enemy.speed);
		Scenes.Wait (0.5f);
		Assert.Equal (2, enemy.speed);
	}

	[Fact]
	public void Death_effects_are_taken_from_their_pools_and_freed_after_0_7_seconds ()
	{
		Scenes.Enemy (3, 0, 40);
		Scenes.Enemy (0, 3, 40, true);
		Scenes.Wait (1.5f);
		GameObject effect = GameObject.FindWithTag ("EnemyDeathParticle");
		// The ground death effect is placed at the enemy's position, with its container shown
		// until 0.7 seconds have passed.
		Assert.Equal (new Vector3 (3, 0, 0), effect.transform.position);
		Assert.True (effect.GetComponent<EnemyDeathParticle> ().container.activeSelf);
		Assert.Single (GameObject.FindGameObjectsWithTag ("EnemyDeathParticleActive"));
		Scenes.Wait (1);
		// After the air enemy dies, two effects carry the active tag, and the first effect's
		// container is hidden again.
		Assert.Equal (2, GameObject.FindGameObjectsWithTag ("EnemyDeathParticleActive").Length);
		Assert.False (effect.GetComponent<EnemyDeathParticle> ().container.activeSelf);
		Assert.Equal (new Vector3 (0, 1, 3), GameObject.FindWithTag ("AirDeathParticle").transform.position);
	}

	[Fact]
	public void A_gem_drops_from_burnt_enemies_and_a_tap_adds_it_to_the_gem_total ()
	{
		ES2.Save (19, Gems);
		// Spawns one-health enemies at the flamethrower, one every 0.05 seconds, until a gem
		// exists, and gives up after 100.
		for (int i = 0; i < 100 && !GameObject.FindWithTag ("Gem"); i++) {
			Scenes.Enemy (20, 1, 1);
			Scenes.Wait (0.05f);
		}
		GameObject gem = GameObject.FindWithTag ("Gem");
		Assert.Equal (new Vector3 (20, 0.52f, 1), gem.transform.position);
		GameObject second = (GameObject)Object.Instantiate (gem, new Vector3 (20, 0.52f, 3), gem.transform.rotation);
		Engine.Click (new Vector3 (20, 1, 0));
		Scenes.Wait (0.1f);
		// 19 saved gems plus the tapped one gives 20, and opening the menu keeps that total.
		Assert.Equal ("20", Get<Text> ("TotalGems").text);
		Press ("MenuButton");
		Assert.Equal ("20", Get<Text> ("TotalGems").text);
		// The second gem is tapped while the first still shrinks.
		Engine.Click (new Vector3 (20, 3, 0));
		Scenes.Wait (0.5f);
		Assert.True (gem == null);
		// The second tap raises the saved total to 21. The second gem is destroyed between 0.5 and
		// 0.7 seconds after its tap.
		Assert.Equal (21, ES2.Load<int> (Gems));
		Scenes.Wait (0.2f);
		Assert.True (second == null);
	}

	[Fact]
	public void Removing_towers_takes_them_out_of_the_scene_and_the_save ()
	{
		Scenes.Wait (0.1f);
		Laser laser = Get<Laser> ("LaserTower");
		turret turret = Get<turret> ("Turret");
		laser.StartCoroutine (laser.GetComponent<TowerMain> ().Remove ());
		turret.StartCoroutine (turret.GetComponent<TowerMain> ().Remove ());
		Scenes.Wait (0.1f);
		Assert.Null (GameObject.Find ("LaserTower"));
		Assert.Null (GameObject.Find ("Turret"));
		Assert.Null (laser.Line);
		Assert.Null (turret.FreezeLine);
		// Five towers minus the two removed leaves a saved count of 3, and the tower list keeps
		// the remaining three in their order.
		Assert.Equal (3, ES2.Load<int> ("uniquesave.es?tag=count"));
		Assert.Equal (new[] { "MissileTower", "FlameThrower", "Freezer" }, UniqueObjectManager.CreatedObjects.Select (tower => tower.name));
	}

	[Theory]
	[InlineData ("CoinPackage1", 20, 200)]
	[InlineData ("CoinPackage2", 100, 1000)]
	[InlineData ("CoinPackage3", 200, 2000)]
	public void Coin_packages_turn_gems_into_coins_while_conversions_are_left (string package, int cost, int coins)
	{
		ES2.Save (cost + 5, Gems);
		ES2.Save (100, Coins);
		PlayerPrefs.SetInt ("GemConversion", 1);
		Scenes.Wait (0.1f);
		// With one conversion left, only the first press converts. The gems drop from cost + 5 to
		// 5, the coins rise by the package amount, and the second press changes nothing.
		Press (package);
		Press (package);
		Assert.Equal (5, ES2.Load<int> (Gems));
		Assert.Equal (100 + coins, ES2.Load<int> (Coins));
		Assert.Equal ("CONVERSIONS REMAINING: 0", UI.GemConversionText.text);
		Assert.Equal ("5", Get<Text> ("TotalGems").text);
	}

	[Fact]
	public void Coin_package_with_too_few_gems_opens_the_not_enough_gems_window ()
	{
		ES2.Save (99, Gems);
		PlayerPrefs.SetInt ("GemConversion", 3);
		Scenes.Wait (0.1f);
		// 99 gems is below this package's cost of 100, so nothing is spent and the conversion
		// count stays at 3.
		Press ("CoinPackage2");
		Assert.Equal (99, ES2.Load<int> (Gems));
		Assert.Equal (3, PlayerPrefs.GetInt ("GemConversion"));
		Press ("NotEnoughGemsClose");
		Scenes.Wait (0.3f);
		Assert.Null (GameObject.Find ("NotEnoughGems"));
	}

	[Fact]
	public void Restart_resets_the_save_keeps_the_best_round_and_reloads_Main ()
	{
		PlayerPrefs.SetInt ("CurrentRound", 7);
		PlayerPrefs.SetInt ("BestRound", 5);
		PlayerPrefs.SetInt ("CandyBestRound", 2);
		ES2.Save (3, "gamedata.es?tag=round&encrypt=true&password=SAVE_PASSWORD");
		Scenes.Wait (5.5f);
		UIScript before = UI;
		Press ("MenuButton");
		Press ("RestartButton");
		// Restart sets coins to 250, deletes gamedata.es and empties the tower save. The best
		// round becomes 7 from the current round, which beats 5; the candy best stays 2, and the
		// death count goes from 0 to 1.
		Assert.Equal (250, ES2.Load<int> (Coins));
		Assert.False (File.Exists ("gamedata.es"));
		Assert.Equal (0, ES2.Load<int> ("uniquesave.es?tag=count"));
		Assert.Equal (7, PlayerPrefs.GetInt ("BestRound"));
		Assert.Equal (2, PlayerPrefs.GetInt ("CandyBestRound"));
		Assert.Equal (1, PlayerPrefs.GetInt ("PremiumDeathCount"));
		Assert.NotNull (GameObject.Find ("LoadingPanel"));
		Scenes.Wait (2.1f);
		// By 2.1 seconds after Restart, the old UI is destroyed and a new one has been built.
		Assert.True (before == null);
		Assert.NotNull (GameObject.Find ("UI"));
	}

	[Fact]
	public void Music_button_turns_the_music_off_and_on_with_a_fade ()
	{
		Scenes.Wait (0.1f);
		Press ("MenuButton");
		GameObject music = GameObject.Find ("MusicButton");
		Press ("MusicButton");
		// The first press stores 1, shows child 1 and fades the volume near 0. The second press
		// stores 0, shows child 0 and brings the volume back close to 0.5.
		Assert.Equal (1, PlayerPrefs.GetInt ("BackgroundMusic"));
		Assert.True (music.transform.GetChild (1).gameObject.activeSelf);
		Scenes.Wait (1.1f);
		Assert.InRange (Camera.main.GetComponent<AudioSource> ().volume, 0, 0.01f);
		Press ("MusicButton");
		Scenes.Wait (1.1f);
		Assert.Equal (0, PlayerPrefs.GetInt ("BackgroundMusic"));
		Assert.True (music.transform.GetChild (0).gameObject.activeSelf);
		Assert.InRange (Camera.main.GetComponent<AudioSource> ().volume, 0.49f, 0.5f);
	}

	[Fact]
	public void Speed_button_cycles_the_time_scale ()
	{
		PlayerPrefs.SetInt ("premium", 1);
		Scenes.Wait (0.1f);
		// The cycle steps through 1.5, 2, 2.5 and back to 1; a scale of 3 is outside it and stays
		// 3.
		foreach ((string text, float scale) in new[] { ("x1.5", 1.5f), ("x2", 2f), ("x2.5", 2.5f), ("x1", 1f) }) {
			Press ("SpeedButton");
			Assert.Equal (text, Get<Text> ("SpeedText").text);
			Assert.Equal (scale, Time.timeScale);
		}
		Time.timeScale = 3;
		Press ("SpeedButton");
		Assert.Equal (3, Time.timeScale);
	}

	[Fact]
	public void Rating_gives_500_coins_and_either_button_stops_the_asking ()
	{
		Scenes.Wait (0.1f);
		// Either button stores the flag. Only Rate pays, adding 500 to the 600 stored under money
		// to make 1100.
		Press ("DontAskAgainButton");
		Assert.Equal (1, PlayerPrefs.GetInt ("RateDontAskAgain"));
		Assert.Equal (0, PlayerPrefs.GetInt ("money"));
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.SetInt ("money", 600);
		Press ("RateButton");
		Assert.Equal (1, PlayerPrefs.GetInt ("RateDontAskAgain"));
		Assert.Equal (1100, PlayerPrefs.GetInt ("money"));
	}

	[Fact]
	public void Closing_the_rare_gems_window_lets_the_premium_offer_come_and_close ()
	{
		// A count of 3 offers nothing at first. The restart adds one death, so after the reload
		// the count is 4, and one premium window opens.
		PlayerPrefs.SetInt ("PremiumDeathCount", 3);
		Scenes.Wait (0.1f);
		Press ("RareGemsClose");
		Assert.Equal (1, PlayerPrefs.GetInt ("RareGemsWindow"));
		Scenes.Wait (0.3f);
		Assert.False (UI.RareGemsWindow.activeSelf);
		Press ("MenuButton");
		Press ("RestartButton");
		Scenes.Wait (2.2f);
		GameObject offer = UI.PremiumWindow.Single (window => window.activeSelf);
		// The close button's name ends with the same last character as the open window's name.
		Press ("PremiumClose" + offer.name.Last ());
		Scenes.Wait (0.3f);
		Assert.DoesNotContain (UI.PremiumWindow, window => window.activeSelf);
	}

	[Fact]
	public void Menu_shows_the_best_rounds_and_the_gem_total ()
	{
		PlayerPrefs.SetInt ("BestRound", 3);
		PlayerPrefs.SetInt ("CandyBestRound", 4);
		PlayerPrefs.SetInt ("MiniBestRound", 5);
		ES2.Save (7, Gems);
		Scenes.Wait (0.1f);
		Press ("MenuButton");
		Assert.Equal (new[] { "3", "4", "5", "7" }, new[] { "MeadowIslandHighScore", "CandyIslandHighScore", "MiniIslandHighScore", "TotalGems" }.Select (name => Get<Text> (name).text));
	}

	[Fact]
	public void Quitting_counts_as_a_death ()
	{
		PlayerPrefs.SetInt ("PremiumDeathCount", 2);
		Scenes.Wait (0.1f);
		Application.Quit ();
		// Quitting adds one to the death count, so 2 becomes 3.
		Assert.Equal (3, PlayerPrefs.GetInt ("PremiumDeathCount"));
	}

	[Fact]
	public void Bubble_hides_itself_when_tapped ()
	{
		Scenes.Wait (0.1f);
		Press ("Bubble");
		Assert.Null (GameObject.Find ("Bubble"));
	}

	[Fact]
	public void Panel_animations_run_to_their_ends ()
	{
		Scenes.Wait (0.1f);
		GameObject menu = UI.MenuUI;
		menu.SetActive (true);
		UIAnimations animations = menu.GetComponent<UIAnimations> ();
		animations.StartCoroutine (animations.TextAnimation ());
		Scenes.Wait (2.5f);
		// Halfway through, the menu's x scale is about 0.5; it reaches 1 by 5.2 seconds.
		Assert.Equal (0.5f, menu.transform.localScale.x, 1);
		Scenes.Wait (2.7f);
		Assert.Equal (1, menu.transform.localScale.x);
		animations.ZoomInSlow ();
		Scenes.Wait (0.3f);
		// ZoomInSlow shows alpha 0 at 0.3 seconds, then full scale and alpha 1 by 0.7.
		Assert.Equal (0, menu.GetComponent<CanvasGroup> ().alpha);
		Scenes.Wait (0.4f);
		Assert.Equal (new Vector3 (1, 1, 1), menu.transform.localScale);
		Assert.Equal (1, menu.GetComponent<CanvasGroup> ().alpha);
		animations.ZoomInBuild ();
		Scenes.Wait (0.3f);
		Assert.Equal (0.83f, menu.transform.localScale.x);
		animations.StartCoroutine (animations.BuildUIAnimationOUT ());
		Scenes.Wait (0.3f);
		// Building out hides the menu's parent object, not just the menu itself.
		Assert.False (menu.transform.parent.gameObject.activeSelf);
	}
}
