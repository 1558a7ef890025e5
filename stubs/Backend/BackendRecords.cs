// Stand-in for the game's backend server: the records it keeps and answers with.
using System;
using System.Collections.Generic;

namespace Backend
{
	/// <summary>
	/// A player as the server knows it: identity, league standing and ship setup. Arrays have one
	/// entry per ship slot (four); an empty item name is an empty slot.
	/// </summary>
	[Serializable]
	public class PlayerRecord
	{
		public const int SlotCount = 4;

		public string Id = "";
		public string DeviceId = "";
		public string FacebookId = "";
		public string NickName = "";
		public int Lvl = 1;
		public int Trophies;
		public int Mana;
		public string ShipName = "";
		public int ShipTier;
		public bool[] ShipActiveSlots = new bool[SlotCount];
		public float ShipHpFromNominal = 1f;
		public string[] InstalledItemNames = new string[] { "", "", "", "" };
		public int[] InstalledItemTiers = new int[SlotCount];
		public float[] ItemsDmg = new float[] { 1f, 1f, 1f, 1f };
		public float[] ItemsExtraDmg = new float[] { 1f, 1f, 1f, 1f };
		public float[] ItemsCritChance = new float[] { 1f, 1f, 1f, 1f };
		public float[] ItemsReload = new float[] { 1f, 1f, 1f, 1f };
		public List<string> ActiveAbilities = new List<string>();

		/// <summary>A deep copy, so that what the server keeps is never changed by a caller.</summary>
		public PlayerRecord Clone()
		{
			PlayerRecord c = (PlayerRecord)MemberwiseClone();
			c.ShipActiveSlots = (bool[])ShipActiveSlots.Clone();
			c.InstalledItemNames = (string[])InstalledItemNames.Clone();
			c.InstalledItemTiers = (int[])InstalledItemTiers.Clone();
			c.ItemsDmg = (float[])ItemsDmg.Clone();
			c.ItemsExtraDmg = (float[])ItemsExtraDmg.Clone();
			c.ItemsCritChance = (float[])ItemsCritChance.Clone();
			c.ItemsReload = (float[])ItemsReload.Clone();
			c.ActiveAbilities = new List<string>(ActiveAbilities);
			return c;
		}
	}

	/// <summary>A league's standings: best first; players with equal trophies keep the server's order.</summary>
	public class LeagueTable
	{
		public int League;
		public DateTime EndsAtUtc;
		public List<PlayerRecord> Players = new List<PlayerRecord>();
	}

	/// <summary>Where a player finished a league period (place 1 is the best).</summary>
	public class LeagueResult
	{
		public int League;
		public DateTime EndedAtUtc;
		public int Place;
		public int Trophies;
		public int PlayersCount;
	}

	/// <summary>One user's best score on a level.</summary>
	public class ScoreEntry
	{
		public string UserId = "";
		public string Name = "";
		public int Score;
	}

	/// <summary>A friend's progress: the highest level reached.</summary>
	public class FriendProgress
	{
		public string UserId = "";
		public string Name = "";
		public int MaxLevel;
	}

	/// <summary>A fight result as posted: result 0 means the player won, 1 that the opponent won.</summary>
	public class FightRecord
	{
		public DateTime AtUtc;
		public string PlayerId = "";
		public string PlayerDeviceId = "";
		public string OpponentId = "";
		public int Result;
		public int Trophies;
		public string FacebookId = "";
		public int Extra;
	}
}
