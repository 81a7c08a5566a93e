using System;
using System.Collections.Generic;
using Fabric;
using UnityEngine;

// The start: plays the engine's part as the device would. It registers the splash scene (0) and the
// game scene (1), loads the splash, and runs the typed commands of standard input, one a line (see
// the README), stepping frames of 1/60 s. It ends at the end of input or when the game quits.
public static class Program
{
	static readonly Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
	static int distance;

	public static void Main()
	{
		Host.Reset();
		Register();
		Host.LoadScene(0);
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Command(line);
		}
	}

	// Both scenes and what they load; the shown distance follows the game's distance updates.
	public static void Register()
	{
		Host.RegisterScene(0, "Splash", Splash.Build);
		GameScene.Register();
		GameManager.onDistanceUpdate -= ShowDistance;
		GameManager.onDistanceUpdate += ShowDistance;
	}

	static void ShowDistance(int d)
	{
		distance = d;
	}

	public static void Command(string line)
	{
		string[] words = line.Trim().Split(' ');
		string name = string.Join(" ", words, 1, words.Length - 1);
		switch (words[0])
		{
			case "frames":
				for (int i = int.Parse(name); i > 0 && !Host.QuitRequested; i--)
				{
					Host.Step();
				}
				break;
			case "press":
				Press(name, Vector2.zero);
				break;
			case "drag":
				Press(string.Join(" ", words, 1, words.Length - 3), new Vector2(float.Parse(words[words.Length - 2]), float.Parse(words[words.Length - 1])));
				break;
			case "tap":
				UICamera.Press(null, Side(name));
				Host.Step();
				UICamera.Release();
				Host.Step();
				break;
			case "key":
				Host.SetKey(Key(name), true);
				Host.Step();
				Host.SetKey(Key(name), false);
				Host.Step();
				break;
			case "hold":
			case "release":
				if (name == "left" || name == "right")
				{
					if (words[0] == "hold")
					{
						UICamera.Press(null, Side(name));
					}
					else
					{
						UICamera.Release();
					}
				}
				else
				{
					Host.SetKey(Key(name), words[0] == "hold");
				}
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	// A press and release on the active object of that name, dragged by drag in between if not zero.
	static void Press(string name, Vector2 drag)
	{
		GameObject target = GameObject.Find(name);
		if (target == null || target.GetComponent<Collider>() == null || !target.GetComponent<Collider>().enabled)
		{
			Console.WriteLine(target == null ? "no active object " + name : name + " takes no presses now");
			return;
		}
		UICamera.Press(target, center);
		Host.Step();
		if (drag != Vector2.zero)
		{
			UICamera.Drag(drag);
			Host.Step();
		}
		UICamera.Release();
		Host.Step();
	}

	static Vector2 Side(string side)
	{
		return new Vector2(side == "left" ? Screen.width / 4 : Screen.width * 3 / 4, Screen.height / 2);
	}

	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	// What the screen shows: the open panels, every visible label and bar, the game's state and the dwarf
	// riding (in which environment, on which module, how fast, how high); then what is heard.
	static void Show()
	{
		Console.WriteLine("-- " + Time.time.ToString("0.00") + " s");
		GUIManager gui = GUIManager.instance;
		if (gui != null)
		{
			List<string> open = new List<string>();
			foreach (Transform panel in gui.transform.GetChild(0))
			{
				if (panel.gameObject.activeSelf && panel.GetComponent<UIPanel>() != null)
				{
					open.Add(panel.name);
				}
			}
			Console.WriteLine("panels: " + string.Join(", ", open));
		}
		foreach (UIWidget widget in UnityEngine.Object.FindObjectsOfType<UIWidget>())
		{
			UILabel label = widget as UILabel;
			if (label != null && label.gameObject.activeInHierarchy && label.enabled && !string.IsNullOrEmpty(label.text) && Visible(label.transform))
			{
				Console.WriteLine("  " + (label.name.StartsWith("Label") ? label.transform.parent.name : label.name) + ": " + label.text.Replace("\n", " "));
			}
			// A sprite of the GUI that names its picture: "name [picture]".
			UISprite sprite = widget as UISprite;
			if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName) && gui != null && sprite.transform.root == gui.transform && Visible(sprite.transform))
			{
				Console.WriteLine("  " + sprite.name + " [" + sprite.spriteName + "]");
			}
		}
		foreach (UISlider slider in UnityEngine.Object.FindObjectsOfType<UISlider>())
		{
			if (slider.gameObject.activeInHierarchy && Visible(slider.transform))
			{
				Console.WriteLine("  " + slider.name + ": " + Mathf.RoundToInt(slider.value * 100) + "%");
			}
		}
		if (gui != null)
		{
			Console.WriteLine("state " + GameManager.instance.CurrentState + ", score " + GameManager.instance.GetScore() + ", distance " + distance + ", gems " + SaveManager.instance.Gems);
			if (PlayerController.Instance.IsPlaying())
			{
				PlayerController player = PlayerController.Instance;
				Console.WriteLine("riding " + player.ActiveCart.niceName + " in " + AssetManager.instance.CurrentEnvironment.name + ", module " + player.GetCurrentModule().name + ", speed " + player.GetVelocity().x.ToString("0.0") + ", height " + player.transform.position.y.ToString("0.0"));
			}
		}
		Sound();
	}

	// What the audio device plays (sound effects left out) and holds paused, the muted groups, and the
	// audio sources (whether they play, their volume if not full).
	static void Sound()
	{
		List<string> playing = new List<string>();
		List<string> paused = new List<string>();
		for (int i = 0; FabricManager.Instance != null && i < EventManager.Instance.Posted.Count; i++)
		{
			string sound = EventManager.Instance.Posted[i];
			List<string> list = EventManager.Instance.IsPaused(sound) ? paused : playing;
			if (!sound.StartsWith("SFX/") && (EventManager.Instance.IsPlaying(sound) || EventManager.Instance.IsPaused(sound)) && !list.Contains(sound))
			{
				list.Add(sound);
			}
		}
		List<string> muted = new List<string>();
		foreach (GroupComponent group in UnityEngine.Object.FindObjectsOfType<GroupComponent>())
		{
			if (group.Mute)
			{
				muted.Add(group.name);
			}
		}
		List<string> sources = new List<string>();
		foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
		{
			sources.Add(source.name + (source.isPlaying ? " playing" : "") + (source.volume != 1 ? " at " + source.volume : ""));
		}
		Console.WriteLine("sound: " + string.Join(", ", playing) + "; paused: " + string.Join(", ", paused) + "; muted: " + string.Join(", ", muted) + "; sources: " + string.Join(", ", sources));
	}

	// Whether a widget is drawn: its alpha times that of every widget and panel above it is above 0,
	// and it lies within the clip region (centre x, y, width, height) of every clipping panel above it.
	static bool Visible(Transform widget)
	{
		float alpha = 1;
		for (Transform t = widget; t != null; t = t.parent)
		{
			UIWidget w = t.GetComponent<UIWidget>();
			UIPanel panel = t.GetComponent<UIPanel>();
			alpha *= w != null ? w.alpha : 1;
			if (panel != null)
			{
				Vector4 clip = panel.baseClipRegion;
				Vector3 p = t.InverseTransformPoint(widget.position);
				alpha *= panel.alpha;
				if (clip.z > 0 && (Mathf.Abs(p.x - clip.x) > clip.z / 2 || Mathf.Abs(p.y - clip.y) > clip.w / 2))
				{
					return false;
				}
			}
		}
		return alpha > 0;
	}
}
