/*
 * Handles a touch by posting to Twitter: it sets App.isPostBoost, builds the share text from the
 * server-bound template and picks an image by PopupInit's shareType.
 */
using UnityEngine;
using System;
using CodeStage.AdvancedFPSCounter.CountersData;
using SylaRiaFramework;

/// 生産量シェア
/// 
public class LinkTwitterBoost : MonoBehaviour
{
    /// コンストラクタ
    ///
    public LinkTwitterBoost()
    {
    }

    // タッチしたとき
    void OnTouch()
    {
        App.isPostBoost = true;

        // The %prod% placeholder in the bound share text is replaced by sumprod, passed through
        // NumberUtility.FormatUnit.
        string text = Server.GetBind("share_text").Replace("%prod%", NumberUtility.FormatUnit(SMonoBehaviour<DataManager>.Instance.sumprod, 2, false));
        string url = Server.GetBind("share_url");

        // If shareType matches none of the three values, nothing is posted, but isPostBoost has
        // already been set.
        if (SMonoBehaviour<PopupInit>.Instance.shareType == "screenshot")
        {
            Intent.OnPostToTwitter(text, url, Application.persistentDataPath + "/Img/src.png");
        }
        else if (SMonoBehaviour<PopupInit>.Instance.shareType == "server")
        {
            Intent.OnPostToTwitter(text, url, Application.persistentDataPath + "/title.png");
        }
        else if (SMonoBehaviour<PopupInit>.Instance.shareType == "achievement")
        {
            // Replace swaps every ".png" in the path, so "a.png" becomes "aL.png"; the plain path
            // is the fallback if that sprite does not load.
            string path = SMonoBehaviour<PopupInit>.Instance.path.Replace(".png", "L.png");
            Debug.Log(path);
            Sprite sp = Util.GetSprite(path, new Vector2(0.5f, 0.5f));
            if (sp != null)
            {
                Intent.OnPostToTwitter(text, url, Application.persistentDataPath + "/Img/" + path);
            }
            else
            {
                Intent.OnPostToTwitter(text, url, Application.persistentDataPath + "/Img/" + SMonoBehaviour<PopupInit>.Instance.path);
            }
        }
    }
}
