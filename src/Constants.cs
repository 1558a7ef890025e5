/// <summary>
/// Balance values shared by the shops, the shipyard, the drops and the league. Probabilities are
/// percents compared with Random.Range(0, 101); prices are in rubies unless noted.
/// </summary>
public static class Constants
{
	#region LEAGUE AND AVATAR LEVEL

	/// <summary>
	/// Trophies (stars) needed to finish a league, indexed by avatar level - 1. Its length is the
	/// highest avatar level; Resources/Levels has a level for each of them.
	/// </summary>
	public static readonly int[] starsToLvlUp = new int[]
	{
		10, 12, 14, 16, 18, 20, 22, 24, 26, 28,
		30, 32, 34, 36, 38, 40, 42, 44, 46, 48,
		50, 52, 54, 56, 58, 60, 62, 64, 66, 68
	};

	/// <summary>
	/// Guaranteed drop for finishing league N (LeagueEndMenuScript) and for the first league win at
	/// ship level N + 1 (LevelCompleteMenu), so it is one entry longer than starsToLvlUp. Each entry
	/// is a comma list of weapon keys or hull ids (a trailing digit forces the hull's slot count);
	/// empty means no guaranteed drop.
	/// </summary>
	public static readonly string[] DropAfterLvl = new string[]
	{
		"classic_harpoon",
		"hull_wooden2",
		"classic_torpedo",
		"metal_cannon",
		"hull_metal2",
		"metal_sniper",
		"hull_metal3",
		"metal_torpedo",
		"metal_harpoon",
		"golden_cannon",
		"hull_golden3",
		"golden_sniper",
		"hull_golden4",
		"golden_torpedo",
		"golden_harpoon",
		"metal_cannon,metal_sniper",
		"",
		"hull_metal4",
		"",
		"golden_cannon,golden_torpedo",
		"",
		"hull_golden4",
		"",
		"golden_sniper,golden_harpoon",
		"",
		"hull_golden4",
		"",
		"golden_cannon,golden_sniper",
		"",
		"golden_torpedo,golden_harpoon",
		"hull_golden4"
	};

	/// <summary>
	/// Captain abilities as named in Resources/CapAbilities and in the "name_current_tier" keys.
	/// </summary>
	public static readonly string[] abilites = new string[]
	{
		"underwater_thunderstrike",
		"water_thunderstrike",
		"air_thunderstrike",
		"slowmo",
		"shield",
		"tesla",
		"breakthrough_shots",
		"stun_shots",
		"electric_shots"
	};

	#endregion

	#region CURRENCIES AND PRICES

	public const int StartRubies = 20;
	public const int LifeRefillPrice = 10;
	/// <summary>
	/// Paid for every claimed mission, in rubies or piastres as the mission says.
	/// </summary>
	public const int MissionReward = 15;

	public const int RessurectPrice = 7;
	public const int RessurectPriceGrowth = 5;

	public const int IapRubyPack1Amount = 50;
	public const int IapRubyPack2Amount = 120;
	public const int IapRubyPack3Amount = 260;
	public const int IapRubyPack4Amount = 550;
	public const int IapRubyPack5Amount = 1200;
	public const int IapRubyPack6Amount = 2600;

	/// <summary>
	/// Ruby price and piastre amount of each piastre pack; the two arrays run in parallel.
	/// </summary>
	public static readonly int[] PiastresPackPrices = new int[] { 10, 45, 90, 200 };
	public static readonly int[] PiastresPackAmount = new int[] { 500, 2500, 5500, 13000 };

	public const int SmallBoosterPackPrice = 5;
	public const int SmallBoosterPackQuantity = 3;
	public const int BigBoostersPackPrice = 12;
	public const int BigBoosterPackQuantity = 10;

	#endregion

	#region LOOTBOXES

	/// <summary>
	/// Shop loot box prices by shop index: wooden, metal, golden, hull, cat.
	/// </summary>
	public static readonly int[] LootboxPrices = new int[] { 20, 45, 90, 60, 70 };

	public const int WoodenLootboxItemsCount = 2;
	public const int MetalLootboxItemsCount = 3;
	public const int MetalLootboxMetalItemsCount = 1;
	public const int GoldenLootboxItemsCount = 4;
	public const int GoldenLootboxGoldItemsCount = 1;
	public const int HullLootboxItemCount = 2;
	public const int HullLootboxGoldItemCount = 1;
	public const int CatLootboxItemCount = 3;
	public const int CatLootboxGoldItemCount = 1;

	/// <summary>
	/// Opening time of a league box in seconds; each league above the first multiplies it by the
	/// growth.
	/// </summary>
	public const int LootboxSecToOpenBase = 900;
	public const float LootboxSecToOpenGrowth = 1.25f;

	/// <summary>
	/// Rubies to open a box at once when a minute, an hour, a day or a week is left.
	/// </summary>
	public const int MinSpeedUpBoxOpenPrice = 1;
	public const int HourSpeedUpBoxOpenPrice = 12;
	public const int DaySpeedUpBoxOpenPrice = 60;
	public const int WeekSpeedUpBoxOpenPrice = 250;

	#endregion

	#region DROPS

	public const int ItemsDropProbability = 40;
	public const int ItemsMaxDropCount = 2;
	public const int HullDropProbability = 25;
	public const int ManaDropProbability = 30;
	public const int ManaMaxDrop = 3;

	#endregion

	#region ITEM ROLLS

	/// <summary>
	/// A new hull's hp is 1 + Random.Range(min, max) of the tier's nominal hp.
	/// </summary>
	public const float HullHpMultMinRand = -0.1f;
	public const float HullHpMultMaxRand = 0.15f;
	/// <summary>
	/// Each active slot after the first costs this much hp multiplier with the given percent
	/// chance.
	/// </summary>
	public const int HullLossHpWithSlotProbability = 30;
	public const float HullLossHpWithActiveSlot = 0.05f;

	public const float WeaponMinReloadMult = 0.85f;
	public const float WeaponMaxReloadMult = 1.2f;
	public const float WeaponMinDmgMult = 0.85f;
	public const float WeaponMaxDmgMult = 1.25f;
	public const float WeaponMinExtraDmgMult = 0.8f;
	public const float WeaponMaxExtraDmgMult = 1.3f;
	public const float WeaponMinCritChanceMult = 0.8f;
	public const float WeaponMaxCritChanceMult = 1.3f;

	/// <summary>
	/// Buy prices in piastres by position in the sections of Resources/upgrades; snipers use the
	/// ship prices too.
	/// </summary>
	public static readonly int[] ShipsBuyPrices = new int[] { 500, 800, 1500, 2500, 4000, 6000 };
	public static readonly int[] CannonsBuyPrices = new int[] { 300, 700, 1500, 0, 2500, 4000 };
	public static readonly int[] TorpedosBuyPrices = new int[] { 400, 800, 1600, 2600, 4200 };
	public static readonly int[] HarpoonsBuyPrices = new int[] { 350, 750, 1500, 2500, 4000 };

	#endregion

	#region FUSE AND SELL

	/// <summary>
	/// Fuse points to reach the next tier, indexed by the current tier (one more than the most
	/// tiers an inventory item has).
	/// </summary>
	public static readonly int[] fuzePontsForLvlUp = new int[] { 50, 100, 150, 220, 300, 400, 500, 650, 800, 1000 };

	public const int baseFuzePoint = 20;
	/// <summary>
	/// Share of the points already invested in the dragged item that a fuse passes on.
	/// </summary>
	public const float fuzePointsLossMult = 0.5f;

	public const float fuseNoSimilarityMult = 0.5f;
	public const float fuseSameItemTypeMult = 1.5f;
	public const float fuseSameItemSortMult = 1f;

	public const float fuseBetterBy1MatMult = 1.5f;
	public const float fuseBetterBy2MatMult = 2f;
	public const float fuseWorseBy1MatMult = 0.75f;
	public const float fuseWorseBy2MatMult = 0.5f;

	/// <summary>
	/// Piastres per fuse point: the fuse costs points * upgrade mult, a sale pays points * sell mult.
	/// </summary>
	public const float FusePointsToUpgradePriceMult = 3f;
	public const float FusePointsToSellPriceMult = 0.5f;

	#endregion

	#region ENEMY PATTERNS

	/// <summary>
	/// Pattern changes made once, when the first hull with 2, 3 or 4 active slots joins the
	/// inventory: comma lists with no spaces, empty for none.
	/// </summary>
	public const string TwoSlotsLockPatterns = "pattern_base_boat_0";
	public const string TwoSlotsUnlockPatterns = "pattern_9_1,pattern_17";
	public const string ThreeSlotsLockPatterns = "pattern_base_boat_1";
	public const string ThreeSlotsUnlockPatterns = "pattern_15_1,pattern_16_1";
	public const string FourSlotsLockPatterns = "";
	public const string FourSlotsUnlockPatterns = "pattern_18_1,pattern_19_1";

	#endregion
}
