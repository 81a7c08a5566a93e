/*
 * Tests a set of small game components one at a time. Each test builds objects with
 * TestWorld.Inactive or new GameObject, sets their fields, activates them and advances the host's
 * frame loop with Host.Step. It then checks positions, rotations, alpha, depths, callbacks or
 * printed text. The constructor resets the shared test world, and Near compares vectors within a
 * thousandth of a unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// J27: the small components, driven through the host's frame loop.
public class SmallComponentsTests
{
	public SmallComponentsTests()
	{
		// xUnit creates a new instance for every fact, so this reset runs before each test.
		TestWorld.Reset();
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// The check is on the length of the difference, so an error of 0.0005 on one axis passes
		// while 0.002 fails.
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void RotateTurnsByRealTimeWhileTheGameIsPaused()
	{
		GameObject go = TestWorld.Inactive("Gear");
		go.transform.position = new Vector3(2, 3, 0);
		go.AddComponent<Rotate>().Set("axis", Vector3.forward).Set("speed", 90f);
		go.SetActive(true);
		// The game is paused, so the quarter turn expected after 60 steps at speed 90 can only
		// come from unscaled time; the position must stay at (2, 3, 0).
		Time.timeScale = 0f;

		Host.Step(60);

		Near(new Vector3(2, 3, 0), go.transform.position);
		Near(Quaternion.Euler(0, 0, 90) * Vector3.right, go.transform.right);
	}

	[Fact]
	public void FaceForwardHoldsTheChosenAxisOnTheNormalizedDirection()
	{
		GameObject go = TestWorld.Inactive("Arrow");
		// The direction (0, 4, 0) normalizes to (0, 1, 0), so the x axis, transform.right, is
		// expected to point straight up.
		go.AddComponent<FaceForward>().Set("dimension", FaceForward.Dimension.x).Set("direction", new Vector3(0, 4, 0)).Set("updateAfterAnimations", true);
		go.SetActive(true);

		Host.Step();
		Near(Vector3.up, go.transform.right);
		// The rotation is reset by hand, so the second check shows the facing is applied again on
		// a later frame, not only once.
		go.transform.rotation = Quaternion.identity;
		Host.Step();

		Near(Vector3.up, go.transform.right);
	}

	[Fact]
	public void ChangeParentMovesUnderItsParentOnAwake()
	{
		GameObject parent = new GameObject("Holder");
		parent.transform.position = new Vector3(10, 0, 0);
		parent.transform.localScale = new Vector3(2, 2, 2);
		GameObject go = TestWorld.Inactive("Hat");
		ChangeParent change = go.AddComponent<ChangeParent>();
		change.parent = parent.transform;
		change.localPosition = new Vector3(1, 0, 0);
		// Under the Holder at x 10 with scale 2, a local offset of 1 lands at 10 + 2 × 1 = 12. The
		// World rotation of 90 about z turns right to up, and the World scale leaves a lossy scale
		// of one.
		change.changeRotation = ChangeParent.Method.World;
		change.localRotation = new Vector3(0, 0, 90);
		change.changeScale = ChangeParent.Method.World;

		// No Step follows, so the parenting is expected to happen during activation itself.
		go.SetActive(true);

		Assert.Same(parent.transform, go.transform.parent);
		Near(new Vector3(12, 0, 0), go.transform.position);
		Near(Vector3.up, go.transform.right);
		Near(Vector3.one, go.transform.lossyScale);
	}

	[Fact]
	public void ChangeParentToChildFindsTheNodeAtStartAndTakesItsActivity()
	{
		GameObject rig = new GameObject("Rig");
		GameObject hand = TestWorld.Inactive("Hand", new GameObject("Arm").transform);
		// Hand sits two levels under Rig, beneath Arm, so the search by name has to go deeper than
		// the direct children.
		hand.transform.parent.parent = rig.transform;
		GameObject go = TestWorld.Inactive("Lamp");
		go.AddComponent<ChangeParentToChild>().Set("searchUnder", rig.transform).Set("nodeName", "Hand")
			.Set("delayTilStart", true).Set("changeActive", true).Set("localPosition", new Vector3(0, 1, 0));
		go.SetActive(true);
		// delayTilStart holds the move back, so right after activation the lamp still has no
		// parent.
		Assert.Null(go.transform.parent);

		Host.Step();

		Assert.Same(hand.transform, go.transform.parent);
		Assert.Equal(new Vector3(0, 1, 0), go.transform.localPosition);
		// Hand is never activated, so the lamp taking its activity ends up inactive.
		Assert.False(go.activeSelf);
	}

	[Fact]
	public void Set2DRenderingOrderSortsOnlyItsOwnRenderers()
	{
		GameObject go = TestWorld.Inactive("Rail");
		SpriteRenderer own = go.AddComponent<SpriteRenderer>();
		SpriteRenderer child = new GameObject("Child").AddComponent<SpriteRenderer>();
		child.transform.parent = go.transform;
		go.AddComponent<Set2DRenderingOrder>();

		go.SetActive(true);

		Assert.Equal("Tracks", own.sortingLayerName);
		// Only the renderer on the component's own object gets the Tracks layer; the child's
		// renderer keeps Default.
		Assert.Equal("Default", child.sortingLayerName);
	}

	class BackgroundReceiver : MonoBehaviour
	{
		public UnityEngine.Object loaded;

		/// <summary>
		/// Nothing in this file calls DoneLoading; the tests read loaded to see which prefab
		/// reached which sender.
		/// </summary>
		void DoneLoading(UnityEngine.Object prefab)
		{
			loaded = prefab;
		}
	}

	[Fact]
	public void ContentManagerStreamsTheBackgroundToItsSender()
	{
		GameObject background = TestWorld.Inactive("Cave");
		Host.RegisterResource("Backgrounds/Cave", background);
		BackgroundReceiver receiver = new GameObject("Environment").AddComponent<BackgroundReceiver>();
		GameObject sea = TestWorld.Inactive("Sea");
		Host.RegisterResource("Backgrounds/Sea", sea);
		BackgroundReceiver next = new GameObject("Next").AddComponent<BackgroundReceiver>();

		ContentManager.LoadBackgroundPrefab("Backgrounds/Cave", new[] { "Textures/Rock", "Textures/Sky" }, receiver.gameObject, 1f);
		Host.Step(50);
		// The cave stream started with 1f has not arrived after 50 steps; it arrives within the
		// next 15.
		Assert.Null(receiver.loaded);
		// A second stream started while the first goes on: each sender gets its own.
		ContentManager.LoadBackgroundPrefab("Backgrounds/Sea", new[] { "Textures/Sand" }, next.gameObject, 0.5f);
		Host.Step(15);

		Assert.Same(background, receiver.loaded);
		// The sea stream started with 0.5f has not arrived 15 steps after it began, but it has 35
		// steps after.
		Assert.Null(next.loaded);
		Host.Step(20);
		Assert.Same(sea, next.loaded);
	}

	[Fact]
	public void AimerLaysTheTrajectoryAndFadesItOut()
	{
		GameObject marker = TestWorld.Inactive("Dot");
		GameObject go = TestWorld.Inactive("Aim");
		Aimer aimer = go.AddComponent<Aimer>();
		aimer.aimerMarker = marker;
		aimer.aimSegments = 3;
		aimer.timeSteps = 2;
		aimer.fadeInSpeed = 15f;
		aimer.fadeOutSpeed = 10f;
		go.SetActive(true);
		Host.Step();
		GameObject[] line = (GameObject[])aimer.Get("aimLine");

		aimer.BuildAim(Vector3.zero, new Vector3(1, 2, 0), 0.1f);

		// With timeScale at 0.1 and two time steps against three segments, only the first two
		// markers are expected to show.
		Assert.Equal(new[] { true, true, false }, Array.ConvertAll(line, g => g.activeSelf));
		Near(new Vector3(0.2f, 0.37f, 0), line[0].transform.position);
		Near(new Vector3(0.4f, 0.7f, 0), line[1].transform.position);
		Host.Step();
		Assert.True(line[1].activeSelf);
		Host.Step(3);
		// After one step the second marker still shows; three steps more fade every marker out.
		Assert.Equal(new[] { false, false, false }, Array.ConvertAll(line, g => g.activeSelf));
	}

	[Fact]
	public void DelayerCallsBackAfterAFrameFramesSecondsRealSecondsAndACondition()
	{
		List<string> calls = new List<string>();
		bool ready = false;
		Time.timeScale = 0.5f;

		Delayer.DelayOneFrame(() => calls.Add("frame"));
		Delayer.DelayFrames(3, () => calls.Add("3 frames"));
		Delayer.DelaySeconds(0.5f, () => calls.Add("seconds"));
		Delayer.DelayRealSeconds(0.5f, () => calls.Add("real seconds"));
		Delayer.WaitFor(() => ready).Then(() => calls.Add("condition"));
		Host.Step();
		Assert.Equal(new[] { "frame" }, calls);
		Host.Step(2);
		Assert.Equal(new[] { "frame", "3 frames" }, calls);
		// Steps 4 to 30 of the total bring no call, so real seconds has not fired yet.
		Host.Step(27);
		Assert.Equal(2, calls.Count);
		Host.Step(2);
		// Real seconds fires between total steps 30 and 32, while 0.5 scaled seconds at timeScale
		// 0.5 has not fired.
		Assert.Equal(new[] { "frame", "3 frames", "real seconds" }, calls);
		ready = true;
		Host.Step(25);
		// The condition is met and its callback runs within 25 steps; scaled seconds still waits.
		Assert.Equal(4, calls.Count);
		Host.Step(4);

		// Scaled seconds fires between steps 57 and 61, about twice as late as the real-time call,
		// which matches timeScale 0.5.
		Assert.Equal(new[] { "frame", "3 frames", "real seconds", "condition", "seconds" }, calls);
	}

	[Fact]
	public void LoggerAndErrorPrintTheirPrefixes()
	{
		string output = Play.Printed(() =>
		{
			NestedDelayer script = new GameObject("Helper").AddComponent<NestedDelayer>();
			Logger.DisplayObj(script, "{0} carts", 7);
			Assert.True(Error.Display(true, "lost {0}", "gem"));
			// Display returns its first argument and prints only when it is true; "never" is
			// expected to produce no line.
			Assert.False(Error.Display(false, "never"));
			Error.DisplayObj(script, "bad {0}", 1);
		});

		// Each printed line gets a prefix: DisplayObj adds the script type and the object name in
		// brackets, Error adds ERROR, and DisplayObj on Error adds ERROR IN before the script.
		Assert.Equal(new[] { "NestedDelayer[Helper]: 7 carts", "Error: ERROR: lost gem", "Error: ERROR IN NestedDelayer[Helper]: bad 1" },
			output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
	}

	[Fact]
	public void UIButtonScaleWithoutHoverGrowsWhilePressedAndIgnoresHover()
	{
		new GameObject("UI Camera").AddComponent<Camera>().gameObject.AddComponent<UICamera>();
		GameObject button = new GameObject("Button");
		button.AddComponent<BoxCollider>();
		button.AddComponent<UIButtonScaleWithoutHover>();
		// One step is taken before the press, so the camera and button have had a frame to start.
		Host.Step();

		Assert.True(UICamera.Press(button, new Vector2(100, 100)));
		Host.Step(20);
		Near(new Vector3(1.05f, 1.05f, 1.05f), button.transform.localScale);
		UICamera.Release();
		Host.Step(20);
		button.SendMessage("OnHover", true);
		Host.Step(20);

		// The button shrinks back after release, and a hover sent afterwards is expected to leave
		// the scale at one.
		Near(Vector3.one, button.transform.localScale);
	}

	[Fact]
	public void ScrollingWindowFadesEachSpriteOutInTurnThenStartsOver()
	{
		GameObject window = TestWorld.Inactive("Window");
		UISprite[] sprites = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			sprites[i] = TestWorld.Inactive("Slide" + i, window.transform).AddComponent<UISprite>();
			sprites[i].gameObject.SetActive(true);
		}
		UILabel caption = TestWorld.Inactive("Caption", sprites[1].transform).AddComponent<UILabel>();
		caption.gameObject.SetActive(true);
		window.AddComponent<ScrollingWindow>().Set("sprites", sprites).Set("waitTime", 1f);
		window.SetActive(true);

		// Sprites take depths 0, -2 and -4 by order. The caption under the second sprite sits one
		// above it, at -1.
		Assert.Equal(new[] { 0, -2, -4, -1 }, new[] { sprites[0].depth, sprites[1].depth, sprites[2].depth, caption.depth });
		Host.Step(100);
		Assert.Equal(new[] { 0f, 1f, 1f }, new[] { sprites[0].alpha, sprites[1].alpha, sprites[2].alpha });
		// Hidden and shown again mid-cycle, it starts over from the first slide.
		window.SetActive(false);
		window.SetActive(true);
		// Deactivating and reactivating restores every alpha to 1, so the cycle restarts from the
		// first slide.
		Assert.Equal(new[] { 1f, 1f, 1f }, new[] { sprites[0].alpha, sprites[1].alpha, sprites[2].alpha });
		Host.Step(100);
		Assert.Equal(new[] { 0f, 1f, 1f }, new[] { sprites[0].alpha, sprites[1].alpha, sprites[2].alpha });
		Host.Step(90);
		Assert.Equal(new[] { 0f, 0f, 1f }, new[] { sprites[0].alpha, sprites[1].alpha, sprites[2].alpha });
		Host.Step(90);
		// The last slide never shows 0; after the second fades, all return to 1 and the cycle
		// starts over.
		Assert.Equal(new[] { 1f, 1f, 1f }, new[] { sprites[0].alpha, sprites[1].alpha, sprites[2].alpha });
	}

	[Fact]
	public void TransitionTweenPlaysAllItsTweensOnRealTime()
	{
		GameObject panel = TestWorld.Inactive("Panel");
		UIWidget widget = panel.AddComponent<UIWidget>();
		TweenPosition move = panel.AddComponent<TweenPosition>();
		move.to = new Vector3(0, 100, 0);
		TweenAlpha fade = panel.AddComponent<TweenAlpha>();
		fade.from = 0f;
		move.enabled = fade.enabled = false;
		TransitionTween transition = panel.AddComponent<TransitionTween>();
		panel.SetActive(true);
		Time.timeScale = 0f;

		transition.Tween(true, 0.5f);
		// The timeScale is 0, so the 31 steps cover a 0.5 duration only on real time; the finished
		// tween is expected to disable itself.
		Host.Step(31);
		Near(new Vector3(0, 100, 0), panel.transform.localPosition);
		Assert.Equal(1f, widget.alpha);
		Assert.False(move.enabled);
		transition.Tween(false);
		Host.Step(15);
		// Tween(false) with no duration reaches half of 100 in 15 steps, running backward toward
		// the start.
		Near(new Vector3(0, 50, 0), panel.transform.localPosition);
		transition.Tween(false, 0);

		Near(Vector3.zero, panel.transform.localPosition);
		// A duration of 0 lands at once on the start values: position zero and fade.from, 0.
		Assert.Equal(0f, widget.alpha);
	}

	[Fact]
	public void DynamicallyLoadedUISpriteDropsItsAtlasWhileDisabledAndLoadsItBack()
	{
		Play.Reset();
		Play.Load(1);
		GameObject atlas = TestWorld.Inactive("MenuAtlas");
		atlas.AddComponent<UIAtlas>();
		// The atlas is registered under the same name as its object, so the sprite can load it
		// back by that name.
		Host.RegisterResource("MenuAtlas", atlas);
		GameObject go = TestWorld.Inactive("Logo");
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.atlas = atlas.GetComponent<UIAtlas>();
		go.AddComponent<DynamicallyLoadedUISprite>();
		go.SetActive(true);

		go.SetActive(false);
		// Disabling the object clears the sprite's atlas reference.
		Assert.Null(sprite.atlas);
		go.SetActive(true);

		Assert.Same(atlas.GetComponent<UIAtlas>(), sprite.atlas);
	}
}
