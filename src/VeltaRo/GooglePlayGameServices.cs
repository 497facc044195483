/*
 * Wraps Google Play Games sign-in, achievements and leaderboards in one object that persists
 * across scenes. Awake keeps only the first instance and activates the platform, requesting the
 * email and an ID token. Start signs in automatically unless an earlier failure set the NOGPGS
 * flag. Each successful sign-in reports three scores and raises onLoggedIn, which other code uses
 * to continue work that was waiting for an account.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace VeltaRo
{
    public class GooglePlayGameServices : MonoBehaviour
    {
        public static GooglePlayGameServices _Instance;

        public Text debugLabel;

        private DateTime totalPlayTime;

        public delegate void OnLoggedIn();
        public static event OnLoggedIn onLoggedIn;

        private void Awake()
        {
            // Later copies are destroyed at once, so the static methods always use the first
            // instance's debug label.
            if (_Instance != null && _Instance != this)
            {
                DestroyImmediate(gameObject);
                return;
            }

            _Instance = this;
            // Detached from its parent because DontDestroyOnLoad only keeps root objects.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().RequestServerAuthCode(false).RequestEmail().RequestIdToken().Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
        }

        private void Start()
        {
            if (!LoggedIn && !PlayerPrefs.HasKey("NOGPGS"))
                SignIn();
        }

        public void TrySignIn()
        {
            SignIn();
        }

        public static void SignIn()
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    PlayGamesPlatform.Instance.GetServerAuthCode();

                    // YESGPGS records that a sign-in has ever succeeded; after that, failures no
                    // longer block automatic sign-in.
                    PlayerPrefs.SetInt("YESGPGS", 1);
                    if (PlayerPrefs.HasKey("NOGPGS"))
                        PlayerPrefs.DeleteKey("NOGPGS");

                    ReportScore("YOUR_DISTANCE_LEADERBOARD_ID", (int)EasySaveManager.Distance);
                    ReportScore("YOUR_INCOME_LEADERBOARD_ID", EasySaveManager.Income);
                    ReportScore("YOUR_PASSENGER_LEADERBOARD_ID", EasySaveManager.Passenger);

                    if (onLoggedIn != null)
                        onLoggedIn();

                    _Instance.DebugMessage("Successfully login.");
                    _Instance.DebugMessage("Email: " + PlayerEmail);
                }
                else
                {
                    // Only players who have never signed in stop being asked automatically at
                    // launch.
                    if (!PlayerPrefs.HasKey("YESGPGS"))
                        PlayerPrefs.SetInt("NOGPGS", 1);

                    _Instance.DebugMessage("Failed to login.");
                }
            });
        }

        public static bool LoggedIn
        {
            get
            {
                return Social.localUser.authenticated;
            }
        }

        public static string PlayerEmail
        {
            get
            {
                // The email comes from the Play Games user, so the platform activated in Awake
                // must be the active social platform.
                return ((PlayGamesLocalUser)Social.localUser).Email;
            }
        }

        public static void IncrementAchievement(string id, int value)
        {
            // The completion callback is empty, so the result of the increment is not reported.
            PlayGamesPlatform.Instance.IncrementAchievement(id, value, (bool success) => { });
        }

        public static void UnlockAchievement(string id)
        {
            // Progress 100 marks the achievement as fully unlocked.
            Social.ReportProgress(id, 100.0f, (bool success) =>
            {
                if (success)
                    _Instance.DebugMessage("Achievement Unlocked.");
                else
                    _Instance.DebugMessage("Failed to unlock achievement.");
            });
        }

        public static void ReportScore(string id, int score)
        {
            Social.ReportScore(score, id, (bool success) =>
            {
                if (success)
                    _Instance.DebugMessage("Successfully report score.");
                else
                    _Instance.DebugMessage("Failed to report score.");
            });
        }

        public void ShowAchievements()
        {
            // Shown once for the sign-in it waited for.
            onLoggedIn -= this.ShowAchievements;
            if (LoggedIn)
            {
                Social.ShowAchievementsUI();
            }
            else
            {
                // Subscribing before SignIn makes a successful sign-in call this method again, and
                // that call finds LoggedIn true.
                onLoggedIn += this.ShowAchievements;
                SignIn();
            }
        }

        public void ShowLeaderboard()
        {
            // Shown once for the sign-in it waited for.
            onLoggedIn -= this.ShowLeaderboard;
            if (LoggedIn)
            {
                Social.ShowLeaderboardUI();
            }
            else
            {
                onLoggedIn += this.ShowLeaderboard;
                SignIn();
            }
        }

        void DebugMessage(string m)
        {
            // Messages are appended only when a label is assigned.
            if (debugLabel)
                debugLabel.text += "\n" + m;
        }
    }
}
