/// <summary>
/// Five texture roles, numbered in order from Diffuse (0) to HeightMap (4).
/// </summary>
public enum TextureType
{
	Diffuse = 0,
	NormalMap = 1,
	DetailMap = 2,
	Illumination = 3,
	HeightMap = 4,
}
