/*
 * Shows a video ad from a coroutine. LaunchAd activates this object and checks whether the chosen
 * placement is ready. If it is not, it initializes the ad service again and polls once per frame
 * for up to maxNotReadyWaitTime real seconds, spinning a loading circle. A ready ad is shown with
 * a callback that hides the object a few frames after the result arrives. An ad that never becomes
 * ready is logged, reported to analytics, and the object is hidden at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using Object = UnityEngine.Object;

namespace Tordalor
{
    public class AdLauncher : MonoBehaviour
    {
        [SerializeField] private RectTransform loadingCircle;
        private bool nextAdIsMandatory;

        [SerializeField]
        private float maxNotReadyWaitTime = 15f;

        [SerializeField]
        private float rotationSpeed = 200f;

        public IEnumerator LaunchAd()
        {
            gameObject.SetActive(true);

            // Rewarded and plain video placements alternate; the flag holds which kind to show now
            // and is flipped after each shown ad.
            string adType = (nextAdIsMandatory) ? "rewardedVideo" : "video";
            bool isAdvertisementReady = Advertisement.IsReady(adType);
            Debug.Log($"Ad type {adType} ready? {isAdvertisementReady}");
            if (!isAdvertisementReady)
            {
                float readyStartTime = Time.realtimeSinceStartup;
                float lastFrameTime = readyStartTime;
                loadingCircle.gameObject.SetActive(true);
                Advertisement.Initialize(Advertisement.gameId);
                // Real time since startup is used, so the wait is not affected by Time.timeScale;
                // with the default of 15 the loop gives up 15 seconds after readyStartTime.
                while (!isAdvertisementReady && Time.realtimeSinceStartup < readyStartTime + maxNotReadyWaitTime)
                {
                    yield return null;
                    float currentTime = Time.realtimeSinceStartup;
                    // Rotation follows elapsed real time, not frame count: at 200 degrees per
                    // second, a 0.02 s frame turns the circle 4 degrees clockwise around z.
                    loadingCircle.Rotate(0f,0f, -rotationSpeed * (currentTime-lastFrameTime));
                    isAdvertisementReady = Advertisement.IsReady(adType);
                    lastFrameTime = currentTime;
                }   
            }
            loadingCircle.gameObject.SetActive(false);
            
            if (isAdvertisementReady)
            {
                // The flag is copied before it flips, so the callback reports the kind that was
                // actually shown; the flag flips only when an ad is shown, so an unavailable type
                // is asked for again on the next call.
                bool locPlayedAdWasMandatory = nextAdIsMandatory;
                nextAdIsMandatory = !nextAdIsMandatory;
                Advertisement.Show(adType, new ShowOptions() {resultCallback = parShowResult => OnAdPlayed(parShowResult, locPlayedAdWasMandatory)});
                
            }
            else
            {
                Analytics.Custom("adNotAvailable", new Dictionary<string, object>() {{"adType", adType}});
                Debug.LogWarning($"Ad type {adType} was not available!");
                gameObject.SetActive(false);
            }
        }
        
        private void OnAdPlayed(ShowResult parShowResult, bool parPlayedAdWasMandatory)
        {
            Debug.Log($"Successfuly played the ad! Was mandatory (= rewarded): {parPlayedAdWasMandatory} - Result was {parShowResult}");
            // This runs for any ShowResult, including skipped or failed ones, and relies on this
            // object still being active so the coroutine can start.
            StartCoroutine(WaitAndHide());
        }
        
        // Waiting so that the ad has the time to end before we came back to UI (Otherwise some scripts might reload assuming the ad failed)
        private IEnumerator WaitAndHide()
        {
            for (int i = 0; i < 5; i++)
            {
                yield return null;
            }

            gameObject.SetActive(false);
        }
        
    }
}
