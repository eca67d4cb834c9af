using UnityEngine;

namespace SylaRiaFramework
{
	/// <summary>
	/// Receives messages sent back by plugins.
	/// </summary>
	public interface IRecieverMessage
	{
		void OnRecieve(string callFuncName, GameObject sender, string param);
	}
}
