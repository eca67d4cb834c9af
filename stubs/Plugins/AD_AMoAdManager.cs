// Stand-in for the AMoAd ad plugin: keeps and logs what is shown; the host's Close ends the web view interstitial and tells AdManager.
using UnityEngine;
using System.Collections;

public class AD_AMoAdManager : MonoBehaviour
{
	public static AD_AMoAdManager ins = null;

	public bool isBanner = false;
	public bool isWebviewBanner = false;
	public bool isInterstitial = false;
	public bool isWebviewInterstitial = false;

	void Awake()
	{
		ins = this;
	}

	public IEnumerator ShowBanner()
	{
		isBanner = true;
		Debug.Log("AMoAd: banner");
		yield break;
	}

	public IEnumerator ShowWebviewBanner()
	{
		isWebviewBanner = true;
		Debug.Log("AMoAd: web view banner");
		yield break;
	}

	public IEnumerator ShowInterstitial()
	{
		isInterstitial = true;
		Debug.Log("AMoAd: interstitial");
		yield break;
	}

	public IEnumerator ShowWebviewInterstitial()
	{
		isWebviewInterstitial = true;
		Debug.Log("AMoAd: web view interstitial");
		yield break;
	}

	public void HideBanner()
	{
		isBanner = false;
	}

	public void HideWebviewBanner()
	{
		isWebviewBanner = false;
	}

	public void HideInterstitial()
	{
		isInterstitial = false;
	}

	public void HideWebviewInterstitial()
	{
		isWebviewInterstitial = false;
	}

	public void Close()
	{
		if(!isWebviewInterstitial) return;
		HideWebviewInterstitial();
		AdManager.ins.OnRecieve("Close", gameObject, string.Empty);
	}
}
