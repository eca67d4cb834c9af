using UnityEngine;
using System.IO;

namespace SylaRiaFramework
{
	/// <summary>
	/// ユーティリティ
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// The sprite of the PNG at persistentDataPath/Img/path, or null when there is none.
		/// </summary>
		public static Sprite GetSprite(string path, Vector2 pivot)
		{
			string file = Application.persistentDataPath + "/Img/" + path;
			if(!File.Exists(file)) return null;
			Texture2D tex = new Texture2D(2, 2);
			if(!tex.LoadImage(File.ReadAllBytes(file))) return null;
			return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot);
		}

		/// <summary>
		/// A copy of the prefab at the Resources path, named and put under the parent.
		/// </summary>
		public static GameObject CreateGameObject(string resourcePath, string name, Transform parent)
		{
			GameObject go = Object.Instantiate(Resources.Load<GameObject>(resourcePath));
			go.name = name;
			go.transform.parent = parent;
			return go;
		}
	}
}
