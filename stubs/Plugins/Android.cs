// Stand-ins for the Android side, named as the Java classes that the game reaches through AndroidJavaObject.
using System;
using System.Collections.Generic;

namespace com.brarador.androidnotification
{
	/// <summary>
	/// The background service: keeps the game's state at startService and answers stopService with the
	/// Power grown at the given speed since then.
	/// </summary>
	public class BraradorNotification
	{
		/// <summary>
		/// The service running on this device, and when it was started (the device's clock).
		/// </summary>
		public static BraradorNotification service;
		public DateTime start = DateTime.UtcNow;

		int[] have = new int[0];
		double maxprod, speed, prod;
		float energy, damage;
		bool isTwoParamater;

		public BraradorNotification()
		{
			service = this;
		}

		public void startService(int[] have, int interval, double maxprod, double speed, double prod, float energy, float damage, bool isTwoParamater, string[] enemyInfo, string[] message)
		{
			this.have = have;
			this.maxprod = maxprod;
			this.speed = speed;
			this.prod = prod;
			this.energy = energy;
			this.damage = damage;
			this.isTwoParamater = isTwoParamater;
			start = DateTime.UtcNow;
		}

		/// <summary>
		/// "elapsed seconds,weapon counts (|),Power,Power made,max Power,energy"
		/// </summary>
		public string stopService()
		{
			double elapsed = (DateTime.UtcNow - start).TotalSeconds;
			double made = speed * elapsed;
			float nowEnergy = isTwoParamater ? Math.Max(0, energy - damage * (float)elapsed) : energy;
			return FormattableString.Invariant($"{elapsed},{string.Join("|", have)},{prod + made},{made},{Math.Max(maxprod, prod + made)},{nowEnergy}");
		}
	}
}

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static UnityPlayer currentActivity = new UnityPlayer();

		public UnityPlayer getApplicationContext()
		{
			return this;
		}
	}
}

namespace android.media
{
	public class MediaScannerConnection
	{
		/// <summary>
		/// Every path given to the gallery scan.
		/// </summary>
		public static List<string> scanned = new List<string>();

		public static void scanFile(object context, string[] paths, string[] mimeTypes, object callback)
		{
			scanned.AddRange(paths);
			UnityEngine.Debug.Log("MediaScanner: " + string.Join(",", paths));
		}
	}
}

namespace android.os
{
	public class Environment
	{
		public static string getExternalStorageDirectory()
		{
			return UnityEngine.Application.persistentDataPath;
		}
	}
}
