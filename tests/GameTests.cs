/*
 * Runs the real scenes through the host one frame at a time and checks the menu, the level pages,
 * loading, scores and the zombie round. Helpers load a scene with one frame, click a button and
 * then let three frames pass, or send the car's collider to an object as a hit. The host, the
 * prefs and the scripts keep static state, so the tests run one at a time and each one starts by
 * clearing that state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>The game's jobs, run through the scenes as the host runs them.</summary>
public class GameTests {

	static GameTests () {
		// Application.scenes is static, so the scenes are registered once for every test.
		Scenes.Register ();
	}

	// a first start: the scripts' static state as a new process has it
	public GameTests () {
		// xUnit makes a new instance for each test. DeleteAll clears only the keys in memory and
		// leaves the file as it is.
		PlayerPrefs.DeleteAll ();
		menu.currentPage = 0;
		menu.isGameOverPanel = "No";
		UtilityManager.Instance.pages.Clear ();
	}

	static void Load (string scene) {
		Application.LoadLevel (scene);
		// The pending scene is built at the end of this one frame, with Awake and Start already
		// run.
		Frames (1);
	}

	static void Frames (int count) {
		for (int i = 0; i < count; i++) {
			Application.Frame ();
		}
	}

	static void OpenLevels () {
		Load ("mainMenu");
		Frames (5);
		Click ("PlayButton");
	}

	static GameObject Find (string name) => GameObject.Find (name);

	static void Click (string name) {
		Find (name).GetComponent<Button> ().OnPointerClick ();
		Frames (3);
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so hitting a hidden or missing name throws.
	/// </summary>
	static void Hit (string name) => Find (name).SendMessage ("OnTriggerEnter", Find ("Car").GetComponentInChildren<Collider> ());

	static menu Menu => Find ("Canvas").GetComponent<menu> ();

	static Transform Level (int number) => Menu.chooseLevel.transform.Find ("Level" + number);

	[Fact]
	public void OpeningTheMenuBuildsTheLevelsAndSlidesThePlayButtonIn () {
		Load ("mainMenu");
		Assert.Equal ("099999999999999999", PlayerPrefs.GetString ("Level", ""));
		Assert.Equal (Enumerable.Range (1, 18).Select (i => i <= 6), Enumerable.Range (1, 18).Select (i => Level (i).gameObject.activeSelf));
		// Level 18 takes the last slot of the third page, and levels 1 and 7 share the first slot,
		// so the pages reuse six positions.
		Assert.Equal (new Vector3 (121, -40, 0), Level (18).localPosition);
		Frames (4);
		// Null means the button is still inactive. After the fifth frame it sits left of centre
		// within half the 800-wide screen, and five more frames bring it to (0, -60).
		Assert.Null (Find ("PlayButton"));
		Frames (1);
		Assert.InRange (Find ("PlayButton").transform.localPosition.x, -Screen.width / 2f, -1);
		Frames (5);
		Assert.Equal (new Vector3 (0, -60, 0), Find ("PlayButton").transform.localPosition);
	}

	[Fact]
	public void PlayShowsEachLevelsLockOrStarsAndALockedLevelCantBeClicked () {
		PlayerPrefs.SetString ("Level", "321099999999999999");
		OpenLevels ();
		Assert.False (Menu.startScreen.activeSelf);
		foreach (int level in new[] { 1, 2, 3, 4, 5 }) {
			// The lit stars follow the string: 3, 2, 1 and 0 for levels 1 to 4, and none for the
			// locked level 5.
			Assert.Equal (Math.Max (4 - level, 0), Enumerable.Range (1, 3).Count (s => Level (level).Find ("full " + s).gameObject.activeSelf));
			Assert.Equal (level == 5, Level (level).Find ("Lock").gameObject.activeSelf);
			Assert.Equal (level < 5, Level (level).Find ("Text").gameObject.activeSelf);
			Assert.Equal (level < 5, Level (level).GetComponent<Button> ().interactable);
		}
		Click ("Level5");
		Assert.True (Menu.chooseLevel.activeSelf);
	}

	[Fact]
	public void TheArrowsTurnThePagesWithinTheFirstAndTheLast () {
		OpenLevels ();
		Assert.False (Find ("Left").GetComponent<Button> ().interactable);
		Click ("Right");
		Assert.False (Level (1).gameObject.activeSelf);
		Assert.Equal (new Vector3 (-121, 40, 0), Level (1).localPosition);
		Assert.Equal (new Vector3 (-121, 40, 0), Level (7).localPosition);
		Click ("Right");
		Assert.False (Find ("Right").GetComponent<Button> ().interactable);
		// Calling past the last page, and later past the first, bypasses the disabled buttons, and
		// the page still stays at 2 and 0.
		Menu.ChangeLevelsRight ();
		Frames (3);
		Assert.Equal (2, menu.currentPage);
		Assert.True (Level (13).gameObject.activeSelf);
		Click ("Left");
		Click ("Left");
		Menu.ChangeLevelsLeft ();
		Assert.Equal (0, menu.currentPage);
	}

	[Fact]
	public void PickingALevelTracksItAndOpensTheControlChoice () {
		OpenLevels ();
		Click ("Level1");
		Assert.Equal (new[] { "Level1" }, UtilityManager.Instance.pages);
		Assert.Equal (1, menu.currentLevel);
		Assert.True (Menu.chooseControl.activeSelf && !Menu.chooseLevel.activeSelf);
	}

	[Fact]
	public void ChoosingTheControlOpensTheLevelOnceTheLoadingPassesEightTenths () {
		OpenLevels ();
		Menu.PlayLevel (1);
		Find ("ShakeControl").GetComponent<Button> ().OnPointerClick ();
		Assert.True (menu.shakeControl && Menu.loadingPanel.activeSelf);
		Frames (3);
		Assert.Equal (0, Application.loadedLevel);
		// The host adds 0.3 per frame to progress, capped at 0.9. A load only completes on a frame
		// that begins at 0.9 with activation allowed.
		Assert.Equal (0.6, Menu.slider.value, 3);
		Frames (1);
		Assert.Equal (1, Application.loadedLevel);
	}

	[Fact]
	public void ChangeStarsKeepsTheBestScoreAndAFirstScoreUnlocks () {
		Load ("mainMenu");
		menu.ChangeStars (2, 2);
		menu.ChangeStars (2, 1);
		menu.ChangeStars (1, 3);
		// Level 2 keeps its better 2 over the later 1, level 1 takes 3, and levels never scored
		// stay 9.
		Assert.Equal ("329999999999999999", PlayerPrefs.GetString ("Level", ""));
		Frames (5);
		Click ("PlayButton");
		Assert.True (Level (2).Find ("full 2").gameObject.activeSelf && Level (2).GetComponent<Button> ().interactable);
	}

	[Fact]
	public void TheLinkIsOpenedAndQuitEndsTheGame () {
		Load ("mainMenu");
		StringWriter output = new StringWriter ();
		// OpenURL only writes the address to the output, so capturing it shows that the link was
		// opened.
		Console.SetOut (output);
		Click ("LinkButton");
		Click ("QuitButton");
		Assert.Contains ("https://example.org/", output.ToString ());
		Assert.True (Application.hasQuit);
	}

	[Fact]
	public void AZombieAttacksTheCivilianAndItsFourthAttackEatsIt () {
		Load ("scene1");
		Animator zombie = Find ("Zombie1").GetComponentInChildren<Animator> ();
		// A frame is 0.1 s of game time. Here 16 frames are 1.6 s, and the round is lost between
		// frame 54 and frame 61.
		Frames (16);
		Assert.StartsWith ("attack", zombie.state);
		Assert.True (SafeZone.zombieTextShake);
		Frames (38);
		Assert.False (SafeZone.gameOver);
		Frames (7);
		Assert.Equal ("Zombies ate the civilian", SafeZone.gameOverMessage);
		Assert.True (Find ("Model").GetComponent<Animator> ().GetBool ("isDead"));
		Frames (1);
		Assert.StartsWith ("eat", zombie.state);
	}

	[Fact]
	public void TheCarKillsAZombieOnceAndItStopsForGood () {
		Load ("scene1");
		Frames (16);
		Hit ("Zombie1");
		// A second hit on the same zombie must not count again, so three zombies go to two.
		Hit ("Zombie1");
		Assert.Equal (2, SafeZone.nbZombie);
		GameObject zombie = Find ("Zombie1");
		Assert.True (zombie.transform.Find ("Splash").gameObject.activeSelf);
		Assert.False (zombie.GetComponentInChildren<Animator> ().enabled || zombie.GetComponent<AudioSource> ().enabled || zombie.GetComponent<BoxCollider> ().enabled);
		Hit ("Zombie2");
		Hit ("Zombie3");
		Vector3 position = Find ("Zombie3").transform.position;
		Frames (100);
		Assert.False (SafeZone.gameOver);
		Assert.Equal (position, Find ("Zombie3").transform.position);
	}

	[Fact]
	public void HittingTheCivilianLosesOnlyWhileZombiesRemain () {
		Load ("scene1");
		Hit ("Civilian");
		Assert.Equal ("You killed the civilian", SafeZone.gameOverMessage);
		Assert.DoesNotContain (Find ("Target").GetComponentsInChildren<Rigidbody> (), body => body.isKinematic);
		// Reloading resets the round through SafeZone.Start before the second case.
		Load ("scene1");
		Hit ("Zombie1");
		Hit ("Zombie2");
		Hit ("Zombie3");
		Hit ("Civilian");
		Assert.False (SafeZone.gameOver);
	}

	[Fact]
	public void EachLevelStartsANewRound () {
		// These stale values from an earlier round must be overwritten when the scene loads.
		SafeZone.nbZombie = 0;
		SafeZone.gameOver = SafeZone.zombieTextShake = true;
		Load ("scene1");
		Assert.Equal (3, SafeZone.nbZombie);
		Assert.False (SafeZone.gameOver || SafeZone.zombieTextShake);
	}

	[Fact]
	public void TheSafeZoneMarkerPulses () {
		Load ("scene1");
		Transform marker = Find ("Marker").transform;
		// Samples the marker's width after each of 150 frames, 15 s in all, and takes the minimum
		// only after the first 100.
		float[] widths = Enumerable.Range (0, 150).Select (i => { Frames (1); return marker.localScale.x; }).ToArray ();
		Assert.InRange (widths.Max (), 0.389f, 0.391f);
		Assert.InRange (widths.Skip (100).Min (), 0.359f, 0.361f);
	}

	[Fact]
	public void BackOpensTheLevelSelectionOnTheFirstPage () {
		// A page left from before, which going back must reset.
		menu.currentPage = 2;
		Load ("scene1");
		Click ("BackButton");
		Assert.Equal (0, Application.loadedLevel);
		Assert.True (Menu.chooseLevel.activeSelf && !Menu.startScreen.activeSelf);
		Assert.True (Level (1).gameObject.activeSelf && !Level (13).gameObject.activeSelf);
		Assert.Equal (new[] { "Home" }, UtilityManager.Instance.pages);
	}

	[Theory]
	[InlineData ("RestartButton", 3)]
	[InlineData ("NextButton", 4)]
	public void RestartAndNextLevelLoadTheSceneAgainAndTrackTheLevel (string button, int level) {
		menu.currentLevel = 3;
		Load ("scene1");
		GameObject zombie = Find ("Zombie1");
		Click (button);
		Assert.NotSame (zombie, Find ("Zombie1"));
		Assert.Equal (level, menu.currentLevel);
		Assert.Equal (new[] { "Level" + level }, UtilityManager.Instance.pages);
	}

	[Fact]
	public void StartGameOpensTheNamedSceneOrTheFirstLevel () {
		Load ("scene1");
		Click ("HomeButton");
		Assert.Equal (0, Application.loadedLevel);
		// An empty name opens the first level, index 1.
		Menu.StartGame ("");
		Frames (1);
		Assert.Equal (1, Application.loadedLevel);
	}
}
