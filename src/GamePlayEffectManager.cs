/*
 * Runs the in-game HUD effects: item buttons whose counts live in PlayerPrefs, floating score and
 * crystal pickups, the star and map rank-up sequence, the god book pages, and flying characters
 * that spawn at intervals. Pickups spawn at a pawn and are tweened by iTween toward the HUD.
 * iTween's onstart callbacks then wait 1.2 s before changing GamePlay's score or the user's
 * crystal bottle. When curCrys reaches maxCrys, StarUp starts a chain of iTween completion
 * callbacks that ends in OnCompleteStarMove. That method opens RankUpPage and sets stepRank, which
 * OnClickOkRankUp later reads to pick the next step. The counters curMap, curStar, curCrys,
 * maxCrys and isThreeStar are shared by the bottle, the rank-up sequence and the book, and init
 * must load them in the order it uses.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

public class GamePlayEffectManager : SingletonMonoBehaviour<GamePlayEffectManager>
{
	/// <summary>
	/// Indexed by the armed item index in sprite (0 Dra, 1 Cross, 2 Red, 3 Green) to choose the
	/// notice shown in NotiImg.
	/// </summary>
	public Sprite[] listNoti;
	/// <summary>
	/// Indexed by the number passed to IEDelayStamp: 0 after a star below three, 1 when a map
	/// unlocks or three stars are reached on the last map, 2 after the first OK on the unlock
	/// dialog.
	/// </summary>
	public Sprite[] listNotiRankUp;
	/// <summary>
	/// Rank-up title sprites: index curStar-1 for the first and second star, 2 for three stars, 3
	/// for the second page of the map-unlock dialog.
	/// </summary>
	public Sprite[] listBGRankUp;

	/// <summary>
	/// Image whose fillAmount shows curCrys/maxCrys; its first child is a marker that EffectScore
	/// moves to y = 162*fill - 78, which is -78 when empty and 84 when full.
	/// </summary>
	public GameObject bottle;

	public GameObject NotiImg;
	public GameObject Dra;
	public GameObject Red;
	public GameObject CrossA;
	public GameObject CrossB;
	public GameObject Green;

	public Button btnDragon;
	public Button btnCross;
	public Button btnRed;
	public Button btnGreen;
	public Button btnUndo;

	//Score
	public GameObject Score5;
	public GameObject Score1;

	public GameObject Crys1;

	//star
	public List<GameObject> listStar;
	/// <summary>
	/// Map index read from the user data, starting at 0; GetMaxCrys recognises 0 to 3.
	/// </summary>
	public int curMap = 0;
	public int curStar = 0;

	/// <summary>
	/// Crystals needed for the next star, taken from the Constants table of the current map.
	/// </summary>
	public float maxCrys;
	public float curCrys;

	public GameObject godRed;
	public GameObject godBackMap1;

	public GameObject godAppear;

	public GameObject effectBlockAroundGodRed;
	public GameObject effectBlockAroundGodBlack;

	// Game end
	public GameObject OutOfMoves;
	public Text txtYourScore;
	public Text txtGem;
	public Text txtBest;
	/// <summary>
	/// Crystals picked up in the current round; GetCrys counts them at once and Reset sets the
	/// count to zero.
	/// </summary>
	public int gem = 0;
	public GameObject newHighScore;
	public GameObject stamp1;

	// rank up
	public GameObject titleRankUp;
	public GameObject cardUnlock;

	public Button btnRankUpOK;


	public GameObject startFLy;
	public GameObject StartBigRankUp;

	/// <summary>
	/// When true, crystal pickups no longer fill the bottle, and GetCrys moves its star index down
	/// by one.
	/// </summary>
	bool isThreeStar = false;

	/// <summary>
	/// Phase of the rank-up dialog read by OnClickOkRankUp: 1 star gained below three, 2 map
	/// unlocked and first OK pending, 3 second OK loads the next level, 4 three stars on the last
	/// map.
	/// </summary>
	int stepRank = 0;

	// Book of god
	public List<Sprite> listSpriteButtonBook;
	public List<Sprite> listSpriteCrysBook;
	public List<Sprite> listSpriteInfoGodBook;
	public List<Sprite> listSpriteCardBook;
	public List<Sprite> listSpriteBGBook;
	public List<Sprite> listStory;

	public Button btnNextBook;
	public Button btnPreBook;
	public Button btnCardBook;
	public Button btnStoryBook;
	public Button btnCrysBook;
	public GameObject card;
	public GameObject godInfo;

	public GameObject listCrysBook;
	public GameObject story;

	public GameObject BGBook;

	/// <summary>
	/// While true, score pickups still in flight play their sound and refresh the label but add
	/// nothing to the score.
	/// </summary>
	public bool isGameOver = false;

	/// <summary>
	/// Page indices of the card and story tabs; the Next and Prev buttons keep them between 0 and
	/// 4.
	/// </summary>
	int pageCardBook;
	int pageCardStory;

	// char fly
	public GameObject charFly;
	public GameObject charFlyVer2;
	/// <summary>
	/// Index of the item currently armed and already deducted (0 to 3), or -1 when none is armed;
	/// undo and switching items use it to refund.
	/// </summary>
	public int sprite = -1;

	void Start ()
	{
		init ();
	}

	/// <summary>
	/// GetCurStar must run before GetMaxCrys because it sets curStar and isThreeStar, and
	/// GetMaxCrys must run before GetOldCrys, which divides by maxCrys.
	/// </summary>
	void init ()
	{
		btnUndo.interactable = false;

		LoadItem ();

		GetCurMap ();
		GetCurStar ();
		GetMaxCrys ();
		GetOldCrys ();

		// getCurScene is 1-based while curMap is 0-based, so this branch is taken when the player
		// has moved past the map of this scene. For example, curMap 1 in "Level1" gives 2 > 1. All
		// three stars are lit and the bottle is drawn full, with the marker at 84 = 162*1 - 78.
		if (curMap + 1 > getCurScene ()) {
			isThreeStar = true;
			for (int i = 1; i <= 3; i++) {
				listStar [i - 1].transform.GetChild (0).gameObject.SetActive (true);
			}
			bottle.GetComponent<Image> ().fillAmount = 1;
			Vector2 temp = bottle.transform.GetChild (0).transform.localPosition;
			bottle.transform.GetChild (0).transform.localPosition = new Vector2 (temp.x, 84);

		} else {
			if (curStar == 3) {
				isThreeStar = true;
				bottle.GetComponent<Image> ().fillAmount = 1;
				Vector2 temp = bottle.transform.GetChild (0).transform.localPosition;
				bottle.transform.GetChild (0).transform.localPosition = new Vector2 (temp.x, 84);
			}
		}

		// Starts the spawn loop of flying characters, which restarts itself after each spawn.
		CreateCharFly ();

		AudioManager.Instance.Shot ("S_start");
		AudioManager.Instance.PlayMusic ("M_land");
	}

	/// <summary>
	/// Clears per-round state so a new round can start without reloading the scene; stars, crystals
	/// and the bottle are left unchanged.
	/// </summary>
	public void Reset(){
		stepRank = 0;
		gem = 0;
		btnRankUpOK.gameObject.SetActive (false);
		OutOfMoves.SetActive (false);
		isGameOver = false;
		AudioManager.Instance.Shot ("S_start");
	}

	void Update ()
	{
	}

	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a key that is not stored, so items never bought or granted
	/// show 0.
	/// </summary>
	void LoadItem ()
	{
		int num = PlayerPrefs.GetInt ("Dra");
		btnDragon.transform.GetChild (0).GetComponent<Text> ().text = num.ToString ();
		num = PlayerPrefs.GetInt ("Cross");
		btnCross.transform.GetChild (0).GetComponent<Text> ().text = num.ToString ();
		num = PlayerPrefs.GetInt ("Red");
		btnRed.transform.GetChild (0).GetComponent<Text> ().text = num.ToString ();
		num = PlayerPrefs.GetInt ("Green");
		btnGreen.transform.GetChild (0).GetComponent<Text> ().text = num.ToString ();
	}
		
	/// <summary>
	/// Acts only when at least one Dragon is held. An item already armed is first refunded through
	/// SetTextForItem(sprite, true), which also re-enables its button, so switching items costs one
	/// charge in total. For example, with Cross armed (2 became 1) and 3 Dragons, Cross goes back
	/// to 2 and Dragon drops to 2.
	/// </summary>
	public void OnClickDragon(){
		if (PlayerPrefs.GetInt ("Dra") > 0) {
			if (sprite != -1) {
				SetTextForItem (sprite, true);
			}
			sprite = 0;
			OnClickItem ("Dra");
			btnDragon.interactable = false;
			GamePlay.Instance.isBlockInput = true;

		}
	}

		/// <summary>
		/// Same steps as OnClickDragon, for the Cross item with index 1.
		/// </summary>
		public void OnClickCross(){
		if (PlayerPrefs.GetInt ("Cross") > 0) {
			if (sprite != -1) {
				SetTextForItem (sprite, true);
			}
			sprite = 1;
			OnClickItem ("Cross");
			btnCross.interactable = false;
			GamePlay.Instance.isBlockInput = true;
		}
	}

	/// <summary>
	/// Same steps as OnClickDragon, for the Red item with index 2.
	/// </summary>
	public void OnClickRed(){
		if (PlayerPrefs.GetInt ("Red") > 0) {
			if (sprite != -1) {
				SetTextForItem (sprite, true);
			}
			sprite = 2;
			OnClickItem ("Red");
			btnRed.interactable = false;
			GamePlay.Instance.isBlockInput = true;
		}
	}
	/// <summary>
	/// Same steps as OnClickDragon, for the Green item with index 3.
	/// </summary>
	public void OnClickGreen(){
		if (PlayerPrefs.GetInt ("Green") > 0) {
			if (sprite != -1) {
				SetTextForItem (sprite, true);
			}
			sprite = 3;
			OnClickItem ("Green");
			btnGreen.interactable = false;
			GamePlay.Instance.isBlockInput = true;
		}
	}

	/// <summary>
	/// Refunds the armed item and unblocks board input. When sprite is -1, the default case of
	/// SetTextForItem leaves every count unchanged.
	/// </summary>
	public void OnClickUndo(){
		NotiImg.SetActive (false);
		btnUndo.interactable = false;
		SetTextForItem (sprite, true);
		sprite = -1;
		GamePlay.Instance.isBlockInput = false;
	}

	/// <summary>
	/// The caller must set sprite first; this shows that item's notice, deducts one charge and
	/// enables Undo.
	/// </summary>
	void OnClickItem (string str)
	{
		NotiImg.GetComponent<SpriteRenderer> ().sprite = listNoti [sprite];
		SetTextForItem (sprite, false);


		NotiImg.SetActive (true);
		btnUndo.interactable = true;
	}

	/// <summary>
	/// The parameter hides the field of the same name. isUp adds one charge and re-enables the
	/// button, for a refund or a reward; otherwise one charge is removed. The new count is written
	/// to PlayerPrefs and to the button's label. Indices outside 0 to 3 do nothing.
	/// </summary>
	void SetTextForItem(int sprite, bool isUp){
		int num = 0;
		switch (sprite) {
		case (0):
			num = PlayerPrefs.GetInt ("Dra");
			if (isUp) {
				num += 1;
				btnDragon.interactable = true;
			} else {
				num -= 1;
			}
			PlayerPrefs.SetInt ("Dra", num);
			btnDragon.transform.GetChild (0).GetComponent<Text> ().text = num.ToString ();
			break;
		case (1):
			num = PlayerPrefs.GetInt ("Cross");
			if (isUp) {
				num += 1;
				btnCross.interactable = true;
			} else {
				num -= 1;
			}
			PlayerPrefs.SetInt ("Cross", num);
			btnCross.transform.GetChild (0).GetComponent<Text> ().text = num.ToString ();
			break;
		case (2):
			num = PlayerPrefs.GetInt ("Red");
			if (isUp) {
				num += 1;
				btnRed.interactable = true;
			} else {
				num -= 1;
			}
			PlayerPrefs.SetInt ("Red", num);
			btnRed.transform.GetChild (0).GetComponent<Text> ().text = num.ToString ();
			break;
		case (3):
			num = PlayerPrefs.GetInt ("Green");
			if (isUp) {
				num += 1;
				btnGreen.interactable = true;
			} else {
				num -= 1;
			}
			PlayerPrefs.SetInt ("Green", num);
			btnGreen.transform.GetChild (0).GetComponent<Text> ().text = num.ToString ();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Disables all four item buttons; EnInteractableItem below turns them all back on.
	/// </summary>
	public void DisInteractableItem(){
		btnCross.interactable = false;
		btnRed.interactable = false;
		btnGreen.interactable = false;
		btnDragon.interactable = false;

	}

	public void EnInteractableItem(){
		btnCross.interactable = true;
		btnRed.interactable = true;
		btnGreen.interactable = true;
		btnDragon.interactable = true;
	}

	/// <summary>
	/// Spawns a +5 pickup 0.3 units above the pawn. After 0.5 s it is tweened for 3 s toward (2,
	/// 9.5). When the tween starts, iTween calls onstartScore with [go, true], and the points are
	/// added 1.2 s after that.
	/// </summary>
	public void GetScore5(GameObject pawn){
		StartCoroutine (IEGetScore5 (pawn));
	}

	IEnumerator IEGetScore5 (GameObject pawn)
	{
		GameObject go = Instantiate (Score5, new Vector3 (pawn.transform.position.x, pawn.transform.position.y + 0.3f), Quaternion.identity);
		yield return new WaitForSeconds(0.5f);
		iTween.MoveTo (go, iTween.Hash ("position", new Vector3 (2, 9.5f), "time", 3f, 
			"onstart", "onstartScore", "onstarttarget", gameObject, "onstartparams", new object[] {go,true}));
	}

	/// <summary>
	/// Same as GetScore5, but the callback flag is false, so one point is added.
	/// </summary>
	public void GetScore1(GameObject pawn){
		StartCoroutine (IEGetScore1 (pawn));
	}

	IEnumerator IEGetScore1 (GameObject pawn)
	{
		GameObject go = Instantiate (Score1, new Vector3 (pawn.transform.position.x, pawn.transform.position.y + 0.3f), Quaternion.identity);
		yield return new WaitForSeconds(0.5f);
		iTween.MoveTo (go, iTween.Hash ("position", new Vector3 (2, 9.5f), "time", 3f, 
			"onstart", "onstartScore", "onstarttarget", gameObject, "onstartparams", new object[] {go, false}));
	}

	/// <summary>
	/// gem goes up at once, while the bottle changes only when the tweened crystal's onstart delay
	/// ends.
	/// </summary>
	public void GetCrys(GameObject pawn, int crysMap){
		StartCoroutine (IEGetCrys (pawn, crysMap));
		gem++;
	}

	IEnumerator IEGetCrys (GameObject pawn, int crysMap)
	{
		GameObject go = Instantiate (Crys1, new Vector3 (pawn.transform.position.x, pawn.transform.position.y + 0.3f), Quaternion.identity);
		yield return new WaitForSeconds(0.5f);
		iTween.MoveTo (go, iTween.Hash ("position", new Vector3 (-4, 9), "time", 3f, 
			"onstart", "onstartCrys", "onstarttarget", gameObject, "onstartparams", go));
	}
		
	/// <summary>
	/// Reads the last character of the active scene name as the level number, so "Level3" gives 3.
	/// Only one digit is read, and int.Parse throws a FormatException if that character is not a
	/// digit.
	/// </summary>
	public int getCurScene(){
		string str = SceneManager.GetActiveScene ().name;
		int curScene = int.Parse(str.Substring (str.Length - 1));
		return curScene;
	}

	/// <summary>
	/// iTween hands onstartparams over as one object, so the [pickup, isPlus5] array is unpacked
	/// here.
	/// </summary>
	void onstartScore (object[] args)
	{
		GameObject go = args [0] as GameObject;
		bool isPlus5 = (bool)args [1];
		StartCoroutine (IEOnStartScore (go, isPlus5));
	}

	/// <summary>
	/// The pickup is destroyed 1.2 s after its tween starts, right after the score label is
	/// refreshed.
	/// </summary>
	IEnumerator IEOnStartScore (GameObject go, bool isPlus5)
	{
		yield return new WaitForSeconds (1.2f);
		if (isGameOver == false) {
			if (isPlus5 == true) {
				GamePlay.Instance.score += 5;
			} else {
				GamePlay.Instance.score++;	
			}

		}

		AudioManager.Instance.Shot ("S_score");
		GamePlay.Instance.scoreObj.GetComponent<Text> ().text = GamePlay.Instance.score.ToString ();

		Destroy (go);
	}

	void onstartCrys (GameObject go)
	{
		StartCoroutine (IEOnStartCrys (go));
	}

	/// <summary>
	/// Each crystal adds 1/maxCrys to the fill. For example, with maxCrys 10 the fill goes from 0.3
	/// to 0.4 and curCrys from 3 to 4. The count is stored on the user and saved through
	/// GameManager. When curCrys reaches maxCrys, it is set to 0 and StarUp runs.
	/// </summary>
	IEnumerator IEOnStartCrys (GameObject go)
	{
		yield return new WaitForSeconds (1.2f);

		if (isThreeStar == false) {
			float temp = bottle.GetComponent<Image> ().fillAmount;
			temp += 1f * (1f / maxCrys);
			curCrys += 1f;
			GamePlay.Instance.user.SetCry (curCrys);
			GameManager.Instance.UpdateUserInfor (GamePlay.Instance.user);
			bottle.GetComponent<Image> ().fillAmount = temp;
			EffectScore ();
			if (curCrys >= maxCrys) {
				curCrys = 0;
				StarUp ();
			}
		}

		Destroy (go);
	}

	/// <summary>
	/// Places the bottle marker to match the current fill: fill 0 gives y -78, 0.5 gives 3 and 1
	/// gives 84.
	/// </summary>
	public void EffectScore(){
		float temp = bottle.GetComponent<Image>().fillAmount;
		Vector2 temp2 = bottle.transform.GetChild (0).transform.localPosition;
		bottle.transform.GetChild (0).transform.localPosition = new Vector2 (temp2.x, 162*temp - 78);
	}

	public void GetCurMap ()
	{
		curMap = GamePlay.Instance.user.GetMap ();
	}

	/// <summary>
	/// Lights the first curStar star icons; three stars also sets isThreeStar.
	/// </summary>
	public void GetCurStar ()
	{
		curStar = GamePlay.Instance.user.GetStar ();
		if (curStar > 0) {
			for (int i = 1; i <= curStar; i++) {
				listStar [i - 1].transform.GetChild (0).gameObject.SetActive (true);
			}
			if (curStar == 3) {
				isThreeStar = true;
			}
		}
	}

	/// <summary>
	/// Needs maxCrys already set by GetMaxCrys. At three stars the marker is left where it is, and
	/// init places it at the top.
	/// </summary>
	public void GetOldCrys(){
		curCrys = GamePlay.Instance.user.GetCry ();
		bottle.GetComponent<Image> ().fillAmount = curCrys / maxCrys;
		Vector2 temp = bottle.transform.GetChild (0).transform.localPosition;
		if (!isThreeStar) {
			bottle.transform.GetChild (0).transform.localPosition = new Vector2 (temp.x, 162 * (curCrys / maxCrys) - 78);
		}
	}

	/// <summary>
	/// Chooses the crystal threshold table for the current map; a curMap outside 0 to 3 leaves
	/// maxCrys unchanged.
	/// </summary>
	public void GetMaxCrys(){
		switch (curMap) {
		case 0:
			maxCrys = GetCrys (curStar, Constants.EXP_MAP_1);
			break;
		case 1:
			maxCrys = GetCrys (curStar, Constants.EXP_MAP_2);
			break;
		case 2:
			maxCrys = GetCrys (curStar, Constants.EXP_MAP_3);
			break;
		case 3:
			maxCrys = GetCrys (curStar, Constants.EXP_MAP_4);
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Returns the table entry for the star count. When isThreeStar is true the index drops by one,
	/// so three stars uses entry 2. A star value outside 0 to 2 after that step returns 0. For
	/// example, curStar 1 without three stars gives listCrys[1].
	/// </summary>
	float GetCrys(int star, float[] listCrys){
		float crys = 0f;
		if (isThreeStar) {
			star--;
		}
		switch (star) {
		case 0:
			crys = listCrys [0];
			break;
		case 1:
			crys = listCrys [1];
			break;	
		case 2:
			crys = listCrys [2];
			break;
		default:
			break;
		}
		return crys;

	}

	/// <summary>
	/// Saves the new star count first, then starts the animation chain that ends in
	/// OnCompleteStarMove.
	/// </summary>
	void StarUp ()
	{
		Debug.Log ("-------------------RANK UP--------------------------");
		curStar++;
		GamePlay.Instance.user.SetStar (curStar);
		StartBigMove ();
	}

	/// <summary>
	/// Places the big star at (0, 1) at scale 100 and blocks board input until the rank-up dialog's
	/// OK is pressed.
	/// </summary>
	void StartBigMove ()
	{
		GamePlay.Instance.isBlockInput = true;
		StartBigRankUp.transform.position = new Vector3 (0, 1, 0);
		StartBigRankUp.transform.localScale = new Vector3 (100, 100, 100);
		StartBigRankUp.SetActive (true);
		AudioManager.Instance.Shot ("S_star");
		StartCoroutine (IEStartBigMove ());
	}

	/// <summary>
	/// Starts three tweens after 0.7 s: a 1 s move and scale, and a 0.5 s turn to 180 degrees that
	/// OnCompleteRotate continues to 360. The move's completion hides the star and launches the
	/// small star.
	/// </summary>
	IEnumerator IEStartBigMove ()
	{
		yield return new WaitForSeconds (0.7f);
		iTween.MoveTo (StartBigRankUp, iTween.Hash ("position", new Vector3 (-3.91f, 8.3f, 0), "time", 1f, "easetype", iTween.EaseType.linear, 
			"oncomplete", "OnCompleteStartBigMove", "oncompletetarget", gameObject));
		iTween.ScaleTo (StartBigRankUp, iTween.Hash ("scale", new Vector3 (20, 20, 20), "time", 1f, "easetype", iTween.EaseType.linear, 
			"oncomplete", "OnCompleteScale", "oncompletetarget", gameObject));
		iTween.RotateTo (StartBigRankUp, iTween.Hash ("rotation", new Vector3 (0, 0, 180), "time", 0.5f, "easetype", iTween.EaseType.linear, 
			"oncomplete", "OnCompleteRotate", "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Restores the scale of 100 so the next rank-up starts at full size.
	/// </summary>
	void OnCompleteScale ()
	{
		StartBigRankUp.transform.localScale = new Vector3 (100, 100, 100);
	}

	void OnCompleteRotate ()
	{
		iTween.RotateTo (StartBigRankUp, iTween.Hash ("rotation", new Vector3 (0, 0, 360), "time", 0.5f, "easetype", iTween.EaseType.linear));
	}

	void OnCompleteStartBigMove ()
	{
		StartBigRankUp.SetActive (false);
		StartForBottolToBar ();
	}

	/// <summary>
	/// Spawns a small star at the bottle and flies it along four points to the star bar in 0.7 s;
	/// the completion callback receives the spawned object.
	/// </summary>
	void StartForBottolToBar ()
	{
		GameObject go = Instantiate (startFLy, bottle.transform.position, Quaternion.identity);
		go.transform.localScale = new Vector3 (1, 1, 1);
		iTween.MoveTo (go, iTween.Hash ("path", new Vector3 [] {
			new Vector3(-3.584f, 8.991f),
			new Vector3(-3.076f, 9.072f),
			new Vector3(-2.568f, 9.272f),
			new Vector3(-2.147f, 9.726f)
		}, "time", 0.7f, "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteStarMove", "oncompletetarget", this.gameObject, "oncompleteparams", go));

	}

	/// <summary>
	/// curStar is between 1 and 3 here, so curStar-1 is the index of the star icon just earned.
	/// </summary>
	void OnCompleteStarMove (GameObject go)
	{
		Destroy (go);

		listStar [curStar - 1].transform.GetChild (0).gameObject.SetActive (true);
		AudioManager.Instance.Shot ("S_levelUp");

		// Below three stars, the bottle resets for the next star's threshold. At three stars, either the
		// next map unlocks (curMap < 3) or, on the last map, progress stays where it is.
		if (curStar < 3) {
			// reset star
			btnRankUpOK.gameObject.SetActive (false);
			UIManager.Instance.ShowPage ("RankUpPage");
			GamePlay.Instance.isBlockInput = true;
			// Step 1: OK only closes the page.
			stepRank = 1;
			curCrys = 0;
			// Reloads the threshold for the next star now that curStar has gone up, for example
			// listCrys[2] after the second star.
			GetMaxCrys ();
			GamePlay.Instance.user.SetCry (0);
			bottle.GetComponent<Image> ().fillAmount = 0;
			EffectScore ();
			GameManager.Instance.UpdateUserInfor (GamePlay.Instance.user);
			titleRankUp.GetComponent<Image>().sprite = listBGRankUp[curStar - 1];
			titleRankUp.GetComponent<Image>().SetNativeSize();
			cardUnlock.SetActive (false);
			StartCoroutine (IEDelayStamp (0));
		} else {
			// rankup
			Debug.Log ("load new map, save score, ");
			Debug.Log ("curMap: " + curMap);
			if (curMap < 3) {
				UIManager.Instance.ShowPage ("RankUpPage");
				GamePlay.Instance.isBlockInput = true;
				// Step 2 means OK must be pressed twice: first to show the second stamp, then to
				// load the next level.
				stepRank = 2;
				curMap++;
				GamePlay.Instance.user.SetMap (curMap);
				GamePlay.Instance.user.SetCry (0);
				GamePlay.Instance.user.SetStar (0);
				ChessBoard.Instance.DisplayHighScore ();
				GameManager.Instance.UpdateUserInfor (GamePlay.Instance.user);
				// Removes GamePlay's swipe handler so the board ignores swipes while the dialog
				// waits for the scene change.
				InputManager.Swipe -= GamePlay.Instance.OnSwipe;

				titleRankUp.GetComponent<Image>().sprite = listBGRankUp[2];
				titleRankUp.GetComponent<Image>().SetNativeSize();
				cardUnlock.SetActive (true);

				cardUnlock.transform.GetChild (1).gameObject.SetActive (false);
				cardUnlock.transform.GetChild (0).gameObject.transform.localScale = new Vector3 (3, 3, 3);
				// The card's first child shrinks from 3 to 0.9 in 0.5 s, then OnCompleteCardUnlock
				// pops in the second child.
				iTween.ScaleTo (cardUnlock.transform.GetChild (0).gameObject, iTween.Hash ("scale", new Vector3 (0.9f, 0.9f, 0.9f), "time", 0.5f, "oncomplete", "OnCompleteCardUnlock", "oncompletetarget", gameObject));

				StartCoroutine (IEDelayStamp (1));
			}else {
				Debug.Log ("len 3 sao map 4");
				UIManager.Instance.ShowPage ("RankUpPage");
				GamePlay.Instance.isBlockInput = true;
				// Star and map are not reset on the last map; after OK, isThreeStar is set, so
				// further crystals stop filling the bottle.
				stepRank = 4;

				ChessBoard.Instance.DisplayHighScore ();
				GameManager.Instance.UpdateUserInfor (GamePlay.Instance.user);
				titleRankUp.GetComponent<Image>().sprite = listBGRankUp[2];
				titleRankUp.GetComponent<Image>().SetNativeSize();
				cardUnlock.SetActive (true);

				cardUnlock.transform.GetChild (1).gameObject.SetActive (false);
				cardUnlock.transform.GetChild (0).gameObject.transform.localScale = new Vector3 (3, 3, 3);
				iTween.ScaleTo (cardUnlock.transform.GetChild (0).gameObject, iTween.Hash ("scale", new Vector3 (0.9f, 0.9f, 0.9f), "time", 0.5f, "oncomplete", "OnCompleteCardUnlock", "oncompletetarget", gameObject));

				StartCoroutine (IEDelayStamp (1));
			}
		}

	}

	/// <summary>
	/// Shows the card's second child and scales it from 3 down to 1 in 0.5 s.
	/// </summary>
	void OnCompleteCardUnlock() {
		cardUnlock.transform.GetChild (1).gameObject.SetActive (true);
		cardUnlock.transform.GetChild (1).gameObject.transform.localScale = new Vector3 (3, 3, 3);
		iTween.ScaleTo (cardUnlock.transform.GetChild (1).gameObject, new Vector3 (1, 1, 1), 0.5f);
	}

	/// <summary>
	/// The OK button appears only when the stamp animation ends; IEDelayStamp hides it beforehand.
	/// </summary>
	void OnCompleteStamp ()
	{
		btnRankUpOK.gameObject.SetActive (true);
	}

	/// <summary>
	/// curMap has already been increased in step 2, so step 3 loads the next level. For example,
	/// leaving map index 0 gives curMap 1 and loads "Level2". Board input is unblocked at the end,
	/// whatever the step.
	/// </summary>
	public void OnClickOkRankUp ()
	{
		if (stepRank == 1) {
			UIManager.Instance.ShowPreviousPage ();
		} else if (stepRank == 2) {
			stepRank = 3;
			StartCoroutine (IEDelayStamp (2));
			titleRankUp.GetComponent<Image>().sprite = listBGRankUp[3];
			titleRankUp.GetComponent<Image>().SetNativeSize();
			cardUnlock.SetActive (false);
		}else if (stepRank == 3) {
			if (curMap < 4) {
				SceneManager.LoadScene ("Level" + (curMap + 1));
			}
		}else if (stepRank == 4) {
			UIManager.Instance.ShowPreviousPage();
			isThreeStar = true;
		}

		GamePlay.Instance.isBlockInput = false;
	}

	/// <summary>
	/// Hides the stamp and OK, waits 1.5 s, then shows the stamp and animates it.
	/// </summary>
	IEnumerator IEDelayStamp (int number)
	{
		stamp1.gameObject.SetActive (false);
		btnRankUpOK.gameObject.SetActive (false);
		yield return new WaitForSeconds (1.5f);
		stamp1.gameObject.SetActive (true);
		AniStamp (number);
	}

	/// <summary>
	/// Shows listNotiRankUp[number] at native size and scales it from 3 down to 1 in 0.5 s, then
	/// shows OK.
	/// </summary>
	void AniStamp(int number){
		AudioManager.Instance.Shot ("S_stamp");
		stamp1.GetComponent<Image>().sprite = listNotiRankUp [number];
		stamp1.transform.localScale = new Vector3 (3, 3, 3);
		stamp1.GetComponent<Image> ().SetNativeSize ();
		iTween.ScaleTo (stamp1, iTween.Hash ("scale", new Vector3 (1, 1, 1), "time", 0.5f, "oncomplete", "OnCompleteStamp", "oncompletetarget", gameObject));
	}

	//book card of god
	public void InitBook(){
		// The book opens on the card tab, with its button set to the selected look.
		ChangeUIButton (1);
		InitPageBook (1);
	}

	/// <summary>
	/// Tab 1 is cards, 2 is story and 3 is crystals. The card and story tabs start at page 0 with
	/// Prev disabled, and the crystal tab hides both page buttons.
	/// </summary>
	void InitPageBook(int number){
		if (number == 1) {
			// book card
			pageCardBook = 0;
			listCrysBook.SetActive (false);
			card.SetActive (true);
			godInfo.SetActive (true);
			btnNextBook.gameObject.SetActive (true);
			btnPreBook.gameObject.SetActive (true);
			listCrysBook.SetActive (false);
			story.gameObject.SetActive (false);
			btnNextBook.interactable = true;
			btnPreBook.interactable = false;

			BGBook.GetComponent<Image> ().sprite = listSpriteBGBook [0];
			// Card sprites are shifted by one, because index 0 is what ShowContentCardBook shows
			// for pages after curMap.
			card.GetComponent<Image>().sprite = listSpriteCardBook[1];
			godInfo.GetComponent<Image>().sprite = listSpriteInfoGodBook[0];
		}else if (number == 2) {
			// book story
			pageCardStory = 0;
			BGBook.GetComponent<Image> ().sprite = listSpriteBGBook [1];
			btnNextBook.gameObject.SetActive (true);
			btnPreBook.gameObject.SetActive (true);
			btnNextBook.interactable = true;
			btnPreBook.interactable = false;
			story.gameObject.SetActive (true);
			card.SetActive (false);
			godInfo.SetActive (false);
			listCrysBook.SetActive (false);

			ShowContentStoryBook ();
		}else if (number == 3) {
			// Book Crystal
			BGBook.GetComponent<Image> ().sprite = listSpriteBGBook [2];
			listCrysBook.SetActive (true);
			card.SetActive (false);
			godInfo.SetActive (false);
			story.gameObject.SetActive (false);
			btnNextBook.gameObject.SetActive (false);
			btnPreBook.gameObject.SetActive (false);

			ShowContentCrysBook ();
		}
	}

	/// <summary>
	/// card.activeSelf shows which tab is open. Only the card and story tabs show the page buttons,
	/// so any other state is handled as the story tab. Next is disabled once page 4 is reached.
	/// </summary>
	public void OnClickNextBook(){
		btnPreBook.interactable = true;
		if (card.activeSelf) {
			pageCardBook++;
			if (pageCardBook >= 4) {
				btnNextBook.interactable = false;
			}
			ShowContentCardBook ();
		} else {
			pageCardStory++;
			if (pageCardStory >= 4) {
				btnNextBook.interactable = false;
			}
			ShowContentStoryBook ();
		}
	}

	/// <summary>
	/// Mirrors OnClickNextBook: lowers the page counter of the open tab and disables Prev at page
	/// 0.
	/// </summary>
	public void OnClickPreBook(){
		btnNextBook.interactable = true;
		if(card.activeSelf){
			pageCardBook--;
			if (pageCardBook <= 0) {
				btnPreBook.interactable = false;
			}
			ShowContentCardBook ();
		} else {
			pageCardStory--;
			if (pageCardStory <= 0) {
				btnPreBook.interactable = false;
			}
			ShowContentStoryBook ();
		}
	}

	/// <summary>
	/// Pages up to curMap show that god's card sprite (page+1), and later pages show
	/// listSpriteCardBook[0]. The info sprite follows the page either way. For example, with curMap
	/// 1, pages 0 and 1 show their cards and page 2 shows index 0.
	/// </summary>
	void ShowContentCardBook(){
		if (pageCardBook <= curMap) {
			card.GetComponent<Image>().sprite = listSpriteCardBook[pageCardBook + 1];
			godInfo.GetComponent<Image>().sprite = listSpriteInfoGodBook[pageCardBook];
		} else {
			card.GetComponent<Image>().sprite = listSpriteCardBook[0];
			godInfo.GetComponent<Image>().sprite = listSpriteInfoGodBook[pageCardBook];
		}
	}

	/// <summary>
	/// Child i shows crystal sprite i+1 only when i &lt; curMap; the rest show index 0. For
	/// example, with curMap 2, children 0 and 1 get their own crystals.
	/// </summary>
	void ShowContentCrysBook(){
		for (int i = 0; i < listCrysBook.transform.childCount; i++) {
			if (i < curMap) {
				listCrysBook.transform.GetChild (i).GetComponent<Image> ().sprite = listSpriteCrysBook [i + 1];
			} else {
				listCrysBook.transform.GetChild (i).GetComponent<Image> ().sprite = listSpriteCrysBook [0];
			}
		}
	}

	void ShowContentStoryBook(){
		story.GetComponent<Image> ().sprite = listStory [pageCardStory];
	}

	/// <summary>
	/// Switches the tab highlight, then shows that tab from its first page.
	/// </summary>
	public void OnClickTapBook(int number){
		ChangeUIButton (number);
		InitPageBook (number);
	}

	/// <summary>
	/// Closes the book and turns raycasts back on for the GameObject found by the name "Canvas".
	/// </summary>
	public void OnClickCloseBook ()
	{
		UIManager.Instance.ShowPreviousPage ();
		GameObject go = GameObject.Find ("Canvas");
		go.GetComponent<GraphicRaycaster> ().enabled = true;
	}

	/// <summary>
	/// Each tab button has two sprites, selected first and unselected second: card 0/1, story 2/3,
	/// crystal 4/5.
	/// </summary>
	void ChangeUIButton (int number)
	{
		if (number == 1) {
			btnCardBook.GetComponent<Image> ().sprite = listSpriteButtonBook [0];
			btnStoryBook.GetComponent<Image> ().sprite = listSpriteButtonBook [3];
			btnCrysBook.GetComponent<Image> ().sprite = listSpriteButtonBook [5];
		} else if (number == 2) {
			btnCardBook.GetComponent<Image> ().sprite = listSpriteButtonBook [1];
			btnStoryBook.GetComponent<Image> ().sprite = listSpriteButtonBook [2];
			btnCrysBook.GetComponent<Image> ().sprite = listSpriteButtonBook [5];
		} else if (number == 3) {
			btnCardBook.GetComponent<Image> ().sprite = listSpriteButtonBook [1];
			btnStoryBook.GetComponent<Image> ().sprite = listSpriteButtonBook [3];
			btnCrysBook.GetComponent<Image> ().sprite = listSpriteButtonBook [4];
		}

	}

	void CreateCharFly(){
		StartCoroutine (IECreateCharFly ());
	}

	/// <summary>
	/// Waits 35 or 50 s with even odds and picks the fly direction. It spawns charFly with about
	/// 40% chance, or charFlyVer2 marked as type 2. It then calls CreateCharFly again, so one
	/// character appears per cycle while this component runs.
	/// </summary>
	IEnumerator IECreateCharFly(){

		// create char fly
		if (UnityEngine.Random.value > 0.5f) {
			yield return new WaitForSeconds (35);
		} else {
			yield return new WaitForSeconds (50);
		}

		bool isUp = false;
		if (UnityEngine.Random.value > 0.5f) {
			isUp = true;
		} else {
			isUp = false;
		}

		GameObject go;
		if (UnityEngine.Random.value > 0.6f) {
			go = Instantiate (charFly, RandomPosCharFly (isUp), Quaternion.identity);
		} else {
			go = Instantiate (charFlyVer2, RandomPosCharFly (isUp), Quaternion.identity);
			go.GetComponent<CharFly> ().type = 2;
		}
	
		go.GetComponent<CharFly> ().isUp = isUp;

		CreateCharFly ();

	}

	/// <summary>
	/// A coin flip starts the character just off the left or right edge at x = ±10. Rising
	/// characters get a height between -4 and 3, and falling ones between 1 and 8.
	/// </summary>
	Vector2 RandomPosCharFly(bool isUp){

		Vector2 pos;

		if (isUp) {
			if (UnityEngine.Random.value > 0.5f) {
				pos = new Vector2 (-10, UnityEngine.Random.Range (-4f, 3f));
			} else {
				pos = new Vector2 (10, UnityEngine.Random.Range (-4f, 3f));
			}
		} else {
			if (UnityEngine.Random.value > 0.5f) {
				pos = new Vector2 (-10, UnityEngine.Random.Range (1f, 8f));
			} else {
				pos = new Vector2 (10, UnityEngine.Random.Range (1f, 8f));
			}
		}

		return pos;
	}

	/// <summary>
	/// Tapping a type 2 character flies a pickup to (-1.34, -4.05) and grants a Dragon. Type 1
	/// flies it to (0, -4) and grants a Cross.
	/// </summary>
	public void OnTapCharFly(Vector3 curPos, int type){
		GameObject go = Instantiate (Score1, curPos, Quaternion.identity);
		Vector3 posEnd = Vector3.zero;
		if (type == 2) {
			posEnd = new Vector3 (-1.34f, -4.05f);
			iTween.MoveTo (go, iTween.Hash ("position", posEnd, "time", 1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteTapChar", "oncompletetarget", this.gameObject, "oncompleteparams", go));
		} else if (type == 1) {
			posEnd = new Vector3 (0, -4);
			iTween.MoveTo (go, iTween.Hash ("position", posEnd, "time", 1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteTapCharVer2", "oncompletetarget", this.gameObject, "oncompleteparams", go));
		}
	}

	/// <summary>
	/// Destroys the pickup and grants one Dragon; SetTextForItem also re-enables that button.
	/// </summary>
	void OnCompleteTapChar(GameObject go){
		Destroy (go);
		SetTextForItem (0, true);
	}

	/// <summary>
	/// Destroys the pickup and grants one Cross, which also re-enables its button.
	/// </summary>
	void OnCompleteTapCharVer2(GameObject go){
		Destroy (go);
		SetTextForItem (1, true);
	}
}
