/*
 * Once the base class has built the items, this gives each CandyBottle its index and the same
 * image path the base uses. For item i, that path is m_pathPre + (beginIndex + i) + m_pathSuf +
 * ".png".
 */
using UnityEngine;

/// <summary>
/// 糖果瓶拖动栏：item是CandyBottle，瓶里显示该口味的糖果
/// </summary>
public class CandyBottleScrollViewController : DragItemScrollViewController {

	public override void LoadItem(){
		base.LoadItem();

		DecorationUtil deco = DecorationConfig.Instance.Decorations[m_decType];
		for(int i = 0; i < m_itemsList.Count; i++)
		{
			CandyBottle bottle = m_itemsList[i].GetComponent<CandyBottle>();
			if(bottle != null)
			{
				bottle.UpdateFlavor(i, m_pathPre + (deco.beginIndex+i) + m_pathSuf + ".png");
			}
		}
	}
}
