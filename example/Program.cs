// The start: does the engine's part. It builds the Preload and Main scenes in code, as the Unity
// scenes would hold them, runs the frames and feeds the player's input from typed commands.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vectrosity;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every object the scenes need and drives the frames; Start must run first, since only it
/// hooks the builders and loads a scene.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// One frame's length in unscaled seconds; Engine.Frame multiplies it by Time.timeScale, so at
	/// a time scale of 2 each frame advances game time by 1/30 s.
	/// </summary>
	public const float FrameTime = 1 / 60f;
	/// <summary>
	/// Pre-incremented in Enemy, so spawned enemies are named Enemy1, Enemy2 and so on; it is never
	/// reset, which keeps the names distinct for the whole run.
	/// </summary>
	static int enemies;

	/// <summary>
	/// Hooks the scene builders, loads Preload and runs the first frame, where the loader forwards to Main.
	/// </summary>
	public static void Start ()
	{
		// The stub's LoadScene first destroys objects whose root is not kept and then calls this
		// handler at once, so the hook has to be in place before LoadScene; any scene name other
		// than Preload builds Main.
		SceneManager.sceneLoaded += scene => { if (scene.name == "Preload") BuildPreload (); else BuildMain (); };
		SceneManager.LoadScene ("Preload");
		Engine.Frame (FrameTime);
	}

	public static void Wait (float seconds)
	{
		// Seconds become a whole count of frames: 0.5 gives 30 frames, 0.005 rounds to 0 and runs
		// none, and a negative value runs none either.
		for (int i = (int)Math.Round (seconds / FrameTime); i > 0; i--) Engine.Frame (FrameTime);
	}

	public static Enemy Enemy (float x, float z, float health, bool air = false)
	{
		// The "enemy" tag is what Targeter scans for; the enemy stands on the ground at (x, 0, z).
		GameObject enemy = Make ("Enemy" + ++enemies, null, x, 0, z, "enemy");
		// A sphere of the default 0.5 radius, so PhysicsStep reports contacts with tower
		// projectiles and Physics.Raycast can hit the enemy.
		enemy.AddComponent<Collider> ();
		Enemy component = enemy.AddComponent<Enemy> ();
		component.air = air;
		component.speed = 2;
		component.health = health;
		// Make places children by offset, so AimPoint ends up at (x, 0.5, z), half a unit above
		// the enemy.
		Make ("AimPoint", Make ("Body", enemy), 0, 0.5f);
		component.HealthBar = Make ("HealthBar", enemy).AddComponent<Slider> ();
		// The bar starts at the full health value, so it uses the same scale as health.
		component.HealthBar.value = health;
		component.IceBox = Make ("IceBox", enemy);
		// Hidden until the enemy is frozen; Enemy.freezeEnemy hides it again on thawing.
		component.IceBox.SetActive (false);
		return component;
	}

	static void BuildPreload ()
	{
		GameObject loading = Make ("Loading", null, tag: "Loading");
		GameObject panel = Panel ("LoadingPanel", loading, true);
		// The preloader gets the slider that sits inside the active LoadingPanel.
		loading.AddComponent<preloader> ().slider = Make ("LoadingBar", panel).AddComponent<Slider> ();
	}

	static void BuildMain ()
	{
		// The camera sits at height 10 over the origin and is found through the MainCamera tag;
		// the stub's camera maps a screen point (x, y) to world (x, z), so "click X Y" aims at
		// ground coordinates.
		GameObject camera = Make ("Main Camera", null, 0, 10, 0, "MainCamera");
		camera.AddComponent<Camera> ();
		camera.AddComponent<AudioSource> ().volume = 0.5f;

		GameObject global = Make ("GlobalScript", null, tag: "GlobalScript");
		GlobalScript globalScript = global.AddComponent<GlobalScript> ();
		globalScript.SoundsComponent = global.AddComponent<Sounds> ();
		global.AddComponent<AudioSource> ();
		GameObject prefabs = Make ("Prefabs", null);
		// Deactivating the container hides its children from Find, FindWithTag and the frame loop,
		// so the Gem template never runs and never shows in PrintState; clones made by Instantiate
		// have no parent and are active.
		prefabs.SetActive (false);
		globalScript.Gem = Make ("Gem", prefabs, tag: "Gem");
		// The gem's Sounds field points at the GlobalScript object, which carries the Sounds
		// component and an AudioSource.
		globalScript.Gem.AddComponent<Gem> ().Sounds = global;
		globalScript.Gem.AddComponent<Collider> ();

		Make ("SaveManager", null, tag: "SaveManager").AddComponent<UniqueSaveManager> ();
		GameObject money = Make ("Money", null, tag: "Money");
		money.AddComponent<Text> ();
		money.AddComponent<Money> ();
		Make ("TotalGems", null, tag: "TotalGems").AddComponent<Text> ();
		Make ("Effect", Make ("GemCollectParticle", null, tag: "GemCollectParticle"));
		// Makes three pool objects: two named EnemyDeathParticle that share the tag
		// EnemyDeathParticleActive, and one AirDeathParticle; GameObject.Find by name returns only
		// the first of the pair.
		foreach (string pool in new[] { "EnemyDeathParticle", "EnemyDeathParticle", "AirDeathParticle" }) {
			EnemyDeathParticle particle = Make (pool, null, tag: pool + "Active").AddComponent<EnemyDeathParticle> ();
			particle.container = Make ("Container", particle.gameObject);
			particle.shadow = Make ("Shadow", particle.container);
			// Hiding Container also hides Shadow, since activeInHierarchy follows the parent.
			particle.container.SetActive (false);
		}

		// Towers stand 20 units apart along x, at 0, 20, 40, 60 and 80. Only the missile tower
		// gets its range set here: 6 units measured across the ground, so an enemy at (3, 0, 5) is
		// inside (distance about 5.83) and one at (5, 0, 5) is not (about 7.07).
		GameObject missileTower = Tower ("MissileTower", 0).gameObject;
		missileTower.GetComponent<TowerMain> ().range = 6;
		missileTower.AddComponent<Targeter> ();
		missileTower.AddComponent<AudioSource> ();
		TowerCoins coins = missileTower.AddComponent<TowerCoins> ();
		coins.CoinsCollect = Make ("CoinsCollect", missileTower);
		Make ("CoinsIcon", coins.CoinsCollect);
		Make ("CoinsText", coins.CoinsCollect).AddComponent<Text> ();
		// The coin pop-up, with its icon and text, starts hidden.
		coins.CoinsCollect.SetActive (false);
		Missile missile = missileTower.AddComponent<Missile> ();
		missile.active = true;
		missile.damage = 40;
		missile.FireSpeed = 10;
		missile.FireDelay = 1;
		// FirePoint and both projectiles start one unit above the tower.
		missile.FirePoint = Make ("FirePoint", missileTower, 0, 1);
		missile.TurretMesh = Make ("TurretMesh", missileTower);
		missile.Range = Make ("Range", missileTower);
		missile.Blast = Make ("Blast", missileTower);
		missile.Projectiles = new GameObject[2];
		for (int i = 0; i < 2; i++) {
			missile.Projectiles[i] = Make ("Missile" + (i + 1), missileTower, 0, 1);
			missile.Projectiles[i].AddComponent<Collider> ();
			// Each projectile has its own collider and points back to its tower through build.
			missile.Projectiles[i].AddComponent<MissileProjectile> ().build = missileTower;
		}

		GameObject flameThrower = Tower ("FlameThrower", 20).gameObject;
		flameThrower.AddComponent<FlameThrower> ().Damage = 1;
		GameObject flame = Make ("Flame", flameThrower, 0, 0, 1);
		// With a radius of 1 against an enemy's 0.5, the flame touches any enemy whose centre is
		// within 1.5 of (20, 0, 1), for example one at (20, 0, 2.4).
		flame.AddComponent<Collider> ().radius = 1;
		flame.AddComponent<FlamethrowerProjectile> ().build = flameThrower;

		GameObject freezerTower = Tower ("Freezer", 40).gameObject;
		Freezer freezer = freezerTower.AddComponent<Freezer> ();
		freezer.FrozenTime = 2;
		freezer.FreezeDamage = 0.5f;
		GameObject frost = Make ("Frost", freezerTower, 0, 0, 1);
		frost.AddComponent<Collider> ().radius = 1;
		// Same layout as the flame: a radius-1 trigger one unit in front of the tower at x = 40.
		frost.AddComponent<FreezerProjectile> ().build = freezerTower;

		TowerMain laser = Tower ("LaserTower", 60);
		// Overrides the name that Tower set, so this tower is known as Laser rather than
		// LaserTower.
		laser.TowerName = "Laser";
		laser.gameObject.AddComponent<Laser> ().Line = new VectorLine ();
		turret turret = Tower ("Turret", 80).gameObject.AddComponent<turret> ();
		turret.Line = new VectorLine ();
		turret.FreezeLine = new VectorLine ();

		BuildUI ();
	}

	static void BuildUI ()
	{
		UIScript ui = Make ("UI", null).AddComponent<UIScript> ();
		// The menu panel starts hidden; the button handler reads the captured local menu, then
		// shows it, zooms it in and refreshes its data.
		GameObject menu = ui.MenuUI = Panel ("MenuUI", ui.gameObject, false);
		ui.MenuButton = MakeButton ("MenuButton", ui.gameObject, () => {
			menu.SetActive (true);
			menu.GetComponent<UIAnimations> ().ZoomIn ();
			ui.UpdateMenuData ();
			ui.UpdateGems ();
		});
		ui.MeadowIslandHighScore = Make ("MeadowIslandHighScore", menu).AddComponent<Text> ();
		ui.CandyIslandHighScore = Make ("CandyIslandHighScore", menu).AddComponent<Text> ();
		ui.MiniIslandHighScore = Make ("MiniIslandHighScore", menu).AddComponent<Text> ();
		ui.MeadowIsland = Panel ("MeadowIsland", menu, true);
		ui.MeadowIslandButton = MakeButton ("MeadowIslandButton", ui.MeadowIsland, null);
		ui.CandyIsland = Panel ("CandyIsland", menu, true);
		ui.CandyIslandButton = MakeButton ("CandyIslandButton", ui.CandyIsland, null);
		ui.MiniIsland = Panel ("MiniIsland", menu, true);
		ui.MiniIslandButton = MakeButton ("MiniIslandButton", ui.MiniIsland, null);
		ui.PremiumButton = MakeButton ("PremiumButton", menu, null).gameObject;
		Make ("PremiumText", ui.PremiumButton).AddComponent<Text> ().text = "Get Premium";
		MakeButton ("RestartButton", menu, ui.RestartGame);
		// Declared first so the lambda can capture the variable; it is assigned before any click
		// can run the handler.
		GameObject music = null;
		music = MakeButton ("MusicButton", menu, () => ui.BackgroundMusic (music)).gameObject;
		Make ("MusicOn", music);
		// Music starts on: MusicOn is shown and MusicOff is hidden.
		Make ("MusicOff", music).SetActive (false);

		// The lambda looks up child 0 at click time; SpeedText, made on the next line, is the
		// button's first child, so that is the Text passed in.
		ui.SpeedButton = MakeButton ("SpeedButton", ui.gameObject, () => ui.ChangeTimeScale (ui.SpeedButton.transform.GetChild (0).GetComponent<Text> ())).gameObject;
		Make ("SpeedText", ui.SpeedButton).AddComponent<Text> ().text = "x1";
		ui.IntroTutorial = Make ("IntroTutorial", ui.gameObject);
		ui.Review = Make ("Review", ui.gameObject);
		MakeButton ("RateButton", ui.Review, ui.AddBonusCoins);
		MakeButton ("DontAskAgainButton", ui.Review, ui.DontAskAgain);

		ui.RareGemsWindow = Panel ("RareGemsWindow", ui.gameObject, false);
		MakeButton ("RareGemsClose", ui.RareGemsWindow, () => {
			ui.CloseRareGemsWindow ();
			ui.RareGemsWindow.GetComponent<UIAnimations> ().ZoomOut ();
		});
		ui.PremiumWindow = new GameObject[2];
		for (int i = 0; i < 2; i++) {
			ui.PremiumWindow[i] = Panel ("PremiumWindow" + (i + 1), ui.gameObject, false);
			// Each premium window gets its own close button, and both buttons call
			// ClosePremiumWindow.
			MakeButton ("PremiumClose" + (i + 1), ui.PremiumWindow[i], ui.ClosePremiumWindow);
		}

		GameObject iap = ui.IAPCanvas = Make ("IAPCanvas", ui.gameObject, tag: "IAP");
		GameObject packages = Make ("GemConversion", iap);
		MakeButton ("CoinPackage1", packages, ui.CoinPackage1);
		MakeButton ("CoinPackage2", packages, ui.CoinPackage2);
		MakeButton ("CoinPackage3", packages, ui.CoinPackage3);
		ui.GemConversionText = Make ("GemConversionText", packages).AddComponent<Text> ();
		// Stored in a static field of UIScript rather than on the instance.
		UIScript.IAPGems = Make ("IAPGems", iap);
		GameObject notEnoughGems = Panel ("NotEnoughGems", iap, false);
		// ZoomOut is bound here as a method group, to this panel's own UIAnimations.
		MakeButton ("NotEnoughGemsClose", notEnoughGems, notEnoughGems.GetComponent<UIAnimations> ().ZoomOut);

		MakeButton ("Bubble", ui.gameObject, null).gameObject.AddComponent<bubble> ();
	}

	static TowerMain Tower (string name, float x)
	{
		// Towers are tagged Tower, which PrintState lists. They are also added to CreatedObjects,
		// whose names UniqueSaveManager.Save writes out.
		GameObject tower = Make (name, null, x, tag: "Tower");
		UniqueObjectManager.CreatedObjects.Add (tower);
		TowerMain main = tower.AddComponent<TowerMain> ();
		// TowerName defaults to the object name; callers may override it, as the laser does.
		main.TowerName = name;
		return main;
	}

	static GameObject Panel (string name, GameObject parent, bool active)
	{
		GameObject panel = Make (name, parent);
		panel.AddComponent<CanvasGroup> ();
		panel.AddComponent<UIAnimations> ();
		// The components are added while the panel is still active, and the stub sends Awake on
		// AddComponent, before SetActive applies the requested state.
		panel.SetActive (active);
		return panel;
	}

	static Button MakeButton (string name, GameObject parent, UnityAction onClick)
	{
		Button button = Make (name, parent).AddComponent<Button> ();
		// A null action leaves the button with no listener, so pressing it does nothing.
		if (onClick != null) button.onClick.AddListener (onClick);
		return button;
	}

	// The position is given as an offset from the parent.
	static GameObject Make (string name, GameObject parent, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
	{
		GameObject obj = new GameObject (name) { tag = tag };
		// The bool conversion treats a destroyed parent as absent, and the object is then placed
		// at the bare offset.
		if (parent) obj.transform.SetParent (parent.transform);
		// Placed after parenting, the stub stores the position as an offset from the parent. For
		// example, FirePoint made at (0, 1) on a tower at the origin sits at (0, 1, 0) and moves
		// with the tower.
		obj.transform.position = (parent ? parent.transform.position : new Vector3 ()) + new Vector3 (x, y, z);
		return obj;
	}
}

/// <summary>
/// Reads commands from standard input until it ends, runs one frame after each command other than
/// wait, and prints the state.
/// </summary>
public static class Program
{
	public static void Main ()
	{
		// Invariant culture makes float.Parse accept "1.5" and makes printed numbers use a dot,
		// whatever the system locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Start ();
		for (string line; (line = Console.ReadLine ()) != null;) {
			// Empty entries are dropped, so extra spaces are harmless and a blank line is skipped.
			string[] word = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (word.Length == 0) continue;
			switch (word[0]) {
			case "enemy":
				// Needs three numbers after the command; a missing word or a malformed number
				// throws and ends the run. The enemy is an air enemy only when the fifth word is
				// exactly "air".
				Scenes.Enemy (float.Parse (word[1]), float.Parse (word[2]), float.Parse (word[3]), word.Length > 4 && word[4] == "air");
				break;
			case "wait":
				Scenes.Wait (float.Parse (word[1]));
				break;
			case "click":
				// The click is consumed in the frame that this command runs next, so
				// GetMouseButtonDown sees it for that one frame only.
				Engine.Click (new Vector3 (float.Parse (word[1]), float.Parse (word[2]), 0));
				break;
			case "press":
				// Find searches only active objects, so a button inside a hidden panel, or an
				// unknown name, does nothing.
				GameObject.Find (word[1])?.GetComponent<Button> ()?.onClick.Invoke ();
				break;
			case "remove":
				TowerMain tower = GameObject.Find (word[1])?.GetComponent<TowerMain> ();
				// StartCoroutine runs Remove up to its first yield at once; the rest runs on later
				// frames.
				tower?.StartCoroutine (tower.Remove ());
				break;
			case "quit":
				// Quit sends OnApplicationQuit; returning here skips the second Quit after the
				// loop.
				Application.Quit ();
				return;
			default:
				Console.WriteLine ("commands: enemy X Z HEALTH [air] | wait SECONDS | click X Y | press NAME | remove NAME | quit");
				// An unknown command prints the help and skips both the frame and the state.
				continue;
			}
			// The wait command has already run its own frames, so "wait 0" runs no frame at all.
			if (word[0] != "wait") Engine.Frame (Scenes.FrameTime);
			PrintState ();
		}
		Application.Quit ();
	}

	/// <summary>
	/// Lists only objects in the active hierarchy, so hidden panels, the Gem template and objects
	/// destroyed in the last frame do not appear.
	/// </summary>
	static void PrintState ()
	{
		foreach (Enemy enemy in Object.FindObjectsOfType<Enemy> ())
			Console.WriteLine ($"{enemy.gameObject.name} ({enemy.tag}) health {enemy.health} speed {enemy.speed}{(enemy.isFrozen ? " frozen" : "")}");
		foreach (GameObject gem in GameObject.FindGameObjectsWithTag ("Gem"))
			Console.WriteLine ($"gem at {gem.transform.position}");
		foreach (GameObject tower in GameObject.FindGameObjectsWithTag ("Tower"))
			Console.WriteLine ($"tower {tower.name}{(tower.GetComponent<Missile> () is Missile missile ? " turret " + missile.TurretMesh.transform.rotation.eulerAngles : "")}");
		foreach (Text text in Object.FindObjectsOfType<Text> ())
			Console.WriteLine ($"text {text.gameObject.name}: {text.text}");
		foreach (CanvasGroup panel in Object.FindObjectsOfType<CanvasGroup> ())
			Console.WriteLine ($"panel {panel.gameObject.name} alpha {panel.alpha:0.00}");
		Console.WriteLine ($"time scale {Time.timeScale}\n");
	}
}
