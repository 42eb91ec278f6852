/*
 * Drives the game from standard input. It registers the scenes, loads the main menu, then reads
 * one command per line until input ends or the game quits. A command clicks a named button, runs
 * frames, sends a car hit to a named object, or prints the active hierarchy, plus the round's
 * state while in the level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The host's part: loads the scenes, runs frames, and takes clicks and car hits typed on standard input.</summary>
public static class Program {

	static void Main () {
		Scenes.Register ();
		Application.LoadLevel ("mainMenu");
		// LoadLevel only marks the scene as pending, so this frame builds it and runs its Awake
		// and Start before any command is read.
		Application.Frame ();
		string line;
		while (!Application.hasQuit && (line = Console.ReadLine ()) != null) {
			// Splits into at most two parts, so a name after the command can contain spaces.
			string[] words = line.Split (' ', 2);
			try {
				if (words[0] == "click") {
					GameObject.Find (words[1]).GetComponent<Button> ().OnPointerClick ();
				} else if (words[0] == "frames") {
					for (int i = int.Parse (words[1]); i > 0 && !Application.hasQuit; i--) {
						Application.Frame ();
					}
				} else if (words[0] == "hit") {
					GameObject.Find (words[1]).SendMessage ("OnTriggerEnter", GameObject.Find ("Car").GetComponentInChildren<Collider> ());
				} else if (words[0] == "show") {
					foreach (GameObject root in Application.roots) {
						Show (root.transform, "");
					}
					if (Application.loadedLevel == 1) {
						Console.WriteLine ("zombies " + SafeZone.nbZombie + (SafeZone.gameOver ? ", over: " + SafeZone.gameOverMessage : ""));
					}
				} else {
					Console.WriteLine ("commands: click NAME, frames N, hit NAME, show");
				}
			} catch (Exception e) {
				// A missing object, missing argument or bad number throws here. Methods reached by
				// reflection arrive wrapped, so the inner message is printed.
				Console.WriteLine ("cannot " + line + ": " + (e.InnerException ?? e).Message);
			}
		}
	}

	static void Show (Transform t, string indent) {
		// An inactive object is skipped together with its whole subtree.
		if (t.gameObject.activeSelf) {
			string line = indent + t.name + " " + t.position;
			Button button = t.GetComponent<Button> ();
			Text text = t.GetComponent<Text> ();
			Slider slider = t.GetComponent<Slider> ();
			Animator anim = t.GetComponent<Animator> ();
			if (t.localScale.x != 1) {
				line += " scale " + t.localScale;
			}
			if (button != null) {
				line += button.interactable ? " button" : " button (disabled)";
			}
			if (text != null) {
				line += " \"" + text.text + "\"";
			}
			if (slider != null) {
				line += " slider " + slider.value;
			}
			if (anim != null && anim.state != null) {
				line += " playing " + anim.state;
			}
			Console.WriteLine (line);
			foreach (Transform child in t) {
				Show (child, indent + "  ");
			}
		}
	}
}
