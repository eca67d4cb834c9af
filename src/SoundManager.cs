/*
 * Plays background music on one looping source, and sound effects and voices on pools of 16
 * sources each, all created in Awake on this object. Every frame, Update copies mute and volume
 * from the SoundVolume settings onto all sources, so a change to volume takes effect on the next
 * frame. PlaySE and PlayVoice take the first idle source in their pool and drop the sound if all
 * are busy.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SoundVolume
{
	public bool Mute = false;
    public float BGM = 1f;
	public float Voice = 1f;
	public float SE = 1f;
	/// <summary>
	/// Restores full volume on all three channels and unmutes.
	/// </summary>
	public void Init()
	{
        BGM = 1f;
		Voice = 1f;
		SE = 1f;
		Mute = false;
	}
}

public class SoundManager : SMonoBehaviour<SoundManager>
{
	private AudioSource BGMsource;
	/// <summary>
	/// Pool size caps how many effects, or voices, can sound at once.
	/// </summary>
	private AudioSource[] SEsources = new AudioSource[16];
	private AudioSource[] VoiceSources = new AudioSource[16];
	public AudioClip[] BGM;
	public AudioClip[] SE;
	public AudioClip[] Voice;
	public SoundVolume volume = new SoundVolume();
	private ServerManager SM;
	void Awake()
	{
		BGMsource = this.gameObject.AddComponent<AudioSource>();
		BGMsource.loop = true;
		for (int i = 0; i < SEsources.Length; i++)
		{
			SEsources[i] = this.gameObject.AddComponent<AudioSource>();
		}
		for (int i = 0; i < VoiceSources.Length; i++)
		{
			VoiceSources[i] = this.gameObject.AddComponent<AudioSource>();
		}
	}
	void Start()
	{
		SM = SMonoBehaviour<ServerManager>.Instance;
		StartCoroutine(Init());
	}
	/// <summary>
	/// Only waits for ServerManager.Inited; nothing further runs after it.
	/// </summary>
	IEnumerator Init()
	{
		yield return StartCoroutine(SM.Inited());
	}
	void Update()
	{
		//音量
		BGMsource.mute = volume.Mute;
		foreach (var s in SEsources)
		{
			s.mute = volume.Mute;
		}
		foreach (var s in VoiceSources)
		{
			s.mute = volume.Mute;
		}

		BGMsource.volume = volume.BGM;
		foreach (var s in SEsources)
		{
			s.volume = volume.SE;
		}
		foreach (var s in VoiceSources)
		{
			s.volume = volume.Voice;
		}

	}
	//BGMを指定して再生
	public void PlayBGM(int index)
	{
		//範囲外チェック
		if (0 > index || BGM.Length <= index)
		{
			return;
		}

		//同じクリップを再生しているならそのままにしておく
		if (BGMsource.clip == BGM[index])
		{
			return;
		}

		BGMsource.Stop();
		BGMsource.clip = BGM[index];
		BGMsource.Play();

	}

	//BGMを止める
	public void StopBGM()
	{
		BGMsource.Stop();
		BGMsource.clip = null;
	}

	//SEを指定して再生
	public void PlaySE(int index)
	{
		//範囲外チェック
		if (0 > index || SE.Length <= index)
		{
			return;
		}

		// Only an idle source is reused, so a playing effect is never cut off; when all 16 are
		// busy the request is dropped.
		foreach (var s in SEsources)
		{
			if (!s.isPlaying)
			{
				s.clip = SE[index];
				s.Play();
				return;
			}
		}
		return;
	}


	//SEを止める
	public void StopSE()
	{
		// Clears the clip on every source as well as stopping it.
		foreach (var s in SEsources)
		{
			s.Stop();
			s.clip = null;
		}
	}

	//Voiceを指定して再生
	public void PlayVoice(int index)
	{
		//範囲外チェック
		if (0 > index || Voice.Length <= index)
		{
			return;
		}

		foreach (var s in VoiceSources)
		{
			if (!s.isPlaying)
			{
				s.clip = Voice[index];
				s.Play();
				return;
			}
		}
		return;
	}

	//Voiceを止める
	public void StopVoice()
	{
		foreach (var s in VoiceSources)
		{
			s.Stop();
			s.clip = null;
		}
	}
}
