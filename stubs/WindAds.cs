// Stand-in for the Wind ads SDK. No ad network is reached: every call is accepted, load requests
// are kept, and no ad is ready unless a test's own call makes one available with MakeAvailable.
using System.Collections.Generic;
using UnityEngine;

namespace Wind.Advertisements
{
    public enum AgeRestrictedStatus { Unknown, IsAge, NoAge }

    public static class Advertisement
    {
        public static void RequestPermission() { }
        public static void SetIsAgeRestrictedUserIsAge(AgeRestrictedStatus status) { }
        public static void Init(string appId, string appKey) { }
    }

    public class WindRewardVideoAdvertisement
    {
        static readonly WindRewardVideoAdvertisement instance = new WindRewardVideoAdvertisement();
        readonly HashSet<string> available = new HashSet<string>();
        Android.AdClosedListener closed;

        public readonly List<string> LoadRequests = new List<string>();

        public static WindRewardVideoAdvertisement Instance() => instance;

        public void LoadRequest(string placementId) => LoadRequests.Add(placementId);
        public bool Ready(string placementId) => available.Contains(placementId);
        public void SetAdClosedListener(Android.AdClosedListener listener) => closed = listener;

        /// <summary>Plays the ready ad; it ends on the next frame and calls the closed listener.</summary>
        public void PlayAd(string placementId)
        {
            if (!available.Remove(placementId)) return;
            Host.Later(() => closed?.Invoke(true));
        }

        /// <summary>For tests only: makes one ad ready for the placement.</summary>
        public void MakeAvailable(string placementId) => available.Add(placementId);
    }
}

namespace Wind.Advertisements.Android
{
    public delegate void AdClosedListener(bool completely);
}
