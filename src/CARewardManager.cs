/*
 * Opens a reward web page in a web view and pauses AdManager's banners while it is open. OnOpen
 * sets the "car" PlayerPrefs value to 1 and builds the page URL from server binds, the device
 * identifier and a lowercase hex SHA-1 of that identifier followed by the API key. OnClose, and
 * pausing the app, destroy the view and report "car" as 0 through ServerManager.ChipAPI.
 * Obj_BackApp is active only while the view is open.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using SylaRiaFramework;

public class CARewardManager : MonoBehaviour
{

	/// <summary>
	/// Set by the first Start to run; later copies destroy their GameObject.
	/// </summary>
	public static CARewardManager instance = null;
	private string objectName = "CARewardManager";

	WebViewObject w;
	public GameObject Obj_BackApp;

	void Start(){
		if( instance != null )
		{
			Destroy( gameObject );
			return;
		}
		instance = this;
		DontDestroyOnLoad( gameObject );
		gameObject.name = objectName;
		Obj_BackApp.SetActive (false);
	}

	public void OnOpen(){
		PlayerPrefs.SetInt ("car", 1);
		// Only one view is open at a time; the PlayerPrefs value is already set before this check
		// returns.
		if(w != null){ return; }

		if(AdManager.ins!=null)	{
			AdManager.ins.PauseShowingBanner ();
		}

		string httpStr = "https://";
		string domain = "car.mobadme.jp"; //本番CR_SPG
		string spgPath = "/spg/spnew/";
		string mediaId = Server.GetBind("careward_mediaid"); //本番アプリ　※CPAR
		string org_id = "YOUR_ORG_ID"; //組織ID //※共通
		string apiKey = Server.GetBind("careward_api_key"); //本番アプリ　※CPAR

		string userId = SystemInfo.deviceUniqueIdentifier; //ユーザID (ユニークな端末ID)
		System.Security.Cryptography.SHA1 sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
		System.Text.UTF8Encoding objUtf8 = new System.Text.UTF8Encoding();

		// The hash input is the device identifier followed by the API key, encoded as UTF-8.
		byte[] crypt = objUtf8.GetBytes( userId + apiKey ); //認証暗号キー
		byte[] hash = sha1.ComputeHash(crypt);

		StringBuilder cryptStr = new StringBuilder();

		for(int i=0;i<hash.Length;i++){
			// Each byte becomes two lowercase hex digits, so SHA-1's 20 bytes give 40 characters.
			cryptStr.Append(string.Format("{0,0:x2}", hash[i]));
		}

		string authCrypt = cryptStr.ToString();

		Obj_BackApp.SetActive (true);
		w = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		// The view survives scene loads and is removed only by OnClose or by pausing the app.
		DontDestroyOnLoad( w );

		w.Init( msg => {
		});

		w.SetVisibility(true);
		// Leaves the top 80 pixels of the screen uncovered by the view.
		w.SetMargins(0, 80, 0, 0);
		w.LoadURL(httpStr + domain + spgPath + org_id + "/" + mediaId + "/index.php?user_id=" + userId + "&crypt=" + authCrypt, "ca");
	}

	/// <summary>
	/// Reports "car" as 0 to the server and resumes the banners paused in OnOpen. Unity treats the
	/// destroyed view as null, so OnOpen can open a new one.
	/// </summary>
	public void OnClose(){
		ServerManager.instance.ChipAPI ("car", 0, (bool res) => {
		});
		if(AdManager.ins!=null)	{
			AdManager.ins.ResumeShowingBanner ();
		}

		Obj_BackApp.SetActive (false);
		if(w != null){ 
			Destroy(w.gameObject); 
		}
	}

	void OnApplicationPause(bool pauseStatus){
		// Pausing destroys an open view and reports 0 but does not resume banners; coming back
		// resumes them whether or not a view was open.
		if(pauseStatus){
			Obj_BackApp.SetActive (false);
			if(w != null){ 
				ServerManager.instance.ChipAPI ("car", 0, (bool res) => {
				});
				Destroy(w.gameObject); 
			}
		}
		else
		{
			if(AdManager.ins!=null)
			{
				AdManager.ins.ResumeShowingBanner();
			}	
		}
	}
}
