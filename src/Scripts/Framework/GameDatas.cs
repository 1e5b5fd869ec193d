/*
 * Keeps the player's choices for one round in a single object that is made on first use and kept
 * across scene loads, so later scenes and steps can read what earlier ones set. The fields are
 * plain public data; only the capture dictionary has a helper to empty it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一局游戏中玩家的选择（跨步骤、跨场景）
/// </summary>
public class GameDatas : MonoBehaviour
{
	private static GameDatas _instance;

	public static GameDatas Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("[GameDatas]");
				_instance = obj.AddComponent<GameDatas>();
				DontDestroyOnLoad(obj);
			}
			return _instance;
		}
	}

	public int m_packageIndex;	//选择的食物 0 Donut 1 CandyApple 2 RockCandy 3 Gummy 4 Lolipop
	public bool m_moduleBack;	//从制作场景返回选择页

	public int m_flavorIndex;
	public int m_shapeIndex;
	public int m_strawIndex;
	public int m_sauceIndex;
	public int m_flavorType;	//0 糖浆 1 巧克力
	public int m_sprinkleIndex;
	public int m_creamIndex;
	public int m_spoonIndex;
	public int m_cupIndex;
	public int m_blenderIndex;
	public int m_juiceMachineGroup;
	public int[] m_flavorsIndex = new int[5];

	public List<STGummyCandy> m_gunmmyCandy = new List<STGummyCandy>();
	public List<int> m_juiceUnlock = new List<int>();
	public List<int> m_icecreamUnlock = new List<int>();

	public GameObject m_serveFood;
	public GameObject m_preSceneObj;

	/// <summary>
	/// Keyed by the name of the capturing object: ScreenCaptureRect.Capture stores its texture here
	/// and replaces any earlier texture stored under the same name.
	/// </summary>
	public Dictionary<string, Texture2D> m_captureDic = new Dictionary<string, Texture2D>();

	public void ClearCaptureDic()
	{
		m_captureDic.Clear();
	}
}

/// <summary>
/// 做好的一颗软糖
/// </summary>
public struct STGummyCandy
{
	public int shape;
	public int flavor;

	public STGummyCandy(int shape, int flavor)
	{
		this.shape = shape;
		this.flavor = flavor;
	}
}
