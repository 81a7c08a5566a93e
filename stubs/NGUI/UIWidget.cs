// Stand-in for NGUI's UIWidget (the NGUI UI library is not on these machines): a rectangle of the
// UI with colour, alpha, draw depth and a size; nothing is drawn. The rectangle is centred on the
// object's local position.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>
	/// Places the widget so its lower-left corner is at (x, y) in its parent's space, with the given size.
	/// </summary>
	public void SetRect(float x, float y, float width, float height)
	{
		mWidth = Mathf.RoundToInt(width);
		mHeight = Mathf.RoundToInt(height);
		transform.localPosition = new Vector3(x + width * 0.5f, y + height * 0.5f, transform.localPosition.z);
	}
}
