// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: a plain sign-in and score
// service kept in memory. The local player is signed out until Authenticate, which signs in and
// answers true unless a host or test has set Social.refuseSignIn.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile { string userName { get; } string id { get; } }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
        public string userName { get { return "Local Player"; } }
        public string id { get { return "local"; } }
        public void Authenticate(Action<bool> callback)
        {
            authenticated = !Social.refuseSignIn;
            callback?.Invoke(authenticated);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>Stand-in switch: when true, Authenticate fails.</summary>
        public static bool refuseSignIn;
        static LocalUser user = new LocalUser();
        /// <summary>Scores reported while signed in, by leaderboard id.</summary>
        public static readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();
        /// <summary>Calls of ShowLeaderboardUI and ShowAchievementsUI.</summary>
        public static int leaderboardUIShown, achievementsUIShown;

        public static ILocalUser localUser { get { return user; } }

        static Social()
        {
            EngineLoop.OnReset(() => { user = new LocalUser(); refuseSignIn = false; ReportedScores.Clear(); leaderboardUIShown = achievementsUIShown = 0; });
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok && (!ReportedScores.TryGetValue(board, out var best) || score > best)) ReportedScores[board] = score;
            callback?.Invoke(ok);
        }
        public static void ShowLeaderboardUI() { leaderboardUIShown++; }
        public static void ShowAchievementsUI() { achievementsUIShown++; }
    }
}
