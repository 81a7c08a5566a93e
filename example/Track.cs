using UnityEngine;

// The track modules as prefabs, each drawn as a row of characters, two units of track a character:
// '=' rail, ' ' gap, '\' and '/' rail going one unit down or up, '-' a rail that falls once ridden
// (between gaps), and on the rail: 'g' gem, 'c' cart pickup, 'r' rock, 'e' enemy, 'x' chest, 's' the
// environment switch, 'n' where taps are ignored, 'o' and 'O' the camera looking further ahead and
// back, 'l' a lamp (art from the environment). Every module starts and ends on a rail, so the rail
// runs on into the next module; things come from the pools named like their markers.
public static class Track
{
	const float Unit = 2f;

	// The plain modules by difficulty (easy, medium, hard): four for every environment, then two of each
	// environment's own (in World.environments order).
	static readonly string[][] shared =
	{
		new[]
		{
			"==c=g=g=g==e==  ---  =====g=g=g==========",
			"===l====c======e====r============g=g=====",
			"==c=g=g=g=====r=====e===g=g======  ======",
			"==c==g=g====  =====g=g==e==r=============",
		},
		new[]
		{
			"=====g=g=g====e=========   ======g=g=====",
			"======c======x=========r=====g=g=g=======",
			"====\\\\\\\\===g=g===   =====e=====////=====",
			"===x======g=g=g=====r====   ====g=g======",
		},
		new[]
		{
			"====e=====   ====r=====g=g===   =====e===",
			"===\\\\\\\\\\\\====x===   ===////==r===c===  ===",
			"==g=g===r====e====   ===x====r=====   ===",
			"=====c====e===   =====\\\\\\\\===r===///====",
		},
	};

	static readonly string[][][] own =
	{
		new[]
		{
			new[] { "==c=\\\\\\\\==e=g=g=g===  ===////=======", "==c==g=g=====r=====g=g==e==  =====" },
			new[] { "=====x=====g=g===e======   ===g=g=", "===\\\\\\\\==c====r======   ===////==" },
			new[] { "==e===   ==r==\\\\\\\\\\==x===   ==/////==", "=====r===e===   ====r====   ===e===" },
		},
		new[]
		{
			new[] { "==c===g=g=g==e==  ====/////====\\\\\\\\\\===", "==c=g=g=g=====r=====e==g=g=g====" },
			new[] { "===e=====g=g=g==  ----  ==x=======", "=====c====\\\\\\\\\\====   ====r====" },
			new[] { "===x====   ==e===r===   ===e===", "==////===   ===r==e====   ==\\\\\\\\==" },
		},
	};

	public static Module GameStart()
	{
		return Module("Module_GameStart", "nnnnnnnnnng=g=g=g=====l=====o\\\\\\\\=====O==g=g=g=g=l=x===");
	}

	// 't': a tutorial trigger, stopping the ride before a gap until the player taps (or presses Space).
	public static Module Tutorial()
	{
		return Module("Module_Tutorial", "======g=g=g=g==t  ==g=g=g=g=====");
	}

	public static Module Transition()
	{
		return Module("Module00_End_Mines", "=====l====s==========l========");
	}

	public static Module Start(string environment)
	{
		return Module("Module_Start_" + environment, "===l==g=g=g=========");
	}

	// Level 0..2: the modules every environment shares.
	public static Module[] Shared(int level)
	{
		Module[] modules = new Module[shared[level].Length];
		for (int i = 0; i < modules.Length; i++)
		{
			modules[i] = Module("Module" + (level + 1) + (i + 1) + "_Any", shared[level][i]);
		}
		return modules;
	}

	// Level 0..2 of environment e: its own modules, named after it.
	public static Module[] Own(int e, int level)
	{
		string[] layouts = own[e][level];
		Module[] modules = new Module[layouts.Length];
		for (int i = 0; i < modules.Length; i++)
		{
			int number = shared[level].Length + 1 + e * layouts.Length + i;
			modules[i] = Module("Module" + (level + 1) + number + "_" + World.environments[e], layouts[i]);
		}
		return modules;
	}

	// A module prefab: its rails (on the rail layer, with their edge colliders), the markers on them and
	// its end position.
	static Module Module(string name, string layout)
	{
		GameObject root = World.Prefab(name);
		float[] heights = new float[layout.Length + 1];
		for (int i = 0; i < layout.Length; i++)
		{
			heights[i + 1] = heights[i] + (layout[i] == '\\' ? -1 : layout[i] == '/' ? 1 : 0);
		}
		ModuleSpline rail = null;
		for (int i = 0; i < layout.Length; i++)
		{
			if (layout[i] == ' ')
			{
				rail = null;
				continue;
			}
			if (rail == null)
			{
				rail = Rail(root.transform, layout, heights, i);
			}
			Vector3 at = new Vector3((i + 0.5f) * Unit, (heights[i] + heights[i + 1]) / 2f, 0);
			switch (layout[i])
			{
				case 'g':
					Marker<PooledObjectPosition>("Gem", root.transform, at + Vector3.up);
					break;
				case 'c':
					Marker<PooledObjectPosition>("CartPickup", root.transform, at);
					break;
				case 'r':
					Marker<PooledObjectPosition>("Rock", root.transform, at);
					break;
				case 'e':
					Marker<PooledObjectPosMovingObstacle>("Enemy", root.transform, at).Set("spline", rail);
					break;
				case 'x':
					Marker<PooledObjectPosTreasureChest>("Chest", root.transform, at).Set("spline", rail);
					break;
				case 'n':
					if (i == 0 || layout[i - 1] != 'n')
					{
						int length = 1;
						while (i + length < layout.Length && layout[i + length] == 'n')
						{
							length++;
						}
						GameObject zone = Make.Add<NoInputZone>("NoInputZone", root.transform).gameObject;
						zone.transform.localPosition = new Vector3((i + length / 2f) * Unit, heights[i], 0);
						BoxCollider2D area = zone.AddComponent<BoxCollider2D>();
						area.isTrigger = true;
						area.size = new Vector2(length * Unit, 20);
					}
					break;
				case 'o':
				case 'O':
					Marker<PooledObjectPosition>(layout[i] == 'o' ? "CameraOffset" : "CameraReset", root.transform, at);
					break;
				case 'l':
					Marker<PooledArtObject>("Lamp", root.transform, at + 2 * Vector3.up);
					break;
				case 't':
					Marker<TutorialTrigger>("TutorialTrigger", root.transform, at).gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
					break;
				case 's':
					EnvironmentSwitchTrigger trigger = Marker<EnvironmentSwitchTrigger>("EnvironmentSwitch", root.transform, at);
					BoxCollider2D box = trigger.gameObject.AddComponent<BoxCollider2D>();
					box.isTrigger = true;
					box.size = new Vector2(1, 40);
					trigger.warpDelay = 1;
					trigger.totalAnimationLength = 2;
					trigger.sounds.transition = "SFX/General/Transition";
					break;
			}
		}
		Transform end = Make.Object("EndPosition", root.transform).transform;
		end.localPosition = new Vector3(layout.Length * Unit, heights[layout.Length], 0);
		root.AddComponent<Module>().Set("endPosition", end);
		Host.MakePrefab(root);
		return root.GetComponent<Module>();
	}

	// The rail from character first to the next gap: a spline with a node wherever its slope changes;
	// a falling rail has a node at every character, each inner one on a support that falls with it.
	static ModuleSpline Rail(Transform module, string layout, float[] heights, int first)
	{
		GameObject go = Make.Object("Rail", module);
		go.layer = 11;
		go.AddComponent<Spline>();
		int last = first;
		while (last < layout.Length && layout[last] != ' ')
		{
			last++;
		}
		for (int k = first; k <= last; k++)
		{
			if (k == first || k == last || Slope(layout[k - 1]) != Slope(layout[k]) || layout[first] == '-')
			{
				Make.Add<SplineNode>("Node", go.transform).transform.localPosition = new Vector3(k * Unit, heights[k], 0);
			}
		}
		go.AddComponent<MeshRenderer>();
		ModuleSpline rail = go.AddComponent<ModuleSpline>();
		rail.GenerateCollider(1);
		if (layout[first] == '-')
		{
			Transform[] supports = new Transform[last - first - 1];
			for (int k = 0; k < supports.Length; k++)
			{
				supports[k] = Make.Object("Support", go.transform).transform;
				supports[k].localPosition = new Vector3((first + k + 1) * Unit, heights[first] - 1, 0);
				supports[k].gameObject.AddComponent<SpriteRenderer>();
			}
			GameObject dust = World.Prefab("Dust");
			dust.AddComponent<ParticleSystem>();
			SplineFallScript fall = go.AddComponent<SplineFallScript>();
			fall.fallingSupports = supports;
			fall.particlePrefab = Host.MakePrefab(dust);
			fall.normalFallAcceleration = 4;
			fall.breakFallAcc = 2;
		}
		return rail;
	}

	static int Slope(char c)
	{
		return c == '\\' ? -1 : c == '/' ? 1 : 0;
	}

	static T Marker<T>(string name, Transform module, Vector3 at) where T : Component
	{
		T marker = Make.Add<T>(name, module);
		marker.transform.localPosition = at;
		return marker;
	}
}
