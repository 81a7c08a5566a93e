// Stand-in for NGUI's UISprite (the NGUI UI library is not on these machines): a widget naming the
// sprite it would show and the atlas it takes it from; nothing is drawn.
public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}
