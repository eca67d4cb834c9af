using UnityEngine;
using System;
using System.Collections;
using SylaRiaFramework;

/// <summary>
/// サーバー通信: loads the binds at start, reads the server clock, and sends chip and share calls.
/// </summary>
public class ServerManager : SMonoBehaviour<ServerManager> {

	public static ServerManager instance = null;

	public bool isServerInited = false;
	public bool isShowError = false;
	/// <summary>
	/// The server clock in seconds from the last GetNowTime; empty when it failed.
	/// </summary>
	public string time = string.Empty;

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
		StartCoroutine(LoadBind());
	}

	IEnumerator LoadBind() {
		using (WWW www = new WWW(Server.APP_ROOT + "/bind.csv")) {
			yield return www;
			if (www.error != null) {
				Debug.Log("LoadBind: " + www.error);
				ServerErrorDialog();
				yield break;
			}
			Server.SetBinds(www.text);
		}
		isServerInited = true;
	}

	public IEnumerator Inited() {
		while (!isServerInited) {
			yield return new WaitForSeconds(0.1f);
		}
	}

	public IEnumerator GetNowTime() {
		time = string.Empty;
		using (WWW www = new WWW(Server.APP_ROOT + "/time")) {
			yield return www;
			if (www.error == null) {
				time = www.text.Trim();
			}
		}
	}

	/// <summary>
	/// Sends a chip change; the server answers the user's total, kept in User.chip.
	/// </summary>
	public void ChipAPI(string api, int value, Action<bool> callback) {
		StartCoroutine(Chip(api, value, callback));
	}

	IEnumerator Chip(string api, int value, Action<bool> callback) {
		using (WWW www = new WWW(Server.APP_ROOT + "/chip?user=" + SystemInfo.deviceUniqueIdentifier + "&api=" + api + "&value=" + value)) {
			yield return www;
			int chip = 0;
			bool res = www.error == null && int.TryParse(www.text, out chip);
			if (res) {
				User.chip = chip;
			}
			callback(res);
		}
	}

	/// <summary>
	/// Asks the server whether a share reward is still within its limit.
	/// </summary>
	public IEnumerator limitCallShare(Action<bool> callback) {
		using (WWW www = new WWW(Server.APP_ROOT + "/share?user=" + SystemInfo.deviceUniqueIdentifier)) {
			yield return www;
			callback(www.error == null && www.text.Trim() == "1");
		}
	}

	public void ServerErrorDialog() {
		if (isShowError) {
			return;
		}
		isShowError = true;
		DialogManager.instance.ShowSubmitDialog("接続エラー", "サーバーに接続できませんでした。\nネットワーク環境をお確かめの上、アプリを再起動してください。", b => { });
	}
}
