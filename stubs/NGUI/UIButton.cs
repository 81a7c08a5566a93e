// Stand-in for NGUI's UIButton (the NGUI UI library is not on these machines): a button is enabled
// while its collider is, so a disabled button takes no presses (UICamera passes them through).
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled
	{
		get { return enabled && GetComponent<Collider>().enabled; }
		set { GetComponent<Collider>().enabled = value; }
	}
}
