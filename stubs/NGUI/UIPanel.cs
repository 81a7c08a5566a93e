// Stand-in for NGUI's UIPanel (the NGUI UI library is not on these machines): the group of widgets
// under it, with the alpha that fades them all and the clip rectangle (centre x, y, width, height).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 baseClipRegion;
}
