// Stand-in for the AdMob wrapper's rewarded video: an ad is always loaded and plays to its end,
// calling RewardedAction, then ClosedAction. No ad network is reached.
using UnityEngine;
using UnityEngine.Events;

namespace Com.AdsCommon
{
    public class AdmobRewardedVideo : MonoBehaviour
    {
        public UnityAction RewardedAction;
        public UnityAction ClosedAction;
        public string ErrorMessageToDisplay = "";

        public bool IsLoaded() { return true; }

        public void ShowAdVideo()
        {
            RewardedAction?.Invoke();
            ClosedAction?.Invoke();
        }
    }
}
