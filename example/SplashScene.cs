using UnityEngine;

// The splash scene (build index 0) as Unity's scene file holds it: "SplashAudio" with the music it
// carries into the game scene, and the SplashScene script with its load bar "Juice", the tip label,
// the expansion-file label and the tips it shows.
public static class Splash
{
	public static void Build()
	{
		Make.Add<AudioSource>("SplashAudio", null);
		SplashScene splash = Make.Add<SplashScene>("Splash", null);
		splash.juice = Make.Add<UISprite>("Juice", splash.transform).transform;
		splash.label = Make.Add<UILabel>("Tip", splash.transform);
		splash.obbLabel = Make.Add<UILabel>("ObbLabel", splash.transform);
		splash.messages = new string[]
		{
			"Tap the right side of the screen to jump.",
			"Spend your gems on gadgets in the lab.",
			"When the special meter is full, let your dwarf loose!"
		};
	}
}
