// Plain stand-in of the ad service (banner, interstitial, rewarded video): shows no ad, prints
// what it is asked for. A rewarded video is ready only when the example's word or a test says so.
using System;
using UnityEngine;

public class AdsManager
{
	public static readonly AdsManager Instance = new AdsManager ();

	/// <summary>Off unless the example's rewarded word or a test sets it.</summary>
	public bool rewardedReady;

	public void ShowBanner ()
	{
		Engine.Say ("ad banner shown");
	}

	public void HideBanner ()
	{
		Engine.Say ("ad banner hidden");
	}

	public void ShowAdmobAd ()
	{
		Engine.Say ("ad interstitial shown");
	}

	public bool IsRewardedRady ()
	{
		return rewardedReady;
	}

	/// <summary>Completes when a video is ready, else fails.</summary>
	public void ShowAdRewardedVideo (Action completed, Action skipped, Action failed)
	{
		Engine.Say ("ad rewarded video " + (rewardedReady ? "completed" : "failed"));
		(rewardedReady ? completed : failed) ();
	}
}
