// Stand-in for NGUI's UILabel (the NGUI UI library is not on these machines): a widget holding the
// text it would print; nothing is drawn.
public class UILabel : UIWidget
{
	public string text;
	public int fontSize = 16;
}
