// Stand-in for Fabric.EventAction (the Fabric audio library is not on these machines): what a posted
// event asks the audio device to do.
namespace Fabric
{
	public enum EventAction
	{
		PlaySound,
		StopSound,
		PauseSound,
		UnpauseSound,
		SetSwitch
	}
}
