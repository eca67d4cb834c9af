/*
 * Takes a screenshot and, after a fixed wait, opens a share popup for it. CaptureScreenShot starts
 * AndroidCaptureScreenShot. That coroutine asks Unity to capture the screen, lets a frame pass,
 * and then starts ScanMedia. ScanMedia asks Android's MediaScannerConnection to index the png
 * under the persistent data path. It then waits about one second and hands fixed popup text, the
 * file name and CSButton to PopupInit. The isSave flag is shared between runs and is reset at the
 * end of each ScanMedia call.
 */
using System;

using UnityEngine;

using System.Collections;

using System.Runtime.InteropServices;

public class CaptureScreenShotManager : SMonoBehaviour<CaptureScreenShotManager>
{
    private const string temporaryScreenshotFilename = "src.png";

    /// <summary>
    /// Gates the one-second wait in ScanMedia; it is set true after the wait and returned to false
    /// when the coroutine ends, so every capture waits again.
    /// </summary>
    private bool isSave = false;

    /// <summary>
    /// Passed to the share popup with each request.
    /// </summary>
    public GameObject CSButton;

    public void CaptureScreenShot()
    {
        Debug.Log("CaptureScreenShot ()");

        StartCoroutine(AndroidCaptureScreenShot());

    }

    private IEnumerator AndroidCaptureScreenShot()
    {
        Application.CaptureScreenshot("/Img/" + temporaryScreenshotFilename);
        // Yields one frame between requesting the capture and starting the media scan.
        yield return 0;

        StartCoroutine(ScanMedia(temporaryScreenshotFilename));
    }

    private IEnumerator ScanMedia(string fileName)
    {
        // Each Java proxy sits in a using block so its reference is released when the coroutine
        // leaves the block.
        using (AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject joActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaObject joContext = joActivity.Call<AndroidJavaObject>("getApplicationContext"))
                {
                    using (AndroidJavaClass jcMediaScannerConnection = new AndroidJavaClass("android.media.MediaScannerConnection"))
                    {
                        using (AndroidJavaClass jcEnvironment = new AndroidJavaClass("android.os.Environment"))
                        {
                            using (AndroidJavaObject joExtStgDir = jcEnvironment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
                            {
                                string path = Application.persistentDataPath + "/Img/" + fileName;
                                
                                Debug.Log("search path : " + path);

                                // Calls scanFile with one path and one matching mime type; the
                                // null last argument means no completion listener is registered.
                                jcMediaScannerConnection.CallStatic("scanFile", joContext, new string[] { path }, new string[] { "image/png" }, null);

                                // This loop runs at most once: it waits one second, then sets the
                                // flag, so the popup opens roughly one second after the scan
                                // request.
                                while (isSave == false)
                                {
                                    yield return new WaitForSeconds(1f);
                                    isSave = true;
                                }

                                // The popup takes four strings: a title, a multi-line body, an
                                // empty third entry and the tag "screenshot".
                                string[] param = new string[] {
                                    "シェアしてブースト！",
                                    "SNSにシェアすると\n1分間生産スピードが\n2倍にアップする\nドーピング剤がもらえる！",
                                    "",
                                    "screenshot"
                                };

                                PopupInit.Instance.OnPopupUpdate(param, fileName, CSButton, 0);
                            }
                        }
                    }
                }
            }
        }

        isSave = false;
    }

    /// <summary>
    /// Opens the same share popup as ScanMedia, using the constant file name, with no capture or
    /// scan beforehand.
    /// </summary>
    private void ShareScreenShot()
    {
        string[] param = new string[] {
            "シェアしてブースト！",
            "SNSにシェアすると\n1分間生産スピードが\n2倍にアップできる\nドーピング剤がもらえる！",
            "",
            "screenshot"
        };

        PopupInit.Instance.OnPopupUpdate(param, temporaryScreenshotFilename, CSButton, 0);
    }

    private string TemporaryScreenshotPath()
    {
        return string.Empty;
    }

    private IEnumerator WaitUntilFinishedWriting(System.Action callback)
    {
        while (!System.IO.File.Exists(TemporaryScreenshotPath()))
        {
            Debug.Log(">>>>> Temporary Screenshot have not been written yet.");
            yield return null;
        }

        Debug.Log(">>>> Temporary Screenshot have been Written.");
        callback.Invoke();

        yield break;
    }

    /// <summary>
    /// "__Internal" binds to native code linked into the player build rather than to a separate
    /// library.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void _PlaySystemShutterSound();

    [DllImport("__Internal")]
    private static extern void _WriteImageToAlbum(string path);
}
