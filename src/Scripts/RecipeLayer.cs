/*
 * Loads the recipe picture for a package, where index 0 gives m_pathPre + "1.png".
 */
using UnityEngine;

/// <summary>
/// 食谱卡片：显示所选食物的食谱
/// </summary>
public class RecipeLayer : MonoBehaviour {
	public GameObject m_recipe;		//食谱图片
	public string m_pathPre = string.Empty;	//食谱图片路径前缀

	public void UpdateRecipe(int packageIndex){
		m_recipe.GetComponent<DynamicAsset>().url = m_pathPre + (packageIndex + 1) + ".png";
	}
}
