// Stand-in for Unity's engine (headless): Social, the platform's games service; no platform is present, so sign-in fails and there is nothing to show.
using System;

namespace UnityEngine
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }

    public static class Social
    {
        sealed class NoUser : ILocalUser
        {
            public bool authenticated => false;
            /// <summary>
            /// Sign-in always reports false here and authenticated stays false, whereas Unity hands
            /// the request to the active platform, which can sign the user in.
            /// </summary>
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        }

        sealed class NoPlatform : ISocialPlatform
        {
            public ILocalUser localUser { get; } = new NoUser();
            public void ShowAchievementsUI() => Debug.Log("Social: no platform signed in, achievements not shown");
            public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        }

        public static ISocialPlatform Active { get; set; } = new NoPlatform();

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
    }
}
