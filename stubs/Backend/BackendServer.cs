// Stand-in for the game's backend server: kept in memory, in process (its count of quick-fight requests in a file beside the game's saved state); it keeps (and logs) what the game posts and seeds its own players.
using System;
using System.Collections.Generic;
using System.IO;

namespace Backend
{
	/// <summary>
	/// The game server. It keeps in memory the players' ship setups, fight results and level scores
	/// that the game posts, and answers the league table, a league's final standing, the quick-fight
	/// opponent, friends' level scores and friends' progress, from those and from a dozen players it
	/// seeds for itself (deterministically). Leagues run in periods of LeagueDuration, counted from a
	/// fixed epoch, all leagues at once; a league table holds the asking player and the twelve seeded
	/// players, whose trophies grow over the period.
	/// </summary>
	public sealed class BackendServer
	{
		static BackendServer instance;

		/// <summary>The one server of this process.</summary>
		public static BackendServer Instance
		{
			get
			{
				if (instance == null)
					instance = new BackendServer();
				return instance;
			}
		}

		/// <summary>Forgets everything: the next Instance is a new, empty server (as after a restart of the server).</summary>
		public static void Reset()
		{
			instance = null;
		}

		/// <summary>The server's clock (UTC).</summary>
		public Func<DateTime> Clock = () => DateTime.UtcNow;

		/// <summary>How long a league period lasts.</summary>
		public TimeSpan LeagueDuration = TimeSpan.FromHours(24);

		static readonly DateTime Epoch = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		#region seed data

		const int SeedPlayersCount = 12;
		const int FriendsCount = 5;

		static readonly string[] SeedNicknames = new string[]
		{
			"SaltyDog", "IronAnchor", "SeaWolf", "RedBeard", "StormRider", "GreyGull",
			"OldSalt", "WaveBreaker", "Barnacle", "Mariner", "Bosun", "DeepDiver"
		};

		/// <summary>A hull the seeded players may sail: name, material, level it is found from, tiers, weapon types per slot.</summary>
		struct HullSpec
		{
			public string Name;
			public int Mat;
			public int From;
			public int Tiers;
			public int[][] SlotTypes;

			public HullSpec(string name, int mat, int from, int tiers, string slotTypes)
			{
				Name = name;
				Mat = mat;
				From = from;
				Tiers = tiers;
				string[] slots = slotTypes.Split('|');
				SlotTypes = new int[slots.Length][];
				for (int i = 0; i < slots.Length; i++)
				{
					string[] types = slots[i].Split(',');
					SlotTypes[i] = new int[types.Length];
					for (int j = 0; j < types.Length; j++)
						SlotTypes[i][j] = int.Parse(types[j]);
				}
			}
		}

		/// <summary>A weapon the seeded players may install: key, weapon type, material, level it is found from, tiers.</summary>
		struct WeaponSpec
		{
			public string Key;
			public int Type;
			public int Mat;
			public int From;
			public int Tiers;

			public WeaponSpec(string key, int type, int mat, int from, int tiers)
			{
				Key = key;
				Type = type;
				Mat = mat;
				From = from;
				Tiers = tiers;
			}
		}

		// The game's item names (its upgrades data); weapon types 0 torpedo, 1 harpoon, 2 sniper, 3 cannon;
		// materials 0 wooden/classic, 1 metal, 2 golden. A seeded player of level 1 sails the wooden boat with
		// one slot, as a player who has just begun does.
		static readonly HullSpec[] Hulls = new HullSpec[]
		{
			new HullSpec("wooden_boat", 0, 1, 5, "1,2,3|0,2,3|1,2,3|0,2,3"),
			new HullSpec("metal_boat", 1, 2, 5, "1,2,3|0,1,3|1,2,3|0,2,3"),
			new HullSpec("golden_boat", 2, 2, 5, "0,1,2,3|0,1,2,3|0,1,2,3|0,1,2,3"),
			new HullSpec("wooden_frigate", 0, 3, 5, "0,1,2,3|1,3|2,3|0,3"),
			new HullSpec("metal_submarine", 1, 4, 5, "0,3|0,1,3|0,2,3|0,1,3"),
			new HullSpec("golden_airship", 2, 8, 5, "2,3|1,2,3|0,2,3|2,3"),
		};

		static readonly WeaponSpec[] Weapons = new WeaponSpec[]
		{
			new WeaponSpec("classic_cannon", 3, 0, 1, 5),
			new WeaponSpec("metal_cannon", 3, 1, 1, 5),
			new WeaponSpec("golden_cannon", 3, 2, 1, 5),
			new WeaponSpec("classic_torpedo", 0, 0, 1, 5),
			new WeaponSpec("metal_torpedo", 0, 1, 3, 5),
			new WeaponSpec("golden_torpedo", 0, 2, 5, 5),
			new WeaponSpec("classic_sniper", 2, 0, 1, 5),
			new WeaponSpec("metal_sniper", 2, 1, 2, 5),
			new WeaponSpec("golden_sniper", 2, 2, 6, 5),
			new WeaponSpec("classic_harpoon", 1, 0, 1, 5),
			new WeaponSpec("metal_harpoon", 1, 1, 2, 5),
			new WeaponSpec("golden_harpoon", 1, 2, 7, 5),
		};

		/// <summary>How often an item of a material is picked, against the others: rarer as it gets better, less so at higher levels.</summary>
		static int MatWeight(int mat, int level)
		{
			if (mat <= 0)
				return 6;
			if (mat == 1)
				return 2 + level / 5;
			return 1 + level / 8;
		}

		#endregion

		/// <summary>Players who posted to the server, by device id.</summary>
		readonly Dictionary<string, PlayerRecord> players = new Dictionary<string, PlayerRecord>();
		/// <summary>Trophies won or lost by seeded players in fights against players, by seeded player id.</summary>
		readonly Dictionary<string, int> seedTrophyChanges = new Dictionary<string, int>();
		/// <summary>Best score per level per user id.</summary>
		readonly Dictionary<string, Dictionary<int, int>> levelScores = new Dictionary<string, Dictionary<int, int>>();
		readonly Dictionary<string, string> namesByUserId = new Dictionary<string, string>();
		readonly List<FightRecord> fights = new List<FightRecord>();
		/// <summary>Counts the quick-fight requests on from the game's earlier runs, as a server outlives the app, so the next opponent is not the one the game kept.</summary>
		static string QuickFightRequestsFile { get { return Path.Combine(SecPlayerPrefs.SecurePlayerPrefs.DataDirectory, "quick_fight_requests"); } }

		public DateTime Now { get { return Clock(); } }

		/// <summary>The fight results posted so far, oldest first.</summary>
		public IReadOnlyList<FightRecord> Fights { get { return fights; } }

		long PeriodOf(DateTime utc)
		{
			return (long)Math.Floor((utc - Epoch).Ticks / (double)LeagueDuration.Ticks);
		}

		DateTime PeriodStart(long period)
		{
			return Epoch + TimeSpan.FromTicks(LeagueDuration.Ticks * period);
		}

		/// <summary>When the league period running at the given time ends.</summary>
		public DateTime LeagueEndAt(DateTime utc)
		{
			return PeriodStart(PeriodOf(utc) + 1);
		}

		/// <summary>When the league period running now ends.</summary>
		public DateTime CurrentLeagueEnd { get { return LeagueEndAt(Now); } }

		#region players

		/// <summary>Keeps the player's setup (by device id) and gives it its server id.</summary>
		public PlayerRecord PostPlayer(PlayerRecord player)
		{
			if (player == null || string.IsNullOrEmpty(player.DeviceId))
				throw new ArgumentException("a player needs a device id");
			UnityEngine.Debug.Log("Backend: ship setup of " + player.NickName + ": " + player.ShipName + " tier " + player.ShipTier + ", items [" + string.Join(",", player.InstalledItemNames) + "], trophies " + player.Trophies);
			PlayerRecord stored = player.Clone();
			stored.Id = "p_" + player.DeviceId;
			PlayerRecord old;
			if (players.TryGetValue(player.DeviceId, out old) && string.IsNullOrEmpty(stored.FacebookId))
				stored.FacebookId = old.FacebookId;
			players[player.DeviceId] = stored;
			if (!string.IsNullOrEmpty(stored.FacebookId))
				namesByUserId[stored.FacebookId] = stored.NickName;
			return stored.Clone();
		}

		/// <summary>The player kept for this device, or for this Facebook user; null if none.</summary>
		public PlayerRecord GetPlayer(string deviceId, string facebookId)
		{
			PlayerRecord p;
			if (!string.IsNullOrEmpty(deviceId) && players.TryGetValue(deviceId, out p))
				return p.Clone();
			if (!string.IsNullOrEmpty(facebookId))
			{
				foreach (PlayerRecord r in players.Values)
				{
					if (r.FacebookId == facebookId)
						return r.Clone();
				}
			}
			return null;
		}

		/// <summary>Links a device's player to a Facebook user.</summary>
		public void LinkFacebook(string deviceId, string facebookId)
		{
			PlayerRecord p;
			if (string.IsNullOrEmpty(deviceId) || string.IsNullOrEmpty(facebookId) || !players.TryGetValue(deviceId, out p))
				return;
			p.FacebookId = facebookId;
			namesByUserId[facebookId] = p.NickName;
		}

		#endregion

		#region league

		/// <summary>
		/// The current standings of a league: the asking player (kept as posted) and the seeded
		/// players, best first. trophiesGoal is the league's goal: seeded players stay below it,
		/// and the leader among them keeps pace with a player who has not reached it.
		/// </summary>
		public LeagueTable GetLeagueTable(int league, int trophiesGoal, PlayerRecord player)
		{
			PlayerRecord me = PostPlayer(player);
			DateTime now = Now;
			long period = PeriodOf(now);
			LeagueTable table = new LeagueTable();
			table.League = league;
			table.EndsAtUtc = PeriodStart(period + 1);
			table.Players = Standings(league, period, ProgressOf(period, now), trophiesGoal, me);
			return table;
		}

		/// <summary>
		/// Where the player finished the league period that ended at leagueEndUtc, with the given
		/// trophies, against the seeded players' final trophies.
		/// </summary>
		public LeagueResult GetLeagueResult(int league, DateTime leagueEndUtc, int trophiesGoal, PlayerRecord player)
		{
			PlayerRecord me = PostPlayer(player);
			long period = PeriodOf(leagueEndUtc) - 1;
			List<PlayerRecord> standings = Standings(league, period, 1.0, trophiesGoal, me);
			LeagueResult result = new LeagueResult();
			result.League = league;
			result.EndedAtUtc = PeriodStart(period + 1);
			result.Trophies = me.Trophies;
			result.PlayersCount = standings.Count;
			result.Place = standings.FindIndex(r => r.DeviceId == me.DeviceId) + 1;
			return result;
		}

		double ProgressOf(long period, DateTime now)
		{
			double f = (now - PeriodStart(period)).Ticks / (double)LeagueDuration.Ticks;
			return Math.Max(0.0, Math.Min(1.0, f));
		}

		List<PlayerRecord> Standings(int league, long period, double progress, int trophiesGoal, PlayerRecord me)
		{
			int cap = Math.Max(0, trophiesGoal - 1);
			List<PlayerRecord> rows = new List<PlayerRecord>();
			int leaderIdx = -1;
			double leaderSkill = -1.0;
			for (int i = 0; i < SeedPlayersCount; i++)
			{
				Random rng = new Random(Seed(league, period, i));
				double skill = 0.15 + 0.8 * rng.NextDouble();
				PlayerRecord bot = SeedPlayer(i, league, rng);
				bot.Id = "bot_" + league + "_" + period + "_" + i;
				int change;
				seedTrophyChanges.TryGetValue(bot.Id, out change);
				bot.Trophies = Math.Max(0, Math.Min(cap, (int)Math.Floor(skill * cap * progress) + change));
				if (skill > leaderSkill)
				{
					leaderSkill = skill;
					leaderIdx = i;
				}
				rows.Add(bot);
			}
			if (leaderIdx >= 0 && rows[leaderIdx].Trophies < Math.Min(me.Trophies, cap))
				rows[leaderIdx].Trophies = Math.Min(me.Trophies, cap);
			// The seeded players are sorted first, so the player comes after those with equal trophies.
			rows.Sort((a, b) => b.Trophies.CompareTo(a.Trophies));
			int at = rows.FindIndex(r => r.Trophies < me.Trophies);
			if (at < 0)
				at = rows.Count;
			rows.Insert(at, me);
			return rows;
		}

		#endregion

		#region fights

		/// <summary>
		/// An opponent for a quick fight at about the given level: each request gets the next seeded
		/// player, with a ship for that level.
		/// </summary>
		public PlayerRecord GetQuickFightOpponent(int level, string deviceId)
		{
			int n = File.Exists(QuickFightRequestsFile) ? int.Parse(File.ReadAllText(QuickFightRequestsFile)) : 0;
			File.WriteAllText(QuickFightRequestsFile, (n + 1).ToString());
			Random rng = new Random(Seed(level, -1 - n, StableHash(deviceId)));
			int persona = (n + StableHash(deviceId)) % SeedPlayersCount;
			// About the player's level; a level-1 player meets level-1 players only, as in the league.
			int lvl = Math.Max(1, level + rng.Next(-1, level > 1 ? 2 : 1));
			PlayerRecord bot = SeedPlayer(persona, lvl, rng);
			bot.Id = "quick_" + n + "_" + persona;
			bot.Trophies = rng.Next(0, 20);
			return bot;
		}

		/// <summary>
		/// Keeps a fight result. The player's trophies change by the trophies won (result 0) or by
		/// one lost (result 1); a seeded league opponent loses or wins one.
		/// </summary>
		public void PostFightResult(PlayerRecord player, string opponentId, int result, int trophies, string facebookId, int extra)
		{
			UnityEngine.Debug.Log("Backend: fight " + (result == 0 ? "won" : "lost") + " against " + opponentId + ", trophies " + trophies);
			PlayerRecord me = PostPlayer(player);
			FightRecord fight = new FightRecord();
			fight.AtUtc = Now;
			fight.PlayerId = me.Id;
			fight.PlayerDeviceId = me.DeviceId;
			fight.OpponentId = opponentId ?? "";
			fight.Result = result;
			fight.Trophies = trophies;
			fight.FacebookId = facebookId ?? "";
			fight.Extra = extra;
			fights.Add(fight);

			PlayerRecord stored = players[me.DeviceId];
			stored.Trophies = result == 0 ? stored.Trophies + trophies : Math.Max(0, stored.Trophies - 1);
			if (!string.IsNullOrEmpty(opponentId) && opponentId.StartsWith("bot_"))
			{
				int change;
				seedTrophyChanges.TryGetValue(opponentId, out change);
				seedTrophyChanges[opponentId] = change + (result == 0 ? -1 : 1);
			}
		}

		#endregion

		#region friends and level scores

		/// <summary>Keeps a user's score on a level if it beats the user's best.</summary>
		public void PostLevelScore(string userId, int level, int score)
		{
			UnityEngine.Debug.Log("Backend: level " + level + " score " + score + " of " + userId);
			if (string.IsNullOrEmpty(userId))
				return;
			Dictionary<int, int> scores;
			if (!levelScores.TryGetValue(userId, out scores))
			{
				scores = new Dictionary<int, int>();
				levelScores[userId] = scores;
			}
			int best;
			if (!scores.TryGetValue(level, out best) || score > best)
				scores[level] = score;
		}

		/// <summary>The best scores of the user's friends on a level, best first; none for no user.</summary>
		public List<ScoreEntry> GetLevelHighscores(int level, string facebookId)
		{
			List<ScoreEntry> list = new List<ScoreEntry>();
			if (string.IsNullOrEmpty(facebookId))
				return list;
			for (int i = 0; i < FriendsCount; i++)
			{
				Random rng = new Random(Seed(0, 0, 100 + i));
				int maxLevel = FriendMaxLevel(rng);
				if (level < 0 || level > maxLevel)
					continue;
				ScoreEntry e = new ScoreEntry();
				e.UserId = FriendId(i);
				e.Name = SeedNicknames[i];
				e.Score = 800 + 150 * level + new Random(Seed(level, 0, 100 + i)).Next(0, 600);
				list.Add(e);
			}
			foreach (KeyValuePair<string, Dictionary<int, int>> user in levelScores)
			{
				int score;
				if (user.Key == facebookId || !user.Value.TryGetValue(level, out score))
					continue;
				ScoreEntry e = new ScoreEntry();
				e.UserId = user.Key;
				string name;
				e.Name = namesByUserId.TryGetValue(user.Key, out name) ? name : user.Key;
				e.Score = score;
				list.Add(e);
			}
			list.Sort((a, b) => b.Score.CompareTo(a.Score));
			return list;
		}

		/// <summary>How far each of the user's friends has come; none for no user.</summary>
		public List<FriendProgress> GetFriendsProgress(string facebookId)
		{
			List<FriendProgress> list = new List<FriendProgress>();
			if (string.IsNullOrEmpty(facebookId))
				return list;
			for (int i = 0; i < FriendsCount; i++)
			{
				FriendProgress f = new FriendProgress();
				f.UserId = FriendId(i);
				f.Name = SeedNicknames[i];
				f.MaxLevel = FriendMaxLevel(new Random(Seed(0, 0, 100 + i)));
				list.Add(f);
			}
			return list;
		}

		static string FriendId(int i)
		{
			return "friend_" + (i + 1);
		}

		static int FriendMaxLevel(Random rng)
		{
			return rng.Next(1, 10);
		}

		#endregion

		#region seeding

		/// <summary>A seeded player at a level, with a ship of the items found by that level.</summary>
		static PlayerRecord SeedPlayer(int persona, int level, Random rng)
		{
			PlayerRecord p = new PlayerRecord();
			p.DeviceId = "seed_device_" + persona;
			p.FacebookId = persona < FriendsCount ? FriendId(persona) : "";
			p.NickName = SeedNicknames[persona];
			p.Lvl = level;
			p.Mana = rng.Next(0, 16);

			List<HullSpec> hulls = new List<HullSpec>();
			List<int> weights = new List<int>();
			foreach (HullSpec h in Hulls)
			{
				if (h.From <= level)
				{
					hulls.Add(h);
					weights.Add(MatWeight(h.Mat, level));
				}
			}
			HullSpec hull = hulls[WeightedPick(weights, rng)];
			p.ShipName = hull.Name;
			p.ShipTier = rng.Next(0, Math.Min(hull.Tiers, 1 + level / 6));
			p.ShipHpFromNominal = (float)(0.9 + 0.25 * rng.NextDouble());

			int slots = Math.Max(1, Math.Min(PlayerRecord.SlotCount, 1 + level / 4 + rng.Next(0, Math.Min(level, 2))));
			List<int> free = new List<int> { 0, 1, 2, 3 };
			for (int s = 0; s < slots; s++)
			{
				int slot = free[rng.Next(free.Count)];
				free.Remove(slot);
				p.ShipActiveSlots[slot] = true;

				List<WeaponSpec> fitting = new List<WeaponSpec>();
				weights.Clear();
				foreach (WeaponSpec w in Weapons)
				{
					if (w.From <= level && (slot >= hull.SlotTypes.Length || Array.IndexOf(hull.SlotTypes[slot], w.Type) >= 0))
					{
						fitting.Add(w);
						weights.Add(MatWeight(w.Mat, level));
					}
				}
				if (fitting.Count == 0 || rng.NextDouble() < 0.15)
					continue;
				WeaponSpec weapon = fitting[WeightedPick(weights, rng)];
				p.InstalledItemNames[slot] = weapon.Key;
				p.InstalledItemTiers[slot] = rng.Next(0, Math.Min(weapon.Tiers, 1 + level / 5));
				p.ItemsDmg[slot] = (float)(0.85 + 0.4 * rng.NextDouble());
				p.ItemsExtraDmg[slot] = (float)(0.8 + 0.5 * rng.NextDouble());
				p.ItemsCritChance[slot] = (float)(0.8 + 0.5 * rng.NextDouble());
				p.ItemsReload[slot] = (float)(0.85 + 0.35 * rng.NextDouble());
			}
			return p;
		}

		static int WeightedPick(List<int> weights, Random rng)
		{
			int total = 0;
			foreach (int w in weights)
				total += w;
			int roll = rng.Next(total);
			for (int i = 0; i < weights.Count; i++)
			{
				roll -= weights[i];
				if (roll < 0)
					return i;
			}
			return weights.Count - 1;
		}

		/// <summary>A seed that does not change between runs (string and tuple hashes do).</summary>
		static int Seed(long a, long b, long c)
		{
			unchecked
			{
				ulong h = 1469598103934665603UL;
				h = (h ^ (ulong)a) * 1099511628211UL;
				h = (h ^ (ulong)b) * 1099511628211UL;
				h = (h ^ (ulong)c) * 1099511628211UL;
				h ^= h >> 29;
				return (int)(h & 0x7fffffff);
			}
		}

		static int StableHash(string s)
		{
			unchecked
			{
				int h = 17;
				if (s != null)
				{
					foreach (char ch in s)
						h = h * 31 + ch;
				}
				return h & 0x7fffffff;
			}
		}

		#endregion
	}
}
