// Stand-in for Fabric.GroupComponent (the Fabric audio library is not on these machines): a node of the
// audio hierarchy under the FabricManager that groups the components below it. Mute is kept for a
// test to read; no sound is made either way.
using UnityEngine;

namespace Fabric
{
	public class GroupComponent : MonoBehaviour
	{
		public bool Mute { get; set; }
	}
}
