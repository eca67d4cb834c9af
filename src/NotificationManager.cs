/*
 * Hands game state to an Android notification plugin when the app goes to the background, and
 * reads the plugin's results back when it returns. Awake creates the static plugin object, so
 * StartPause depends on Awake having run first. On resume, the comma-separated reply from
 * stopService is parsed into the public fields. isSetBackParamater is raised last so other code
 * can tell when those values are current.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : SMonoBehaviour<NotificationManager> {
    private static AndroidJavaObject m_plugin;
    private static GameObject m_instance;
    public int[] weaponNum;
    public double _prod;
    public double _sumprod;
    public double _maxprod;
    public float _energy;
    public double background_interval;
    public bool isSetBackParamater = false;
    public List<string> log = new List<string>();
    
    public static string msg = string.Empty;

    public void Awake () {
		m_instance = gameObject;
        m_plugin = new AndroidJavaObject("com.brarador.androidnotification.BraradorNotification");
		if(m_plugin == null)
        {
			Debug.Log("miss notification!");
		}
	}
    
    public void StartPause (bool status, int[] have, int interval, double maxprod, double speed, double prod, float energy, float damage, bool isTwoParamater, string[] enemyInfo, string[] message) {
        if(status)
         {
            Debug.Log("Device: applicationWillResignActive or onPause");
            // Lowered on pause so the fields are not treated as current until the next resume has
            // parsed a reply.
            isSetBackParamater = false;
            foreach(string s in message) { Debug.Log(s); }
            Debug.Log(String.Empty + maxprod + "," + speed + "," + prod + "," + energy + "," + damage);
            m_plugin.Call("startService", have, interval, maxprod, speed, prod, energy, damage, isTwoParamater, enemyInfo, message);
        } else {
             Debug.Log("Device: applicationDidBecomeActive or onResume");
            msg = m_plugin.Call<string>("stopService");
            Debug.Log("Device: msg: " + msg);
            // Reply layout: background interval, pipe-separated weapon counts, three production
            // values, energy, then any log entries; e.g. "12.5,3|0|1,10.04,200,300,0.5,a" gives
            // interval 12.5, weaponNum 3,0,1, energy 0.5 and log ["a"].
            string[] split_text = msg.Split(',');
            background_interval = double.Parse(split_text[0]);
            string[] counts = split_text[1].Split('|');
            for(int i=0; i<counts.Length; ++i){
                // Writes into weaponNum by index, so weaponNum must already hold at least as many
                // slots as the reply lists.
                weaponNum[i] = int.Parse(counts[i]);
            }
            // Formats with one decimal and parses back, rounding to a tenth: 10.04 becomes "10.0"
            // and then 10.
            _prod = double.Parse(double.Parse(split_text[2]).ToString("N1"));
            _sumprod = double.Parse(double.Parse(split_text[3]).ToString("N1"));
            _maxprod = double.Parse(double.Parse(split_text[4]).ToString("N1"));
            _energy = float.Parse(split_text[5]);
            // Cleared on each resume so the log holds only entries from the latest reply.
            log.Clear();
            if(split_text.Length > 6) {
                for(int i = 6; i < split_text.Length; ++i){
                    log.Add(split_text[i]);    
                }
            }
            isSetBackParamater = true;
        }
    }
    
}
