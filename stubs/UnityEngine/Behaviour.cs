// Stand-in for UnityEngine.Behaviour (the Unity engine is not on these machines): a component that can
// be enabled and disabled; scripts get OnEnable/OnDisable when that changes while their object is active.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
				{
					return;
				}
				enabledField = value;
				if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy && !destroyed)
				{
					Messages.Call(mb, value ? Messages.OnEnable : Messages.OnDisable);
				}
			}
		}
	}
}
