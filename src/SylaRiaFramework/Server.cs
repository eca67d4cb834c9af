using System;
using System.Collections.Generic;

namespace SylaRiaFramework
{
	/// <summary>
	/// サーバー設定: where the game server is, and the binds it serves ("key,value0,value1,..." lines).
	/// </summary>
	public static class Server
	{
		static Dictionary<string, string[]> binds = new Dictionary<string, string[]>();

		/// <summary>
		/// Root URL of the game server, on this machine at the port of the GAME_SERVER_PORT setting.
		/// </summary>
		public static string APP_ROOT
		{
			get { return "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765"); }
		}

		/// <summary>
		/// The server's clock formatted "yyyy/MM/dd HH:mm:ss".
		/// </summary>
		public static string AMS_TIMEFORMAT
		{
			get { return APP_ROOT + "/timeformat"; }
		}

		/// <summary>
		/// Takes the binds of a bind.csv text; a key given again replaces the earlier values.
		/// </summary>
		public static void SetBinds(string csv)
		{
			foreach (string line in csv.Split('\n'))
			{
				string[] cells = line.TrimEnd('\r').Split(',');
				if (cells[0] != string.Empty)
				{
					binds[cells[0]] = cells[1..];
				}
			}
		}

		public static string GetBind(string key)
		{
			return GetBind(key, 0);
		}

		/// <summary>
		/// The n-th value of the key; a missing key or value gives string.Empty.
		/// </summary>
		public static string GetBind(string key, int n)
		{
			string[] values;
			if (binds.TryGetValue(key, out values) && n < values.Length)
			{
				return values[n];
			}
			return string.Empty;
		}
	}
}
