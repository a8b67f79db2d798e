// Stands in for the game's ad and analytics services (AdsController, AnalyticsController). A plain
// stand-in written for this project from its callers: no ad is shown, analytics events are logged.
using System;
using UnityEngine;

public class AdsController : MonoBehaviour
{
    public static AdsController Instance;
    public event Action AdFinished;

    private void Awake() { Instance = this; }

    // Host method: reports the end of an ad (this stand-in shows none).
    public void FinishAd() => AdFinished?.Invoke();
}

public class AnalyticsController
{
    public static AnalyticsController Instance { get; } = new AnalyticsController();

    public void PrincessReached(int level) => Debug.Log("analytics PrincessReached " + level);
    public void BestDistanceReached(int value) => Debug.Log("analytics BestDistanceReached " + value);
}
