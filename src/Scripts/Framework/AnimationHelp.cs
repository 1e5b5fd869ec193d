/*
 * Plays a frame animation on the first child SpriteRenderer. SetAnimationList or SetDatas fill
 * m_frames, loading from Resources at once or from StreamingAssets through ResManager callbacks.
 * PlayAnimation then runs a coroutine that shows each frame for m_duration seconds, repeats while
 * m_loop is set, and finally calls finishCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 帧动画：依次换SpriteRenderer的图片
/// </summary>
public class AnimationHelp : MonoBehaviour
{
	public enum ResourceType
	{
		Resources,
		StreamingAssets,
	}

	public float m_duration = 0.1f;	//每帧时间

	/// <summary>
	/// 最后一帧播完
	/// </summary>
	public Action finishCallback;

	private List<Sprite> m_frames = new List<Sprite>();
	private bool m_loop = false;
	private Coroutine m_play;

	/// <summary>
	/// 帧图片为 pathPrefix + n，n从from到to（from大于to时倒序）；streaming为StreamingAssets下的图片
	/// </summary>
	public void SetAnimationList(string pathPrefix, int from, int to, bool streaming)
	{
		// For example, from 3 to 1 gives step -1, and the loop stops when i reaches 0, so the
		// frames are 3, 2, 1. When from equals to, there is one frame.
		int step = from <= to ? 1 : -1;
		List<string> paths = new List<string>();
		for (int i = from; i != to + step; i += step)
			paths.Add(streaming ? pathPrefix + i + ".png" : pathPrefix + i);
		// This always turns looping off, but it keeps the current m_duration.
		m_loop = false;
		LoadFrames(paths, streaming ? ResourceType.StreamingAssets : ResourceType.Resources);
	}

	public void SetDatas(string[] framePaths, ResourceType type, float frameInterval, bool loop, bool autoPlay)
	{
		m_duration = frameInterval;
		m_loop = loop;
		LoadFrames(framePaths, type);
		if (autoPlay)
			PlayAnimation();
	}

	public void PlayAnimation()
	{
		// Restarting stops the running coroutine, and finishCallback is not called for the stopped
		// run.
		if (m_play != null)
			StopCoroutine(m_play);
		m_play = StartCoroutine(Play());
	}

	private IEnumerator Play()
	{
		SpriteRenderer render = GetComponentInChildren<SpriteRenderer>();
		do
		{
			foreach (Sprite frame in m_frames)
			{
				render.sprite = frame;
				yield return new WaitForSeconds(m_duration);
			}
		} while (m_loop && m_frames.Count > 0);
		m_play = null;
		if (finishCallback != null)
			finishCallback();
	}

	private void LoadFrames(IEnumerable<string> paths, ResourceType type)
	{
		m_frames = new List<Sprite>();
		foreach (string path in paths)
		{
			if (type == ResourceType.Resources)
			{
				m_frames.Add(Resources.Load<Sprite>(path));
				continue;
			}
			// Frames are appended only when ResManager delivers them, so playing before the loads
			// finish may show fewer frames, in whatever order the callbacks arrive.
			ResManager.Instance.LoadAsset(new ResManager.Asset(path, ResManager.AssetType.Sprite), (ResManager.Asset asset) => {
				m_frames.Add(asset.sprite);
			});
		}
	}
}
