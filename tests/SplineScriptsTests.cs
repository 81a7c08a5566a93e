/*
 * Tests for the spline components, each run frame by frame through Host.Step on splines that
 * MakeSpline builds from a few node positions. xUnit makes a new instance for every test, so the
 * constructor resets the world before each one. Rider and the inline setups build their component
 * on an inactive object, fill in its fields, then activate it, so the component wakes with its
 * spline or targets already set. Results are checked against geometry worked out by hand, through
 * Near's distance tolerance.
 */
using System;
using UnityEngine;
using Xunit;

// J25: the spline package's scripts, driven through the host's frame loop on splines built from a few nodes.
public class SplineScriptsTests
{
	public SplineScriptsTests()
	{
		TestWorld.Reset();
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
	{
		// The tolerance bounds the Euclidean distance over all three axes, not each axis
		// separately.
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);
	}

	static Spline MakeSpline(params Vector3[] points)
	{
		Spline spline = new GameObject("Spline").AddComponent<Spline>();
		foreach (Vector3 p in points)
		{
			// Nodes are added and placed in argument order, so the first point given is where the
			// spline begins.
			spline.AddSplineNode().transform.position = p;
		}
		return spline;
	}

	static T Rider<T>(Spline spline) where T : MonoBehaviour
	{
		GameObject go = TestWorld.Inactive("Rider");
		T rider = go.AddComponent<T>();
		rider.Set("spline", spline);
		// Activation comes last so the component finds its spline when it wakes.
		go.SetActive(true);
		return rider;
	}

	[Fact]
	public void SplineAnimatorMovesEvenlyAlongTheLengthAndLoops()
	{
		// Nodes unevenly spaced on a line: the parameter still runs evenly along its 10 units, wherever
		// the spline is moved.
		Spline spline = MakeSpline(Vector3.zero, new Vector3(2, 0, 0), new Vector3(10, 0, 0));
		SplineAnimator animator = Rider<SplineAnimator>(spline);
		animator.wrapMode = WrapMode.Loop;
		animator.speed = 0.5f;

		Host.Step(42);
		// On the straight 10-unit line, x should be 10 times passedTime however the nodes are
		// spaced: a passedTime of 0.35 must give x 3.5, not a point pulled towards the node at 2.
		Near(new Vector3(10 * animator.passedTime, 0, 0), animator.transform.position, 0.01f);
		Near(Vector3.right, animator.transform.forward);
		spline.transform.position = new Vector3(0, 5, 0);
		Host.Step(108);

		// The expected x subtracts 1, so passedTime has gone one lap past the end while Loop puts
		// the rider back at the start; y of 5 checks the rider follows the moved spline.
		Near(new Vector3(10 * (animator.passedTime - 1), 5, 0), animator.transform.position, 0.01f);
	}

	[Fact]
	public void SplineAnimatorClosestPointKeepsToThePointNearestItsTarget()
	{
		Spline spline = MakeSpline(Vector3.zero, new Vector3(4, 3, 0), new Vector3(8, -1, 0), new Vector3(12, 2, 0));
		Transform target = new GameObject("Target").transform;
		SplineAnimatorClosestPoint follower = Rider<SplineAnimatorClosestPoint>(spline);
		follower.target = target;

		foreach (Vector3 place in new[] { new Vector3(3, 6, 1), new Vector3(9, -4, 0) })
		{
			target.position = place;
			Host.Step();
			float nearest = float.MaxValue;
			// Samples 2001 evenly spaced parameters for the nearest distance; the follower must be
			// no farther than the best sample.
			for (int i = 0; i <= 2000; i++)
			{
				nearest = Mathf.Min(nearest, Vector3.Distance(place, spline.GetPositionOnSpline(i / 2000f)));
			}
			Vector3 p = follower.transform.position;
			Assert.True(Vector3.Distance(place, p) <= nearest + 1e-4f);
			// A dot product near zero means the line to the target is square to the rider's
			// forward, as at a closest point where forward follows the curve.
			Assert.True(Mathf.Abs(Vector3.Dot((place - p).normalized, follower.transform.forward)) < 1e-3f);
		}
	}

	// Two riders sharing one material each show their own colour; the material asset keeps its own.
	[Fact]
	public void SplineAnimatorCustomValueBlendsItsColourFromTheNodesValues()
	{
		Spline spline = MakeSpline(Vector3.zero, new Vector3(10, 0, 0));
		spline.SplineNodes[1].customValue = 1;
		Material shared = new Material((Shader)null);
		GameObject[] riders = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			riders[i] = TestWorld.Inactive("Rider" + i);
			SplineAnimatorCustomValue rider = riders[i].AddComponent<SplineAnimatorCustomValue>();
			rider.spline = spline;
			rider.offSet = i * 0.5f;
			// Both riders get the same material, so each showing its own colour depends on each
			// renderer working on its own copy.
			riders[i].GetComponent<MeshRenderer>().material = shared;
			riders[i].SetActive(true);
		}

		Host.Step(15);
		Assert.Equal(2.5f, riders[0].transform.position.x, 2);
		foreach (GameObject go in riders)
		{
			Color c = go.GetComponent<Renderer>().material.color;
			// Blue is the parameter and red its complement: at x 2.5, blue is 0.25 and red 0.75.
			Assert.Equal(go.transform.position.x / 10, c.b, 4);
			Assert.Equal(1 - c.b, c.r, 4);
		}
		// Reading renderer.material copies the material for that renderer, so the shared one keeps
		// its colour.
		Assert.Equal(Color.white, shared.color);
		Host.Step(60);

		// After 75 frames rider 0 has reached the end node, whose custom value of 1 gives pure
		// blue.
		Assert.Equal(Color.blue, riders[0].GetComponent<Renderer>().material.color);
	}

	[Fact]
	public void SplineGravitySimulatorPullsItsBodyTowardsTheSpline()
	{
		Spline spline = MakeSpline(Vector3.zero, new Vector3(5, 0, 0), new Vector3(10, 0, 0));
		GameObject go = TestWorld.Inactive("Body");
		go.transform.position = new Vector3(5, -2, 0);
		Rigidbody body = go.AddComponent<Rigidbody>();
		go.AddComponent<SplineGravitySimulator>().spline = spline;
		go.SetActive(true);

		Host.Step(30);

		Assert.False(body.useGravity);
		// With gravity off, the body rises towards the line at y 0 instead of falling, and x stays
		// 5 because the nearest spline point lies straight above it.
		Assert.True(body.velocity.y > 1f && body.position.y > -1.9f);
		Assert.Equal(5f, body.position.x, 3);
	}

	[Fact]
	public void VectorArrayInterpolationMovesItsObjectThroughThePoints()
	{
		GameObject go = TestWorld.Inactive("Interpolation");
		VectorArrayInterpolation interpolation = go.AddComponent<VectorArrayInterpolation>();
		interpolation.vectorData = new[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0), new Vector3(4, 0, 0) };
		interpolation.animatedObject = new GameObject("Animated").transform;
		go.SetActive(true);

		Host.Step(84);

		// Five points one unit apart span 4 units, so a PingPong of 0.7 is expected at x 2.8.
		Near(new Vector3(4 * Mathf.PingPong(Time.realtimeSinceStartup, 1), 0, 0), interpolation.animatedObject.position);
	}

	[Fact]
	public void NodeCreatorAddsANodeWhereItIsAndRemovesTheFirst()
	{
		Spline spline = MakeSpline(Vector3.zero, new Vector3(4, 0, 0));
		GameObject go = TestWorld.Inactive("Creator");
		go.transform.position = new Vector3(4, 0, 0);
		NodeCreator creator = go.AddComponent<NodeCreator>();
		creator.spline = spline;
		creator.splineMesh = spline.gameObject.AddComponent<SplineMesh>();
		creator.splineMesh.segmentCount = 6;
		go.SetActive(true);

		Host.SetKey(KeyCode.D, true);
		Host.Step(60);
		Host.SetKey(KeyCode.D, false);
		Host.SetKey(KeyCode.Space, true);
		Host.Step();
		Host.SetKey(KeyCode.Space, false);
		Assert.Equal(3, spline.SplineNodes.Length);
		// The segment count is expected to grow by 3 with the third node, from 6 to 9, and to drop
		// back by 3 when one is removed.
		Assert.Equal(9, creator.splineMesh.segmentCount);
		Near(new Vector3(8, 0, 0), spline.GetPositionOnSpline(1));
		Host.SetKey(KeyCode.X, true);
		Host.Step();

		Assert.Equal(2, spline.SplineNodes.Length);
		Assert.Equal(6, creator.splineMesh.segmentCount);
		Near(new Vector3(4, 0, 0), spline.GetPositionOnSpline(0));
		Assert.Equal(4f, spline.Length, 3);
	}

	[Fact]
	public void BranchingSplineDemoTakesABranchAndComesBack()
	{
		Spline trunk = MakeSpline(Vector3.zero, new Vector3(10, 0, 0));
		Spline up = MakeSpline(new Vector3(10, 0, 0), new Vector3(20, 5, 0));
		Spline down = MakeSpline(new Vector3(10, 0, 0), new Vector3(20, -5, 0));
		BranchingSpline branching = new GameObject("Branching").AddComponent<BranchingSpline>();
		branching.splines = new[] { trunk, up, down };
		GameObject go = TestWorld.Inactive("Rider");
		BranchingSplineDemo demo = go.AddComponent<BranchingSplineDemo>();
		demo.bSpline = branching;
		go.SetActive(true);

		Host.SetKey(KeyCode.UpArrow, true);
		Host.Step(90);
		Host.SetKey(KeyCode.UpArrow, false);
		Vector3 p = go.transform.position;
		Assert.True(demo.bParam.spline == up || demo.bParam.spline == down);
		// Each branch is 5√5 long; this point lies 5 units along it, at (10 + 10/√5, ±5/√5), and
		// Sign(p.y) accepts either branch.
		Near(new Vector3(10 + 10 / Mathf.Sqrt(5), Mathf.Sign(p.y) * 5 / Mathf.Sqrt(5), 0), p, 0.01f);
		Host.SetKey(KeyCode.DownArrow, true);
		Host.Step(90);

		Assert.True(demo.bParam.spline == trunk);
		Near(Vector3.zero, go.transform.position, 0.01f);
	}

	[Fact]
	public void AlterSineAndTwistMeshModifiersChangeTheirModifiersOverTime()
	{
		GameObject go = TestWorld.Inactive("Mesh");
		SplineSineScaleModifier sine = go.AddComponent<SplineSineScaleModifier>();
		SplineTwistModifier twist = go.AddComponent<SplineTwistModifier>();
		go.AddComponent<AlterSineMeshModifier>().meshModifier = sine;
		go.AddComponent<AlterTwistMeshModifier>().meshModifier = twist;
		go.SetActive(true);

		Host.Step(30);

		Assert.Equal(1f, sine.offset, 3);
		float wave = Mathf.Sin(Time.time) * 0.75f;
		// Recomputed from the current Time.time: if its sine is 0.4, the wave is 0.3 and the
		// multiplier 0.59.
		Assert.Equal(wave * wave + 0.5f, sine.sinMultiplicator, 5);
		Assert.Equal(0.05f, twist.twistOffset, 4);
	}

	[Fact]
	public void CarAnimatorDrivesShiftedByTheCustomValue()
	{
		Spline spline = MakeSpline(Vector3.zero, new Vector3(10, 0, 0), new Vector3(20, 0, 0));
		foreach (SplineNode node in spline.SplineNodes)
		{
			node.customValue = 4;
		}
		CarAnimator car = Rider<CarAnimator>(spline);
		car.speed = 0.5f;

		Host.Step(30);

		// A custom value of 4 on every node is expected to show as a z offset of 2, while x
		// follows the 20-unit line as 20 times passedTime.
		Near(new Vector3(20 * car.passedTime, 0, 2), car.transform.position, 0.01f);
		Near(Vector3.right, car.transform.forward);
	}
}
