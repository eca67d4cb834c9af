/*
 * Saves a snapshot of play data when the app is paused and settles the elapsed time when it
 * resumes. On pause it reads config rows, the enemy table, weapon counts and message strings from
 * DataManager and passes them to NotificationManager.StartPause. It then records the pause time
 * and saves. On resume it stops that run and asks ServerManager for the current time.
 * OnBackGroundCalc then either applies the totals NotificationManager worked out (flag true) or
 * simulates the elapsed interval locally (flag false). isCalced is false from the pause until that
 * calculation finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BackGroundManager : SMonoBehaviour<BackGroundManager>
{

	int intervalCalc;
	int notification_interval;
	double backgroundSpeed;
	/// <summary>
	/// Set false on pause and true again only at the end of OnBackGroundCalc, so it marks a pending
	/// background settlement.
	/// </summary>
	public bool isCalced;
	private static int background_interstitial_cnt = 0;
	void Start()
	{
		isCalced = true;

	}
	void OnApplicationPause(bool pauseStatus)
	{
		DataManager DM = SMonoBehaviour<DataManager>.Instance;
		NotificationManager NM = SMonoBehaviour<NotificationManager>.Instance;
		// Pauses before all data is loaded, or before the BACKGROUND explanation has been shown,
		// neither start nor save anything.
		if (!DM.isLoadedAll)
		{
			return;
		}
		if (!SMonoBehaviour<ExplainManager>.Instance.isExplained[(int)ExplainIndex.BACKGROUND])
		{
			return;
		}

		if (pauseStatus)//instead of OnApplicationQuit
		{

			// Columns 2, 4 and 5 of the NotificationInterval row: column 2 is passed to StartPause
			// as the interval, column 4 is the seconds per simulated encounter and column 5
			// multiplies Speed.
			notification_interval = int.Parse(DM.tableSomething["NotificationInterval"][2]);
			intervalCalc = int.Parse(DM.tableSomething["NotificationInterval"][4]);
			backgroundSpeed = double.Parse(DM.tableSomething["NotificationInterval"][5]);
			// Background Parameters

			string[] enemyInfo = new string[DM.enemyType];
			Debug.Log("enemyType: " + DM.enemyType + ", enemyCount: " + DM.tableEnemy.Count);
			int count = 0;
			foreach (KeyValuePair<string, string[]> data in DM.tableEnemy)
			{
				// Each entry reads "n,encounter,weaponlist,destroy", where n counts from 1 in the
				// enumeration order of tableEnemy.
				enemyInfo[count] = string.Empty + (count + 1) + "," + DM.TableEnemyAt(data.Key)[(int)EnemyIndex.ENEMYENCOUNT] + "," +
					DM.TableEnemyAt(data.Key)[(int)EnemyIndex.ENEMYWEAPONLIST] + "," + DM.TableEnemyAt(data.Key)[(int)EnemyIndex.ENEMYDESTROY];
				Debug.Log("Device: enemyInfo[" + count + "]: " + enemyInfo[count]);
				count++;
			}

			// Counts are copied in tableWeapon enumeration order; OnBackGroundCalc writes them
			// back by position in that same order, so the two loops must enumerate the table
			// alike.
			NM.weaponNum = new int[DM.tableWeapon.Count];
			int weaponIndex = 0;
			foreach (KeyValuePair<string, string[]> data in DM.tableWeapon)
			{
				NM.weaponNum[weaponIndex] = DM.weaponNum[data.Key];
				Debug.Log("Device: weaponNum[" + weaponIndex + "]: " + NM.weaponNum[weaponIndex]);
				weaponIndex++;
			}			
			// The seven messages are passed in this fixed order.
			string[] messages = new string[7]{ DM.tableSomething["BackGroundMessage"][(int)BackGroundMessage.SHOTDOWN],
				DM.tableSomething["BackGroundMessage"][(int)BackGroundMessage.LOST],
				DM.tableSomething["BackGroundMessage"][(int)BackGroundMessage.ENEMY],
				DM.tableSomething["BackGroundMessage"][(int)BackGroundMessage.ENCOUNTER],
				DM.tableSomething["BackGroundMessage"][(int)BackGroundMessage.SLASH],
				DM.tableSomething["BackGroundMessage"][(int)BackGroundMessage.KILLEDENEMY],
				DM.tableSomething["BackGroundMessage"][(int)BackGroundMessage.LVUP]
			};

			Debug.Log("Device: maxprod: " + DM.maxprod + ", speed: " + backgroundSpeed * DM.Speed + ", prod: " + DM.Prod + ", energy: " + DM.energy + ", damage: " + DM.damage);
			// The speed passed on is the product, e.g. backgroundSpeed 0.5 with Speed 4 gives 2.
			NM.StartPause(true, NM.weaponNum, notification_interval, DM.maxprod, backgroundSpeed * DM.Speed, DM.Prod, DM.energy, DM.damage, Global.isTwoParamater, enemyInfo, messages);
			// The pause time is the last resume time plus the time spent in the app since then;
			// OnAppTime is reset to 0 on each resume.
			DM.onPauseTime = DM.onResumeTime + DM.OnAppTime;
			Debug.Log("Device: onPause: " + DM.onPauseTime);
			isCalced = false;
			DM.isQuitBack = "true";
			DM.SaveSaveData();//Save
			Memorizer.Save(false);
		}
		else
		{
			StartCoroutine(BackFromPause());
		}

	}
	IEnumerator BackFromPause()//instead of OnApplicationFocus
	{
		DataManager DM = SMonoBehaviour<DataManager>.Instance;
		ServerManager SM = SMonoBehaviour<ServerManager>.Instance;
		NotificationManager NM = SMonoBehaviour<NotificationManager>.Instance;
		// Stop call: the enemy info and messages are only needed when starting, so they are null
		// here.
		NM.StartPause(false, NM.weaponNum, notification_interval, DM.maxprod, DM.Speed, DM.Prod, DM.energy, DM.damage, Global.isTwoParamater, null, null);//Stop
		SM.isShowError = false;
		yield return StartCoroutine(SM.GetNowTime());
		// With no server time the device's interval stands in for the server's, and the catch-up
		// falls back to the local estimate with flag false.
		if (SM.time != String.Empty && SM.time != null)
		{
			Debug.Log("Device: onResume: " + double.Parse(SM.time));
			DM.onResumeTime = double.Parse(SM.time);
			DM.OnAppTime = 0;
			Debug.Log("Device: Server BackGroundInterval: " + (DM.onResumeTime - DM.onPauseTime));
			DM.isQuitBack = "false";
			// Polls every 0.1 s until NotificationManager has filled in the background results
			// read below.
			while (!SMonoBehaviour<NotificationManager>.Instance.isSetBackParamater)
			{
				yield return new WaitForSeconds(0.1f);
			}
			Debug.Log("Device Device BackGroundInterval: " + NM.background_interval);
			Debug.Log("Device ServerTime - DeviceTime = " + (DM.onResumeTime - DM.onPauseTime - NM.background_interval));//Debug
			// Falls back to local simulation when the device interval exceeds the server interval
			// by 60 s or more, or is -60 or less. For example, server 1000 s and device 1100 s
			// gives 100 ≥ 60, so it simulates locally; device 1030 s gives 30, so
			// NotificationManager's values are used.
			if (NM.background_interval - (DM.onResumeTime - DM.onPauseTime) >= 60f || NM.background_interval <= -60f)
			{
				//Please adjust time
				yield return StartCoroutine(OnBackGroundCalc(null, 0, 0, 0, 0, null, false));
			}
			else
			{
				yield return StartCoroutine(OnBackGroundCalc(NM.weaponNum, NM._prod, NM._sumprod, NM._maxprod, NM._energy, NM.log, true));
			}
		}
		else
		{
			DM.onResumeTime = DM.onPauseTime + NM.background_interval;
			DM.OnAppTime = 0;
			DM.isQuitBack = "false";
			yield return StartCoroutine(OnBackGroundCalc(null, 0, 0, 0, 0, null, false));
		}
	}

	/// <summary>
	/// Public coroutine that first waits for DataManager to finish loading. With flag true it
	/// overwrites Prod, energy, maxprod and the weapon counts, adds sumprod, and replays the log
	/// entries. With flag false it derives encounters from onResumeTime minus onPauseTime.
	/// </summary>
	public IEnumerator OnBackGroundCalc(int[] weaponNum, double prod, double sumprod, double maxprod, float energy, List<string> log, bool flag)
	{
		DataManager DM = SMonoBehaviour<DataManager>.Instance;
		while (!DM.isLoadedAll)
		{
			yield return new WaitForSeconds(0.1f);
		}
		double old = DM.Prod;
		float oldEnergy = DM.energy;
		string[] status = new string[2]{ "逃げた", "倒した" };
		Debug.Log("Device: prod, sumprod, maxprod, energy, log, flag: " + prod + "," + sumprod + "," + maxprod + "," + energy + "," + log + "," + flag);
		if (flag)
		{
			Debug.Log("Device: バックグラウンドに行く前の数 :" + old);
			Debug.Log("Device: バックグラウンドに行く前の体力 :" + oldEnergy);
			DM.Prod = prod;
			DM.sumprod += sumprod;
			DM.energy = energy;

			// Set weapon's number
			int weaponIndex = 0;
			foreach (KeyValuePair<string, string[]> data in DM.tableWeapon)
			{
				// weaponNum is read by position, so it must hold one entry per tableWeapon row.
				DM.WeaponNum[data.Key] = weaponNum[weaponIndex];
				weaponIndex++;
				Debug.Log("Device: WeaponNum[" + data.Key + "]: " + DM.weaponNum[data.Key]);
			}


			DM.maxprod = maxprod;
			if (log != null)
			{
				foreach (string s in log)
				{

					// Each log line is "id|damage destroy|result". The result is 0 or 1 and
					// indexes status, and 1 also triggers BreakEnemyOnBack.
					string[] words = s.Split(new Char[] { '|' });
					float damage = float.Parse(words[1].Split(new Char[] { ' ' })[0]);
					double d_destroy = double.Parse(words[1].Split(new Char[] { ' ' })[1]);
					// Rounds destroy to one decimal through text, e.g. 12.345 becomes "12.3" and
					// then 12.3.
					string s_destroy = d_destroy.ToString("N1");
					double destroy = double.Parse(s_destroy);
					// Only two-parameter mode records and accumulates damage; otherwise the log
					// gets 0 damage.
					if (Global.isTwoParamater)
					{
						DM.logID = DM.PushEnemyLog("doku" + words[0], status[int.Parse(words[2])], damage, destroy);
						DM.enemyDamage += damage;
						DM.enemyDestroy += destroy;
					}
					else
					{
						DM.logID = DM.PushEnemyLog("doku" + words[0], status[int.Parse(words[2])], 0, destroy);
						DM.enemyDestroy += destroy;
					}
					DM.CountEncountEnemy();
					if (int.Parse(words[2]) == 1)//倒した場合
					{
						DM.BreakEnemyOnBack();//Breakに引数でstring[]渡しても動く
					}


					Debug.Log("Device: enemyLog : " + s);
					// nowID is reset after every replayed entry.
					DM.nowID = 0;

				}
			}
		}
		else
		{
			intervalCalc = int.Parse(DM.tableSomething["NotificationInterval"][4]);
			backgroundSpeed = double.Parse(DM.tableSomething["NotificationInterval"][5]);
			double background_time = DM.onResumeTime - DM.onPauseTime;
			Debug.Log("backgroundSpeed: " + backgroundSpeed);
			Debug.Log("OnResumeTime: " + DM.onResumeTime);
			Debug.Log("OnPauseTime:" + DM.onPauseTime);
			Debug.Log("backgrond_time" + background_time);
			Debug.Log("時間経過デバッグ用: " + int.Parse(DM.tableSomething["NotificationInterval"][6]));

			// Elapsed seconds plus the column-6 offset, truncated, then integer-divided by the
			// step length. For example, 125.7 s with offset 0 and step 60 gives bg_t 125 and 2
			// encounters; the remaining 5 s are not credited.
			int bg_t = (int)(background_time + int.Parse(DM.tableSomething["NotificationInterval"][6]));
			int countEncount = bg_t / intervalCalc;
			DM.enemyEncount += countEncount;
			Debug.Log("Device: バックグラウンドに行く前の数: " + DM.Prod);
			Debug.Log("Device: バックグラウンドに行く前の体力 :" + oldEnergy);
			// With no full step elapsed (e.g. bg_t 45), production and energy loss are applied for
			// the whole bg_t instead.
			if (countEncount == 0)
			{
				double prodch = backgroundSpeed * DM.Speed * bg_t;//背景の加算分
				float e = DM.damage * bg_t;
				DM.SetAddProd(prodch, false);//Setことで履歴残す
				DM.SetSubEnergy(e, false);
			}
			else
			{
				for (int i = 0; i < countEncount; i++)
				{
					// Each encounter step credits exactly one interval of production and energy
					// loss.
					double prodch = backgroundSpeed * DM.Speed * intervalCalc;//背景の加算分
					float e = DM.damage * intervalCalc;
					DM.SetAddProd(prodch, false);
					DM.SetSubEnergy(e, false);

					// Builds cumulative weights. index is 1 plus the number of thresholds below
					// the roll: weights 30, 50, 20 give 30, 80, 100, and a roll of 55 yields index
					// 2, i.e. "doku2".
					float totalRate = 0;
					List<float> rates = new List<float>();
					foreach (KeyValuePair<string, string[]> data in DM.tableEnemy)
					{
						totalRate += float.Parse(DM.TableEnemyAt(data.Key)[(int)EnemyIndex.ENEMYENCOUNTERRATE]);
						rates.Add(totalRate);
					}
					float random = UnityEngine.Random.Range(0.0f, totalRate);
					int index = 1;
					foreach (float rate in rates)
					{
						if (random > rate)
						{
							index++;
						}
					}

					DM.nowID = index;
					string nowName = "doku" + DM.nowID;
					Debug.Log(nowName);
					// The enemy's weapon list is space-separated. The first listed weapon with
					// stock above 0 is consumed and the enemy is logged as status[1] and broken.
					string[] weaponkeys = DM.TableEnemyAt(nowName)[(int)EnemyIndex.ENEMYWEAPONLIST].Split(new char[] { ' ' });
					for (int keyIndex = 0; keyIndex < weaponkeys.Length; keyIndex++)
					{
						if (DM.WeaponNum.ContainsKey(weaponkeys[keyIndex]))
						{
							if (DM.WeaponNum[weaponkeys[keyIndex]] > 0)
							{
								DM.WeaponNum[weaponkeys[keyIndex]]--;
								DM.logID = DM.PushEnemyLog(nowName, status[1], 0, 0);
								DM.BreakEnemyOnBack();
								break;
							}
							else if (keyIndex != weaponkeys.Length - 1)
							{
								continue;
							}
							if (Global.isTwoParamater)
							{
								// OnDamage and OnDestroyed are called with a count of 1, the
								// current energy and the current Prod, and their results are
								// logged with status[0].
								float damageSum = SMonoBehaviour<EnemyManager>.Instance.OnDamage(nowName, 1, DM.energy);
								double destroySum = SMonoBehaviour<EnemyManager>.Instance.OnDestroyed(nowName, 1, DM.Prod);
								DM.logID = DM.PushEnemyLog(nowName, status[0], damageSum, destroySum);
							}
							else
							{
								double destroySum = SMonoBehaviour<EnemyManager>.Instance.OnDestroyed(nowName, 1, DM.Prod);
								DM.logID = DM.PushEnemyLog(nowName, status[0], 0, destroySum);
							}
						}
					}
				}
			}
		}

		// Reached on both branches: hides the indicator and clears the pending state.
		SMonoBehaviour<FilterManager>.Instance.HideIndicator();
		isCalced = true;
		Debug.Log("Device: バックグラウンドで増えた数: " + (DM.Prod - old));
		Debug.Log("Device: バックグラウンドから戻った時の数: " + DM.Prod);
		Debug.Log("Device: バックグラウンドで減った体力 :" + (oldEnergy - DM.energy));
		Debug.Log("Device: バックグラウンドから戻った時の体力 :" + DM.energy);
	}
}
