using UnityEngine;

/// <summary>
/// Keeps the round's state: the zombies left, and whether and how the round is lost.
/// </summary>
public class SafeZone : MonoBehaviour {

	public static int nbZombie;
	public static bool gameOver;
	public static string gameOverMessage;
	public static bool zombieTextShake;

	// The fields are static, so each level that starts begins its own round.
	void Start () {
		nbZombie        = FindObjectsOfType<ZombieIA> ().Length;
		gameOver        = false;
		gameOverMessage = string.Empty;
		zombieTextShake = false;
	}

	/// <summary>
	/// Takes one zombie off the count when the car kills it.
	/// </summary>
	public static void changeZombieNumber () {
		nbZombie--;
	}
}
