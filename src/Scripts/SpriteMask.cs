/*
 * In every LateUpdate, writes a world-space clip rectangle (xMin, yMin, xMax, yMax) into _ClipRect
 * of each mask material. The rectangle is built from maskSize, this object's position and its
 * lossyScale.
 */
using UnityEngine;

/// <summary>
/// 矩形遮罩：把本物体上的矩形（本地坐标，不随旋转）换成世界坐标，写入材质的裁剪区域
/// </summary>
public class SpriteMask : MonoBehaviour {
	public Rect maskSize;
	public Material[] maskMaterials;

	void LateUpdate () {
		if (maskMaterials == null)
			return;
		Vector3 pos = transform.position;
		Vector3 scale = transform.lossyScale;
		// For example, at x 1 with scale 2 and maskSize x from -0.5 to 0.5, the clip runs from x 0
		// to x 2. Rotation is ignored.
		Vector4 clip = new Vector4(pos.x + maskSize.xMin * scale.x, pos.y + maskSize.yMin * scale.y,
			pos.x + maskSize.xMax * scale.x, pos.y + maskSize.yMax * scale.y);
		foreach (Material mat in maskMaterials) {
			if (mat != null)
				mat.SetVector("_ClipRect", clip);
		}
	}
}
