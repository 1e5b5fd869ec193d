using UnityEngine;

/// <summary>
/// 物体的编号和状态
/// </summary>
public class BaseObject : MonoBehaviour
{
	public new int tag;	//编号（列表中的序号、工具编号）
	public int flag;	//状态
}
