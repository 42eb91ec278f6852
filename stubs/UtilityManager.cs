// Stands in for the analytics tracker: there is none here, so it keeps each page it is sent and
// writes it out.
using System;
using System.Collections.Generic;

public class UtilityManager {

	public static readonly UtilityManager Instance = new UtilityManager ();
	public readonly List<string> pages = new List<string> ();

	/// <summary>Tells the tracker the page the player is on.</summary>
	public void SendPage (string page) {
		pages.Add (page);
		Console.WriteLine ("page " + page);
	}
}
