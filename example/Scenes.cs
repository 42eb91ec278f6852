/*
 * Builds the game's two scenes in code, each as a function the host calls when it loads that scene
 * index. Every object goes through Make, which optionally gives it a UI transform, places it under
 * a parent at a local position, and sets whether it is active. The menu wires its buttons to the
 * menu script on the Canvas. The level lays out the civilian, three zombies, the safe zone and the
 * car.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Lays out the game's two scenes as the editor would have: "mainMenu" and "scene1".</summary>
public static class Scenes {

	/// <summary>Registers the scenes with the host, in build order.</summary>
	public static void Register () {
		// List order sets the index that LoadLevel and loadedLevel use, so mainMenu is 0 and
		// scene1 is 1.
		Application.scenes.Add (("mainMenu", MainMenu));
		Application.scenes.Add (("scene1", Level));
	}

	static GameObject Make (string name, GameObject parent, float x = 0, float y = 0, bool active = true, bool ui = true) {
		GameObject go = new GameObject (name);
		if (ui) {
			// Adding a RectTransform replaces the Transform the constructor made, so it has to
			// come before parenting and positioning, which act on the current transform.
			go.AddComponent<RectTransform> ();
		}
		if (parent != null) {
			// The constructor put the object among the roots, and SetParent takes it out again, so
			// only parentless objects stay roots.
			go.transform.SetParent (parent.transform);
		}
		go.transform.localPosition = new Vector3 (x, y, 0);
		go.SetActive (active);
		return go;
	}

	static GameObject MakeButton (string name, GameObject parent, float x, float y, UnityAction click) {
		GameObject go = Make (name, parent, x, y);
		go.AddComponent<Button> ().onClick.AddListener (click);
		return go;
	}

	static void MainMenu () {
		GameObject canvas = Make ("Canvas", null);
		menu m = canvas.AddComponent<menu> ();
		m.isMainMenu = true;
		m.startScreen = Make ("StartScreen", canvas);
		MakeButton ("PlayButton", m.startScreen, 0, -60, m.PlayButton);
		Make ("Logo", m.startScreen, 0, 100);
		MakeButton ("QuitButton", m.startScreen, -300, -160, m.QuitGame);
		MakeButton ("LinkButton", m.startScreen, 300, -160, () => m.OpenLink ("https://example.org/"));
		m.chooseLevel = Make ("ChooseLevel", canvas, 0, -30, false);
		MakeButton ("Left", m.chooseLevel, -330, 0, m.ChangeLevelsLeft);
		MakeButton ("Right", m.chooseLevel, 330, 0, m.ChangeLevelsRight);
		// the level prefab, kept out of the scene under a hidden holder
		m.level = MakeButton ("Level", Make ("Prefabs", null, 0, 0, false), 0, 0, null);
		m.level.tag = "level";
		Make ("Text", m.level).AddComponent<Text> ();
		Make ("Lock", m.level);
		for (int i = 1; i <= 3; i++) {
			// The three hidden children sit at x -20, 0 and 20 for i = 1, 2 and 3.
			Make ("full " + i, m.level, 20 * i - 40, -30, false);
		}
		m.chooseControl = Make ("ChooseControl", canvas, 0, 0, false);
		MakeButton ("ShakeControl", m.chooseControl, -150, 0, () => m.ChooseControl (true));
		MakeButton ("TouchControl", m.chooseControl, 150, 0, () => m.ChooseControl (false));
		m.loadingPanel = Make ("LoadingPanel", canvas, 0, 0, false);
		m.slider = Make ("Slider", m.loadingPanel, 0, -100).AddComponent<Slider> ();
	}

	static void Level () {
		GameObject canvas = Make ("Canvas", null);
		menu m = canvas.AddComponent<menu> ();
		MakeButton ("BackButton", canvas, -350, 200, m.Back);
		MakeButton ("RestartButton", canvas, 230, 200, m.DoRestart);
		MakeButton ("NextButton", canvas, 350, 200, m.PlayNextLevel);
		MakeButton ("HomeButton", canvas, -230, 200, () => m.StartGame ("mainMenu"));

		GameObject target = Make ("Target", null, 0, 0, true, false);
		GameObject model = Make ("Model", target, 0, 0, true, false);
		model.AddComponent<Animator> ();
		foreach (string bone in new[] { "Hips", "Spine", "Head" }) {
			Make (bone, model, 0, 0, true, false).AddComponent<Rigidbody> ().isKinematic = true;
		}
		GameObject civilian = Make ("Civilian", target, 0, 0, true, false);
		civilian.AddComponent<BoxCollider> ();
		civilian.AddComponent<killTarget> ();

		for (int i = 1; i <= 3; i++) {
			// The zombies stand at x 4, 7 and 10, and the car at x -10, on either side of the
			// civilian at 0.
			GameObject zombie = Make ("Zombie" + i, null, 3 * i + 1, 0, true, false);
			zombie.AddComponent<ZombieIA> ().particleSplash = Make ("Splash", zombie, 0, 0, false, false);
			zombie.AddComponent<NavMeshAgent> ();
			zombie.AddComponent<AudioSource> ();
			zombie.AddComponent<BoxCollider> ();
			Make ("Body", zombie, 0, 0, true, false).AddComponent<Animator> ();
		}

		GameObject safeZone = Make ("SafeZone", null, 0, 0, true, false);
		safeZone.AddComponent<SafeZone> ();
		GameObject marker = Make ("Marker", safeZone, 0, 0, true, false);
		// The tests expect this 0.36 width to pulse up to about 0.39.
		marker.transform.localScale = new Vector3 (0.36f, 0.36f, 1);
		marker.AddComponent<placeZoom> ();

		GameObject carCollider = Make ("Collider", Make ("Car", null, -10, 0, true, false), 0, 0, true, false);
		carCollider.tag = "Car Collider";
		carCollider.AddComponent<BoxCollider> ();
	}
}
