/*
 * Connects to Google Play Games for sign-in and a high-score leaderboard. Start builds a
 * configuration and initializes the Play Games platform. LogIn makes Play Games the active Social
 * platform and authenticates the user. The score and leaderboard calls act only once the local
 * user is authenticated, and the methods without the Android suffix forward to the Android ones.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ServiceManager : Singleton<ServiceManager> {
	private string leaderboard_high_score ="LEADERBOARD_ID_PLACEHOLDER";

	// Use this for initialization
	void Start ()
	{
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .RequireGooglePlus()
        .Build();


        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;

    }

    public void LogIn () {
        // Activate runs before authentication so that the Social calls go to Play Games.
        PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) => {
			if (success) {
				// Handle success login
				Debug.Log("You've successfully logged in");
			} else {
				// Handle failure login
				Debug.Log("Login failed for some reason");
			}
		});
	}

	public void PostHighScoreToLeaderBoardAndroid (int hiScore) {
		// If the user is not authenticated, the call logs and the score is not reported.
		if (Social.localUser.authenticated) {
			Social.ReportScore(hiScore, leaderboard_high_score, (bool success) => {
				if (success) {
					Debug.Log("post hi score sucess");
				} else {
					Debug.Log("fail post hi score");
				}
			});


		} else {
			Debug.Log("Login fail");
		}
	}

	public void ShowLeaderBoardAndroid () {
		// Without authentication nothing is shown and nothing is logged.
		if (Social.localUser.authenticated) {
			Debug.Log("ShowLeaderBoardAndroid__logIndone");
                   
			    PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboard_high_score);
		}
	}

	public void PostHighScoreToLeaderBoard (int hiScore) {
		PostHighScoreToLeaderBoardAndroid(hiScore);
	}

	public void ShowLeaderBoard () {
		ShowLeaderBoardAndroid();
	}
}
