/*
 * Handles the result strings of Facebook and Twitter share posts. On "OK", a server share-limit
 * coroutine runs. If it allows the share and App.isPostBoost is set, the server-bound shareChip
 * amount is added as chips and the share checkpoint is recorded. App.isPostBoost is cleared on
 * every outcome, so a boost covers one post.
 */
using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// SNS共有を管理するクラス
/// </summary>

public class SNSManager : SMonoBehaviour<SNSManager> {

	int max_share_cnt = 0;
	int cnt = 0;


	private void Awake() {
		// Kept alive across scene loads and given a fixed name whatever it was called in the
		// scene.
		DontDestroyOnLoad(gameObject);
		this.gameObject.name = "SNSManager";
	}
	
	public void OnPostFacebook(string status) {
		if (status == "OK") {
			Debug.Log ("OnPostFacebook OK");
			StartCoroutine(ServerManager.Instance.limitCallShare((resLimitCallShare) => {
				if (resLimitCallShare) {
					Debug.Log ("OnPostFacebook OK boost:" + App.isPostBoost);
					if (App.isPostBoost) {
						int rw = 0;
						// A missing or unparsable value leaves rw at 0, so no chips are added.
						int.TryParse (SylaRiaFramework.Server.GetBind("shareChip",0),out rw);
						if (rw > 0) {
							ServerManager.instance.ChipAPI ("addchip", rw, (bool res) => {
									ReviewManager.instance.CheckPoint_Share ();
							});
						}
					}
				}
				// Cleared inside the callback, so on "OK" the flag stays set until the server
				// reply arrives.
				App.isPostBoost = false;
			}));
		}else if(status=="Cancel"){
			Debug.Log ("OnPostFacebook Cancel");
			App.isPostBoost = false;
		}else{
			Debug.Log ("OnPostFacebook NotFound");
			App.isPostBoost = false;
		}
	}
	
	public void OnPostTwitter(string status) {
		if (status == "OK") {
			Debug.Log ("OnPostTwitter OK");
			StartCoroutine(ServerManager.Instance.limitCallShare((resLimitCallShare) => {
				if (resLimitCallShare) {
					Debug.Log ("OnPostTwitter OK boost:" + App.isPostBoost);
					if (App.isPostBoost) {
						int rw = 0;
						int.TryParse (SylaRiaFramework.Server.GetBind("shareChip",0),out rw);
						if (rw > 0) {
							ServerManager.instance.ChipAPI ("addchip", rw, (bool res) => {
									ReviewManager.instance.CheckPoint_Share ();
							});
						}
					}
				}
				App.isPostBoost = false;
			}));
		}else if(status=="Cancel"){
			Debug.Log ("OnPostTwitter Cancel");
			App.isPostBoost = false;
		}else{
			Debug.Log ("OnPostTwitter NotFound");
			App.isPostBoost = false;
		}
	}
}
