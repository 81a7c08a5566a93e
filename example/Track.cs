using UnityEngine;

// The track modules as prefabs, each drawn as a row of characters, two units of track a character:
// '=' rail, ' ' gap, '\' and '/' rail going one unit down or up, and on the rail: 'g' gem, 'c' cart
// pickup, 'r' rock, 'e' enemy, 'x' chest, 's' the environment switch. Every module starts and ends on
// a rail, so the rail runs on into the next module; things come from the pools named like their markers.
public static class Track
{
	const float Unit = 2f;

	// The plain modules by difficulty (easy, medium, hard): four for every environment, then two of each
	// environment's own (in World.environments order).
	static readonly string[][] shared =
	{
		new[]
		{
			"====g=g=g========  =======g=g=g==========",
			"========c===========r============g=g=====",
			"===g=g=g======r=========g=g======  ======",
			"=====g=g====  =====g=g=====r=============",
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
			new[] { "====\\\\\\\\====g=g=g===  ===////=======", "=====g=g=====r=====g=g=====  =====" },
			new[] { "=====x=====g=g===e======   ===g=g=", "===\\\\\\\\==c====r======   ===////==" },
			new[] { "==e===   ==r==\\\\\\\\\\==x===   ==/////==", "=====r===e===   ====r====   ===e===" },
		},
		new[]
		{
			new[] { "======g=g=g====  ====/////====\\\\\\\\\\===", "===g=g=g=====r========g=g=g====" },
			new[] { "===e=====g=g=g====   ====x=======", "=====c====\\\\\\\\\\====   ====r====" },
			new[] { "===x====   ==e===r===   ===e===", "==////===   ===r==e====   ==\\\\\\\\==" },
		},
	};

	public static Module GameStart()
	{
		return Module("Module_GameStart", "==========g=g=g=g==============g=g=g=g=============");
	}

	// 't': a tutorial trigger, stopping the ride before a gap until the player taps (or presses Space).
	public static Module Tutorial()
	{
		return Module("Module_Tutorial", "======g=g=g=g==t  ==g=g=g=g=====");
	}

	public static Module Transition()
	{
		return Module("Module00_End_Mines", "==========s===================");
	}

	public static Module Start(string environment)
	{
		return Module("Module_Start_" + environment, "======g=g=g=========");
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

	// The rail from character first to the next gap: a spline with a node wherever its slope changes.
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
			if (k == first || k == last || Slope(layout[k - 1]) != Slope(layout[k]))
			{
				Make.Add<SplineNode>("Node", go.transform).transform.localPosition = new Vector3(k * Unit, heights[k], 0);
			}
		}
		go.AddComponent<MeshRenderer>();
		ModuleSpline rail = go.AddComponent<ModuleSpline>();
		rail.GenerateCollider(1);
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
