// Stand-in for the AdMob ad plugin: keeps and logs what is shown; the host's Close ends the interstitial and tells AdManager.
using UnityEngine;
using System.Collections;

public class AD_AdMob : MonoBehaviour
{
	public static AD_AdMob ins = null;

	public bool isBanner = false;
	public bool isInterstitial = false;

	void Awake()
	{
		ins = this;
	}

	public IEnumerator ShowBanner()
	{
		isBanner = true;
		Debug.Log("AdMob: banner");
		yield break;
	}

	public void HideBanner()
	{
		isBanner = false;
	}

	public IEnumerator ShowInterstitial()
	{
		isInterstitial = true;
		Debug.Log("AdMob: interstitial");
		yield break;
	}

	public void HideInterstitial()
	{
		isInterstitial = false;
	}

	public void Close()
	{
		if(!isInterstitial) return;
		HideInterstitial();
		AdManager.ins.OnRecieve("Close", gameObject, string.Empty);
	}
}
