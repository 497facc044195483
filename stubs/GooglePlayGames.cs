// Stand-in for Google Play Games services (GooglePlayGames, GooglePlayGames.BasicApi): sign-in as a local player whose e-mail is the PLAYER_EMAIL environment variable (fails when it is not set); achievements and scores kept in memory and printed as "[play] ...".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public bool IsRequestingAuthCode { get; private set; }
        public bool IsForcingRefresh { get; private set; }
        public bool IsRequestingEmail { get; private set; }
        public bool IsRequestingIdToken { get; private set; }

        public class Builder
        {
            PlayGamesClientConfiguration config;
            public Builder RequestServerAuthCode(bool forceRefresh) { config.IsRequestingAuthCode = true; config.IsForcingRefresh = forceRefresh; return this; }
            public Builder RequestEmail() { config.IsRequestingEmail = true; return this; }
            public Builder RequestIdToken() { config.IsRequestingIdToken = true; return this; }
            public PlayGamesClientConfiguration Build() { return config; }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        readonly PlayGamesPlatform platform;
        internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }

        public void Authenticate(Action<bool> callback) { platform.Authenticate(callback); }
        public bool authenticated { get { return platform.IsAuthenticated(); } }
        public string userName { get { return platform.GetUserDisplayName(); } }
        public string id { get { return platform.GetUserId(); } }
        public string Email { get { return authenticated ? platform.GetUserEmail() ?? string.Empty : string.Empty; } }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        public const string EmailVariable = "PLAYER_EMAIL";

        static PlayGamesPlatform instance;
        static PlayGamesClientConfiguration configuration = PlayGamesClientConfiguration.DefaultConfiguration;

        static PlayGamesPlatform()
        {
            Engine.Resetting += () => { instance = null; configuration = PlayGamesClientConfiguration.DefaultConfiguration; DebugLogEnabled = false; };
        }

        /// <summary>
        /// Nothing in this stub reads this flag; in the plugin it switches the plugin's own debug
        /// logging on and off.
        /// </summary>
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform(configuration)); } }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            if (instance != null) return;
            configuration = config;
            instance = new PlayGamesPlatform(config);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        readonly PlayGamesClientConfiguration config;
        readonly PlayGamesLocalUser user;
        string email, authCode;
        readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        readonly Dictionary<string, int> steps = new Dictionary<string, int>();
        readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            this.config = config;
            user = new PlayGamesLocalUser(this);
        }

        public IReadOnlyDictionary<string, int> AchievementSteps { get { return steps; } }
        public IReadOnlyDictionary<string, long> Scores { get { return scores; } }

        public ILocalUser localUser { get { return user; } }

        public void Authenticate(Action<bool> callback)
        {
            if (email == null)
            {
                string e = Environment.GetEnvironmentVariable(EmailVariable);
                if (string.IsNullOrWhiteSpace(e))
                {
                    Engine.Log("[play] sign-in failed: no player (" + EmailVariable + " is not set)");
                    callback?.Invoke(false);
                    return;
                }
                email = e.Trim();
                // A random code of 32 hex digits, made once per sign-in and only when the
                // configuration requested one, where the plugin returns a code issued through
                // Google sign-in.
                authCode = config.IsRequestingAuthCode ? Guid.NewGuid().ToString("N") : null;
                Engine.Log("[play] signed in as " + email);
            }
            callback?.Invoke(true);
        }

        public bool IsAuthenticated() { return email != null; }
        public string GetUserEmail() { return IsAuthenticated() && config.IsRequestingEmail ? email : null; }
        public string GetUserDisplayName() { return IsAuthenticated() ? email.Split('@')[0] : string.Empty; }

        public string GetUserId()
        {
            if (!IsAuthenticated()) return "0";
            // Derived from SHA-256 of the lower-cased e-mail (first eight bytes, modulo 10^17,
            // written as 17 digits after "g"), so one e-mail in any letter case always maps to one
            // id; the plugin returns the player id the service assigns.
            byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()));
            return "g" + (BitConverter.ToUInt64(h, 0) % 100000000000000000UL).ToString("D17");
        }

        public string GetServerAuthCode() { return IsAuthenticated() ? authCode : null; }

        bool SignedIn(string what, Action<bool> callback)
        {
            if (IsAuthenticated()) return true;
            Engine.Log("[play] " + what + " refused: not signed in");
            callback?.Invoke(false);
            return false;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!SignedIn("achievement " + achievementID, callback)) return;
            double old;
            this.progress.TryGetValue(achievementID, out old);
            this.progress[achievementID] = Math.Max(old, Math.Min(progress, 100.0));
            Engine.Log("[play] achievement " + achievementID + " " + this.progress[achievementID] + "%" + (this.progress[achievementID] >= 100 ? " unlocked" : ""));
            callback?.Invoke(true);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (!SignedIn("achievement " + achievementID, callback)) return;
            int old;
            this.steps.TryGetValue(achievementID, out old);
            // Steps add up with no total and never unlock anything, unlike the service, which
            // stops at the achievement's step count and unlocks it there.
            this.steps[achievementID] = old + steps;
            Engine.Log("[play] achievement " + achievementID + " +" + steps + " = " + this.steps[achievementID] + " steps");
            callback?.Invoke(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!SignedIn("score on " + board, callback)) return;
            long best;
            bool had = scores.TryGetValue(board, out best);
            // Only the highest score per board is kept, whereas a Play Games leaderboard can be
            // set to rank lower scores first.
            if (!had || score > best) scores[board] = score;
            Engine.Log("[play] score " + score + " on " + board + " (best " + scores[board] + ")");
            callback?.Invoke(true);
        }

        public void ShowAchievementsUI()
        {
            if (!SignedIn("achievements UI", null)) return;
            Engine.Log("[play] achievements: " + (progress.Count + steps.Count == 0 ? "none" :
                string.Join(", ", progress.Select(p => p.Key + " " + p.Value + "%").Concat(steps.Select(s => s.Key + " " + s.Value + " steps")))));
        }

        public void ShowLeaderboardUI()
        {
            if (!SignedIn("leaderboard UI", null)) return;
            Engine.Log("[play] leaderboards: " + (scores.Count == 0 ? "none" : string.Join(", ", scores.Select(s => s.Key + " " + s.Value))));
        }
    }
}
