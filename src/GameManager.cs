/*
 * Button handlers for the menu and gameplay screens, plus local saving of user info and per-map
 * high scores. The handlers load scenes, open and close pages through UIManager, and hide or show
 * the menu's land group and city together with its buttons while an overlay page is open. Tutorial
 * paging moves an index through a sprite array and sets the Next and Prev buttons to match. Saved
 * data is written with BinaryFormatter to files under persistentDataPath, and the loaders fall
 * back to defaults when a file does not exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Assets.Resources.Singleton;
public class GameManager : SingletonMonoBehaviour<GameManager>
{
	[SerializeField]
	private Sprite[] listSpriteTuto;
	[SerializeField]
	private Image ContentTuto;
	[SerializeField]
	private Button btnNext;
	[SerializeField]
	private Button btnPre;
	int countPageTuto;
	// Use this for initialization
	void Start()
	{
		print(Application.persistentDataPath + "");
		AudioManager.Instance.PlayMusic("M_map");
	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// GamePlay runs its map-return step before the Menu scene load replaces the current scene.
	/// </summary>
	public void OnClickMap()
	{
		GamePlay.Instance.BackMap();
		SceneManager.LoadScene("Menu");
	}

	public void OnClickReset()
	{
		UIManager.Instance.ShowPage("ResetPage");
	}

	/// <summary>
	/// Resets gameplay, board and effects in this order, then returns to the previous page;
	/// OnClickContinue does the same sequence.
	/// </summary>
	public void OnClickYesReset()
	{
		GamePlay.Instance.Reset();
		ChessBoard.Instance.Reset();
		GamePlayEffectManager.Instance.Reset();
		UIManager.Instance.ShowPreviousPage();
	}

	public void OnClickNoReset()
	{
		UIManager.Instance.ShowPreviousPage();
	}

	/// <summary>
	/// Turning off the Canvas raycaster stops that canvas's UI from taking clicks while the book is
	/// shown; GameObject.Find only finds active objects.
	/// </summary>
	public void ClickBook()
	{
		UIManager.Instance.ShowPage("BookPage");
		GamePlayEffectManager.Instance.InitBook();
		GameObject canvas = GameObject.Find("Canvas");
		canvas.GetComponent<GraphicRaycaster>().enabled = false;
	}

	public void OnClickContinue()
	{
		GamePlay.Instance.Reset();
		ChessBoard.Instance.Reset();
		GamePlayEffectManager.Instance.Reset();
		UIManager.Instance.ShowPreviousPage();
	}

	public void OnClickPlay()
	{
		SceneManager.LoadScene("GamePlay");
	}

	public void onClickMoreGame()
    {
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Oblatix");
	}

	/// <summary>
	/// OnClickNoExit and OnCLickClose reverse these three hide and disable steps.
	/// </summary>
	public void OnClickExit()
	{
		MenuManager.Instance.listLand[0].transform.parent.gameObject.SetActive(false);
		MenuManager.Instance.city.SetActive(false);
		ChangeStatusButton(false);
		UIManager.Instance.ShowPage("ExitPage");
	}

	public void OnClickYesQuitGame()
	{
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}

	public void OnClickNoExit()
	{
		MenuManager.Instance.listLand[0].transform.parent.gameObject.SetActive(true);
		MenuManager.Instance.city.SetActive(true);
		UIManager.Instance.ShowPreviousPage();
		ChangeStatusButton(true);
	}

	/// <summary>
	/// Posts the largest of the four map scores. For example, [3, 9, 2, 5] posts 9.
	/// </summary>
	public void OnCLickRank()
	{
		print("RANK");
		List<int> highScores = GetListHightScore();
		int best = highScores[0];
		for (int i = 1; i < 4; i++)
		{
			if (highScores[i] > best)
			{
				best = highScores[i];
			}
		}
		ServiceManager.Instance.PostHighScoreToLeaderBoard(best);
		ServiceManager.Instance.ShowLeaderBoard();
	}

	public void OnCLickTuto()
	{
		countPageTuto = 0;
		ContentTuto.sprite = listSpriteTuto[countPageTuto];
		btnNext.interactable = true;
		btnPre.interactable = false;
		MenuManager.Instance.listLand[0].transform.parent.gameObject.SetActive(false);
		MenuManager.Instance.city.SetActive(false);
		UIManager.Instance.ShowPage("TutoPage");
		ChangeStatusButton(false);
	}

	/// <summary>
	/// The second child of MenuPanel holds the controls. Its last two children are read as Toggles
	/// and the others as Buttons, so with six children, indices 4 and 5 use Toggle and indices 0 to
	/// 3 use Button.
	/// </summary>
	void ChangeStatusButton(bool isOn)
    {
		GameObject menuPanel = GameObject.Find("MenuPanel");
		Transform buttons = menuPanel.transform.GetChild(1);
		for (int i = 0; i < buttons.childCount; i++)
        {
            if (i == buttons.childCount - 1 || i == buttons.childCount-2)
            {
				buttons.GetChild(i).GetComponent<Toggle>().interactable = isOn;
			} else
            {
				buttons.GetChild(i).GetComponent<Button>().interactable = isOn;
			}
			
        }
    }
	public void OnCLickClose()
    {
		UIManager.Instance.ShowPreviousPage();
		MenuManager.Instance.listLand[0].transform.parent.gameObject.SetActive(true);
		MenuManager.Instance.city.SetActive(true);
		ChangeStatusButton(true);
	}

	/// <summary>
	/// Next is disabled once the index reaches the last page. With 5 sprites, moving from index 3
	/// to 4 gives 4 &gt;= 4, which disables Next.
	/// </summary>
	public void OnClickNextTuto()
    {
		btnPre.interactable = true;
		countPageTuto += 1;
		if (countPageTuto >= listSpriteTuto.Length - 1)
        {
			btnNext.interactable = false;
        }
		ContentTuto.sprite = listSpriteTuto[countPageTuto];
	}

	/// <summary>
	/// Prev is disabled when the index reaches 0, which mirrors OnClickNextTuto.
	/// </summary>
	public void OnCLickPreTuto()
    {
		btnNext.interactable = true;
		countPageTuto -= 1;
		if (countPageTuto <= 0)
        {
			btnPre.interactable = false;
        }
		ContentTuto.sprite = listSpriteTuto[countPageTuto];
	}

	public void OnChangeSoundSetting ()
    {
		AudioManager.Instance.MuteSoundButton();
	}

	public void OnChangeMusicSetting()
    {
		AudioManager.Instance.MuteMusicButton();
	}

	/// <summary>
	/// File.Create truncates any existing file, so each save replaces the whole user record.
	/// </summary>
	public void UpdateUserInfor (UserInfo user)
    {
		BinaryFormatter bf = new BinaryFormatter();
		string path = Application.persistentDataPath + "/userinfo.gd";
		FileStream file = File.Create(path);
		bf.Serialize(file, user);
		file.Close();
	}

	public static UserInfo LoadUserInfor ()
    {
		UserInfo res = null;
		string path = Application.persistentDataPath + "/userinfo.gd";
		if (File.Exists(path))
		{
			BinaryFormatter bf = new BinaryFormatter();
			using FileStream file = File.Open(path, FileMode.Open);
			res = (UserInfo)bf.Deserialize(file);
		}
		else
		{
			res = UserInfo.GetDefault();
		}
		return res;
	}

	public List<int> GetListHightScore()
    {
		List<int> x = new List<int>();
		for (int i = 0; i < 4; i++)
        {
			x.Add(LoadHightScore(i));
		}
		return x;
    }

	/// <summary>
	/// Each call reads the entire file again, so GetListHightScore reads it four times.
	/// </summary>
	public static int LoadHightScore (int curMap)
    {
		HighScore highScore = LoadHighScore();
		return highScore.highScoreList[curMap];
	}

	/// <summary>
	/// RemoveAt followed by Insert at the same index replaces one entry without changing the list
	/// length. For example, [10, 20, 30, 40] with curMap 2 and score 35 becomes [10, 20, 35, 40].
	/// The score is written without any comparison to the stored value.
	/// </summary>
	public static void UpdateHighScore (int score, int curMap)
	{
		HighScore highScore = LoadHighScore();
		List<int> list = highScore.highScoreList;
		list.RemoveAt(curMap);
		list.Insert(curMap, score);
		BinaryFormatter bf = new BinaryFormatter();
		string path = Application.persistentDataPath + "/highScore.gd";
		FileStream file = File.Create(path);
		bf.Serialize(file, highScore);
		file.Close();
	}

	public static HighScore LoadHighScore()
	{
		HighScore res = null;
		string path = Application.persistentDataPath + "/highScore.gd";
		if (File.Exists(path))
		{
			BinaryFormatter bf = new BinaryFormatter();
			using FileStream file = File.Open(path, FileMode.Open);
			res = (HighScore)bf.Deserialize(file);
		}
		else
		{
			res = HighScore.GetDefault();
		}
		return res;
	}
}
