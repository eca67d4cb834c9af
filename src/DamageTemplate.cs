using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// 通知テキスト: shows a message in its colour at its place on the TextMesh, then goes away.
/// </summary>
public class DamageTemplate : MonoBehaviour
{
	/// <summary>
	/// 表示時間
	/// </summary>
	float lifeTime = 2f;

	/// <summary>
	/// 初期化
	/// </summary>
	void Init(TextData data)
	{
		TextMesh tm = GetComponent<TextMesh>();
		tm.text = data.mes;
		tm.color = data.color;
		transform.position = data.pos;
		Debug.Log("Text: " + data.mes);
		Destroy(gameObject, lifeTime);
	}
}
