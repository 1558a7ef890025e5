/// <summary>
/// The torpedo launcher: fired like the cannon; its torpedoes do extra damage to underwater
/// targets (code 500), with a splash at launch.
/// </summary>
public class TorpedoLauncherScript : CannonScript
{
	protected override short WeaponCode
	{
		get { return 500; }
	}

	protected override void PlayLaunchEffect()
	{
		SpecialEffectsHelper.PlayWaterSplashEffect(mTransform.position);
	}
}
