// Stand-in for the Chartboost ad plugin: keeps and logs what is shown.
using UnityEngine;
using System.Collections;

public class AD_Chartboost : MonoBehaviour
{
	public static AD_Chartboost instance = null;

	public bool isInterstitial = false;
	public bool isRewardVideo = false;

	void Awake()
	{
		instance = this;
	}

	public IEnumerator ShowInterstitial()
	{
		isInterstitial = true;
		Debug.Log("Chartboost: interstitial");
		yield break;
	}

	public IEnumerator ShowRewardVideo()
	{
		isRewardVideo = true;
		Debug.Log("Chartboost: reward video");
		yield break;
	}
}
