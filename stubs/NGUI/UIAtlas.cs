// Stand-in for NGUI's UIAtlas (the NGUI UI library is not on these machines): the sprite sheet a
// UISprite draws from, known by its object's name; it holds no texture.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
