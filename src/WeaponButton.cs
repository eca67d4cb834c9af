using UnityEngine;

/// <summary>
/// 武器購入ボタン: a touch buys one of its weapon for its tableWeapon price.
/// </summary>
public class WeaponButton : MonoBehaviour
{
	/// <summary>
	/// Turns true with the player's first weapon buy.
	/// </summary>
	public static bool isFirstBuy = false;

	public string weaponKey;

	void OnTouch()
	{
		DataManager DM = SMonoBehaviour<DataManager>.Instance;
		if(!DM.isLoadedAll) return;
		double price = double.Parse(DM.TableWeaponAt(weaponKey)[2]);
		if(DM.Prod < price) return;

		DM.SetSubProd(price);
		DM.WeaponNum[weaponKey]++;
		isFirstBuy = true;
		SMonoBehaviour<SoundManager>.Instance.PlaySE(0);
	}
}
