// Stand-in for the ad service (ReklamScript): a rewarded ad is always ready and watched to the end; interstitials are only logged.
using UnityEngine;

public static class ReklamScript
{
    public static bool RewardedReklamHazirMi()
    {
        return true;
    }

    public static void RewardedReklamGoster(System.Action<bool> onFinished)
    {
        Debug.Log("Rewarded ad shown and watched to the end");
        if (onFinished != null)
            onFinished(true);
    }

    public static void InsterstitialGoster()
    {
        Debug.Log("Interstitial ad shown");
    }
}
