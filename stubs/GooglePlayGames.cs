// Stands in for Google Play Games (GooglePlayGames), a sign-in and leaderboard service: once
// activated, sign-in succeeds; it keeps the best score posted to each leaderboard and logs it
// when the leaderboard is shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder RequireGooglePlus()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;
        readonly Dictionary<string, long> best = new Dictionary<string, long>();

        public static PlayGamesPlatform Instance { get; private set; }

        public bool authenticated { get; private set; }

        public ILocalUser localUser
        {
            get { return this; }
        }

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            Instance = Instance ?? new PlayGamesPlatform();
        }

        public static void Activate()
        {
            InitializeInstance(null);
            Social.Active = Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in here is decided at once, inside the call, from whether this platform is
            // Social.Active, with no account or network involved, unlike the real service.
            authenticated = Social.Active == this;
            callback(authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (authenticated && (!best.TryGetValue(board, out long kept) || score > kept))
            {
                best[board] = score;
            }
            callback(authenticated);
        }

        public void ShowLeaderboardUI(string board)
        {
            best.TryGetValue(board, out long score);
            Debug.Log("Leaderboard " + board + ": best score " + score);
        }
    }
}
