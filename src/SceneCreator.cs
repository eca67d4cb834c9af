/*
 * Builds GameObject hierarchies from a text list of resource paths, one path per line, loaded from
 * DataFile/HierarchyList. A shared "CommonScene" root is built once, found by name, and each scene
 * gets a root named after it whose prefabs are instantiated under matching child objects. nowScene
 * is the active root, and cache maps root names to roots so a later switch reactivates one instead
 * of rebuilding it. BackDirectories always deactivates and caches the previous root.
 * CreateDirectories also counts transitions for interstitial ads, shows the indicator, and handles
 * the previous root according to mode.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// scene creator.
/// </summary>
public class SceneCreator : SMonoBehaviour<SceneCreator> {
	public GameObject nowScene;
	public TextAsset dirList;
	private FilterManager FM;

	/// <summary>
	/// Keyed by root name; cached roots are inactive until reused, and a reused root keeps its
	/// entry.
	/// </summary>
	private Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

	/// <summary>
	/// backs the directories.
	/// </summary>
	public void BackDirectories(string scene) {

		// Asking for the scene already shown does nothing.
		if (nowScene != null && nowScene.name == scene) {
			return;
		}

		if (dirList == null) {
			dirList = Resources.Load("DataFile/HierarchyList") as TextAsset;
		}

		GameObject obj;
		if (GameObject.Find("CommonScene") == null) {
			obj = new GameObject();
			obj.name = "CommonScene";
			CreateDirectories_("CommonScene", obj, dirList.text.Split(new char[] { '\n' }));
		}

		//create scene
		var oldScene = nowScene;
		// A cache hit only reactivates the stored root; a miss builds the whole hierarchy again
		// from dirList.
		if (!this.cache.ContainsKey(scene)) {
			obj = new GameObject();
			obj.name = scene;
			CreateDirectories_(scene, obj, dirList.text.Split(new char[] { '\n' }));
			nowScene = obj;
		} else {
			this.cache[scene].SetActive(true);
			nowScene = this.cache[scene];
		}

		// cache old scene
		if (oldScene == null) {
			return;
		}
		if (!this.cache.ContainsKey(oldScene.name)) {
			this.cache.Add(oldScene.name, oldScene);
		}
		oldScene.SetActive(false);

	}

	/// <summary>
	/// creates the directories.
	/// 
	/// mode
	///		0 : delete nothing
	///		1 : cache(deactivate) oldScene
	///		2 : delete oldScene
	/// </summary>
	public void CreateDirectories(string scene, int mode=0) {

		Resources.UnloadUnusedAssets();

		int trans_interstitial_cnt = 1;
		Global.interstitial_cnt++;
		// The bound value is the number of transitions per ad, e.g. 3 shows an interstitial on
		// every third call and resets the counter.
		int.TryParse(SylaRiaFramework.Server.GetBind("trans_interstitial_cnt", 0), out trans_interstitial_cnt);
		if (Global.interstitial_cnt >= trans_interstitial_cnt) {
			Global.interstitial_cnt = 0;
			AdManager.ins.ShowInterstitial("trans_inter", null);
		}

		// Indicator
		FM = SMonoBehaviour<FilterManager>.Instance;
		// Every exit path below hides the indicator again.
		FM.ShowIndicator(10f);


		if (nowScene != null && nowScene.name == scene) {
			FM.HideIndicator();
			return;
		}

		if (dirList == null) {
			dirList = Resources.Load("DataFile/HierarchyList") as TextAsset;
		}

		GameObject obj;
		if (GameObject.Find("CommonScene") == null) {
			obj = new GameObject();
			obj.name = "CommonScene";
			CreateDirectories_("CommonScene", obj, dirList.text.Split(new char[] { '\n' }));
		}

		//create scene
		var oldScene = nowScene;
		if (!this.cache.ContainsKey(scene)) {
			obj = new GameObject();
			obj.name = scene;
			CreateDirectories_(scene, obj, dirList.text.Split(new char[] { '\n' }));
			nowScene = obj;
		} else {
			this.cache[scene].SetActive(true);
			nowScene = this.cache[scene];
		}

		// destory old scene
		if (mode == 0) {
		} else if (mode == 2) {
			// Mode 2 destroys the old scene and drops any cache entry for it.
			if (oldScene != null) {
				this.cache.Remove(oldScene.name);
			}
			Destroy(oldScene);
		} else if (mode == 1 && oldScene != null) {
			if (!this.cache.ContainsKey(oldScene.name)) {
				this.cache.Add(oldScene.name, oldScene);
			}
			oldScene.SetActive(false);
		}

		// Indicator
		FM.HideIndicator();

	}

	//make sure dirName is unique
	private void CreateDirectories_(string dir, GameObject parent, string[] fileList, string relativePath = "") {

		// relativePath accumulates the Resources folder path across recursion, while dir is only
		// the current folder name.
		if (relativePath == String.Empty) {
			relativePath = dir;
		}
		List<string> files = new List<string>();
		List<string> files_ = new List<string>();
		for (int i = 0; i < fileList.Length; i++) {
			// Matches dir + "/" anywhere in the line, not just at the start, so a folder name that
			// also appears inside another path picks up that path's lines too.
			if (fileList[i].IndexOf(dir + "/") == -1) {
				continue;
			}
			// files_ keeps all descendants relative to dir for the recursive call, while files
			// keeps only direct children without "DataFile". For example, with dir "Title", the
			// line "Title/UI" adds child "UI", and "Title/UI/Button.prefab" is later loaded as
			// "Title/UI/Button".
			string name = fileList[i].Replace(dir + "/", String.Empty);
			files_.Add(name);
			if (name.IndexOf("/") != -1) {
				continue;
			}
			if (name.IndexOf("DataFile") != -1)
			{
				continue;
			}
			files.Add(name);
		}

		foreach (var fi in files) {
			// A child counts as a prefab only if its name contains ".prefab"; every other child
			// becomes an empty folder object and is searched recursively.
			if (fi.IndexOf("/") == -1 && fi.IndexOf(".prefab") >= 0) {
				// is file

				var strResourcesPath = relativePath + "/" + fi.Replace(".prefab", string.Empty);
				var goTemplate = Resources.Load(strResourcesPath) as GameObject;

				// Prefabs saved inactive are not instantiated.
				if (!goTemplate.activeSelf) {
					continue;
				}

				// create GO
				var go = GameObject.Instantiate(goTemplate) as GameObject;
				go.transform.parent = parent.transform;
				// Renaming drops the "(Clone)" suffix so names match the list.
				go.name = Path.GetFileNameWithoutExtension(strResourcesPath);

			} else {
				// is directory
				var go = new GameObject();
				go.transform.parent = parent.transform;
				go.name = fi;
				CreateDirectories_(fi, go, files_.ToArray(), relativePath + "/" + fi);
			}
		}
	}
}
