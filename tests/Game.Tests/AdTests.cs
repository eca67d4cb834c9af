/*
 * Drives the built scene through GameRun and checks how AdManager chooses banners, spaces
 * interstitials and records each one in interstitial_type. Each test calls Start first, which
 * gives a fresh data folder and a random seed of 1. Run then moves time forward in 0.05 s frames,
 * and Run(1.1f) is how each test gets past the gap that follows an interstitial.
 */
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Ads.
/// </summary>
public class AdTests
{
	/// <summary>
	/// Counts the banner flags across the three banner views; the tests expect 1 while banners show
	/// and 0 while an interstitial covers them.
	/// </summary>
	internal static int Banners()
	{
		return (AD_AdMob.ins.isBanner ? 1 : 0) + (AD_AMoAdManager.ins.isBanner ? 1 : 0) + (AD_AMoAdManager.ins.isWebviewBanner ? 1 : 0);
	}

	[Fact]
	public void BannersAreOneAtATimeByTheWeightedRates()
	{
		Start();
		int admob = 0, amoad = 0, webview = 0;
		// With the seed fixed, 400 draws should split about 2:1:1, which is 200, 100 and 100
		// expected; the asserted ranges allow about 40 either way for AdMob and 30 for the others.
		for(int i = 0; i < 400; i++)
		{
			AdManager.ins.ShowBanner();
			Assert.Equal(1, Banners());
			admob += AD_AdMob.ins.isBanner ? 1 : 0;
			amoad += AD_AMoAdManager.ins.isBanner ? 1 : 0;
			webview += AD_AMoAdManager.ins.isWebviewBanner ? 1 : 0;
		}
		Assert.InRange(admob, 160, 240);
		Assert.InRange(amoad, 70, 130);
		Assert.InRange(webview, 70, 130);
	}

	[Fact]
	public void AnInterstitialBlocksAnotherForASecondThenBannersComeBackAndCloseCallsBack()
	{
		Start();
		// Lets the gap after launch pass so the first request below is actually shown.
		Run(1.1f);
		bool closed = false;
		AdManager.ins.ShowInterstitial("total_prod_inter", () => closed = true);
		Assert.True(AD_AdMob.ins.isInterstitial);
		Assert.Equal(0, Banners());
		AD_AdMob.ins.Close();
		Assert.True(closed);

		closed = false;
		// This comes inside the gap, so no new interstitial shows and the type stays
		// total_prod_inter, yet the close callback still runs at once.
		AdManager.ins.ShowInterstitial("trans_inter", () => closed = true);
		Assert.Equal("total_prod_inter", AdManager.ins.interstitial_type);
		Assert.True(closed);
		Run(1.1f);
		Assert.Equal(1, Banners());

		AdManager.ins.ShowRewardVideo();
		Assert.True(AD_Chartboost.instance.isRewardVideo);
		// Resuming from the pause after a reward video leads to a pause_inter interstitial.
		EngineHost.SendPause(false);
		Assert.Equal("pause_inter", AdManager.ins.interstitial_type);
	}

	[Fact]
	public void AutoProducerInterstitialsComeAtTheCountOfTheirRange()
	{
		Start();
		Run(1.1f);
		// Seven calls with mixed ranges show nothing until the fifth call at 7; after the gap, a
		// single call at 11 shows one.
		for(int i = 0; i < 4; i++) AdManager.ins.ShowAutoProdInter(7);
		AdManager.ins.ShowAutoProdInter(60);
		AdManager.ins.ShowAutoProdInter(20);
		AdManager.ins.ShowAutoProdInter(20);
		Assert.NotEqual("autoprod_inter", AdManager.ins.interstitial_type);
		AdManager.ins.ShowAutoProdInter(7);
		Assert.Equal("autoprod_inter", AdManager.ins.interstitial_type);
		Run(1.1f);
		// Cleared so the next assertion can only pass on a newly shown interstitial.
		AdManager.ins.interstitial_type = string.Empty;
		AdManager.ins.ShowAutoProdInter(11);
		Assert.Equal("autoprod_inter", AdManager.ins.interstitial_type);
	}

	[Fact]
	public void TotalProductionInterstitialsFollowBothThresholdTracksWithTheMessage()
	{
		Start();
		// Reaching 600 crosses the 500 threshold; the floating message appears only after the
		// interstitial is closed.
		DM.SetAddProd(600);
		Run(1.1f);
		Assert.Equal(500, AdManager.ins.GetTotalProdAfterShowInter());
		Assert.Equal("total_prod_inter", AdManager.ins.interstitial_type);
		Assert.Null(GameObject.Find("DamageTemplate"));
		AD_AdMob.ins.Close();
		Assert.Equal("500Powerを突破！", GameObject.Find("DamageTemplate").GetComponent<TextMesh>().text);

		DM.SetAddProd(1000);
		Run(1.1f);
		Assert.Equal(1000, AdManager.ins.GetTotalProdAfterShowInter());
		Run(1.1f);
		// The threshold reported drops from 1000 to 700 without any new production, and at 20000
		// it reports 10000.
		Assert.Equal(700, AdManager.ins.GetTotalProdAfterShowInter());
		DM.SetAddProd(20000);
		Run(1.1f);
		Assert.Equal(10000, AdManager.ins.GetTotalProdAfterShowInter());
	}

	[Fact]
	public void GoingOfflineShowsTheErrorDialogOnce()
	{
		Start();
		Application.internetReachability = NetworkReachability.NotReachable;
		Run(0.5f);
		Assert.True(Submit("接続エラー"));
		Run(0.5f);
		Assert.False(DialogManager.instance.isShow);
	}
}
