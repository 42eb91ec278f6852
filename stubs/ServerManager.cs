// Stands in for the promo server: there is none here, so it shows no promotion.
using UnityEngine;

public class ServerManager {

	public static readonly ServerManager Instance = new ServerManager ();
	public GameObject BtPromo;

	/// <summary>Fills the promo button from the server: with no promotion it hides it.</summary>
	public void UpdateBtPromo () {
		if (BtPromo != null) {
			BtPromo.SetActive (false);
		}
	}
}
