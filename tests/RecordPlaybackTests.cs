using UnityEngine;
using Xunit;

// J26: TransformPlayback follows the path TransformRecord keeps, at its distance behind.
public class RecordPlaybackTests
{
	// Moves on a line by uneven steps (one, two, three lengths in turn), as a recorder's steps are.
	class Mover : MonoBehaviour
	{
		int moves;

		void FixedUpdate()
		{
			transform.position += new Vector3(0.1f, 0.05f, 0f) * (1 + moves++ % 3);
		}
	}

	[Fact]
	public void PlaybackStaysTheConfiguredDistanceBehindAcrossTheBufferWrap()
	{
		TestWorld.Reset();
		GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
		manager.SetState(GameManager.GameState.Ingame);
		GameObject cart = TestWorld.Inactive("Cart");
		cart.AddComponent<Mover>();
		TransformRecord record = cart.AddComponent<TransformRecord>().Set("frameBuffer", 30);
		cart.SetActive(true);
		GameObject follower = TestWorld.Inactive("Follower");
		follower.AddComponent<TransformPlayback>().Set("target", record).Set("distanceOffset", 1.5f);
		follower.SetActive(true);
		Vector3 behind = new Vector3(0.1f, 0.05f, 0f).normalized * 1.5f;

		for (int frame = 0; frame < 120; frame++)
		{
			Host.Step();
			if (cart.transform.position.x > 2f)
			{
				Assert.True((cart.transform.position - behind - follower.transform.position).magnitude < 1e-3f, "frame " + frame + ": " + follower.transform.position + " behind " + cart.transform.position);
			}
		}
		manager.SetState(GameManager.GameState.Menu);
		Vector3 stopped = follower.transform.position;
		Host.Step(10);

		Assert.Equal(stopped, follower.transform.position);
	}
}
