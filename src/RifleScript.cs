/// <summary>
/// The sniper rifle: fired like the cannon; its shots do extra damage to air targets (code 502),
/// with a muzzle flash.
/// </summary>
public class RifleScript : CannonScript
{
	protected override short WeaponCode
	{
		get { return 502; }
	}

	protected override void PlayLaunchEffect()
	{
		SpecialEffectsHelper.RifleShot(mTransform);
	}
}
