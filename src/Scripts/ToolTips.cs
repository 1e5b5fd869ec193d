/*
 * Places an arrow-like indicator at a world position and rotates it to face the target. A looping
 * DOTween sequence then bobs it back and forth. The two-argument showIndicator picks a direction
 * from which side of the screen center the point lies on, and steps the indicator away from the
 * point before delegating to the explicit-direction overload.
 */
using DG.Tweening;
using UnityEngine;

public class ToolTips : MonoBehaviour
{
	public enum Direction
	{
		FACE_DEFAULT,
		FACE_TOP,
		FACE_BOTTOM,
		FACE_LEFT,
		FACE_RIGHT,
		FACE_TOP_RIGHT,
		FACE_BOTTOM_RIGHT,
		FACE_BOTTOM_LEFT,
		FACE_TOP_LEFT
	}

	private void Start()
	{
	}

	/// <summary>
	/// Points left of center get a right-facing arrow shifted left; all others get a left-facing
	/// arrow shifted right. A y within 0.01 of center counts as level. For example, with center
	/// (0,0), pos (-1,2) gives FACE_BOTTOM_RIGHT at (-1.1,2.1).
	/// </summary>
	public void showIndicator(Vector3 pos, string name)
	{
		Vector3 screenCenter = Native2dScreenUtil.GetScreenCenter();
		Direction dire = Direction.FACE_DEFAULT;
		Vector3 indicatorPos = pos;
		float offset = 0.1f;
		if (pos.x < screenCenter.x)
		{
			if (pos.y > screenCenter.y - 0.01f && pos.y < screenCenter.y + 0.01f)
			{
				dire = Direction.FACE_RIGHT;
				indicatorPos.x -= offset;
			}
			else if (pos.y > screenCenter.y)
			{
				dire = Direction.FACE_BOTTOM_RIGHT;
				indicatorPos.x -= offset;
				indicatorPos.y += offset;
			}
			else
			{
				dire = Direction.FACE_TOP_RIGHT;
				indicatorPos.x -= offset;
				indicatorPos.y -= offset;
			}
		}
		else if (pos.y > screenCenter.y - 0.01f && pos.y < screenCenter.y + 0.01f)
		{
			dire = Direction.FACE_LEFT;
			indicatorPos.x += offset;
		}
		else if (pos.y > screenCenter.y)
		{
			dire = Direction.FACE_BOTTOM_LEFT;
			indicatorPos.x += offset;
			indicatorPos.y += offset;
		}
		else
		{
			dire = Direction.FACE_TOP_LEFT;
			indicatorPos.x += offset;
			indicatorPos.y -= offset;
		}
		// Keeps the indicator on its own z plane rather than the target's.
		indicatorPos.z = base.transform.position.z;
		showIndicator(indicatorPos, dire, name);
	}

	/// <summary>
	/// Angles step by 45 degrees from FACE_BOTTOM at 0 to FACE_BOTTOM_LEFT at 315. The bob target
	/// lies 0.1 further in the same direction the arrow was shifted away from. FACE_DEFAULT matches
	/// no branch, so its target equals pos.
	/// </summary>
	public void showIndicator(Vector3 pos, Direction dire, string name)
	{
		base.gameObject.name = name;
		base.transform.position = pos;
		Vector3 position = pos;
		Vector3 eulerAngles = base.transform.rotation.eulerAngles;
		float offset = 0.1f;
		float duration = 0.25f;
		if (dire == Direction.FACE_BOTTOM)
		{
			eulerAngles = new Vector3(0f, 0f, 0f);
			position = new Vector3(pos.x, pos.y + offset, pos.z);
		}
		else if (dire == Direction.FACE_BOTTOM_RIGHT)
		{
			eulerAngles = new Vector3(0f, 0f, 45f);
			position = new Vector3(pos.x - offset, pos.y + offset, pos.z);
		}
		else if (dire == Direction.FACE_RIGHT)
		{
			eulerAngles = new Vector3(0f, 0f, 90f);
			position = new Vector3(pos.x - offset, pos.y, pos.z);
		}
		else if (dire == Direction.FACE_TOP_RIGHT)
		{
			eulerAngles = new Vector3(0f, 0f, 135f);
			position = new Vector3(pos.x - offset, pos.y - offset, pos.z);
		}
		else if (dire == Direction.FACE_TOP)
		{
			eulerAngles = new Vector3(0f, 0f, 180f);
			position = new Vector3(pos.x, pos.y - offset, pos.z);
		}
		else if (dire == Direction.FACE_TOP_LEFT)
		{
			eulerAngles = new Vector3(0f, 0f, 225f);
			position = new Vector3(pos.x + offset, pos.y - offset, pos.z);
		}
		else if (dire == Direction.FACE_LEFT)
		{
			eulerAngles = new Vector3(0f, 0f, 270f);
			position = new Vector3(pos.x + offset, pos.y, pos.z);
		}
		else if (dire == Direction.FACE_BOTTOM_LEFT)
		{
			eulerAngles = new Vector3(0f, 0f, 315f);
			position = new Vector3(pos.x + offset, pos.y + offset, pos.z);
		}
		// Rotate is relative, so the chosen angle is added to the current rotation.
		base.transform.Rotate(eulerAngles);
		Sequence sequence = DOTween.Sequence();
		sequence.Append(base.transform.DOMove(position, duration));
		sequence.Append(base.transform.DOMove(pos, duration));
		// 10000 loops of two 0.25 s moves keep it bobbing for about 5000 s.
		sequence.Play().SetLoops(10000);
	}
}
