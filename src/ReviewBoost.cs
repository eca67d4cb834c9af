/*
 * Drives the review icon. Start sets the title from a server binding and removes the object when
 * is_review_popup_disp is "0". A touch opens a PopupInit popup that is passed this object. OnBuy
 * opens the review URL, schedules DelayPresent for two seconds later and closes the popup.
 * DelayPresent grants reviewPoint chips at most once per device.
 */
using UnityEngine;
using CodeStage.AdvancedFPSCounter.CountersData;
using SylaRiaFramework;
///<summary>
///	レビューボーナス
///</summary>
public class ReviewBoost : MonoBehaviour
{
	/// <summary>
	/// データマネージャ
	/// </summary>
	DataManager DM;

	/// 
	/// タイプ
	/// </summary>
	public GameObject Text;
	
	/// オブジェクト
	/// </summary>
	GameObject obj;

	/// サウンドマネージャ
	/// </summary>
	SoundManager SM;
	
	/// 報酬付与の間隔
	/// </summary>
	float delayPresentTime = 300f;

	/// スプライトレンダラー
	/// </summary>
	SpriteRenderer sr;
	
	
	/// <summary>
	/// 開始処理
	/// </summary>
	void Start()
	{
		DM = SMonoBehaviour<DataManager>.Instance;
		SM = SMonoBehaviour<SoundManager>.Instance;
		// The renderer is looked up by the object name "ReviewIcon" rather than taken from this
		// object.
		sr = GameObject.Find("ReviewIcon").GetComponent<SpriteRenderer>();

		Text.GetComponent<TextMesh>().text = Server.GetBind("review_popup_icon_title");

		if(Server.GetBind("is_review_popup_disp") == "0")
		{
			sr.enabled = false;
			Destroy (this.gameObject);
		}
    }
    
	/// <summary>
	/// 長押し処理
	/// </summary>
	void OnLongTouch()
	{
		gameObject.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	}
	/// <summary>
	/// 長押しフレーム後処理
	/// </summary>
	void OnLongTouchEnd()
	{
		
		gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1.0f);		
	}
	/// <summary>
	/// タッチ処理
	/// </summary>
	void OnTouch()
	{
		// The server flag is checked again here, so a touch before the deferred Destroy does
		// nothing.
		if(Server.GetBind("is_review_popup_disp") == "0")
		{
			return;
		}

		this.OnLongTouchEnd();

		// Nothing is shown until WeaponButton.isFirstBuy is true.
		if(!WeaponButton.isFirstBuy) return;

		string icon = "PurchaseScene/Share/Review/ReviewIcon.png";

		// The two popups differ only in the fourth entry: "false" while a boost is active, "ok"
		// otherwise.
		if(DM.boost > 0)
		{
			string[] param = 
			{
				Server.GetBind("review_popup_title"), 
				Server.GetBind("review_popup_disc"), "", "false"
			};
			SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(param, icon, this.gameObject);	
		}
		else
		{
			string[] param = 
			{
				Server.GetBind("review_popup_title"), 
				Server.GetBind("review_popup_disc"), "", "ok"
			};
			SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(param, icon, this.gameObject);	
		}
	}
	

	/// <summary>
	/// 購入処理
	/// </summary>
	void OnBuy()
	{
		Application.OpenURL(Server.GetBind("review_url"));
		
		this.Invoke("DelayPresent", 2.0f);

		SMonoBehaviour<PopupInit>.Instance.OnClose(false);
	}

	/// <summary>
	/// 報酬付与
	/// </summary>
	void DelayPresent()
	{
		// The key is stored before the amount is read, so a zero or unparsable reviewPoint still
		// uses up the one-time grant.
		if(!PlayerPrefs.HasKey("is_review"))
		{
			PlayerPrefs.SetInt("is_review", 1);
		}else{
			return;
		}

		int chip = 0;
		// On a failed parse chip stays 0, e.g. "abc" gives 0 and returns.
		int.TryParse(Server.GetBind("reviewPoint"), out chip);
		
		if(chip <= 0){
			return;
		}
		
		// Chips are added locally first; the ChipAPI callback ignores its result, so a failed
		// server call does not undo them.
		User.chip += chip;
		SM.PlaySE(1);
		ServerManager.instance.ChipAPI("review", chip, (bool res) => {
		});
    }
}
