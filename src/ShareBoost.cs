using UnityEngine;
using System;
using System.IO;
using CodeStage.AdvancedFPSCounter.CountersData;
using SylaRiaFramework;
///<summary>
///	シェアボーナス
///</summary>
public class ShareBoost : MonoBehaviour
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
	float delayPresentTime = 6f;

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
		// This class tints its own renderer, unlike ReviewBoost, which finds "ReviewIcon" by name.
		sr = GetComponent<SpriteRenderer>();

		Text.GetComponent<TextMesh>().text = "シェアして\nドーピング剤GET!";
    }
    
	/// <summary>
	/// 長押し処理
	/// </summary>
	void OnLongTouch()
	{
		sr.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
	}
	/// <summary>
	/// 長押しフレーム後処理
	/// </summary>
	void OnLongTouchEnd()
	{
		
		sr.color = new Color(1f, 1f, 1f, 1.0f);		
	}
	/// <summary>
	/// タッチ処理
	/// </summary>
	void OnTouch()
	{
		// Clears the grey tint left by a long press before the popup opens.
		this.OnLongTouchEnd();

		if(!WeaponButton.isFirstBuy) return;

		string icon = "PurchaseScene/Share/Share/TwitterIcon.png";

		if(DM.boost > 0)
		{
			string[] param = 
			{
				"Powerブースト中", 
				"SNSにシェアすると\n1分間生産スピードが\n2倍にアップできる\nドーピング剤がもらえる！", "", "false"
			};

			SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(param, icon, this.gameObject);	
		}
		else
		{
			// The fourth entry "server" matches one of the shareType values that OnBuy checks.
			string[] param = 
			{
				"シェアしてPowerブースト！", 
				"SNSにシェアすると\n1分間生産スピードが\n2倍にアップできる\nドーピング剤がもらえる！", "", "server"
			};

			SMonoBehaviour<PopupInit>.Instance.OnPopupUpdate(param, icon, this.gameObject);	
		}
	}
	

	/// <summary>
	/// 購入処理
	/// </summary>
	void OnBuy()
	{
		App.isPostBoost = true;

		string text = Server.GetBind("share_text").Replace("%prod%", NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod, 2, false));
		string url = Server.GetBind("share_url");

		if(SMonoBehaviour<PopupInit>.Instance.shareType == "screenshot")
		{
			Intent.Share(text, url, Application.persistentDataPath + "/Img/src.png", Server.GetBind("facebook_url"), "line://msg/image/" + Application.persistentDataPath + "/Img/src.png");
		}
		else if(SMonoBehaviour<PopupInit>.Instance.shareType == "server")
		{
			Intent.Share(text, url, Application.persistentDataPath + "/title.png", Server.GetBind("facebook_url"), "line://msg/image/" + Application.persistentDataPath + "/title.png");
		}
		else if(SMonoBehaviour<PopupInit>.Instance.shareType == "achievement")
		{
			// A path such as "a.png" is tried as "aL.png", falling back to the plain path if that
			// sprite does not load.
			string path = SMonoBehaviour<PopupInit>.Instance.path.Replace(".png", "L.png");
			Debug.Log(path);
			Sprite sp = Util.GetSprite(path, new Vector2(0.5f, 0.5f));
			if(sp != null)
			{
				Intent.Share(text, url, Application.persistentDataPath + "/Img/" + path, Server.GetBind("facebook_url"), "line://msg/image/" + Application.persistentDataPath + "/Img/" + path);
			}
			else
			{
				Intent.Share(text, url, Application.persistentDataPath + "/Img/" + SMonoBehaviour<PopupInit>.Instance.path, Server.GetBind("facebook_url"), "line://msg/image/" + Application.persistentDataPath + "/Img/" + SMonoBehaviour<PopupInit>.Instance.path);
			}
		}
		// The reward is scheduled whichever branch ran, including when no shareType matched.
		this.Invoke("DelayPresent", delayPresentTime);
		SM.PlaySE(1);
	}

	/// <summary>
	/// 報酬付与
	/// </summary>
	void DelayPresent()
	{
		// The marker is written before the server call, so a second DelayPresent while the call is
		// pending returns here.
		if(!File.Exists(Application.persistentDataPath + "/" + Server.GetBind("is_share_file")))
		{
			File.WriteAllText(Application.persistentDataPath + "/" + Server.GetBind("is_share_file"), "1");
		}else{
			return;
		}

		int chip = 0;
		// An unparsable shareChip leaves chip at 0, so no grant is requested, but the marker file
		// stays and blocks later rewards.
		int.TryParse(Server.GetBind("shareChip"), out chip);
		
		if(chip > 0){
			// No chips are added locally here, only through ChipAPI. CheckPoint_Share runs in the
			// callback whatever the result; a failed grant removes the marker, so the reward can come again.
			ServerManager.instance.ChipAPI("addchip", chip, (bool res) => {
				if(!res) File.Delete(Application.persistentDataPath + "/" + Server.GetBind("is_share_file"));
				ReviewManager.instance.CheckPoint_Share();
			});
		}
		// The sound plays even when no grant was requested.
		SM.PlaySE(1);
    }
}
