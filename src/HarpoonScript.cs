/// <summary>
/// The harpoon: fired like the cannon; its arrows do extra damage to water targets (code 501).
/// </summary>
public class HarpoonScript : CannonScript
{
	protected override short WeaponCode
	{
		get { return 501; }
	}

	// A harpoon leaves without the cannon's flash.
	protected override void PlayLaunchEffect()
	{
	}
}
