using UnityEngine;

namespace SylaRiaFramework
{
	/// <summary>
	/// 表示テキスト: what a text template shows, in which colour and where.
	/// </summary>
	public class TextData
	{
		public Color color;
		public Vector3 pos;
		public string mes;
	}
}
