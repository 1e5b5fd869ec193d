/*
 * Plays clips loaded from Resources by path, all from one object that is made on first use and
 * kept across scene loads. It keeps an effect pool, a music pool and a single background source.
 * Each pool maps a source to the path it last played. Play reuses the first idle source or adds a
 * new one, so a pool only grows to the number of sounds that overlap. Delayed effects wait in a
 * list that Update checks against Time.time every frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音管理：音效（可延迟播放）、音乐通道（按路径）、背景音乐
/// </summary>
public class AudioManager : MonoBehaviour
{
	private static AudioManager _instance;

	public static AudioManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("[AudioManager]");
				_instance = obj.AddComponent<AudioManager>();
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	/// <summary>
	/// time is the absolute Time.time at which the sound is due, not a delay.
	/// </summary>
	class DelaySound	//等待播放的音效
	{
		public string path;
		public float time;
		public float volume;
	}

	private List<DelaySound> m_delaySounds = new List<DelaySound>();
	private Dictionary<AudioSource, string> m_effects = new Dictionary<AudioSource, string>();	//音效
	private Dictionary<AudioSource, string> m_musics = new Dictionary<AudioSource, string>();	//音乐通道
	private AudioSource m_bgMusic;
	private string m_bgPath;
	private float m_bgVolume = 1;
	/// <summary>
	/// Starting at -100 lets the first eat sound play for any gap up to 100 seconds: at Time.time 0
	/// with gap 0.5, 0 - (-100) = 100, which is not below 0.5.
	/// </summary>
	private float m_lastEatTime = -100;

	public float bgMusicVolume
	{
		get { return m_bgVolume; }
		set
		{
			m_bgVolume = value;
			if (m_bgMusic != null)
				m_bgMusic.volume = value;
		}
	}

	void Update()
	{
		// The loop runs over a copy so entries can be removed from the list during it.
		foreach (DelaySound sound in m_delaySounds.ToArray())
		{
			if (sound.time <= Time.time && m_delaySounds.Remove(sound))
				Play(m_effects, sound.path, sound.volume, false);
		}
	}

	/// <summary>
	/// 播放音效，delay秒后开始
	/// </summary>
	public void PlaySoundEffect(string path, float delay = 0f, float volume = 1f)
	{
		if (string.IsNullOrEmpty(path))
			return;
		if (delay > 0)
			m_delaySounds.Add(new DelaySound { path = path, time = Time.time + delay, volume = volume });
		else
			Play(m_effects, path, volume, false);
	}

	public void StopSoundEffectByPath(string path)
	{
		m_delaySounds.RemoveAll(s => s.path == path);
		Stop(m_effects, path);
	}

	public void StopAllEffect()
	{
		m_delaySounds.Clear();
		Stop(m_effects, null);
	}

	/// <summary>
	/// 吃的音效，两次之间至少间隔gap秒
	/// </summary>
	public void PlayEatEffect(string path, float gap)
	{
		// Example: last sound at 2.0, a call at 2.2 with gap 0.3 gives 0.2 < 0.3, so it is skipped
		// and m_lastEatTime stays 2.0.
		if (Time.time - m_lastEatTime < gap)
			return;
		m_lastEatTime = Time.time;
		PlaySoundEffect(path);
	}

	/// <summary>
	/// 音乐通道：同一路径正在播放时不重新开始
	/// </summary>
	public void PlayMusic(string path, float volume = 1f, bool loop = true, bool flag = false)
	{
		if (string.IsNullOrEmpty(path))
			return;
		// A source already playing this path is left alone instead of starting a second copy.
		foreach (KeyValuePair<AudioSource, string> music in m_musics)
		{
			if (music.Value == path && music.Key.isPlaying)
				return;
		}
		Play(m_musics, path, volume, loop);
	}

	public void StopMusicByPath(string path)
	{
		Stop(m_musics, path);
	}

	public void PlayBgMusic(string path, bool loop)
	{
		if (m_bgMusic == null)
			m_bgMusic = gameObject.AddComponent<AudioSource>();
		// The same path that is still playing is not restarted; a different path reloads the clip
		// on the one background source.
		if (m_bgPath == path && m_bgMusic.isPlaying)
			return;
		m_bgPath = path;
		m_bgMusic.clip = Resources.Load<AudioClip>(path);
		m_bgMusic.loop = loop;
		m_bgMusic.volume = m_bgVolume;
		m_bgMusic.Play();
	}

	void Play(Dictionary<AudioSource, string> channel, string path, float volume, bool loop)
	{
		AudioSource source = null;
		foreach (AudioSource s in channel.Keys)
		{
			if (!s.isPlaying)
			{
				source = s;
				break;
			}
		}
		if (source == null)
			source = gameObject.AddComponent<AudioSource>();
		// A reused source is pointed at the new path, so later Stop calls by path find it.
		channel[source] = path;
		source.clip = Resources.Load<AudioClip>(path);
		source.volume = volume;
		source.loop = loop;
		source.Play();
	}

	void Stop(Dictionary<AudioSource, string> channel, string path)
	{
		foreach (KeyValuePair<AudioSource, string> sound in channel)
		{
			// A null path stops every source in the pool; stopped sources become free for Play to
			// reuse.
			if (path == null || sound.Value == path)
				sound.Key.Stop();
		}
	}
}
