/*
 * Shows the ad for a placement and, from the result callback, sends EventMsg.AdsFinish through
 * MsgDispatcher with the placement id and the result, so listeners can tell finished, skipped and
 * failed showings apart.
 */
using UnityEngine.Advertisements;
using ZLMsg;

namespace WellaVio
{
    /// <summary>
    /// Shows a rewarded ad; its result is sent as EventMsg.AdsFinish for every placement.
    /// </summary>
    public class UnityAdsHelper : MonoSingleton<UnityAdsHelper>, IMsgSender
    {
        public class AdsFinishResult : IMsgParam
        {
            public string placementId;
            public ShowResult ShowResult;
        }

        public void ReadyCustomAds(string placementId)
        {
            Advertisement.Show(placementId, new ShowOptions()
            {
                resultCallback = (result) =>
                {
                    MsgDispatcher.SendLogicMsg(this, (int)EventMsg.AdsFinish, new AdsFinishResult()
                    {
                        placementId = placementId,
                        ShowResult = result
                    });
                }
            });
        }
    }
}
