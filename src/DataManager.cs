/*
 * Singleton MonoBehaviour that holds the game's persistent state: production, energy, counters,
 * the enemy log and per-row unlock and ownership tables, plus the CSV master tables loaded at
 * startup. Awake loads the key/value store through Memorizer and restores scalar values. Init then
 * waits for the server, fetches the current time, downloads and parses the seven CSV tables and
 * builds the per-row state from saved data; only after that does isLoadedAll become true, and
 * until then the guarded properties and Table*At lookups return defaults. Each frame in the "Main"
 * scene, Update turns the production speed into a per-second queue that is fed into prod in small
 * slices, applies damage and advances item unlock states. OnApplicationQuit records the pause time
 * and writes everything back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// データ管理
/// </summary>
public class DataManager : SMonoBehaviour<DataManager>
{
	private const double DEFAULT_PROD = 0;
	private const double DEFAULT_SPEED = 0;
	private const double DEFAULT_BOOST = 0;
	private const double DEFAULT_BOOSTX = 0;
	private const double DEFAULT_SUMPROD = 0;
	private const double DEFAULT_MAXPROD = 0;
	/// <summary>
	/// Starting energy, and also the upper bound SetAddEnergy clamps to; ReStart resets energy to
	/// this value.
	/// </summary>
	private const float DEFAULT_ENERGY = 100f;
	/// <summary>
	/// Placeholder meaning the first-production time is not known yet; SetAddProd compares against
	/// it to decide whether to request the time from the server.
	/// </summary>
	private const string DEFAULT_FIRSTPROD_TIME = "****/**/** **:**:**";
	private const double DEFAULT_TOUCH_SUMPROD = 0;
	private const double DEFAULT_TOUCH = 0;
	private const double DEFAULT_ENEMYENCOUNT = 0;
	private const double DEFAULT_ENEMYBREAK_ON_APP = 0;
	private const double DEFAULT_ENEMYBREAK_ON_BACK = 0;
	private const float DEFAULT_ENEMYDAMAGE = 0f;
	private const double DEFAULT_ENEMYDESTROY = 0;
	/// <summary>
	/// The counter starts at 1, and ReStart increments it on each restart.
	/// </summary>
	private const int DEFAULT_TENSEI = 1;
	private const int DEFAULT_STOCK_BOOST_NUM = 0;
	private const double DEFAULT_ONPAUSETIME = 0;
	private const double DEFAULT_ONRESUMETIME = 0;
	/// <summary>
	/// Flags are kept as the strings "true"/"false" and compared by string equality, so any other
	/// spelling fails both comparisons.
	/// </summary>
	private const string DEFAULT_ISQUITONBACK = "false";
	private const int DEFAULT_CHARALEVEL = 0;
	private const int DEFAULT_TOUCHLEVEL = 0;
	private const string DEFAULT_TOUCHPROD = "touchProd0";
	private const string DEFAULT_ISENDDIALOG = "false";

	private const string KEY_PROD = "prod";
	private const string KEY_SPEED = "speed";
	private const string KEY_BOOST = "boost";
	private const string KEY_BOOSTX = "boostX";
	private const string KEY_TOUCHPROD = "touchprodName";
	private const string KEY_ENEMYLOG = "enemylog";
	private const string KEY_ENEMYLOGSTATUS = "enemylogStatus";
	private const string KEY_ENEMYLOGDAMAGE = "enemylogDamage";
	private const string KEY_ENEMYLOGDESTROY = "enemylogDestroy";
	private const string KEY_ENERGY = "energy";
	private const string KEY_TENSEI = "tensei";
	private const string KEY_ONPAUSETIME = "onPauseTime";
	private const string KEY_ONRESUMETIME = "onResumeTime";
	private const string KEY_ISQUITBACK = "isQuitBack";
	private const string KEY_CHARALEVEL = "charaLevel";
	private const string KEY_TOUCHLEVEL = "touchLevel";
	/// <summary>
	/// Unprefixed keys hold packed lists covering all rows; in the old save layout, the same
	/// suffixes are appended to each row key (see LoadTableProd and LoadTableItem).
	/// </summary>
	private const string KEY_AUTOPRODSTATUS = "AutoProdStatus";
	private const string KEY_AUTOPRODNUM = "AutoProdNum";
	private const string KEY_AUTOPRODSPEED = "AutoProdSpeed";
	private const string KEY_ITEMSTATUS = "ItemStatus";
	private const string KEY_ITEMNUM = "ItemNum";
	private const string KEY_ITEMANNOTATION = "ItemAnnotation";
	private const string KEY_WEAPONSTATUS = "WeaponStatus";
	private const string KEY_WEAPONNUM = "WeaponNum";
	private const string KEY_WEAPONLIMIT = "WeaponLimit";
	private const string KEY_SUMPROD = "SUMPROD";
	private const string KEY_MAXPROD = "MAXPROD";
	private const string KEY_FIRSTPROD_TIME = "FIRSTPROD_TIME";
	private const string KEY_TOUCH_SUMPROD = "TOUCH_SUMPROD";
	private const string KEY_TOUCH = "TOUCH";
	private const string KEY_ENEMYENCOUNT = "ENEMYENCOUNT";
	private const string KEY_ENEMYBREAK_ON_APP = "ENEMYBREAK_ON_APP";
	private const string KEY_ENEMYBREAK_ON_BACK = "ENEMYBREAK_ON_BACK";
	private const string KEY_ENEMYDAMAGE = "ENEMYDAMAGE";
	private const string KEY_ENEMYDESTROY = "ENEMYDESTROY";
	private const string KEY_ACHIEVEMENT = "ACHIEVEMENT";
	private const string KEY_STOCK_BOOST_NUM = "STOCK_BOOST_NUM";
	private const string KEY_END_DIALOG = "END_DIALOG";

	/// <summary>
	/// Length each of the four parallel enemy log arrays gets when LoadSaveData has to allocate
	/// them.
	/// </summary>
	private const int MAX_ENEMYLOG = 4;
	private const int targetLoadNum = 8;

	public double boost;
	public double boostX;
	public double sumprod;
	public double maxprod;
	public float energy;
	public string firstProdTime;
	public double touchSumProd;
	public double touch;
	public double enemyEncount;
	public double enemyBreakOnApp;
	public double enemyBreakOnBack;
	public float enemyDamage;
	public double enemyDestroy;
	public int stockBoostNum;
	public double onResumeTime;
	public double onPauseTime;
	public string isQuitBack;
	public int charaLevel;
	public int touchLevel;
	public int tensei;
	/// <summary>
	/// Set by ReStart; Update consumes it to skip one frame of production, and SetSubEnergy checks
	/// it so no second restart starts before Update clears it.
	/// </summary>
	public bool isDead;
	public int tableProdNum;
	public int tableItemNum;
	public int tableAchivementNum;
	public string isEndDialog;
	/// <summary>
	/// Production threshold read from the story1 row of the item table; crossing it in SetAddProd
	/// shows the ending dialog once.
	/// </summary>
	public double endProd;
	public readonly float damage;
	/// <summary>
	/// Whole seconds counted by Update while the Main scene is active; at quit they are added to
	/// onResumeTime to form onPauseTime.
	/// </summary>
	public double OnAppTime;
	/// <summary>
	/// Per-row state keyed by the first CSV column of the matching table, filled by the LoadTable*
	/// methods with one entry per table row; SaveSaveData relies on that when it indexes these by
	/// table key.
	/// </summary>
	public Dictionary<string, int> autoprodStatus;
	public Dictionary<string, int> autoprodNum;
	public Dictionary<string, double> autoprodSpeed;
	public Dictionary<string, int> weaponStatus;
	public Dictionary<string, int> weaponNum;
	public Dictionary<string, int> itemNum;
	public Dictionary<string, string> itemAnnotation;
	public int nowID;
	public int logID;
	/// <summary>
	/// Parallel arrays indexed together, with the newest entry at index 0 (see PushEnemyLog).
	/// </summary>
	public string[] enemyNameLog;
	public string[] enemyStatusLog;
	public float[] enemyDamageLog;
	public double[] enemyDestroyLog;
	public int enemyType;
	public Dictionary<string, string[]> tableProd;
	public Dictionary<string, int> weaponLimit;
	public Dictionary<string, int> itemStatus;
	public Dictionary<string, string[]> tableEnemy;
	public Dictionary<string, string[]> tableItem;
	public Dictionary<string, string[]> tableWeapon;
	public Dictionary<string, int> achievement;
	public Dictionary<string, string[]> tableAchievement;
	public Dictionary<string, string[]> tableCharaStatus;
	public Dictionary<string, string[]> tableSomething;
	public bool isLoadedAll;

	private ServerManager SM;
	private double prod;
	/// <summary>
	/// Seconds since the last per-second production tick.
	/// </summary>
	private float timer;
	/// <summary>
	/// Production waiting to be added; each frame, Update moves one hundredth of it into prod.
	/// </summary>
	private double stackProd;
	private float stackDamage;
	private float onAppTimer;
	private double speed;
	private string touchprodName;
	private string path;
	private int loadProgress;
	private bool isGetResumeTime;
	/// <summary>
	/// The file order fixes the index each downloaded text gets in LoadTable, and that index
	/// decides which parser receives it.
	/// </summary>
	private string[] tableName = new string[]
	{
		"/CSVAndroid/tableProd.csv",
		"/CSVAndroid/tableItem.csv",
		"/CSVAndroid/tableWeapon.csv",
		"/CSVAndroid/tableEnemy.csv",
		"/CSVAndroid/tableAchievement.csv",
		"/CSVAndroid/tableCharaStatus.csv",
		"/CSVAndroid/tableSomething.csv"
	};

	/// <summary>
	/// Prod現在量
	/// </summary>
	public double Prod
	{
		// Before loading finishes, the getter logs and returns the default, even though prod may
		// already hold a saved value from LoadSaveData.
		get
		{
			if(isLoadedAll) return prod;
			else Debug.Log("isLoadedAll = false");
			return DEFAULT_PROD;
		}
		// The setter has no guard, so assignments made before loading still reach the field.
		set
		{
			prod = value;
		}
	}
	/// <summary>
	/// 生産速度
	/// </summary>
	public double Speed
	{
		get
		{
			if(isLoadedAll) return speed;
			else Debug.Log("isLoadedAll = false");
			return DEFAULT_SPEED;
		}
		set
		{
			speed = value;
		}
	}
	/// <summary>
	/// タッチ名
	/// </summary>
	public string TouchprodName
	{
		get
		{
			if(isLoadedAll) return touchprodName;
			else Debug.Log("isLoadedAll = false");
			return DEFAULT_TOUCHPROD;
		}
		set
		{
			touchprodName = value;
		}
	}
	/// <summary>
	/// AutoProd解放状態表
	/// </summary>
	public Dictionary<string, int> AutoprodStatus
	{
		get
		{
			if(isLoadedAll) return autoprodStatus;
			else Debug.Log("isLoadedAll = false");
			// This getter, like ItemStatus and ItemNum, returns null before loading; the other
			// dictionary getters return a fresh empty dictionary, and writes into that dictionary
			// are not kept.
			return null;
		}
	}
	/// <summary>
	/// AutoProd所有数表
	/// </summary>
	public Dictionary<string, int> AutoprodNum
	{
		get
		{
			if(isLoadedAll) return autoprodNum;
			else Debug.Log("isLoadedAll = false");
			return new Dictionary<string, int>();
		}
	}
	/// <summary>
	/// AutoProd移動速度倍率
	/// </summary>
	public Dictionary<string, double> AutoprodSpeed
	{
		get
		{
			if(isLoadedAll) return autoprodSpeed;
			else Debug.Log("isLoadedAll = false");
			return new Dictionary<string, double>();
		}
	}
	/// <summary>
	/// 武器解放状態表
	/// </summary>
	public Dictionary<string, int> WeaponStatus
	{
		get
		{
			if(isLoadedAll) return weaponStatus;
			else Debug.Log("isLoadedAll = false");
			return new Dictionary<string, int>();
		}
	}
	/// <summary>
	/// 武器所有数表
	/// </summary>
	public Dictionary<string, int> WeaponNum
	{
		get
		{
			if(isLoadedAll) return weaponNum;
			else Debug.Log("isLoadedAll = false");
			return new Dictionary<string, int>();
		}
	}
	/// <summary>
	/// 武器所有上限数表
	/// </summary>
	public Dictionary<string, int> WeaponLimit
	{
		get
		{
			if(isLoadedAll) return weaponLimit;
			else Debug.Log("isLoadedAll = false");
			return new Dictionary<string, int>();
		}
	}
	/// <summary>
	/// アイテム解放状態
	/// </summary>
	public Dictionary<string, int> ItemStatus
	{
		get
		{
			if(isLoadedAll) return itemStatus;
			else Debug.Log("isLoadedAll = false");
			return null;
		}
	}
	/// <summary>
	/// アイテム所有数表
	/// </summary>
	public Dictionary<string, int> ItemNum
	{
		get
		{
			if(isLoadedAll) return itemNum;
			else Debug.Log("isLoadedAll = false");
			return null;
		}
	}

	////////////////////////////////////////TABLE////////////////////////////////////////
	/// <summary>
	/// Prodテーブル
	/// </summary>
	/// <returns>テーブル列を返す</returns>
	/// <param name="key">主キー項目名</param>
	public string[] TableProdAt(string key)
	{
		if(isLoadedAll)
		{
			// Returns the stored row array itself, so a caller changing its cells changes the
			// table.
			if(tableProd.ContainsKey(key)) return tableProd[key];
		}
		else Debug.Log("isLoadedAll = false");
		// A missing key and tables that are not loaded both yield a one-element array whose only
		// element is null.
		return new string[1];
	}
	/// <summary>
	/// Enemyテーブル
	/// </summary>
	/// <returns>テーブル列を返す</returns>
	/// <param name="key">主キー項目名</param>
	public string[] TableEnemyAt(string key)
	{
		if(isLoadedAll)
		{
			if(tableEnemy.ContainsKey(key)) return tableEnemy[key];
		}
		else Debug.Log("isLoadedAll = false");
		return new string[1];
	}
	/// <summary>
	/// Itemテーブル
	/// </summary>
	/// <returns>テーブル列を返す</returns>
	/// <param name="key">主キー項目名</param>
	public string[] TableItemAt(string key)
	{
		if(isLoadedAll)
		{
			if(tableItem.ContainsKey(key)) return tableItem[key];
		}
		else Debug.Log("isLoadedAll = false");
		return new string[1];
	}
	/// <summary>
	/// Weaponテーブル
	/// </summary>
	/// <returns>テーブル列を返す</returns>
	/// <param name="key">主キー項目名</param>
	public string[] TableWeaponAt(string key)
	{
		if(isLoadedAll)
		{
			if(tableWeapon.ContainsKey(key)) return tableWeapon[key];
		}
		else Debug.Log("isLoadedAll = false");
		return new string[1];
	}

	/// <summary>
	/// 敵との遭遇数を数える
	/// </summary>
	public void CountEncountEnemy()
	{
		// These counters are doubles and are persisted as strings by SaveSaveData.
		enemyEncount++;
	}
	/// <summary>
	/// 敵を火力で破壊した
	/// </summary>
	public void BreakEnemyOnApp()
	{
		enemyBreakOnApp++;
	}
	/// <summary>
	/// 敵を時間差で破壊した
	/// </summary>
	public void BreakEnemyOnBack()
	{
		enemyBreakOnBack++;
	}
	/// <summary>
	/// 増加量
	/// </summary>
	public void SetAddProd(double value, bool isTouch = false)
	{
		// Old values are kept so each total can be clamped back if adding value would lower it. A
		// negative value therefore never reduces prod, sumprod, touch or touchSumProd: prod 100
		// with value -20 gives 80, which is below 100, so prod stays 100.
		var tmpProd = prod;
		var tmpSum = sumprod;
		var tmpTouch = touch;
		var tmpTouchSum = touchSumProd;

		sumprod += value;
		if(sumprod < tmpSum)sumprod = tmpSum;

		prod += value;
		if(prod < tmpProd)prod = tmpProd;

		// Fires once: isEndDialog becomes "true", story1 is flagged for annotation, and the state
		// is saved right away so the flag survives an app restart.
		if(prod > endProd && isEndDialog == "false")
		{
			DialogManager.instance.ShowSubmitDialog("百京のPowerを集めた！！","ショップページにてエンディングが入手できます",b => { });
			isEndDialog = "true";
			Global.isAnnotation = true;
			itemAnnotation["story1"] = "true";
			SaveSaveData();
		}

		// maxprod tracks the highest prod reached; ReStart resets prod but leaves maxprod alone.
		if(maxprod < prod) maxprod = prod;

		// While the placeholder is still stored, a server time request is started, and
		// firstProdTime changes only when SetFirstProdTime completes.
		if(firstProdTime == DEFAULT_FIRSTPROD_TIME) StartCoroutine(SetFirstProdTime());

		if(isTouch)
		{
			touch++;
			if(touch < tmpTouch)touch = tmpTouch;
			ReviewManager.instance.CheckPoint_Tap(touch);

			int i_cnt = 0;
			// A missing or non-numeric server value leaves i_cnt at 0, which turns the tap
			// interstitial off. With 50, the ad is requested on taps 50, 100, 150 and so on.
			int.TryParse(SylaRiaFramework.Server.GetBind("tap_interstitial_cnt",0),out i_cnt);
			if(i_cnt != 0 && touch % i_cnt == 0)
			{
				AdManager.ins.ShowInterstitial("tap_inter");
			}

			touchSumProd += value;
			if(touchSumProd < tmpTouchSum)touchSumProd = tmpTouchSum;
		}
	}
	/// <summary>
	/// プロダクト減少量
	/// </summary>
	public void SetSubProd(double value,bool isEnemy = false)
	{
		// Prod floors at 0, but enemyDestroy is credited with the full value: prod 30 with value
		// 50 leaves prod at 0 and adds 50 to enemyDestroy.
		prod -= value;
		if(prod < 0)prod = 0;
		if(isEnemy)
		{
			enemyDestroy += value;
		}
	}
	/// <summary>
	/// エネルギーチャージ/////計算済みの値が来る
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetAddEnergy(float value)
	{
		// Negative input cannot lower energy here, and the result is capped at DEFAULT_ENERGY: 95
		// plus 10 gives 100.
		float tmpEnergy = energy;
		energy += value;
		if(energy < tmpEnergy)energy = tmpEnergy;
		if(energy > DEFAULT_ENERGY)energy = DEFAULT_ENERGY;
	}
	/// <summary>
	/// エネルギー減少量
	/// </summary>
	/// <param name="value">計算済みの値</param>
	/// <param name="isEnemy">If set to <c>true</c> is enemy.</param>
	public void SetSubEnergy(float value,bool isEnemy = false)
	{
		// Energy only drains while Global.isTwoParamater is set; otherwise the call does nothing,
		// and the enemyDamage tally is skipped too.
		if(!Global.isTwoParamater)return;
		float tmpEnergy = energy;
		energy -= value;
		// Mirror of the clamp in SetAddEnergy: a negative value cannot raise energy.
		if(energy > tmpEnergy)energy = tmpEnergy;
		// Reaching zero restarts the run; isDead keeps this from firing again until Update clears
		// it.
		if(energy <= 0 && !isDead)ReStart();
		if(isEnemy)
		{
			enemyDamage += value;
		}
	}

	/// <summary>
	/// ブースト残量
	/// </summary>
	/// <returns></returns>
	public string BoostTimer()
	{
		// Returns an empty string when no boost time remains. Otherwise hours and minutes are
		// derived from the remaining seconds without zero padding: 3725 seconds gives hour 1 and
		// minute 2.
		if(boost <= 0)return string.Empty;
		int calcHour = (int)(boost / 3600);
		int calcMin = (int)(((boost - calcHour * 3600) / 60) % 60);
		int calcSec = (int)(boost - calcHour * 3600 + calcMin * 60) % 60;
		return string.Empty + calcHour + ":" + calcMin + ":" + calcSec;
	}

	/// <summary>
	/// 速度再計算
	/// </summary>
	public void ResetSpeed()
	{
		//仮の速度
		double calcTmpSpeed = 0;
		//自動生成の速度
		double calcAutoSpeed = 0;
		//自動生成の速度倍率
		double calcSpeedRate = 1;
		//倍率が増加する自動生産機のレベル
		int calcBuyCnt = 0;

		// Speed is rebuilt from scratch by summing, over every row, table column 6 × stored
		// multiplier × owned count × rate. Example: column 6 = 2, multiplier 1.5, 10 owned and
		// rate 1 add 30.
		speed = 0;
		foreach(var item in autoprodSpeed)
		{
			calcAutoSpeed = double.Parse(TableProdAt(item.Key)[6]);
			calcTmpSpeed = item.Value;
			calcBuyCnt = 0;
			calcSpeedRate = 1;
			// Server binds named after the row key give a purchase threshold and an extra rate;
			// the rate replaces 1 only when the threshold parses and the owned count reaches it.
			// If the rate bind fails to parse, TryParse sets calcSpeedRate to 0, which zeroes that
			// row's contribution.
			if(int.TryParse(SylaRiaFramework.Server.GetBind("debug_" + item.Key + "_buy_cnt",0),out calcBuyCnt))
			{
				if(autoprodNum[item.Key] >= calcBuyCnt)
				{
					double.TryParse(SylaRiaFramework.Server.GetBind("debug_" + item.Key + "_ex_speed_rate",0),out calcSpeedRate);
				}
			}
			speed += calcAutoSpeed * calcTmpSpeed * autoprodNum[item.Key] * calcSpeedRate;
		}
	}

	/// <summary>
	/// 敵と戦った記録の登録
	/// </summary>
	/// <returns>The enemy.</returns>
	/// <param name="name">Name.</param>
	/// <param name="status">Status.</param>
	/// <param name="damage">Damage.</param>
	/// <param name="destroy">Destroy.</param>
	public int PushEnemyLog(string name,string status,float damage,double destroy)
	{
		// Shifts every entry one slot toward the end, dropping the last one, then writes the new
		// entry at index 0; with four slots, the log holds the four most recent fights. All four
		// arrays are walked using the name log's length.
		int length = enemyNameLog.Length;
		if(length > 0)
		{
			for(int i = length - 1;i > 0;i--)
			{
				enemyNameLog[i] = enemyNameLog[i - 1];
				enemyStatusLog[i] = enemyStatusLog[i - 1];
				enemyDamageLog[i] = enemyDamageLog[i - 1];
				enemyDestroyLog[i] = enemyDestroyLog[i - 1];
			}
		}

		enemyNameLog[0] = name;
		enemyStatusLog[0] = status;
		enemyDamageLog[0] = damage;
		enemyDestroyLog[0] = destroy;
		// Always returns 0.
		return 0;
	}
	/// <summary>
	/// 在庫情報をデータに反映する
	/// </summary>
	public void RenewStockData()
	{
		//ブースト
		itemNum["boost1"] += stockBoostNum;
		// Moves stocked boosts into the boost1 item count and empties the stock, so a second call
		// adds nothing more.
		stockBoostNum = 0;
	}
	/// <summary>
	/// テーブルのロードを待つ
	/// </summary>
	/// <returns>The inited.</returns>
	public IEnumerator Inited()
	{
		// Yields once when already loaded; otherwise it polls every 0.1 seconds, so a caller
		// yielding on it resumes within about 0.1 s after Init sets isLoadedAll.
		if(isLoadedAll)yield return false;
		else
		{
			while(!isLoadedAll)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
	/// <summary>
	/// セーブデータ保存
	/// </summary>
	public void SaveSaveData()
	{
		// For the old layout, the whole Memorizer list is replaced by a fresh one marked
		// check_data = 1 before anything is written, so only the packed layout below ends up
		// stored.
		if(SaveDataCheckManager.oldData)
		{
			Memorizer.list = new Dictionary<string, string>();
			Memorizer.SetString("check_data","1");
		}
		// Writes the first 30 entries of ExplainManager.Instance.isExplained as "true"/"false"
		// strings under Explained0 to Explained29.
		for(int i = 0 ; i < 30 ; i++)
		{
			Memorizer.SetString("Explained" + i,ExplainManager.Instance.isExplained[i] ? "true" : "false");
		}

		// Numbers are stored in their default string form and read back by double.Parse,
		// float.Parse or int.Parse in LoadSaveData.
		Memorizer.SetString(KEY_PROD,string.Empty + prod);
		Memorizer.SetString(KEY_ENERGY,string.Empty + energy);
		Memorizer.SetString(KEY_SPEED,string.Empty + speed);
		Memorizer.SetString(KEY_BOOST,string.Empty + boost);
		Memorizer.SetString(KEY_BOOSTX,string.Empty + boostX);
		Memorizer.SetString(KEY_TOUCHPROD,string.Empty + touchprodName);
		Memorizer.SetString(KEY_SUMPROD,string.Empty + sumprod);
		Memorizer.SetString(KEY_MAXPROD,string.Empty + maxprod);
		Memorizer.SetString(KEY_FIRSTPROD_TIME,string.Empty + firstProdTime);
		Memorizer.SetString(KEY_TOUCH_SUMPROD,string.Empty + touchSumProd);
		Memorizer.SetString(KEY_TOUCH,string.Empty + touch);
		Memorizer.SetString(KEY_ENEMYENCOUNT,string.Empty + enemyEncount);
		Memorizer.SetString(KEY_ENEMYBREAK_ON_APP, string.Empty + enemyBreakOnApp);
		Memorizer.SetString(KEY_ENEMYBREAK_ON_BACK, string.Empty + enemyBreakOnBack);
		Memorizer.SetString(KEY_ENEMYDAMAGE,string.Empty + enemyDamage);
		Memorizer.SetString(KEY_ENEMYDESTROY,string.Empty + enemyDestroy);
		Memorizer.SetString(KEY_ONPAUSETIME, string.Empty + onPauseTime);
		Memorizer.SetString(KEY_ONRESUMETIME, string.Empty + onResumeTime);
		Memorizer.SetString(KEY_ISQUITBACK, string.Empty + isQuitBack);
		Memorizer.SetString(KEY_CHARALEVEL, string.Empty + charaLevel);
		Memorizer.SetString(KEY_TOUCHLEVEL, string.Empty + touchLevel);
		Memorizer.SetString(KEY_TENSEI,string.Empty + tensei);
		Memorizer.SetString(KEY_END_DIALOG,string.Empty + isEndDialog);

		// The enemy log arrays are serialized by NumberUtility.FromValues and restored by
		// NumberUtility.TryValues.
		Memorizer.SetString(KEY_ENEMYLOG,NumberUtility.FromValues(enemyNameLog));
		Memorizer.SetString(KEY_ENEMYLOGSTATUS,NumberUtility.FromValues(enemyStatusLog));
		Memorizer.SetString(KEY_ENEMYLOGDAMAGE,NumberUtility.FromValues(enemyDamageLog));
		Memorizer.SetString(KEY_ENEMYLOGDESTROY,NumberUtility.FromValues(enemyDestroyLog));

		StringBuilder sb01 = new StringBuilder();
		StringBuilder sb02 = new StringBuilder();
		StringBuilder sb03 = new StringBuilder();
		// The packed format is "[a,b,c,]" with a trailing comma and one value per tableProd row in
		// enumeration order. LoadTableProd reads the values back by position, so the table's row
		// order must match between save and load.
		sb01.Append("[");
		sb02.Append("[");
		sb03.Append("[");
		foreach(var item in tableProd)
		{
			// Indexing by table key requires every row to exist in the state dictionaries, which
			// LoadTableProd guarantees by adding one entry per row.
			sb01.Append(autoprodStatus[item.Key]);
			sb02.Append(autoprodNum[item.Key]);
			sb03.Append(autoprodSpeed[item.Key]);
			sb01.Append(",");
			sb02.Append(",");
			sb03.Append(",");
		}
		sb01.Append("]");
		sb02.Append("]");
		sb03.Append("]");
		Memorizer.SetString(KEY_AUTOPRODSTATUS,sb01.ToString());
		Memorizer.SetString(KEY_AUTOPRODNUM,sb02.ToString());
		Memorizer.SetString(KEY_AUTOPRODSPEED,sb03.ToString());

		sb01 = new StringBuilder();
		sb02 = new StringBuilder();
		sb03 = new StringBuilder();
		sb01.Append("[");
		sb02.Append("[");
		sb03.Append("[");
		foreach(var item in tableItem)
		{
			sb01.Append(itemStatus[item.Key]);
			sb02.Append(itemNum[item.Key]);
			// Annotation flags are packed as 1/0 and turned back into bools by
			// NumberUtility.ToBools on load.
			sb03.Append(itemAnnotation[item.Key] == "true" ? "1" : "0");
			sb01.Append(",");
			sb02.Append(",");
			sb03.Append(",");
		}
		sb01.Append("]");
		sb02.Append("]");
		sb03.Append("]");
		Memorizer.SetString(KEY_ITEMSTATUS,sb01.ToString());
		Memorizer.SetString(KEY_ITEMNUM,sb02.ToString());
		Memorizer.SetString(KEY_ITEMANNOTATION,sb03.ToString());

		// Weapons keep the per-row key layout (row key + suffix). The block is skipped when
		// WeaponStatus is empty, which also covers the time before loading, when its getter
		// returns an empty dictionary.
		if(WeaponStatus.Count > 0)
		{
			foreach(var item in tableWeapon)
			{
				Memorizer.SetString(item.Key + KEY_WEAPONSTATUS,string.Empty + WeaponStatus[item.Key]);
				Memorizer.SetString(item.Key + KEY_WEAPONNUM,string.Empty + WeaponNum[item.Key]);
				Memorizer.SetString(item.Key + KEY_WEAPONLIMIT,string.Empty + WeaponLimit[item.Key]);
			}
		}

		//Achievement
		sb01 = new StringBuilder();
		// Achievement values are appended with no separator; with the 0/1 values set in this
		// class, four rows give something like "1101".
		foreach(var item in tableAchievement)
		{
			sb01.Append(achievement[item.Key]);
		}
		Memorizer.SetString(KEY_ACHIEVEMENT,sb01.ToString());
		Memorizer.SetString(KEY_STOCK_BOOST_NUM,string.Empty + stockBoostNum);
	}
	/// <summary>
	/// セーブデータロード
	/// </summary>
	public void LoadSaveData()
	{
		// Each scalar falls back to its DEFAULT_* constant when the key is absent; a value that is
		// present but malformed makes Parse throw, and the rest of the load is abandoned.
		if(Memorizer.HasKey(KEY_PROD))prod = double.Parse(Memorizer.GetString(KEY_PROD));
		else prod = DEFAULT_PROD;

		if(Memorizer.HasKey(KEY_ENERGY))energy = float.Parse(Memorizer.GetString(KEY_ENERGY));
		else energy = DEFAULT_ENERGY;

		if(Memorizer.HasKey(KEY_SPEED))speed = double.Parse(Memorizer.GetString(KEY_SPEED));
		else speed = DEFAULT_SPEED;

		if(Memorizer.HasKey(KEY_BOOST))boost = double.Parse(Memorizer.GetString(KEY_BOOST));
		else boost = DEFAULT_BOOST;

		if(Memorizer.HasKey(KEY_BOOSTX))boostX = double.Parse(Memorizer.GetString(KEY_BOOSTX));
		else boostX = DEFAULT_BOOSTX;

		if(Memorizer.HasKey(KEY_TOUCHPROD))touchprodName = Memorizer.GetString(KEY_TOUCHPROD);
		else touchprodName = DEFAULT_TOUCHPROD;

		if(Memorizer.HasKey(KEY_SUMPROD))sumprod = double.Parse(Memorizer.GetString(KEY_SUMPROD));
		else sumprod = DEFAULT_SUMPROD;

		if(Memorizer.HasKey(KEY_MAXPROD))maxprod = double.Parse(Memorizer.GetString(KEY_MAXPROD));
		else maxprod = DEFAULT_MAXPROD;

		if(Memorizer.HasKey(KEY_FIRSTPROD_TIME))firstProdTime = Memorizer.GetString(KEY_FIRSTPROD_TIME);
		else firstProdTime = DEFAULT_FIRSTPROD_TIME;

		if(Memorizer.HasKey(KEY_TOUCH_SUMPROD))touchSumProd = double.Parse(Memorizer.GetString(KEY_TOUCH_SUMPROD));
		else touchSumProd = DEFAULT_TOUCH_SUMPROD;

		if(Memorizer.HasKey(KEY_TOUCH))touch = double.Parse(Memorizer.GetString(KEY_TOUCH));
		else touch = DEFAULT_TOUCH;

		if(Memorizer.HasKey(KEY_ENEMYENCOUNT))enemyEncount = double.Parse(Memorizer.GetString(KEY_ENEMYENCOUNT));
		else enemyEncount = DEFAULT_ENEMYENCOUNT;

		if(Memorizer.HasKey(KEY_ENEMYBREAK_ON_APP))enemyBreakOnApp = double.Parse(Memorizer.GetString(KEY_ENEMYBREAK_ON_APP));
		else enemyBreakOnApp = DEFAULT_ENEMYBREAK_ON_APP;

		if(Memorizer.HasKey(KEY_ENEMYBREAK_ON_BACK))enemyBreakOnBack = double.Parse(Memorizer.GetString(KEY_ENEMYBREAK_ON_BACK));
		else enemyBreakOnBack = DEFAULT_ENEMYBREAK_ON_BACK;

		if(Memorizer.HasKey(KEY_ENEMYDAMAGE))enemyDamage = float.Parse(Memorizer.GetString(KEY_ENEMYDAMAGE));
		else enemyDamage = DEFAULT_ENEMYDAMAGE;

		if(Memorizer.HasKey(KEY_ENEMYDESTROY))enemyDestroy = double.Parse(Memorizer.GetString(KEY_ENEMYDESTROY));
		else enemyDestroy = DEFAULT_ENEMYDESTROY;

		if(Memorizer.HasKey(KEY_ONPAUSETIME))onPauseTime = double.Parse(Memorizer.GetString(KEY_ONPAUSETIME));
		else onPauseTime = DEFAULT_ONPAUSETIME;

		if(Memorizer.HasKey(KEY_ONRESUMETIME))onResumeTime = double.Parse(Memorizer.GetString(KEY_ONRESUMETIME));
		else onResumeTime = DEFAULT_ONRESUMETIME;

		if(Memorizer.HasKey(KEY_ISQUITBACK))isQuitBack = Memorizer.GetString(KEY_ISQUITBACK);
		else isQuitBack = DEFAULT_ISQUITONBACK;

		if(Memorizer.HasKey(KEY_CHARALEVEL))charaLevel = int.Parse(Memorizer.GetString(KEY_CHARALEVEL));
		else charaLevel = DEFAULT_CHARALEVEL;

		if(Memorizer.HasKey(KEY_TOUCHLEVEL))touchLevel = int.Parse(Memorizer.GetString(KEY_TOUCHLEVEL));
		else touchLevel = DEFAULT_TOUCHLEVEL;

		if(Memorizer.HasKey(KEY_TENSEI))tensei = int.Parse(Memorizer.GetString(KEY_TENSEI));
		else tensei = DEFAULT_TENSEI;

		if(Memorizer.HasKey(KEY_END_DIALOG))isEndDialog = Memorizer.GetString(KEY_END_DIALOG);
		else isEndDialog = DEFAULT_ISENDDIALOG;

		int calcNum = 0;
		// The log arrays are only allocated when empty; arrays that already have elements keep
		// their length and are overwritten below.
		if(enemyNameLog.Length <= 0)
		{
			enemyNameLog = new string[MAX_ENEMYLOG];
			enemyStatusLog = new string[MAX_ENEMYLOG];
			enemyDamageLog = new float[MAX_ENEMYLOG];
			enemyDestroyLog = new double[MAX_ENEMYLOG];
		}

		// Legacy saves store each log slot under its own key (KEY_ENEMYLOG + slot index, 0 to 3),
		// and missing slots become empty strings or 0. The packed layout stores each whole array
		// under a single key.
		if(SaveDataCheckManager.oldData)
		{
			for(; calcNum < MAX_ENEMYLOG; calcNum++)
			{
				string loadKey = KEY_ENEMYLOG + calcNum;
				if(Memorizer.HasKey(loadKey))enemyNameLog[calcNum] = Memorizer.GetString(loadKey);
				else enemyNameLog[calcNum] = string.Empty;
				loadKey = KEY_ENEMYLOGSTATUS + calcNum;
				if(Memorizer.HasKey(loadKey))enemyStatusLog[calcNum] = Memorizer.GetString(loadKey);
				else enemyStatusLog[calcNum] = string.Empty;
				loadKey = KEY_ENEMYLOGDAMAGE + calcNum;
				if(Memorizer.HasKey(loadKey))enemyDamageLog[calcNum] = float.Parse(Memorizer.GetString(loadKey));
				else enemyDamageLog[calcNum] = 0;
				loadKey = KEY_ENEMYLOGDESTROY + calcNum;
				if(Memorizer.HasKey(loadKey))enemyDestroyLog[calcNum] = double.Parse(Memorizer.GetString(loadKey));
				else enemyDestroyLog[calcNum] = 0;
			}
		}
		else
		{
			if(Memorizer.HasKey(KEY_ENEMYLOG))NumberUtility.TryValues(Memorizer.GetString(KEY_ENEMYLOG),ref enemyNameLog);
			if(Memorizer.HasKey(KEY_ENEMYLOGSTATUS))NumberUtility.TryValues(Memorizer.GetString(KEY_ENEMYLOGSTATUS),ref enemyStatusLog);
			if(Memorizer.HasKey(KEY_ENEMYLOGDAMAGE))NumberUtility.TryValues(Memorizer.GetString(KEY_ENEMYLOGDAMAGE),ref enemyDamageLog);
			if(Memorizer.HasKey(KEY_ENEMYLOGDESTROY))NumberUtility.TryValues(Memorizer.GetString(KEY_ENEMYLOGDESTROY),out enemyDestroyLog);
		}

		if(Memorizer.HasKey(KEY_STOCK_BOOST_NUM))stockBoostNum = int.Parse(Memorizer.GetString(KEY_STOCK_BOOST_NUM));
		else stockBoostNum = DEFAULT_STOCK_BOOST_NUM;

		Debug.Log("Success LoadSaveData!!");
	}
	/// <summary>
	/// csvファイルの整形
	/// </summary>
	/// <param name="con">Con.</param>
	public Dictionary<string,string[]> GetParseCheckedCSV(string con,int skipline,int needCellLength)
	{
		int skipped = 0;
		string[] cells;
		// Splits on '\n' only. The first skipline lines are skipped as a header; after that, blank
		// lines, lines with an empty first cell and lines whose first cell repeats an earlier key
		// are ignored, so the first row with a given key wins.
		string[] lines = con.Split("\n"[0]); 
		Dictionary<string,string[]> data = new Dictionary<string,string[]>();

		foreach(string line in lines)
		{
			if(skipped != skipline)
			{
				skipped++;
				continue;
			}

			if(line == string.Empty)continue;

			cells = line.Split(","[0]);
			if(cells[0] == string.Empty || data.ContainsKey(cells[0]))continue;
			// Backslashes in the row become newlines, letting a cell hold a line break; the key
			// itself comes from the unconverted line.
			string row = line.Replace('\\',"\n"[0]);
			// Rows shorter than needCellLength are padded with commas so every array has at least
			// that many cells. With needCellLength 5, "a,b,c" becomes "a,b,c,," and splits into
			// five cells, the last two empty; longer rows keep all their cells.
			int count = needCellLength - cells.Length;
			for(int cnt = 0 ; cnt < count ; cnt++)
			{
				row += ',';
			}
			data.Add(cells[0],row.Split(","[0]));
		}
		return data;
	}
	/// <summary>
	/// 埋め込み文字の変換
	/// </summary>
	/// <param name="src"></param>
	/// <returns></returns>
	public string Rep(string src)
	{
		// Replaces the %prod% token with the lifetime total sumprod as formatted by
		// NumberUtility.FormatUnit; the rest of the text passes through unchanged.
		return src.Replace("%prod%",NumberUtility.FormatUnit(DataManager.Instance.sumprod,2,false));
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);//シーンを跨いでもインスタンスを削除しない

		SM = ServerManager.Instance;
		path = SylaRiaFramework.Server.APP_ROOT;

		// The store must be loaded before LoadSaveData reads from it; table-dependent state waits
		// for Init, which continues across later frames.
		Memorizer.Load();
		LoadSaveData();
		StartCoroutine(Init());
	}
	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator Init()
	{
		//サーバー接続完了待ち
		yield return StartCoroutine(SM.Inited());
		// Order matters: the server must be ready before its time is requested, and the tables are
		// parsed before isLoadedAll is set, because LoadTable builds the per-row state
		// dictionaries.
		yield return StartCoroutine(SM.GetNowTime());
		yield return StartCoroutine(LoadTable());//テーブル読み込み
		// LoadTable leaves tableProd null when a download fails, so isLoadedAll stays false and
		// the guarded getters keep returning defaults.
		if(tableProd == null)yield break;//テーブルが読めなかった

		isLoadedAll = true;
		//サーバーの時間がからではない
		if(SM.time != string.Empty & SM.time != null)
		{
			//アプリを落とすまでの時間を取得する
			onResumeTime = double.Parse(SM.time);
			// OnAppTime restarts at 0, so the pause time computed at quit is this server time plus
			// the seconds spent in Main from now on.
			OnAppTime = 0;//アプリが開いていた時間のリセット
			isGetResumeTime = true;
			//アプリが正常に落ちていたら
			if(isQuitBack == "true")
			{
				Debug.Log("アプリが落ちていたので時間差でデータを再現します");
				//時間差の計算をする
				yield return StartCoroutine(BackGroundManager.Instance.OnBackGroundCalc(null,0,0,0,0,null,false));
			}
			else
			{
				Debug.Log("アプリが落ちてはいません。");
			}
			// Reset to "false" whether or not a catch-up ran, so the next start only catches up if
			// OnApplicationQuit sets it again.
			isQuitBack = DEFAULT_ISQUITONBACK;
		}

		ReviewManager.instance.CheckPoint_Start();
	}
	/// <summary>
	/// ネットワークエラーダイアログ表示
	/// </summary>
	private void ShowNetworkError()
	{
		//すでに表示中だったら無視
		if(SM.isShowError)return;
		//ネットワークに接続する必要があります
		string calcTitle = "接続エラー";
		string calcMessage = string.Empty;
		calcMessage += "このアプリはネットワークに接続する必要があります。\n";
		calcMessage += "今一度ネットワーク環境をお確かめの上、アプリを再起動してください。";
		DialogManager.instance.ShowSubmitDialog(calcTitle,calcMessage,b => { });
		// The flag lives on SM, so later network errors do not stack another dialog.
		SM.isShowError = true;
	}
	/// <summary>
	/// 初回生産時刻をサーバーから取得する
	/// </summary>
	/// <returns></returns>
	private IEnumerator SetFirstProdTime()
	{
		// The response body is stored unchanged as the first-production time; until it arrives,
		// the placeholder remains.
		WWW www = new WWW(SylaRiaFramework.Server.AMS_TIMEFORMAT);
		yield return www;
		firstProdTime = www.text;
	}
	/// <summary>
	/// 即値計算
	/// </summary>
	private void Update()
	{
		// Runs only in the scene named "Main"; app-open time is counted even before the tables
		// load, while production waits for them.
		if(Application.loadedLevelName != "Main")return;

		onAppTimer += Time.deltaTime;
		if(onAppTimer > 1f)
		{
			OnAppTime++;
			// Resetting to 0 instead of subtracting one second drops the overshoot, so each
			// OnAppTime tick spans slightly more than one second.
			onAppTimer = 0;
		}

		if(!isLoadedAll)return;

		// Restarts whenever energy is at or below zero, whatever lowered it.
		if(energy <= 0)ReStart();

		if(isDead){isDead = false;return;}//転生したフレームだけ生産を止める

		timer += Time.deltaTime;

		//残量減らす
		if(boost > 0)boost -= Time.deltaTime;
		// Once per second, the production for that second is queued: speed × boostX while boost
		// time remains, otherwise speed × 1. Speed 10 with boostX 2 queues 20.
		if(timer > 1f)
		{
			stackProd += speed * (boost > 0 ? boostX : 1);
			stackDamage += damage;
			timer = 0f;
			// The handler is attached only while none is set, so repeated ticks do not add
			// duplicates. It shows the server-provided message with the amount from
			// GetTotalProdAfterShowInter whenever that amount is below double.MaxValue.
			if(AdManager.ins.OnShowTotalProdInter == null)
			{
				AdManager.ins.OnShowTotalProdInter += () =>
				{
					double calc = AdManager.ins.GetTotalProdAfterShowInter();
					if(calc < double.MaxValue)
					{
						//通知
						GameObject calcTemp = SylaRiaFramework.Util.CreateGameObject("Lib/EnemyManager/DamageTemplate","DamageTemplate",transform);
						SylaRiaFramework.TextData calcTempData = new SylaRiaFramework.TextData();
						calcTempData.color = Color.red;
						calcTempData.pos = transform.position + new Vector3(0,0,-10);
						calcTempData.mes = string.Format(SylaRiaFramework.Server.GetBind("total_prod_interstitial_mes",0),calc.ToString("N0"));
						calcTemp.SendMessage("Init",calcTempData);
					}
				};
			}
			// Called on every tick with the lifetime total; AdManager decides whether an ad
			// actually shows.
			AdManager.ins.ShowTotalProdInter(sumprod);
		}

		if(stackProd > 0)
		{
			// Drains a hundredth of the queue each frame: a queue of 200 adds 2 and leaves 198,
			// then adds 1.98, and so on, so the remainder shrinks without being added in one step.
			double calc = stackProd / 100f;
			SetAddProd(calc);
			stackProd -= calc;
		}
		if(Global.isTwoParamater && stackDamage > 0)
		{
			// Queued damage is applied in full in one frame, unlike production.
			float calc = stackDamage;
			SetSubEnergy(calc);
			stackDamage -= calc;
		}

		// Runs on every loaded frame to advance item states.
		CheckAnnotaion();
	}

	/// <summary>
	/// Advances each item's status using the item table: column 1 is the kind, column 2 the default
	/// status used while the stored status is -1, column 7 a threshold and column 8 an optional
	/// prerequisite item key. When a status reaches 1, the item's annotation flag and
	/// Global.isAnnotation are set. The local status is updated together with the dictionary, so
	/// later checks in the same pass see the new value.
	/// </summary>
	private void CheckAnnotaion()
	{
		foreach(var item in tableItem)
		{
			int kind = int.Parse(item.Value[1]);
			int status = itemStatus[item.Key] == -1 ? int.Parse(item.Value[2]) : itemStatus[item.Key];

			if(itemAnnotation[item.Key] == "true") Global.isAnnotation = true;

			if(kind == 1)
			{
				// Kind 1: status 3 drops to 2 once the prerequisite's status is 0, and 2 then
				// drops to 1 when the tap count reaches column 7; both steps can happen in one
				// pass.
				if(status == 3 && item.Value[8] != string.Empty && itemStatus[TableItemAt(item.Key)[8]] == 0)
				{
					status = 2;//1-3 --> 1-2
					itemStatus[item.Key] = 2;
				}
				if(status == 2 && touch >= double.Parse(item.Value[7]))
				{
					status = 1;//1-2 --> 1-1
					itemStatus[item.Key] = 1;
					itemAnnotation[item.Key] = "true";
					Global.isAnnotation = true;
				}
			}
			// Kind 2: status 2 becomes 1 when the prerequisite's table default (column 2) is 0 or
			// its current status is 0.
			if(kind == 2 && status == 2 && item.Value[8] != string.Empty)
			{
				if(int.Parse(TableItemAt(item.Value[8])[2]) == 0 || itemStatus[item.Value[8]] == 0)
				{
					status = 1;//2-2 --> 2-1
					itemStatus[item.Key] = 1;
					itemAnnotation[item.Key] = "true";
					Global.isAnnotation = true;
				}
			}
			if(kind == 3)
			{
				// Kind 3 items belong to the autoprod row named by the key minus its last three
				// characters (a key like "prod3abc" maps to "prod3"). Status 2 becomes 1 when that
				// row's owned count reaches column 7 and any prerequisite is met.
				if(status == 2 && autoprodNum[item.Key.Substring(0,item.Key.Length - 3)] >= int.Parse(item.Value[7]))
				{
					if(item.Value[8] != string.Empty)
					{
						if(int.Parse(TableItemAt(item.Value[8])[2]) == 0 || itemStatus[item.Value[8]] == 0)
						{
							status = 1;//3-2 --> 3-1
							itemStatus[item.Key] = 1;
							itemAnnotation[item.Key] = "true";
							Global.isAnnotation = true;
						}
					}
					else
					{
						status = 1;//3-2 --> 3-1
						itemStatus[item.Key] = 1;
						itemAnnotation[item.Key] = "true";
						Global.isAnnotation = true;
					}
				}
				// Status 4 becomes 0 and status 3 becomes 2 as soon as one unit is owned; because
				// these checks follow the status-2 check, a 3→2 change only reaches 1 on a later
				// frame.
				if(status == 4 && autoprodNum[item.Key.Substring(0,item.Key.Length - 3)] > 0)
				{
					status = 0;//3-4 --> 3-0
					itemStatus[item.Key] = 0;
				}
				if(status == 3 && autoprodNum[item.Key.Substring(0,item.Key.Length - 3)] > 0)
				{
					status = 2;//3-3 --> 3-2
					itemStatus[item.Key] = 2;
				}
			}
		}
	}

	/// <summary>
	/// テーブル読み込み
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadTable()
	{
		// Filled in the order of tableName.
		string[] loadtext = new string[tableName.Length];
		int cnt = 0;

		//基本情報オブジェクト初期化
		autoprodStatus = new Dictionary<string, int>();
		// The state dictionaries are recreated empty before the downloads, so only the LoadTable*
		// parsers below fill them.
		autoprodNum = new Dictionary<string, int>();
		autoprodSpeed = new Dictionary<string, double>();
		itemStatus = new Dictionary<string, int>();
		itemNum = new Dictionary<string, int>();
		itemAnnotation = new Dictionary<string, string>();
		weaponStatus = new Dictionary<string, int>();
		weaponNum = new Dictionary<string, int>();
		weaponLimit = new Dictionary<string, int>();
		achievement = new Dictionary<string, int>();
		tableCharaStatus = new Dictionary<string, string[]>();
		tableSomething = new Dictionary<string, string[]>();

		foreach(var file in tableName)
		{
			// Files are fetched one after another from the server root path; the first failing
			// request shows the network error and ends the coroutine before any table is parsed.
			using(var www = new WWW(path + file))
			{
				yield return www;
				if(www.error != null)
				{
					ShowNetworkError();
					yield break;
				}
				loadtext[cnt] = www.text;
				cnt++;
			}
		}

		// The index-to-parser mapping follows the order of tableName.
		LoadTableProd(loadtext[0]);
		LoadTableItem(loadtext[1]);
		LoadTableWeapon(loadtext[2]);
		LoadTableEnemy(loadtext[3]);
		LoadTableAchievement(loadtext[4]);
		LoadTableCharaStatus(loadtext[5]);
		LoadTableSomething(loadtext[6]);
	}

	/// <summary>
	/// Prod取得
	/// </summary>
	/// <param name="t"></param>
	private void LoadTableProd(string t)
	{
		////////////データロード/////
		tableProd = GetParseCheckedCSV(t,1,5);
		// The header line is skipped and rows are padded to at least five cells; tableProdNum also
		// sets the camera limit in ReStart.
		tableProdNum = tableProd.Count;

		// Three sources, in priority order: legacy per-row keys, the packed lists written by
		// SaveSaveData, or fresh defaults (status 3, none owned, multiplier 1).
		if(SaveDataCheckManager.oldData)
		{
			Debug.Log("OLD_AUTOPROD =======================================");
			foreach(var item in tableProd)
			{
				string key = item.Key + KEY_AUTOPRODSTATUS;
				if(Memorizer.HasKey(key))autoprodStatus.Add(item.Key,int.Parse(Memorizer.GetString(key)));
				else autoprodStatus.Add(item.Key,3);

				key = item.Key + KEY_AUTOPRODNUM;
				if(Memorizer.HasKey(key))autoprodNum.Add(item.Key,int.Parse(Memorizer.GetString(key)));
				else autoprodNum.Add(item.Key,0);

				key = item.Key + KEY_AUTOPRODSPEED;
				if(Memorizer.HasKey(key))autoprodSpeed.Add(item.Key,double.Parse(Memorizer.GetString(key)));
				else autoprodSpeed.Add(item.Key,1);
			}
		}else if(Memorizer.HasKey(KEY_AUTOPRODSTATUS))
		{
			Debug.Log("ALREADY_NEW_AUTOPROD =======================================");
			int[] calcstatus;
			int[] calcnum;
			double[] calcspeed;
			NumberUtility.TryValues(Memorizer.GetString(KEY_AUTOPRODSTATUS),out calcstatus);
			NumberUtility.TryValues(Memorizer.GetString(KEY_AUTOPRODNUM),out calcnum);
			NumberUtility.TryValues(Memorizer.GetString(KEY_AUTOPRODSPEED),out calcspeed);
			int calcSpeedCnt = 0;
			foreach(var item in tableProd)
			{
				// Packed values are matched to rows by position, and a stored multiplier of zero
				// or less is replaced by 1 before ResetSpeed uses it.
				if(calcspeed[calcSpeedCnt] <= 0)calcspeed[calcSpeedCnt] = 1;
				autoprodStatus.Add(item.Key,calcstatus[calcSpeedCnt]);
				autoprodNum.Add(item.Key,calcnum[calcSpeedCnt]);
				autoprodSpeed.Add(item.Key,calcspeed[calcSpeedCnt]);
				calcSpeedCnt++;
			}
		}else
		{
			Debug.Log("NEW_AUTOPROD =======================================");
			foreach(var item in tableProd)
			{
				autoprodStatus.Add(item.Key,3);
				autoprodNum.Add(item.Key,0);
				autoprodSpeed.Add(item.Key,1);
			}
		}
		Debug.Log("Success LoadTableProd!!");
	}

	/// <summary>
	/// Item取得
	/// </summary>
	/// <param name="t"></param>
	private void LoadTableItem(string t)
	{
		////////////データロード/////
		tableItem = GetParseCheckedCSV(t,1,7);
		// Status -1 marks an item with no stored state; CheckAnnotaion then uses the table's
		// column 2 in its place.
		tableItemNum = tableItem.Count;

		if(SaveDataCheckManager.oldData)
		{
			foreach(var item in tableItem)
			{
				string key = item.Key + KEY_ITEMSTATUS;
				if(Memorizer.HasKey(key))itemStatus.Add(item.Key,int.Parse(Memorizer.GetString(key)));
				else itemStatus.Add(item.Key,-1);

				key = item.Key + KEY_ITEMNUM;
				if(Memorizer.HasKey(key))itemNum.Add(item.Key,int.Parse(Memorizer.GetString(key)));
				else itemNum.Add(item.Key,0);
				
				key = item.Key + KEY_ITEMANNOTATION;
				if(Memorizer.HasKey(key))itemAnnotation.Add(item.Key,Memorizer.GetString(key));
				else itemAnnotation.Add(item.Key,"false");
			}
		}else if(Memorizer.HasKey(KEY_ITEMSTATUS))
		{
			int[] calcStatus;
			int[] calcNum;
			bool[] calcAnnotation;
			NumberUtility.TryValues(Memorizer.GetString(KEY_ITEMSTATUS),out calcStatus);
			NumberUtility.TryValues(Memorizer.GetString(KEY_ITEMNUM),out calcNum);
			calcAnnotation = NumberUtility.ToBools(Memorizer.GetString(KEY_ITEMANNOTATION));
			int calcCnt = 0;
			foreach(var item in tableItem)
			{
				itemStatus.Add(item.Key,calcStatus[calcCnt]);
				itemNum.Add(item.Key,calcNum[calcCnt]);
				itemAnnotation.Add(item.Key,calcAnnotation[calcCnt] ? "true" : "false");
				calcCnt++;
			}
		}else
		{
			foreach(var item in tableItem)
			{
				itemStatus.Add(item.Key,-1);
				itemNum.Add(item.Key,0);
				itemAnnotation.Add(item.Key,"false");
			}
		}
		// endProd comes from column 3 of the story1 row; without that row, the lookup throws
		// KeyNotFoundException and the tables after it are not parsed.
		endProd = double.Parse(tableItem["story1"][3]);
		Debug.Log("endProd: " + endProd);

		Debug.Log("Success LoadTableItem!!");
	}

	/// <summary>
	/// Weapon取得
	/// </summary>
	/// <param name="t"></param>
	private void LoadTableWeapon(string t)
	{
		////////////データロード/////
		tableWeapon = GetParseCheckedCSV(t,1,5);
		// Weapons always use per-row keys, whatever the save layout; entries with no stored value
		// start at status -1 with count and limit 0.
		foreach(var item in tableWeapon)
		{
			string key = item.Key + KEY_WEAPONSTATUS;
			if(Memorizer.HasKey(key))weaponStatus.Add(item.Key,int.Parse(Memorizer.GetString(key)));
			else weaponStatus.Add(item.Key,-1);

			key = item.Key + KEY_WEAPONNUM;
			if(Memorizer.HasKey(key))weaponNum.Add(item.Key,int.Parse(Memorizer.GetString(key)));
			else weaponNum.Add(item.Key,0);

			key = item.Key + KEY_WEAPONLIMIT;
			if(Memorizer.HasKey(key))weaponLimit.Add(item.Key,int.Parse(Memorizer.GetString(key)));
			else weaponLimit.Add(item.Key,0);
		}
		Debug.Log("Success LoadTableWeapon!!");
	}

	/// <summary>
	/// Enemy取得
	/// </summary>
	/// <param name="t"></param>
	private void LoadTableEnemy(string t)
	{
		////////////データロード/////
		tableEnemy = GetParseCheckedCSV(t,1,5);
		// enemyType holds the number of enemy rows.
		enemyType = tableEnemy.Count;
	}

	/// <summary>
	/// Achievement取得
	/// </summary>
	/// <param name="t"></param>
	private void LoadTableAchievement(string t)
	{
		////////////データロード/////
		tableAchievement = GetParseCheckedCSV(t,1,4);
		tableAchivementNum = tableAchievement.Count;
		// Column 3 of an achievement row is parsed as an int; a value of 0, text that does not
		// parse (TryParse yields 0) or the key story0 marks the achievement as achieved (1). In
		// this legacy branch, that overrides the stored value.
		if(SaveDataCheckManager.oldData)
		{
			//存在チェック
			foreach(var item in tableAchievement)
			{
				if(Memorizer.HasKey(item.Key + KEY_ACHIEVEMENT))achievement.Add(item.Key,int.Parse(Memorizer.GetString(item.Key + KEY_ACHIEVEMENT)));
				else achievement.Add(item.Key,0);
				int calcTmp = 0;
				int.TryParse(item.Value[3],out calcTmp);
				if(calcTmp == 0 || item.Key == "story0")achievement[item.Key] = 1;
			}
		}else if(Memorizer.HasKey(KEY_ACHIEVEMENT))
		{
			Debug.Log("A");
			// Packed flags are matched to rows by position.
			bool[] calcAchievement = NumberUtility.ToBools(Memorizer.GetString(KEY_ACHIEVEMENT));
			int calcCnt = 0;
			foreach(var item in tableAchievement)
			{
				achievement.Add(item.Key,calcAchievement[calcCnt] ? 1 : 0);
				calcCnt++;
			}
		}else
		{
			Debug.Log("B");
			//存在チェック
			foreach(var item in tableAchievement)
			{
				int calcTmp = 0;
				int.TryParse(item.Value[3],out calcTmp);
				if(calcTmp == 0 || item.Key == "story0")achievement.Add(item.Key,1);
				else achievement.Add(item.Key,0);
			}
		}
	}

	/// <summary>
	/// Chara取得
	/// </summary>
	/// <param name="t"></param>
	private void LoadTableCharaStatus(string t)
	{
		////////////データロード/////
		tableCharaStatus = GetParseCheckedCSV(t,1,4);
	}

	/// <summary>
	/// Something取得
	/// </summary>
	/// <param name="t"></param>
	private void LoadTableSomething(string t)
	{
		////////////データロード/////
		tableSomething = GetParseCheckedCSV(t,1,3);
	}
	/// <summary>
	/// 再生
	/// </summary>
	private void ReStart()
	{
		// Restarts only while Global.isTwoParamater is set. The scene directories and the camera
		// limit are rebuilt before state is reset; with 10 production rows, the limit is -100 × 10
		// + 160 = -840.
		if(!Global.isTwoParamater)return;
		//戻す
		SceneCreator.Instance.CreateDirectories("ProdScene",1);

		//戻す
		MainCameraSetting.Instance.ChangeLimitBottom(-100 * tableProdNum + 160,0);

		// Resets prod through the property setter and energy to its maximum; sumprod, maxprod and
		// the other counters are kept, and isDead pauses production for the next Update.
		Prod = DEFAULT_PROD;
		energy = DEFAULT_ENERGY;
		tensei++;
		isDead = true;

		FilterManager.Instance.HideIndicator();
	}
	/// <summary>
	/// アプリが落ちるとき呼ばれる
	/// </summary>
	private void OnApplicationQuit()
	{
		// Nothing is saved if the tables never finished loading.
		if(!isLoadedAll)return;

		// Pause time is the server time at start plus the seconds counted in Main, so 1000 and 300
		// give 1300; isQuitBack "true" tells the next Init to run the background catch-up.
		onPauseTime = onResumeTime + OnAppTime;
		isQuitBack = "true";
		// SaveSaveData fills the store and Memorizer.Save then writes it out, so the two must run
		// in this order.
		SaveSaveData();
		Memorizer.Save(false);
		Debug.Log("お疲れ様でした");
	}
}
