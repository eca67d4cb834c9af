/*
 * Touches the share, review, reward-wall and capture objects by name and checks the URLs, posts,
 * chips and files that result. Posts show up in Intent.posts as "type | message | url | image",
 * and opened pages in Application.openedURLs. Chip grants come later and are asynchronous, so
 * Until and Run wait for User.chip to reach each amount.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using android.media;
using SylaRiaFramework;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Reward wall, share, review and screenshot.
/// </summary>
public class ShareTests
{
	/// <summary>
	/// Sends OnTouch the way a tap would reach the named object.
	/// </summary>
	static void Touch(string name)
	{
		GameObject.Find(name).SendMessage("OnTouch");
	}

	static void BuyFirstWeapon()
	{
		// Exactly 100 power pays for the first weapon, which leaves Prod at 0.
		DM.SetAddProd(100);
		Touch("WeaponButton");
		Assert.True(WeaponButton.isFirstBuy);
		Assert.Equal(1, DM.weaponNum["weapon1"]);
		Assert.Equal(0, DM.Prod);
	}

	[Fact]
	public void TheRewardWallOpensWithTheTokenAndClosingReportsCar()
	{
		Start();
		CARewardManager.instance.OnOpen();
		WebViewObject web = UnityEngine.Object.FindObjectOfType<WebViewObject>();
		string id = SystemInfo.deviceUniqueIdentifier;
		// The expected token is the lowercase hex SHA-1 of the device id followed by the key.
		string token = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id + "local_api_key"))).ToLower();
		Assert.EndsWith("/1000/index.php?user_id=" + id + "&crypt=" + token, web.url);
		Assert.True(web.visibility);
		Assert.Equal(1, PlayerPrefs.GetInt("car"));
		Assert.NotNull(GameObject.Find("BackApp"));

		// Setting chips to -1 means that reaching 0 proves a value arrived after OnClose.
		User.chip = -1;
		CARewardManager.instance.OnClose();
		Until(() => User.chip == 0 && web == null);
		Assert.Null(GameObject.Find("BackApp"));
		Assert.Equal(1, AdTests.Banners());

		CARewardManager.instance.OnOpen();
		web = UnityEngine.Object.FindObjectOfType<WebViewObject>();
		// Pausing while the reward wall is open removes its web view within a few frames.
		EngineHost.SendPause(true);
		Run(0.1f);
		Assert.True(web == null);
	}

	[Fact]
	public void ASharedPostAddsChipsWithinTheLimitAndTheShareRewardComesOnce()
	{
		Start();
		// Before any weapon is bought, the share icon opens no popup.
		Touch("ShareIcon");
		Assert.False(PopupInit.Instance.isOpen);
		BuyFirstWeapon();
		Touch("ShareIcon");
		Assert.Equal("server", PopupInit.Instance.shareType);
		GameObject.Find("Popup").SendMessage("OnBuy");
		Assert.StartsWith("share | 100のPowerを集めた！ | https://example.com/share | " + Application.persistentDataPath + "/title.png", Intent.posts.Last());
		Assert.True(App.isPostBoost);

		// An OK post adds 10 chips and clears isPostBoost. About 6 s later a second 10 arrives as
		// the share reward, and is_share.txt is written.
		SNSManager.Instance.OnPostTwitter("OK");
		Until(() => User.chip == 10);
		Assert.False(App.isPostBoost);
		Run(6f);
		Until(() => User.chip == 20);
		Assert.True(File.Exists(Application.persistentDataPath + "/is_share.txt"));

		App.isPostBoost = true;
		// Cancel and Error results clear the boost flag without adding chips.
		SNSManager.Instance.OnPostFacebook("Cancel");
		Assert.False(App.isPostBoost);
		App.isPostBoost = true;
		SNSManager.Instance.OnPostTwitter("Error");
		Assert.False(App.isPostBoost);

		// Three more OK posts raise chips only to 40, and the extra second confirms nothing else
		// arrives.
		for(int i = 0; i < 3; i++)
		{
			App.isPostBoost = true;
			SNSManager.Instance.OnPostFacebook("OK");
			Until(() => !App.isPostBoost);
		}
		Run(6f);
		Until(() => User.chip == 40);
		Run(1f);
		Assert.Equal(40, User.chip);

		// While boost is active, shareType is "false" and OnBuy posts nothing.
		DM.boost = 30;
		Touch("ShareIcon");
		Assert.Equal("false", PopupInit.Instance.shareType);
		int posts = Intent.posts.Count;
		GameObject.Find("Popup").SendMessage("OnBuy");
		Assert.Equal(posts, Intent.posts.Count);
	}

	[Fact]
	public void AReviewOpensThePageAndAddsChipsOncePerInstall()
	{
		Start();
		BuyFirstWeapon();
		// The expected text holds a literal backslash followed by n, not a line break.
		Assert.Equal("レビューで\\nチップGET!", GameObject.Find("ReviewIcon").GetComponent<ReviewBoost>().Text.GetComponent<TextMesh>().text);
		Touch("ReviewIcon");
		Assert.Equal("ok", PopupInit.Instance.shareType);
		GameObject.Find("Popup").SendMessage("OnBuy");
		Assert.Contains("https://example.com/review", Application.openedURLs);
		Assert.False(PopupInit.Instance.isOpen);
		// The 20 chips arrive about 2 s after the page opens; the second pass through the
		// ReviewIcon flow adds none.
		Run(2.1f);
		Assert.Equal(20, User.chip);

		Touch("ReviewIcon");
		GameObject.Find("Popup").SendMessage("OnBuy");
		Run(2.1f);
		Assert.Equal(20, User.chip);
	}

	[Fact]
	public void AScreenshotIsWrittenScannedAndOfferedForSharing()
	{
		Start();
		// Within 1.2 s the capture is written to Img/src.png, passed to the media scanner and
		// offered in the popup.
		GameObject.Find("CaptureButton").SendMessage("CaptureScreenShot");
		Run(1.2f);
		string path = Application.persistentDataPath + "/Img/src.png";
		Assert.True(File.Exists(path));
		Assert.Contains(path, MediaScannerConnection.scanned);
		Assert.Equal("screenshot", PopupInit.Instance.shareType);
		Assert.Equal("src.png", PopupInit.Instance.path);

		// The Twitter link posts with type twitter, and OnBuy posts the same image with type
		// share.
		Touch("TwitterLink");
		Assert.Equal("twitter | 0のPowerを集めた！ | https://example.com/share | " + path, Intent.posts.Last());
		GameObject.Find("Popup").SendMessage("OnBuy");
		Assert.StartsWith("share | 0のPowerを集めた！ | https://example.com/share | " + path, Intent.posts.Last());
	}
}
