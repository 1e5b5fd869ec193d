/*
 * Base for tools that work by being held over a target. Once the tool is dragged over an enabled
 * collider, it counts time in Update, calls oneTimeDone every stayTime seconds, and calls toolDone
 * after stayCount such intervals. Hovering out or ending the drag resets progress and stops the
 * looping in-place sound, so a finished tool can be applied again.
 */
using UnityEngine;

/// <summary>
/// 停留工具基类
/// </summary>
public class StayTool : CollisionTriggerTool
{
		public int stayCount = 1;//点击次数
		public float stayTime = 1f;//每次点击所需时间（点击状态持续时间）
		public string toolInSoundPath = string.Empty;
		public bool toolInSoundLoop = true;
		public string toolDoneSoundPath = string.Empty;

		private bool m_isToolInPlace = false;//工具是否在发生处理的位置
		private bool m_isToolDone = false;//工具处理是否完成
		private int m_stayCount = 0;
		private float m_stayTime = 0f;
		private Collider2D m_currentCollider;//当前碰撞体
		private string m_toolInSoundId = string.Empty;

		public bool isToolInPlace {
				get {
						return m_isToolInPlace;
				}
		}

		public Collider2D currentCollider {
				get{ return m_currentCollider;}
				set{ m_currentCollider = value;}
		}

		protected virtual void Update ()
		{		
				// With stayTime 1 and stayCount 3, oneTimeDone runs at 1, 2 and 3 seconds and
				// toolDone follows the third call; m_isToolDone then stops counting until
				// resetTool. The timer resets to zero rather than subtracting, so any overshoot
				// within a frame is dropped.
				if (!m_isToolDone && m_isToolInPlace) {    
						m_stayTime += Time.deltaTime;
						if (m_stayTime >= stayTime) {
								m_stayTime = 0f;
								m_stayCount++;

								// 每次点击处理
								oneTimeDone ();

								if (m_stayCount == stayCount) {// 点击次数满足
										toolDone ();
								}
						}
				}
		}

		protected override void Start() {
				base.Start ();
				resetTool ();
		}

		protected override void OnToolHover (Collider2D[] hoverObjs){
				// Only the first enabled collider is considered, and with the base canToolInPlace
				// it is taken only when the tool is not already in place, so the current collider
				// does not switch mid-stay.
				foreach (Collider2D col in hoverObjs) {
						if (col.enabled) {//碰撞体是激活状态
								if (canToolInPlace()) {
										m_currentCollider = col;
										toolInPlace (col.transform.position);
								}		
								break;
						}
				}
		}

		protected override void OnToolHoverOut() {
				toolLeavePlace ();
		}

		protected override void OnDragToolEnd (UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
		{
				base.OnDragToolEnd (drag, eventData);
				toolLeavePlace ();
		}

		/// <summary>
		/// 工具是否能在指定位置开始发生作用
		/// </summary>
		/// <returns><c>true</c> if this instance can tool in place; otherwise, <c>false</c>.</returns>
		protected virtual bool canToolInPlace ()
		{
				if (!m_isToolInPlace) {
						return true;
				}
				return false;
		}

		/// <summary>
		/// 工具在指定位置开始发生作用
		/// </summary>
		protected virtual void toolInPlace(Vector3 colliderPos) {
				m_isToolInPlace = true;
				// The id check keeps repeated hovers from starting a second copy of the loop
				// sound.
				if (m_toolInSoundId.Equals (string.Empty) && !toolInSoundPath.Equals(string.Empty)) {
						m_toolInSoundId = AudioManager.Instance.PlayMusic (toolInSoundPath, 1.0f, toolInSoundLoop, false);
				}
		}

		/// <summary>
		/// 工具从指定位置离开，停止发生作用
		/// </summary>
		protected virtual void toolLeavePlace() {
				// Also clears the done flag through resetTool, which lets the tool run again.
				m_isToolInPlace = false;
				resetTool ();
				m_currentCollider = null;

				if (!m_toolInSoundId.Equals (string.Empty)) {
						AudioManager.Instance.StopMusicByGUID (m_toolInSoundId);
						m_toolInSoundId = string.Empty;
				}
		}

		/// <summary>
		/// 每次点击操作的对象
		/// </summary>
		protected virtual void oneTimeDone()
		{

		}

		/// <summary>
		/// 工具操作完成
		/// </summary>
		protected virtual void toolDone() {
				m_isToolDone = true;
				AudioManager.Instance.PlaySoundEffect (toolDoneSoundPath, 0f, 1f);
		}

		protected void resetTool() {
				m_isToolDone = false;
				m_stayTime = 0f;
				m_stayCount = 0;
		}

}
