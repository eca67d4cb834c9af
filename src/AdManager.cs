/*
 * Chooses which ad network shows each banner and interstitial by drawing a random number weighted
 * by per-network rates from server binds, keyed by the user's language file. Start keeps the first
 * instance as a persistent singleton and runs Init. Init waits for the server, loads the rates and
 * the auto-production and total-production settings, waits for both network singletons, requests
 * the start interstitial and then loops IUpdate to rotate banners. Showing an interstitial pauses
 * banners and starts interDeactiveTimer, which Update counts down before resuming them. A caller's
 * callback waits in delayCallback and runs once, either at once when no ad shows or when a "Close"
 * message hides the ad.
 */
using UnityEngine;
using System.Collections;
using SylaRiaFramework;

public class AdManager : MonoBehaviour, IRecieverMessage {
    /// <summary>
    /// {0} is User.languageFile and {1} a network name such as "admob"; the value is that network's
    /// weight in the banner draw.
    /// </summary>
    const string BANNER_RATE_KEY = "banner_rate_{0}_{1}";
    /// <summary>
    /// {0} is the language file, {1} the interstitial type with "_inter" removed and {2} the
    /// network name.
    /// </summary>
    const string INTER_RATE_KEY = "inter_rate_{0}_{1}_{2}";
    /// <summary>
    /// The six total_prod keys set up two threshold series: the first is geometric (init times mul
    /// raised to the level, stopping at max), the second arithmetic (init2 plus mul2 per level,
    /// stopping at max2).
    /// </summary>
    const string TPI_INIT_KEY = "total_prod_interstitial_init";
    const string TPI_MUL_KEY = "total_prod_interstitial_mul";
    const string TPI_MAX_KEY = "total_prod_interstitial_max";
    const string TPI_INIT2_KEY = "total_prod_interstitial_init2";
    const string TPI_MUL2_KEY = "total_prod_interstitial_mul2";
    const string TPI_MAX2_KEY = "total_prod_interstitial_max2";
    const string BANNER_AD_SWITCHING_SECONDS_KEY = "banner_ad_switching_seconds";
    /// <summary>
    /// Read as a "|"-separated list of "low-high" pairs, matched by index with the counts under
    /// AI_CNT_KEY.
    /// </summary>
    const string AI_RANGE_KEY = "autoprod_interstitial_range";
    const string AI_CNT_KEY = "autoprod_interstitial_cnt";

    /// <summary>
    /// Set by the first Start to run; later copies destroy their GameObject.
    /// </summary>
    public static AdManager ins = null;
    public static AdManager instance {
        get { return ins; }
    }

    /// <summary>
    /// Becomes true only through the callback of the start interstitial requested at the end of
    /// Init.
    /// </summary>
    public bool isInited = false;
    /// <summary>
    /// Cleared while an interstitial or the reward web view is up; ShowBanner does nothing while it
    /// is false.
    /// </summary>
    bool isShowBanner = true;

    [System.NonSerialized]
    public string interstitial_type = "start_inter";

    /// <summary>
    /// Passed as the callback of total-production interstitials, so it runs once that ad is closed
    /// or skipped.
    /// </summary>
    public System.Action OnShowTotalProdInter;

    ServerManager SM;
    /// <summary>
    /// IUpdate waits this many seconds plus one between banner draws; it stays 0 if the bind does
    /// not parse.
    /// </summary>
    int bannerAdSwitchingSeconds;
    /// <summary>
    /// These are weights, not probabilities: only each one's share of the sum matters.
    /// </summary>
    float rateBannerAdMob = 0.0f;
    float rateBannerAMoAd = 0.0f;
    float rateBannerAMoAdWebview = 0.0f;
    float rateBannerChartBoost = 0.0f;
    /// <summary>
    /// Only one pending callback is kept; a new non-null callback replaces one that has not run.
    /// </summary>
    System.Action delayCallback;
    /// <summary>
    /// Seconds left in which interstitial requests are refused and banners stay paused.
    /// </summary>
    float interDeactiveTimer = 0;

    #region TotalProdInter
    /// <summary>
    /// Inclusive bounds in pairs: range i sits at indexes 2i and 2i+1.
    /// </summary>
    int[] autoProdRange;
    /// <summary>
    /// Hits in range i needed to show an ad; autoProdCnt holds the running count for each range.
    /// </summary>
    int[] autoProdCntMAX;
    int[] autoProdCnt;

    /// <summary>
    /// False until the first ShowTotalProdInter call, which places both series' levels relative to
    /// the value it is given.
    /// </summary>
    bool initedTotalProdInter = false;
    int totalProd1Lv;
    int totalProd2Lv;
    double totalProd1Target;
    double totalProd2Target;
    /// <summary>
    /// The threshold crossed most recently, read back through GetTotalProdAfterShowInter.
    /// </summary>
    double totalProdOld;

    double total_prod_interstitial_init;
    double total_prod_interstitial_mul;
    double total_prod_interstitial_max;
    double total_prod_interstitial_init2;
    double total_prod_interstitial_mul2;
    double total_prod_interstitial_max2;
    #endregion

    /// <summary>
    /// Only "Close" is handled; it runs the pending callback and hides every network's
    /// interstitial.
    /// </summary>
    public void OnRecieve(string callFuncName, GameObject sender, string param) {
        if(callFuncName == "Close") {
            HideInterstitial();
        }
    }

    /// <summary>
    /// Sets the timer rather than adding to it, so a later call restarts the window; Update resumes
    /// banners when the timer reaches zero.
    /// </summary>
    public void DeactiveInterstitial(float interDeactiveTime = 1.0f) {
        PauseShowingBanner();
        interDeactiveTimer = interDeactiveTime;
    }
    /// <summary>
    /// The callback is cleared after it runs, so it fires at most once even when several paths
    /// reach here.
    /// </summary>
    public void DelayInterCallback() {
        if(delayCallback != null) {
            delayCallback();
            delayCallback = null;
        }
    }

    public void PauseShowingBanner() {
        isShowBanner = false;

        HideBanner();
    }
    public void ResumeShowingBanner() {
        isShowBanner = true;

        ShowBanner();
    }

    public void ShowBanner() {
        if(!isShowBanner)
            return;

        // The sum of the weights is the upper bound of the draw, and each branch below takes the
        // next slice of that range. Example: weights 2, 1, 1, 0 give a sum of 4; per 1.5 picks the
        // first network, 2.5 the second and 3.2 the webview banner.
        float per = Random.Range(0, rateBannerAdMob + rateBannerAMoAd + rateBannerAMoAdWebview + rateBannerChartBoost);

        // Every network's banner is hidden first, so the draw replaces whatever was on screen.
        HideBanner();
        if(0 < per && per < rateBannerAdMob) {
            StartCoroutine(AD_AdMob.ins.ShowBanner());
        }
        else if(rateBannerAdMob <= per && per < rateBannerAdMob + rateBannerAMoAd) {
            StartCoroutine(AD_AMoAdManager.ins.ShowBanner());
        }
        else if(rateBannerAdMob + rateBannerAMoAd <= per && per < rateBannerAdMob + rateBannerAMoAd + rateBannerAMoAdWebview) {
            StartCoroutine(AD_AMoAdManager.ins.ShowWebviewBanner());
        }
        else if(rateBannerAdMob + rateBannerAMoAd + rateBannerAMoAdWebview <= per && per < rateBannerAdMob + rateBannerAMoAd + rateBannerAMoAdWebview + rateBannerChartBoost) {
        }
    }
    /// <summary>
    /// The callback is stored before any check so every exit still runs it: the deactive window
    /// through HideInterstitial, and the server switches and an empty draw through
    /// DelayInterCallback.
    /// </summary>
    public void ShowInterstitial(string interstitialType, System.Action callback = null) {
        if(callback != null) {
            delayCallback = callback;
        }

        // While the window runs, a request shows nothing; it closes any open interstitial and runs
        // the pending callback.
        if(interDeactiveTimer > 0) {
            HideInterstitial();

            return;
        }

        // No interstitial shows unless the "admode_inter" bind is exactly "1".
        if(Server.GetBind("admode_inter") != "1") {
            DelayInterCallback();

            return;
        }
        // An "is_start_interstitial" value of "0" suppresses only the start type.
        if(Server.GetBind("is_start_interstitial") == "0" && interstitialType == "start_inter") {
            DelayInterCallback();

            return;
        }

        interstitial_type = interstitialType;
        // Example: "total_prod_inter" becomes "total_prod", so the rate keys read are
        // inter_rate_{language}_total_prod_{network}.
        string _interstitialType = interstitial_type.Replace("_inter", string.Empty);

        // TryParse sets the out value to 0 on failure, so a missing or malformed rate drops that
        // network from the draw.
        float rateInterAdMob = 0.0f;
        float.TryParse(Server.GetBind(string.Format(INTER_RATE_KEY, User.languageFile, _interstitialType, "admob")), out rateInterAdMob);
        float rateInterAMoAd = 0.0f;
        float.TryParse(Server.GetBind(string.Format(INTER_RATE_KEY, User.languageFile, _interstitialType, "amoad")), out rateInterAMoAd);
        float rateInterAMoAdWebview = 0.0f;
        float.TryParse(Server.GetBind(string.Format(INTER_RATE_KEY, User.languageFile, _interstitialType, "amoad_webview")), out rateInterAMoAdWebview);
        float rateInterChartBoost = 0.0f;
        float.TryParse(Server.GetBind(string.Format(INTER_RATE_KEY, User.languageFile, _interstitialType, "chartboost")), out rateInterChartBoost);

        float per = Random.Range(0, rateInterAdMob + rateInterAMoAd + rateInterAMoAdWebview + rateInterChartBoost);

        // The one-second block and banner pause start before the draw, even when the draw then
        // picks nothing.
        DeactiveInterstitial(1.0f);
        if(0 < per && per < rateInterAdMob) {
            Debug.Log("admob inter");
            StartCoroutine(AD_AdMob.ins.ShowInterstitial());
        }
        else if(rateInterAdMob <= per && per < rateInterAdMob + rateInterAMoAd) {
            Debug.Log("amoad inter");

            // In this branch the callback runs before the ad starts, not when it is closed.
            DelayInterCallback();
            StartCoroutine(AD_AMoAdManager.ins.ShowInterstitial());
        }
        else if(rateInterAdMob + rateInterAMoAd <= per && per < rateInterAdMob + rateInterAMoAd + rateInterAMoAdWebview) {
            Debug.Log("amoad webview inter");
            StartCoroutine(AD_AMoAdManager.ins.ShowWebviewInterstitial());
        }
        else if(rateInterAdMob + rateInterAMoAd + rateInterAMoAdWebview <= per && per < rateInterAdMob + rateInterAMoAd + rateInterAMoAdWebview + rateInterChartBoost) {
            Debug.Log("chartboost inter");
            StartCoroutine(AD_Chartboost.instance.ShowInterstitial());
        }
        else {
            DelayInterCallback();
        }
    }

    public void ShowRewardVideo() {
        Debug.Log("chartboost reward video");
        StartCoroutine(AD_Chartboost.instance.ShowRewardVideo());
    }

    /// <summary>
    /// Each network singleton is null-checked because banners can be paused before Init has seen
    /// them created.
    /// </summary>
    public void HideBanner() {
        if(AD_AdMob.ins != null) {
            AD_AdMob.ins.HideBanner();
        }
        if(AD_AMoAdManager.ins != null) {
            AD_AMoAdManager.ins.HideBanner();
            AD_AMoAdManager.ins.HideWebviewBanner();
        }
    }

    public void HideInterstitial() {
        DelayInterCallback();
        AD_AdMob.ins.HideInterstitial();
        AD_AMoAdManager.ins.HideWebviewInterstitial();
        AD_AMoAdManager.ins.HideInterstitial();
    }

    /// <summary>
    /// Counts n against the first range containing it and requests an "autoprod_inter" on every
    /// autoProdCntMAX[i]-th hit, then resets that count. Example: ranges "1-10" and counts "3" show
    /// an ad on the third call with n from 1 to 10. An n outside every range does nothing.
    /// </summary>
    public void ShowAutoProdInter(int n) {
        for(int i = 0; i < autoProdCnt.Length; i++) {
            if(autoProdRange[i * 2] <= n && n <= autoProdRange[i * 2 + 1]) {
                autoProdCnt[i] += 1;
                if(autoProdCnt[i] >= autoProdCntMAX[i]) {
                    autoProdCnt[i] = 0;
                    ShowInterstitial("autoprod_inter");
                }

                // Only the first matching range counts; a later range that overlaps it is never
                // checked.
                break;
            }

        }
    }

    /// <summary>
    /// On the first call each series' level is set so its target is at or above x, so thresholds
    /// already passed show no ads. Example: init 100, mul 10, x 2500 gives level ceil(log10 25) = 2
    /// and target 10000; init2 50, mul2 100, x 420 gives ceil(370 / 100) = 4 and target 450.
    /// </summary>
    public void ShowTotalProdInter(double x) {
        if(!initedTotalProdInter) {
            initedTotalProdInter = true;

            if(x < total_prod_interstitial_init) {
                totalProd1Lv = 0;
                totalProd1Target = total_prod_interstitial_init;
            }
            else {
                totalProd1Lv = (int)System.Math.Ceiling(System.Math.Log((x / total_prod_interstitial_init), total_prod_interstitial_mul));
                totalProd1Target = _GetTotalProdInter1();
            }

            if(x < total_prod_interstitial_init2) {
                totalProd2Lv = 0;
                totalProd2Target = total_prod_interstitial_init2;
            }
            else {
                totalProd2Lv = (int)System.Math.Ceiling((x - total_prod_interstitial_init2) / (total_prod_interstitial_mul2));
                totalProd2Target = _GetTotalProdInter2();
            }
        }

        // One ad at most per call: series 2 is checked only when series 1 did not fire, and each
        // series stops once its target reaches its max. A jump past several thresholds moves only
        // one level per call.
        if(totalProd1Target < total_prod_interstitial_max && x >= totalProd1Target) {
            totalProdOld = totalProd1Target;
            totalProd1Lv++;
            totalProd1Target = _GetTotalProdInter1();

            ShowInterstitial("total_prod_inter", OnShowTotalProdInter);
        }
        else if(totalProd2Target < total_prod_interstitial_max2 && x >= totalProd2Target) {
            totalProdOld = totalProd2Target;
            totalProd2Lv++;
            totalProd2Target = _GetTotalProdInter2();

            ShowInterstitial("total_prod_inter", OnShowTotalProdInter);
        }
    }
    /// <summary>
    /// Floors the threshold crossed last; it is 0 until a threshold has been crossed since Init.
    /// </summary>
    public double GetTotalProdAfterShowInter() {
        return System.Math.Floor(totalProdOld);
    }

    /// <summary>
    /// Example: init 100, mul 10, level 2 gives 10000.
    /// </summary>
    double _GetTotalProdInter1() {
        return total_prod_interstitial_init * System.Math.Pow(total_prod_interstitial_mul, totalProd1Lv);
    }
    /// <summary>
    /// Example: init2 50, mul2 100, level 4 gives 450.
    /// </summary>
    double _GetTotalProdInter2() {
        return total_prod_interstitial_init2 + (total_prod_interstitial_mul2 * (totalProd2Lv));
    }

    void Start() {
        if(ins == null) {
            ins = this;
        }
        else {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        this.gameObject.name = "AdManager";

        StartCoroutine(Init());
    }

    IEnumerator Init() {
        SM = ServerManager.instance;
        // Polls every 0.1 s because the binds read below are not usable until the server reports
        // it is ready.
        while(!SM.isServerInited) {
            yield return new WaitForSeconds(0.1f);
        }

        int.TryParse(Server.GetBind(BANNER_AD_SWITCHING_SECONDS_KEY), out bannerAdSwitchingSeconds);
        float.TryParse(Server.GetBind(string.Format(BANNER_RATE_KEY, User.languageFile, "admob")), out rateBannerAdMob);
        float.TryParse(Server.GetBind(string.Format(BANNER_RATE_KEY, User.languageFile, "amoad")), out rateBannerAMoAd);
        float.TryParse(Server.GetBind(string.Format(BANNER_RATE_KEY, User.languageFile, "amoad_webview")), out rateBannerAMoAdWebview);
        float.TryParse(Server.GetBind(string.Format(BANNER_RATE_KEY, User.languageFile, "chartboost")), out rateBannerChartBoost);



        #region TotalProdInter
        string[] parse;

        // Each "low-high" pair goes through int.Parse, so a malformed pair throws and ends this
        // coroutine; an empty entry leaves its bounds at 0-0.
        parse = Server.GetBind(AI_RANGE_KEY).Split("|"[0]);
        if(parse.Length >= 1) {
            autoProdRange = new int[parse.Length * 2];
            for(int i = 0; i < parse.Length; i++) {
                if(parse[i] == string.Empty) {
                    continue;
                }
                var p = parse[i].Split("-"[0]);
                autoProdRange[i * 2] = int.Parse(p[0]);
                autoProdRange[i * 2 + 1] = int.Parse(p[1]);
            }
        }

        // An empty entry leaves its maximum at 0, so the first hit in that range already reaches
        // the maximum and shows an ad.
        parse = Server.GetBind(AI_CNT_KEY).Split("|"[0]);
        if(parse.Length >= 1) {
            autoProdCnt = new int[parse.Length];
            autoProdCntMAX = new int[parse.Length];
            for(int i = 0; i < parse.Length; i++) {
                if(parse[i] == string.Empty) {
                    continue;
                }
                autoProdCntMAX[i] = int.Parse(parse[i]);
            }
        }

        double.TryParse(Server.GetBind(TPI_INIT_KEY), out total_prod_interstitial_init);
        double.TryParse(Server.GetBind(TPI_MUL_KEY), out total_prod_interstitial_mul);
        double.TryParse(Server.GetBind(TPI_MAX_KEY), out total_prod_interstitial_max);
        double.TryParse(Server.GetBind(TPI_INIT2_KEY), out total_prod_interstitial_init2);
        double.TryParse(Server.GetBind(TPI_MUL2_KEY), out total_prod_interstitial_mul2);
        double.TryParse(Server.GetBind(TPI_MAX2_KEY), out total_prod_interstitial_max2);

        // Resets total-production state so the next ShowTotalProdInter call works out the levels
        // again from its argument.
        totalProd1Lv = 0;
        totalProd2Lv = 0;
        totalProd1Target = 0;
        totalProd2Target = 0;
        totalProdOld = 0;
        initedTotalProdInter = false;
        #endregion

        // Both network singletons must exist before the interstitial calls below reach them.
        while(AD_AdMob.ins == null) {
            yield return null;
        }
        while(AD_AMoAdManager.ins == null) {
            yield return null;
        }

        // isInited becomes true only when this request's callback runs.
        ins.ShowInterstitial("start_inter", ()=> {
              isInited = true;
          });

        // IUpdate never ends, so Init never completes.
        yield return StartCoroutine(IUpdate());
    }

    IEnumerator IUpdate() {
        for(; ; ) {
            // Each cycle lasts bannerAdSwitchingSeconds plus one second; with 0, a new banner is
            // drawn every second.
            yield return new WaitForSeconds(1f);
            ShowBanner();

            yield return new WaitForSeconds(bannerAdSwitchingSeconds);
        }
    }

	void Update() { 
		// Nothing here runs until the server is ready; ServerErrorDialog is called on every frame
		// the device reports no network.
		if(ServerManager.instance.isServerInited) { 
			if(Application.internetReachability == NetworkReachability.NotReachable) { 
				ServerManager.instance.ServerErrorDialog(); }
			if(interDeactiveTimer > 0) {
				interDeactiveTimer -= Time.deltaTime;
				// Banners resume when the timer crosses zero, even if they were paused by another
				// caller.
				if(interDeactiveTimer <= 0) {
					ResumeShowingBanner();
				}
			} } 
	}

    void OnApplicationPause(bool pauseStatus) {
        if(ServerManager.instance.isServerInited) {
            if(!pauseStatus) {
                // Resuming the app (pauseStatus false) requests a "pause_inter", which goes
                // through the same checks as any other interstitial.
                ShowInterstitial("pause_inter");
            }
        }
    }
}
