using UnityEngine;

/// <summary>
/// Background music and sound effects from Resources/Sounds, on one source each that lasts across
/// levels. An effect played without overlap replaces the one before it.
/// </summary>
public static class Sound
{
	static AudioSource bg = null;
	static AudioSource effect = null;
	static bool _bBg = true;
	static bool _bMute = false;
	public static bool bEffect = true;

	static void Init()
	{
		if (bg != null) return;
		GameObject go = new GameObject("Sound");
		Object.DontDestroyOnLoad(go);
		bg = go.AddComponent<AudioSource>();
		bg.loop = true;
		effect = go.AddComponent<AudioSource>();
	}

	public static bool bMute {
		get { return _bMute; }
		set { _bMute = value; UpdateBg(); }
	}

	public static bool bBg {
		get { return _bBg; }
		set { _bBg = value; UpdateBg(); }
	}

	static void UpdateBg()
	{
		Init();
		if (_bBg && !_bMute) {
			if (!bg.isPlaying) bg.Play();
		} else bg.Stop();
	}

	public static void Play(string name, bool bOverlap = true)
	{
		Init();
		if (_bMute || !bEffect) return;
		AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
		if (bOverlap) effect.PlayOneShot(clip);
		else {
			effect.clip = clip;
			effect.Play();
		}
	}

	public static void PlayBg(string name)
	{
		Init();
		bg.clip = Resources.Load<AudioClip>("Sounds/" + name);
		bg.Stop();
		UpdateBg();
	}

	public static void Stop()
	{
		Init();
		bg.Stop();
		effect.Stop();
	}
}
