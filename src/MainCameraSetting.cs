using UnityEngine;

/// <summary>
/// カメラ設定: the camera scrolls down as far as limitBottom.
/// </summary>
public class MainCameraSetting : SMonoBehaviour<MainCameraSetting>
{
	public float limitBottom = 0;

	/// <summary>
	/// Sets the lower scroll limit and returns the camera to the height y.
	/// </summary>
	public void ChangeLimitBottom(float bottom, float y)
	{
		limitBottom = bottom;
		transform.position = new Vector3(transform.position.x, y, transform.position.z);
	}
}
