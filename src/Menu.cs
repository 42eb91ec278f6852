/*
 * Drives the menu screens: it builds a paged grid of level buttons, shows stars and locks from a
 * progress string saved in PlayerPrefs, slides pages in and out with DOTween, and loads the game
 * scene asynchronously behind a slider. Static fields hold the chosen level, control mode,
 * progress string and return mode, so a newly loaded scene can still read what the previous one
 * set. ActivateDesactivateLevels places and animates the current page and ends by calling Locks,
 * which reads the static LevelToPlay string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System.Text;
using System;

public class menu : MonoBehaviour {

	/// <summary>
	/// Set by PlayLevel and incremented by PlayNextLevel; it is static, so it survives the scene
	/// reloads that follow.
	/// </summary>
	public static int currentLevel;
	/// <summary>
	/// Zero-based page index; page p shows levels p*numLevelPage+1 through (p+1)*numLevelPage, so
	/// page 1 shows levels 7 to 12.
	/// </summary>
	public static int currentPage;
	public static bool shakeControl;

	public static float startTime;
	public static float endTime;
	/// <summary>
	/// Progress string with one character per level, starting at level 1: '9' marks a locked level,
	/// and any other digit marks an unlocked level with that many stars. Locks and ChangeStars
	/// index it with the level number minus one.
	/// </summary>
	public static string LevelToPlay;


	public GameObject winPanel;
	public GameObject loosePanel;
	public GameObject startScreen;
	public GameObject chooseLevel;
	public GameObject level;
	public GameObject background;
	public GameObject chooseControl;
	public GameObject loadingPanel;
	public Slider slider;
	public bool isMainMenu;
	/// <summary>
	/// The page count is maxLevel / numLevelPage with integer division: 18 / 6 = 3 pages, indices 0
	/// to 2.
	/// </summary>
	public static int maxLevel = 18;
	public static int numLevelPage = 6;
	/// <summary>
	/// "No" means a normal start. Back sets "Levels" so the next menu opens straight on level
	/// selection without slide animations, and ActivateDesactivateLevels then resets it to "No".
	/// </summary>
	public static string isGameOverPanel = "No";

	private bool _isLoading = false;
	/// <summary>
	/// Started by ChooseControl and polled in Update while _isLoading is true.
	/// </summary>
	private AsyncOperation _asyncr;
	private GameObject _playButton;
	private GameObject _logo;

	void Awake () {
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		
		// choose level nav
		if (isMainMenu) {
			// Only the main menu builds level buttons, numbered 1 to maxLevel.
			for (int i = 1; i <= maxLevel; i++) {
				// init
				int tmpNbLevel = i;
				GameObject tmp = Instantiate (level) as GameObject;
				// The name is parsed back by Locks and ActivateDesactivateLevels, which skip the
				// first five characters ("Level").
				tmp.name = "Level" + i.ToString ();
				Button tmpButton = tmp.GetComponent<Button> ();
				// The loop variable is copied into tmpNbLevel so each listener captures its own
				// number instead of the single variable shared by the loop.
				tmpButton.onClick.AddListener (() => PlayLevel (tmpNbLevel));

				// where the level's button are crated
				int modulo = i % menu.numLevelPage;
				Vector3 position = new Vector3 (0, 0, 0);
				// Lays the buttons out as a 3 by 2 grid: page slots 1 to 3 go in the top row, and
				// slots 4 to 6 go in the bottom row (the sixth has remainder 0).
				if (modulo == 0 || modulo > menu.numLevelPage / 2) {
					position.y = -40;
				} else {
					position.y = 40;
				}
				// The remainder by 3 picks the column: 1 is left, 2 stays at x 0, and 0 is right.
				// For example, level 8 gives 8 % 6 = 2 (top row) and 2 % 3 = 2 (middle column).
				modulo = modulo % 3;
				if (modulo == 1) {
					position.x = -121;
				} else if (modulo == 0) {
					position.x = 121;
				}

				// change the View
				tmp.transform.position = new Vector3 (0, 0, 0);
				tmp.transform.SetParent (chooseLevel.transform);
				tmp.transform.localPosition = position;
				// SetParent keeps the world transform by default, so the local scale is set back
				// to 1 after the button is reparented.
				tmp.transform.localScale = new Vector3 (1, 1, 1);
				tmp.transform.Find ("Text").GetComponent<Text> ().text = i.ToString ();

				// hide levels if > numLevelPage
				if (i > menu.numLevelPage) {
					// Only the first page is visible at first; ActivateDesactivateLevels shows the
					// other pages.
					tmp.SetActive (false);
				}
			}
		}
	}

	void Start(){
		if (isGameOverPanel == "No") {
			// On first launch nothing is stored, so the 18-character default leaves level 1
			// unlocked with zero stars and levels 2 to 18 locked.
			if((LevelToPlay = PlayerPrefs.GetString("Level",string.Empty)) == string.Empty){
				PlayerPrefs.SetString("Level","099999999999999999");
				PlayerPrefs.Save();
				LevelToPlay = "099999999999999999";
			}

			// first start
			_playButton = GameObject.Find ("PlayButton");
			_logo       = GameObject.Find ("Logo");
			// When a play button exists, it and the logo are hidden until changePlayButtonPosition
			// slides them in.
			if (_playButton != null) {
				_playButton.SetActive(false);
				_logo.SetActive(false);
				StartCoroutine("changePlayButtonPosition");
			}
		} 
		// when go back to level selction after being game over
		else if (isGameOverPanel == "Levels") {
			startScreen.SetActive(false);
			chooseLevel.SetActive(true);
			// From() jumps the panel to local y 0 and tweens it back to its current position over
			// one second.
			chooseLevel.transform.DOLocalMove(new Vector3(chooseLevel.transform.localPosition.x,0f,0f),1f).From ();
			currentPage = 0;
			// isGameOverPanel is still "Levels" at this point, so the buttons are placed without
			// slide animations.
			ActivateDesactivateLevels(true);
		}
	}

	/// <summary>
	/// Load animation to change the position of the play button
	/// </summary>
	public IEnumerator changePlayButtonPosition(){
		// From() jumps each object to its offscreen point at once (the button to the left, the
		// logo to the right), so activating them afterwards shows them only as the 0.5 s slide
		// begins.
		yield return new WaitForSeconds(0.5f);
		Sequence seq = DOTween.Sequence ();
		seq.
			Insert (0f,_playButton.transform.DOLocalMove(new Vector3(-Screen.width/2f,_playButton.transform.localPosition.y,0f),0.5f).From ()).
			Insert (0f,_logo.transform.DOLocalMove(new Vector3(Screen.width*2f,_logo.transform.localPosition.y,0f),0.5f).From ());
		seq.Play ();
		_playButton.SetActive(true);
		_logo.SetActive(true);
	}

	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="stars">Stars.</param>
	public static void ChangeStars(int level, int stars){
		// Converts the 1-based level to a string index. Subtracting 48, the character code of '0',
		// turns the stored digit into a number. The value is replaced when the new count is higher
		// or the level is still locked. For example, on "0999…", ChangeStars(1, 2) makes the first
		// character '2', and ChangeStars(2, 0) unlocks level 2 with zero stars.
		level--;
		if ((LevelToPlay[level] -48 < stars) || LevelToPlay[level] == '9') {
			// Rebuilds the string with that one character replaced and saves it at once.
			LevelToPlay = LevelToPlay.Substring (0, level) + stars.ToString () + LevelToPlay.Substring(level+1);
			PlayerPrefs.SetString ("Level", LevelToPlay);
			PlayerPrefs.Save ();

		}
	}
	
	/// <summary>
	/// Locks the levels.
	/// </summary>
	private void Locks(){
		// Passing true includes inactive children, so buttons on hidden pages are updated too.
		RectTransform[] children = chooseLevel.GetComponentsInChildren<RectTransform>(true);

		// get the id of the first level of the page
		int i = 0;
		// Only the first tagged child is parsed. Each later tagged child gets the next index, so
		// the result depends on the buttons being ordered by level in the hierarchy, as Awake
		// creates them.
		while(children[i].tag != "level"){i++;}
		// For example, "Level7" yields "7" and index 6.
		int levelNumber = int.Parse (children [i].name.Substring (5, children [i].name.Length - 5))-1;
		foreach (RectTransform child in children) {
			// updata data if is a leve button
			if(levelNumber < LevelToPlay.Length && child.tag == "level"){
				// locked
				if(LevelToPlay[levelNumber] != '9'){
					
					// unlock button
					child.FindChild("Lock").gameObject.SetActive(false);

					// if has stars, add star
					if(LevelToPlay[levelNumber] >= '1'){
						// The nested checks show one, two or three filled stars for the digits
						// '1', '2' and '3'.
						child.FindChild("full 1").gameObject.SetActive(true);
						if(LevelToPlay[levelNumber] >= '2'){
							child.FindChild("full 2").gameObject.SetActive(true);
							if(LevelToPlay[levelNumber] >= '3'){
								child.FindChild("full 3").gameObject.SetActive(true);
							}
						}
					}

					// be able to play
					child.gameObject.GetComponent<Button>().interactable = true;

					// show test
					Text[] texts = child.GetComponentsInChildren<Text>(true);
					// An unlocked button shows all its texts again, including the level number.
					foreach (Text text in texts) {
						text.gameObject.SetActive (true);
					}

				}
				// level locked
				else {
					// A locked button cannot be clicked and hides its texts.
					child.gameObject.GetComponent<Button>().interactable = false;

					Text[] texts = child.GetComponentsInChildren<Text>(true);
					foreach (Text text in texts) {
						text.gameObject.SetActive (false);
					}
				}
				levelNumber++;

			}
		}
	}

	/// <summary>
	/// Quites the game.
	/// </summary>
	public void QuitGame(){
		Application.Quit ();
	}

	/// <summary>
	/// Plaies the button.
	/// </summary>
	public void PlayButton(){
		startScreen.SetActive(false);
		chooseLevel.SetActive(true);
		// Shows page currentPage, with its buttons sliding in from the left.
		ActivateDesactivateLevels (true);
	}

	/// <summary>
	/// Activates the desactivate levels.
	/// </summary>
	/// <param name="left">If set to <c>true</c> left.</param>
	public void ActivateDesactivateLevels(bool left){

		// necessary to have 2 sequence to avoid too many positions saved
		Sequence seq = DOTween.Sequence ();
		// One sequence runs the slide-ins; the other is delayed and hides the outgoing page.
		Sequence seqSetInactive = DOTween.Sequence ();

		RectTransform[] children = chooseLevel.GetComponentsInChildren<RectTransform>(true);
		foreach (RectTransform child in children) {

			// change the level position
			if(child.tag == "level"){

				// For example, "Level13" gives 13, which falls on page 2 because 12 < 13 <= 18.
				int levelNumber = int.Parse (child.name.Substring (5, child.name.Length - 5));
				int modulo = levelNumber % menu.numLevelPage;

				// load new position
				Vector3 position = new Vector3 (0, 0, 0);
				if (modulo == 0 || modulo > menu.numLevelPage / 2) {
					position.y = -40;
				} else {
					position.y = 40;
				}
				modulo = modulo % 3;
				if (modulo == 1) {
					position.x = -121;
				} else if (modulo == 0) {
					position.x = 121;
				}
				child.transform.localPosition = position;
				
				// The button is on the current page. Unless the menu was opened from a game, it
				// slides in from the right when paging right, or from the left edge when paging
				// left.
				if(currentPage * numLevelPage < levelNumber && (currentPage + 1) *numLevelPage >= levelNumber){
					child.gameObject.SetActive(true);
					if(isGameOverPanel != "Levels"){
						
						// show level from left or right
						GameObject go = child.gameObject;
						Vector3 tmpPos = new Vector3(child.transform.localPosition.x,child.transform.localPosition.y,child.transform.localPosition.z);
						if(!left){seq.Insert(0f,go.transform.DOLocalMove(new Vector3(Screen.width + tmpPos.x,tmpPos.y,tmpPos.z),0.25f).From ());}
						else{seq.Insert(0f,go.transform.DOLocalMove(new Vector3(-Screen.width,tmpPos.y,tmpPos.z),0.25f).From ());}
					}
				}
				// set level inactive
				else if (!left && currentPage * numLevelPage >= levelNumber && (currentPage -1) * numLevelPage < levelNumber) {
					// After paging right, the previous page slides off to the left. The delayed
					// callbacks then hide each button and restore its grid position, so it appears
					// in place next time.
					if(isGameOverPanel != "Levels"){
						GameObject go = child.gameObject;
						Vector3 tmpPos = new Vector3(child.transform.localPosition.x,child.transform.localPosition.y,child.transform.localPosition.z);
						go.transform.DOLocalMove(new Vector3(-Screen.width,tmpPos.y,tmpPos.z),0.25f);
						seqSetInactive.AppendCallback( delegate{go.SetActive(false);});
						seqSetInactive.AppendCallback( delegate{go.transform.localPosition = tmpPos;});
					} else {
						child.gameObject.SetActive(false);
					}
				} else if (left && (currentPage + 2) * numLevelPage >= levelNumber && (currentPage + 1) * numLevelPage < levelNumber) {
					// After paging left, the page that was showing (the one after the current
					// page) slides off to the right and is reset the same way.
					if(isGameOverPanel != "Levels"){
						GameObject go = child.gameObject;
						Vector3 tmpPos = new Vector3(child.transform.localPosition.x,child.transform.localPosition.y,child.transform.localPosition.z);

						child.gameObject.transform.DOLocalMove(new Vector3(Screen.width + tmpPos.x,tmpPos.y,tmpPos.z),0.25f);
						seqSetInactive.AppendCallback( delegate{go.SetActive(false);});
						seqSetInactive.AppendCallback( delegate{go.transform.localPosition = tmpPos;});
					}
					else {
						child.gameObject.SetActive(false);
					}
				}

			} 
			// update UI arrow
			else if (child.name == "Right") {
				// The Right arrow is disabled on the last page (index 2) and re-enabled on the
				// page before it. The Left arrow is enabled on page 1 and disabled on page 0.
				// Other pages leave the arrows as they were.
				if(currentPage == maxLevel / numLevelPage - 1){
					child.GetComponent<Button>().interactable = false;
				} else if (currentPage == maxLevel / numLevelPage - 2){
					child.GetComponent<Button>().interactable = true;
				}
			} else if (child.name == "Left") {
				if(currentPage == 1){
					child.GetComponent<Button>().interactable = true;
				} else if (currentPage == 0){
					child.GetComponent<Button>().interactable = false;
				}
			}
		}
		// The 0.26 s delay lets the 0.25 s slide-outs finish before the buttons are hidden and
		// moved back.
		seqSetInactive.PrependInterval(0.26f);
		seq.Play ();
		seqSetInactive.Play();

		// case where we level selction was opened from gameOver panel
		if (isGameOverPanel == "Levels") {
			// Resetting the value lets later page changes animate again.
			isGameOverPanel = "No";
		}
		// Called last so the locks and stars match the buttons that were just activated.
		Locks ();
	}

	/// <summary>
	/// Changes the levels left.
	/// </summary>
	public void ChangeLevelsLeft(){
		// Does nothing on the first page.
		if (currentPage > 0) {
			currentPage--;
			ActivateDesactivateLevels (true);
		}
	}

	/// <summary>
	/// Changes the levels right.
	/// </summary>
	public void ChangeLevelsRight(){
		// Advances only while a later page exists.
		if (maxLevel / numLevelPage - 1 > currentPage) {
			currentPage++;
			ActivateDesactivateLevels (false);
		}
	}

	/// <summary>
	/// Plays the level.
	/// </summary>
	/// <param name="level">Level.</param>
	public void PlayLevel (int level)
	{
		var page = new StringBuilder("Level");
		page.Append(level);

		// Reports a page name such as "Level5" to UtilityManager.
		UtilityManager.Instance.SendPage(page.ToString());	  

		currentLevel = level;
		chooseLevel.SetActive (false);
		// The level choice leads to the control choice, whose handler ChooseControl starts the
		// load.
		chooseControl.SetActive (true);
	}

	void Update(){
		if (this._isLoading) {
			slider.value = _asyncr.progress;
 
			// While scene activation is held back, Unity stops progress at 0.9, so the 0.8
			// threshold is what releases the scene; the loadAsync coroutine is then stopped by
			// name.
			if (_asyncr.isDone || _asyncr.progress > 0.8) {
				_isLoading    		 = false;
				this._asyncr.allowSceneActivation = true;
				StopCoroutine ("loadAsync");
			}
		}
	}

	/// <summary>
	/// Chooses the control.
	/// </summary>
	/// <param name="chooseShake">If set to <c>true</c> choose shake.</param>
	public void ChooseControl(bool chooseShake){
		// Stored statically so it survives the scene load.
		shakeControl = chooseShake;
		chooseControl.SetActive (false);
		loadingPanel.SetActive (true);
		ServerManager.Instance.BtPromo = null;
		ServerManager.Instance.UpdateBtPromo();
		// load the level in the background
		this._asyncr = Application.LoadLevelAsync("scene1");
		this._isLoading = true;
		this._asyncr.allowSceneActivation = false;
		this.StartCoroutine ("loadAsync");
	}

	public IEnumerator loadAsync(){
		slider.value = _asyncr.progress;
		// Waits on the operation itself; Update normally activates the scene first and stops this
		// coroutine.
		yield return this._asyncr;
		this._asyncr.allowSceneActivation 	 = true;
	}

	/// <summary>
	/// Back to the main menu
	/// </summary>
	public void Back(){
		Application.LoadLevel ("mainMenu");
		// Set after the load is requested; because the field is static, the new menu's Start sees
		// "Levels".
		isGameOverPanel = "Levels";
		UtilityManager.Instance.SendPage("Home");
	}

	/// <summary>
	/// Restart level.
	/// </summary>
	public void DoRestart()
	{
		var page = new StringBuilder("Level");
		page.Append(currentLevel);

		UtilityManager.Instance.SendPage(page.ToString());	  
		// Reloads the current scene; the static currentLevel is kept.
		Application.LoadLevel (Application.loadedLevel);
	}

	/// <summary>
	/// Next level.
	/// </summary>
	public void StartGame(String level)
	{
		// An empty name loads build index 1 instead.
		if (level == string.Empty) {
			Application.LoadLevel(1);
		} else {
			Application.LoadLevel(level);
		}
	}

	public void OpenLink(string link)
	{
		Application.OpenURL (link);
	}

	/// <summary>
	/// play the next level after a victory
	/// </summary>
	public void PlayNextLevel()
	{
		// Incremented first so the page name sent below reports the next level.
		currentLevel++;
		Application.LoadLevel(Application.loadedLevel);

		var page = new StringBuilder("Level");
		page.Append(currentLevel);

		// tracker
		UtilityManager.Instance.SendPage(page.ToString());	  

	}


}
