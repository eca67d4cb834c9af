// Stand-in for the native share plugin: keeps and logs what would be posted. The device's answer comes back
// as SNSManager.OnPostTwitter/OnPostFacebook ("OK", "Cancel", ...), which the host sends.
using UnityEngine;
using System.Collections.Generic;

namespace SylaRiaFramework
{
	public static class Intent
	{
		public static List<string> posts = new List<string>();

		public static void OnPostToTwitter(string text, string url, string imagePath)
		{
			Post("twitter", text, url, imagePath);
		}

		public static void Share(string text, string url, string imagePath, string facebookUrl, string lineUrl)
		{
			Post("share", text, url, imagePath, facebookUrl, lineUrl);
		}

		static void Post(params string[] post)
		{
			posts.Add(string.Join(" | ", post));
			Debug.Log("Intent: " + posts[posts.Count - 1]);
		}
	}
}
