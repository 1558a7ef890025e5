using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Backend;
using Facebook.Unity;
using SecPlayerPrefs;
using UnityEngine;

/// <summary>
/// Client of the game server. Every Load* call starts a request, sets its loading flag and, when
/// the answer arrives (after the network delay, in real time), fills the data, sets the ok/error
/// flags and raises the matching static event. Post* calls send data. It lives across scenes; a
/// second copy destroys itself.
/// The league the player is in is the avatar level; a league runs until the server's league end
/// time, saved under "league_end_time". A league is won by reaching its trophy goal
/// (CheckStarsGoal) or by finishing in a prize place when it ends by timeout; a win moves the
/// player up one level.
/// </summary>
public class BackendCommunicationHandler : MonoBehaviour
{
	#region STRUCTURES

	/// <summary>
	/// One ship loadout: the player's, a league player's or a generated opponent's. The arrays
	/// have one entry per slot (four); an empty item name is an empty slot. Item multipliers are
	/// relative to the nominal tier stats.
	/// </summary>
	[Serializable]
	public struct ShipSetupData
	{
		public string ID;
		public string DeviceId;
		public string NickName;
		public int Lvl;
		public int Trophies;
		public int Mana;
		public string ShipName;
		public int ShipTier;
		public bool[] ShipActiveSlots;
		public float ShipHpFromNominal;
		public string[] InstalledItemNames;
		public int[] InstalledItemTiers;
		public float[] ItemsDmg;
		public float[] ItemsExtraDmg;
		public float[] ItemsCritChance;
		public float[] ItemsReload;
		/// <summary>
		/// Each learned ability as its name followed by its tier, e.g. "shield1".
		/// </summary>
		public List<string> ActiveAbilites;

		public static ShipSetupData DefaultValue()
		{
			ShipSetupData data = new ShipSetupData();
			data.ID = string.Empty;
			data.DeviceId = string.Empty;
			data.NickName = string.Empty;
			data.Lvl = 1;
			data.Trophies = 0;
			data.Mana = 0;
			data.ShipName = string.Empty;
			data.ShipTier = 0;
			data.ShipActiveSlots = new bool[SlotCount];
			data.ShipHpFromNominal = 1f;
			data.InstalledItemNames = new string[SlotCount];
			for (int i = 0; i < SlotCount; i++)
			{
				data.InstalledItemNames[i] = string.Empty;
			}
			data.InstalledItemTiers = new int[SlotCount];
			data.ItemsDmg = new float[] { 1f, 1f, 1f, 1f };
			data.ItemsExtraDmg = new float[] { 1f, 1f, 1f, 1f };
			data.ItemsCritChance = new float[] { 1f, 1f, 1f, 1f };
			data.ItemsReload = new float[] { 1f, 1f, 1f, 1f };
			data.ActiveAbilites = new List<string>();
			return data;
		}
	}

	/// <summary>
	/// Friends' best scores on one level, best first.
	/// </summary>
	[Serializable]
	public class LevelHighscoreData
	{
		public List<HighscoreEntry> highscore = new List<HighscoreEntry>();
	}

	[Serializable]
	public class HighscoreEntry
	{
		internal string userId;
		public string name;
		public Sprite picture;
		public int score;
	}

	[Serializable]
	public class FriendsMapMarkersData
	{
		public List<FriendMapMarker> markers = new List<FriendMapMarker>();
	}

	/// <summary>
	/// A friend's progress on the map: the highest level reached and the profile picture (none
	/// while the social network sends no pictures).
	/// </summary>
	[Serializable]
	public class FriendMapMarker
	{
		public Sprite picture;
		public int max_level;
	}

	#endregion

	private const int SlotCount = 4;
	/// <summary>
	/// A league that ends by timeout is won from these places up.
	/// </summary>
	private const int PrizePlaces = 3;
	private const string DeviceIdKey = "device_id";
	private const string LeagueEndKey = "league_end_time";
	private const string QuickFightOpponentKey = "current_quick_fight_opp";

	private static readonly string[] nickFirstParts = { "Salty", "Iron", "Storm", "Red", "Grey", "Old", "Sea", "Black", "Wild", "Brave" };
	private static readonly string[] nickSecondParts = { "Beard", "Hook", "Anchor", "Gull", "Jack", "Fin", "Wave", "Wolf", "Mast", "Keel" };

	public static BackendCommunicationHandler instance;

	public static event Action OnFriendsMarkersLoad;
	public static event Action OnHighscoreLoad;
	public static event Action OnLeagueEndedByTimeout;
	public static event Action OnLeagueHighscoreLoad;
	public static event Action OnQuickFightOpponentLoaded;

	/// <summary>
	/// Simulated network round trip, in real seconds.
	/// </summary>
	[SerializeField]
	private float responseDelay = 0.5f;

	public bool IsLeagueHighscoreLoading { get; private set; }
	public bool LeagueHighscoreLoadedOk { get; private set; }
	public List<ShipSetupData> LeagueHighscorePlayers { get; private set; }

	public bool IsQuickFightOppLoading { get; private set; }
	public bool QuickFightOppLoadedOk { get; private set; }
	public ShipSetupData QuickFightOpponent { get; private set; }

	public bool IsHighscoreLoading { get; private set; }
	public bool HighscoreLoadingError { get; private set; }
	public LevelHighscoreData ThisLvlHighscore { get; private set; }

	public FriendsMapMarkersData FriendsMapMarkers { get; private set; }

	/// <summary>
	/// Time left in the player's league; zero until the league is known and once it has ended.
	/// </summary>
	public TimeSpan SpanToLeagueEnd
	{
		get
		{
			DateTime end;
			if (!TryGetLeagueEnd(out end))
			{
				return TimeSpan.Zero;
			}
			TimeSpan left = end - Server.Now;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}
	}

	/// <summary>
	/// Real seconds until a league that has run out may be asked about again.
	/// </summary>
	private float leagueTimeoutRetryTimer;

	private static BackendServer Server
	{
		get { return BackendServer.Instance; }
	}

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		// The player's saved inventory (and on a first launch the starting hull) is loaded once at
		// start, before any scene reads it.
		InventoryScript.Init();

		LeagueHighscorePlayers = new List<ShipSetupData>();
		QuickFightOpponent = ShipSetupData.DefaultValue();
		ThisLvlHighscore = new LevelHighscoreData();
		FriendsMapMarkers = new FriendsMapMarkersData();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// While someone listens for the league end (the map), a league that has run out is closed
	/// by loading the league again.
	/// </summary>
	void Update()
	{
		if (leagueTimeoutRetryTimer > 0f)
		{
			leagueTimeoutRetryTimer -= Time.unscaledDeltaTime;
			return;
		}
		if (OnLeagueEndedByTimeout == null || IsLeagueHighscoreLoading)
		{
			return;
		}
		DateTime end;
		if (TryGetLeagueEnd(out end) && Server.Now >= end)
		{
			leagueTimeoutRetryTimer = 5f;
			LoadLeagueHighscores();
		}
	}

	#region PLAYER

	/// <summary>
	/// A stable id of this device, made once and kept in prefs.
	/// </summary>
	public static string GetDeviceId()
	{
		if (!SecurePlayerPrefs.HasKey(DeviceIdKey))
		{
			SecurePlayerPrefs.SetString(DeviceIdKey, Guid.NewGuid().ToString("N"));
		}
		return SecurePlayerPrefs.GetString(DeviceIdKey);
	}

	/// <summary>
	/// After a Facebook log-in: links this device's player to the Facebook user and takes back a
	/// nickname the server knows for that user when this device has none.
	/// </summary>
	public void LoadPlayerData()
	{
		StartCoroutine(PlayerDataRequest(FacebookUserId()));
	}

	private IEnumerator PlayerDataRequest(string facebookId)
	{
		yield return new WaitForSecondsRealtime(responseDelay);
		try
		{
			PlayerRecord known = string.IsNullOrEmpty(facebookId) ? null : Server.GetPlayer(null, facebookId);
			if (known == null)
			{
				known = Server.GetPlayer(GetDeviceId(), null);
			}
			if (known != null && known.NickName.Length > 0 && !SecurePlayerPrefs.HasKey("nickname"))
			{
				SecurePlayerPrefs.SetString("nickname", known.NickName);
			}
			PlayerRecord me = LocalPlayerRecord();
			me.FacebookId = facebookId ?? string.Empty;
			Server.PostPlayer(me);
		}
		catch (Exception e)
		{
			Debug.Log("Player data request failed: " + e.Message);
		}
	}

	#endregion

	#region LEAGUE

	public void LoadLeagueHighscores()
	{
		if (IsLeagueHighscoreLoading)
		{
			return;
		}
		IsLeagueHighscoreLoading = true;
		LeagueHighscoreLoadedOk = false;
		StartCoroutine(LeagueHighscoresRequest());
	}

	private IEnumerator LeagueHighscoresRequest()
	{
		yield return new WaitForSecondsRealtime(responseDelay);
		bool leagueEnded = false;
		try
		{
			leagueEnded = FinishLeagueIfTimedOut();

			int league = CurrentLeague();
			LeagueTable table = Server.GetLeagueTable(league, TrophiesGoal(league), LocalPlayerRecord());
			List<ShipSetupData> players = new List<ShipSetupData>();
			for (int i = 0; i < table.Players.Count; i++)
			{
				players.Add(FromRecord(table.Players[i]));
			}
			LeagueHighscorePlayers = players;
			SetLeagueEnd(table.EndsAtUtc);
			LeagueHighscoreLoadedOk = true;
			// The harbour's "league ends in" label counts down from the loaded league end.
			LeagueAndLootboxTimeoutsHandler timeouts = FindObjectOfType<LeagueAndLootboxTimeoutsHandler>();
			if (timeouts != null)
			{
				timeouts.SetSpanToLeagueEnd(SpanToLeagueEnd);
			}
		}
		catch (Exception e)
		{
			Debug.Log("League request failed: " + e.Message);
			LeagueHighscoreLoadedOk = false;
		}
		IsLeagueHighscoreLoading = false;

		Action loaded = OnLeagueHighscoreLoad;
		if (loaded != null)
		{
			loaded();
		}
		Action ended = OnLeagueEndedByTimeout;
		if (leagueEnded && ended != null)
		{
			ended();
		}
	}

	/// <summary>
	/// Closes the player's league when the trophy goal is reached: first place, the result for
	/// the league end screen and a level up (none past the last level). The next league runs to
	/// the current league end.
	/// </summary>
	public static void CheckStarsGoal()
	{
		// Leagues start with the first level-up on the map; until then the level is held at 1.
		if (!SecurePlayerPrefs.HasKey("lvlup1_shown"))
		{
			return;
		}
		int league = CurrentLeague();
		int stars = CurrentTrophies();
		if (stars < TrophiesGoal(league))
		{
			return;
		}
		if (FinishLeague(true, league, stars, 1))
		{
			MapSceneManager.mustShowLvlUp = true;
		}
		SetLeagueEnd(Server.CurrentLeagueEnd);
	}

	/// <summary>
	/// When the player's league has run out, asks the server for the final place, records the
	/// result (a win from the prize places) and starts the next league. Before the first
	/// level-up the league only moves on.
	/// </summary>
	private static bool FinishLeagueIfTimedOut()
	{
		DateTime end;
		if (!TryGetLeagueEnd(out end) || Server.Now < end)
		{
			return false;
		}
		if (!SecurePlayerPrefs.HasKey("lvlup1_shown"))
		{
			SetLeagueEnd(Server.CurrentLeagueEnd);
			return false;
		}
		int league = CurrentLeague();
		int stars = CurrentTrophies();
		LeagueResult result = Server.GetLeagueResult(league, end, TrophiesGoal(league), LocalPlayerRecord());
		FinishLeague(result.Place <= PrizePlaces, league, stars, result.Place);
		SetLeagueEnd(Server.CurrentLeagueEnd);
		return true;
	}

	/// <summary>
	/// Saves the result for the league end screen and resets the trophies; a win below the last
	/// level raises the avatar level, gives an ability point and marks the level-up to show.
	/// Returns whether the level went up.
	/// </summary>
	private static bool FinishLeague(bool win, int league, int stars, int place)
	{
		LeagueEndMenuScript.SetLeagueResults(win, league, stars, place);
		SecurePlayerPrefs.SetInt("current_stars_count", 0);
		if (win && league < Constants.starsToLvlUp.Length)
		{
			SecurePlayerPrefs.SetInt("current_avatar_lvl", league + 1);
			int points = 0;
			if (SecurePlayerPrefs.HasKey("unspent_ability_points"))
			{
				points = SecurePlayerPrefs.GetInt("unspent_ability_points");
			}
			SecurePlayerPrefs.SetInt("unspent_ability_points", points + 1);
			SecurePlayerPrefs.SetBool("must_show_lvl_up", true);
			return true;
		}
		SecurePlayerPrefs.DeleteKey("must_show_lvl_up");
		return false;
	}

	private static bool TryGetLeagueEnd(out DateTime end)
	{
		end = DateTime.MinValue;
		if (!SecurePlayerPrefs.HasKey(LeagueEndKey))
		{
			return false;
		}
		long ticks;
		if (!long.TryParse(SecurePlayerPrefs.GetString(LeagueEndKey), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
		{
			return false;
		}
		end = new DateTime(ticks, DateTimeKind.Utc);
		return true;
	}

	private static void SetLeagueEnd(DateTime endUtc)
	{
		SecurePlayerPrefs.SetString(LeagueEndKey, endUtc.Ticks.ToString(CultureInfo.InvariantCulture));
	}

	private static int CurrentLeague()
	{
		int league = 1;
		if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
		{
			league = SecurePlayerPrefs.GetInt("current_avatar_lvl");
		}
		return Mathf.Max(1, league);
	}

	private static int CurrentTrophies()
	{
		if (SecurePlayerPrefs.HasKey("current_stars_count"))
		{
			return SecurePlayerPrefs.GetInt("current_stars_count");
		}
		return 0;
	}

	private static int TrophiesGoal(int league)
	{
		return Constants.starsToLvlUp[Mathf.Min(Mathf.Max(league, 1), Constants.starsToLvlUp.Length) - 1];
	}

	#endregion

	#region FIGHTS

	/// <summary>
	/// Loads the quick-fight opponent: the one kept under "current_quick_fight_opp" while it fits
	/// the player's level, otherwise a new one from the server, which is then kept.
	/// </summary>
	public void LoadQuickFightOpponent()
	{
		if (IsQuickFightOppLoading)
		{
			return;
		}
		IsQuickFightOppLoading = true;
		QuickFightOppLoadedOk = false;
		StartCoroutine(QuickFightOpponentRequest());
	}

	private IEnumerator QuickFightOpponentRequest()
	{
		yield return new WaitForSecondsRealtime(responseDelay);
		try
		{
			int level = CurrentLeague();
			bool haveOpponent = false;
			ShipSetupData opponent = ShipSetupData.DefaultValue();
			if (SecurePlayerPrefs.HasKey(QuickFightOpponentKey))
			{
				opponent = JsonUtility.FromJson<ShipSetupData>(SecurePlayerPrefs.GetString(QuickFightOpponentKey));
				haveOpponent = !string.IsNullOrEmpty(opponent.ShipName) && Mathf.Abs(opponent.Lvl - level) <= 1;
			}
			if (!haveOpponent)
			{
				opponent = FromRecord(Server.GetQuickFightOpponent(level, GetDeviceId()));
				SecurePlayerPrefs.SetString(QuickFightOpponentKey, JsonUtility.ToJson(opponent));
			}
			QuickFightOpponent = opponent;
			QuickFightOppLoadedOk = true;
		}
		catch (Exception e)
		{
			Debug.Log("Quick fight opponent request failed: " + e.Message);
			QuickFightOppLoadedOk = false;
		}
		IsQuickFightOppLoading = false;

		Action loaded = OnQuickFightOpponentLoaded;
		if (loaded != null)
		{
			loaded();
		}
	}

	/// <summary>
	/// Sends a league fight's result: result 0 when the player won (trophies = stars earned), 1
	/// when the opponent won.
	/// </summary>
	public void PostFightResults(ShipSetupData player, string opponentId, int result, int trophies, string facebookId, int extra = 0)
	{
		PlayerRecord record = ToRecord(player);
		if (record.DeviceId.Length == 0)
		{
			record.DeviceId = GetDeviceId();
		}
		record.FacebookId = facebookId == null || facebookId == "null" ? string.Empty : facebookId;
		StartCoroutine(FightResultsRequest(record, opponentId, result, trophies, record.FacebookId, extra));
	}

	private IEnumerator FightResultsRequest(PlayerRecord player, string opponentId, int result, int trophies, string facebookId, int extra)
	{
		yield return new WaitForSecondsRealtime(responseDelay);
		try
		{
			Server.PostFightResult(player, opponentId, result, trophies, facebookId, extra);
		}
		catch (Exception e)
		{
			Debug.Log("Fight result post failed: " + e.Message);
		}
	}

	/// <summary>
	/// A computer player for the given level, built from the upgrades data: a hull found by that
	/// level, active slots growing with the level and a fitting weapon in each, with rolled
	/// stats, and some abilities.
	/// </summary>
	public static ShipSetupData GeneratePlayer(int avatarLevel)
	{
		if (InventoryScript.hullsData == null || InventoryScript.weaponsData == null)
		{
			InventoryScript.LoadUpgradeData();
		}
		int level = Mathf.Max(1, avatarLevel);

		ShipSetupData ship = ShipSetupData.DefaultValue();
		ship.ID = "gen_" + Guid.NewGuid().ToString("N");
		ship.NickName = nickFirstParts[UnityEngine.Random.Range(0, nickFirstParts.Length)] + nickSecondParts[UnityEngine.Random.Range(0, nickSecondParts.Length)];
		ship.Lvl = level;
		ship.Trophies = UnityEngine.Random.Range(0, TrophiesGoal(level));
		ship.Mana = UnityEngine.Random.Range(0, 16);

		List<string> hulls = new List<string>();
		List<int> weights = new List<int>();
		foreach (string key in InventoryScript.hullsData.Keys)
		{
			if (InventoryScript.hullsData[key].availibleFrom <= level)
			{
				hulls.Add(key);
				weights.Add(MaterialWeight(InventoryScript.hullsData[key].mat, level));
			}
		}
		if (hulls.Count == 0)
		{
			foreach (string key in InventoryScript.hullsData.Keys)
			{
				hulls.Add(key);
				weights.Add(1);
			}
		}
		ship.ShipName = hulls[WeightedRandomIdx(weights)];
		InventoryScript.HullUpgradeData hull = InventoryScript.hullsData[ship.ShipName];
		ship.ShipTier = UnityEngine.Random.Range(0, Mathf.Min(hull.tiers.Count, 1 + level / 6));
		ship.ShipHpFromNominal = 1f + UnityEngine.Random.Range(Constants.HullHpMultMinRand, Constants.HullHpMultMaxRand);

		int slots = Mathf.Min(SlotCount, 1 + level / 4);
		for (int i = 0; i < slots; i++)
		{
			ship.ShipActiveSlots[i] = true;
		}
		ship.ShipActiveSlots = InventoryScript.Shuffle(ship.ShipActiveSlots);

		List<string> fitting = new List<string>();
		for (int slot = 0; slot < SlotCount; slot++)
		{
			if (!ship.ShipActiveSlots[slot])
			{
				continue;
			}
			fitting.Clear();
			weights.Clear();
			foreach (string key in InventoryScript.weaponsData.Keys)
			{
				InventoryScript.WeaponUpgradeData weapon = InventoryScript.weaponsData[key];
				if (weapon.availibleFrom <= level &&
					(hull.supportedItemTypesPerSlot[slot] == null || Array.IndexOf(hull.supportedItemTypesPerSlot[slot], weapon.type) >= 0))
				{
					fitting.Add(key);
					weights.Add(MaterialWeight(weapon.mat, level));
				}
			}
			if (fitting.Count == 0)
			{
				continue;
			}
			string weaponName = fitting[WeightedRandomIdx(weights)];
			ship.InstalledItemNames[slot] = weaponName;
			ship.InstalledItemTiers[slot] = UnityEngine.Random.Range(0, Mathf.Min(InventoryScript.weaponsData[weaponName].tiers.Count, 1 + level / 5));
			ship.ItemsDmg[slot] = UnityEngine.Random.Range(Constants.WeaponMinDmgMult, Constants.WeaponMaxDmgMult);
			ship.ItemsExtraDmg[slot] = UnityEngine.Random.Range(Constants.WeaponMinExtraDmgMult, Constants.WeaponMaxExtraDmgMult);
			ship.ItemsCritChance[slot] = UnityEngine.Random.Range(Constants.WeaponMinCritChanceMult, Constants.WeaponMaxCritChanceMult);
			ship.ItemsReload[slot] = UnityEngine.Random.Range(Constants.WeaponMinReloadMult, Constants.WeaponMaxReloadMult);
		}

		List<string> abilities = new List<string>(Constants.abilites);
		int abilityCount = Mathf.Min(level / 3, 3);
		for (int i = 0; i < abilityCount && abilities.Count > 0; i++)
		{
			int idx = UnityEngine.Random.Range(0, abilities.Count);
			int tiers = 1;
			if (CapAbilityData.abilitiesData != null && CapAbilityData.abilitiesData.ContainsKey(abilities[idx]))
			{
				tiers = Mathf.Max(1, CapAbilityData.abilitiesData[abilities[idx]].Count);
			}
			ship.ActiveAbilites.Add(abilities[idx] + UnityEngine.Random.Range(0, Mathf.Min(tiers, 1 + level / 8)));
			abilities.RemoveAt(idx);
		}
		return ship;
	}

	/// <summary>
	/// How often an item of a material is picked against the others: the better the material,
	/// the rarer, less so at higher levels.
	/// </summary>
	private static int MaterialWeight(int mat, int level)
	{
		if (mat <= 0)
		{
			return 6;
		}
		if (mat == 1)
		{
			return 2 + level / 5;
		}
		return 1 + level / 8;
	}

	private static int WeightedRandomIdx(List<int> weights)
	{
		int total = 0;
		for (int i = 0; i < weights.Count; i++)
		{
			total += weights[i];
		}
		int roll = UnityEngine.Random.Range(0, total);
		for (int i = 0; i < weights.Count; i++)
		{
			roll -= weights[i];
			if (roll < 0)
			{
				return i;
			}
		}
		return weights.Count - 1;
	}

	#endregion

	#region LEVEL SCORES AND FRIENDS

	/// <summary>
	/// Loads the best scores of the player's Facebook friends on a level (none while logged out).
	/// </summary>
	public void LoadLevelHighscores(int level)
	{
		IsHighscoreLoading = true;
		HighscoreLoadingError = false;
		StartCoroutine(LevelHighscoresRequest(level, FacebookUserId()));
	}

	private IEnumerator LevelHighscoresRequest(int level, string facebookId)
	{
		yield return new WaitForSecondsRealtime(responseDelay);
		try
		{
			LevelHighscoreData data = new LevelHighscoreData();
			foreach (ScoreEntry score in Server.GetLevelHighscores(level, facebookId))
			{
				HighscoreEntry entry = new HighscoreEntry();
				entry.userId = score.UserId;
				entry.name = score.Name;
				entry.score = score.Score;
				data.highscore.Add(entry);
			}
			ThisLvlHighscore = data;
			HighscoreLoadingError = false;
		}
		catch (Exception e)
		{
			Debug.Log("Level highscores request failed: " + e.Message);
			HighscoreLoadingError = true;
		}
		IsHighscoreLoading = false;

		Action loaded = OnHighscoreLoad;
		if (loaded != null)
		{
			loaded();
		}
	}

	/// <summary>
	/// Puts the player's own row into the loaded level scores, in score order, with the better of
	/// this score and the player's best on the level; a row with the same id is replaced.
	/// </summary>
	public void AddPlayerScoreToLeaderboard(string id, int score, string name, int maxScoreForLvl)
	{
		if (ThisLvlHighscore == null)
		{
			ThisLvlHighscore = new LevelHighscoreData();
		}
		List<HighscoreEntry> list = ThisLvlHighscore.highscore;
		list.RemoveAll(e => e.userId == id);

		HighscoreEntry entry = new HighscoreEntry();
		entry.userId = id;
		entry.name = name;
		entry.score = Mathf.Max(score, maxScoreForLvl);
		int at = list.FindIndex(e => e.score < entry.score);
		list.Insert(at < 0 ? list.Count : at, entry);
	}

	public void PostLevelScore(string userId, int level, int score)
	{
		StartCoroutine(LevelScoreRequest(userId, level, score));
	}

	private IEnumerator LevelScoreRequest(string userId, int level, int score)
	{
		yield return new WaitForSecondsRealtime(responseDelay);
		try
		{
			Server.PostLevelScore(userId, level, score);
		}
		catch (Exception e)
		{
			Debug.Log("Level score post failed: " + e.Message);
		}
	}

	/// <summary>
	/// Loads how far the player's Facebook friends have come (none while logged out).
	/// </summary>
	public void LoadFriendsMapMarkes()
	{
		StartCoroutine(FriendsMapMarkersRequest(FacebookUserId()));
	}

	private IEnumerator FriendsMapMarkersRequest(string facebookId)
	{
		yield return new WaitForSecondsRealtime(responseDelay);
		FriendsMapMarkersData data = new FriendsMapMarkersData();
		try
		{
			foreach (FriendProgress friend in Server.GetFriendsProgress(facebookId))
			{
				FriendMapMarker marker = new FriendMapMarker();
				marker.max_level = friend.MaxLevel;
				data.markers.Add(marker);
			}
		}
		catch (Exception e)
		{
			Debug.Log("Friends request failed: " + e.Message);
		}
		FriendsMapMarkers = data;

		Action loaded = OnFriendsMarkersLoad;
		if (loaded != null)
		{
			loaded();
		}
	}

	private static string FacebookUserId()
	{
		if (FB.IsLoggedIn)
		{
			return AccessToken.CurrentAccessToken.UserId;
		}
		return null;
	}

	#endregion

	#region CONVERSION

	/// <summary>
	/// The player as the server should see it: the saved ship setup (or, before one is saved, the
	/// selected hull), with the current nickname, level, trophies and mana.
	/// </summary>
	private static PlayerRecord LocalPlayerRecord()
	{
		ShipSetupData ship = ShipSetupData.DefaultValue();
		if (SecurePlayerPrefs.HasKey("current_players_ship_setup"))
		{
			ship = JsonUtility.FromJson<ShipSetupData>(SecurePlayerPrefs.GetString("current_players_ship_setup"));
		}
		if (string.IsNullOrEmpty(ship.ShipName))
		{
			ship = SetupOfSelectedHull();
		}
		ship.DeviceId = GetDeviceId();
		ship.NickName = SecurePlayerPrefs.HasKey("nickname") ? SecurePlayerPrefs.GetString("nickname") : string.Empty;
		ship.Lvl = CurrentLeague();
		ship.Trophies = CurrentTrophies();
		if (SecurePlayerPrefs.HasKey("current_mana"))
		{
			ship.Mana = SecurePlayerPrefs.GetInt("current_mana");
		}
		return ToRecord(ship);
	}

	/// <summary>
	/// The selected hull (or the first) of the inventory with its installed weapons; the starting
	/// hull while the inventory is not loaded.
	/// </summary>
	private static ShipSetupData SetupOfSelectedHull()
	{
		ShipSetupData ship = ShipSetupData.DefaultValue();
		if (InventoryScript.hullsInventory.hullsList != null && InventoryScript.hullsInventory.hullsList.Count > 0)
		{
			InventoryScript.InventoryHullData hull = InventoryScript.hullsInventory.hullsList[0];
			foreach (InventoryScript.InventoryHullData h in InventoryScript.hullsInventory.hullsList)
			{
				if (h.selected)
				{
					hull = h;
					break;
				}
			}
			ship.ShipName = hull.name;
			ship.ShipTier = hull.currentTier;
			ship.ShipActiveSlots = (bool[])hull.activeSlots.Clone();
			ship.ShipHpFromNominal = hull.hpFromNominal;
			if (InventoryScript.weaponInventory.weaponList != null)
			{
				foreach (InventoryScript.InventoryWeaponData w in InventoryScript.weaponInventory.weaponList)
				{
					if (w.installedSlotIdx < 0 || w.installedSlotIdx >= SlotCount)
					{
						continue;
					}
					ship.InstalledItemNames[w.installedSlotIdx] = w.name;
					ship.InstalledItemTiers[w.installedSlotIdx] = w.currentTier;
					ship.ItemsDmg[w.installedSlotIdx] = w.dmgFromNominal;
					ship.ItemsExtraDmg[w.installedSlotIdx] = w.extraDmgFromNominal;
					ship.ItemsCritChance[w.installedSlotIdx] = w.critChanceFromNominal;
					ship.ItemsReload[w.installedSlotIdx] = w.realodFromNominal;
				}
			}
		}
		else
		{
			if (InventoryScript.hullsData == null)
			{
				InventoryScript.LoadUpgradeData();
			}
			foreach (string key in InventoryScript.hullsData.Keys)
			{
				ship.ShipName = key;
				break;
			}
			ship.ShipActiveSlots[0] = true;
		}
		return ship;
	}

	private static PlayerRecord ToRecord(ShipSetupData ship)
	{
		PlayerRecord r = new PlayerRecord();
		r.Id = ship.ID ?? string.Empty;
		r.DeviceId = ship.DeviceId ?? string.Empty;
		r.NickName = ship.NickName ?? string.Empty;
		r.Lvl = ship.Lvl;
		r.Trophies = ship.Trophies;
		r.Mana = ship.Mana;
		r.ShipName = ship.ShipName ?? string.Empty;
		r.ShipTier = ship.ShipTier;
		r.ShipHpFromNominal = ship.ShipHpFromNominal;
		for (int i = 0; i < SlotCount; i++)
		{
			r.ShipActiveSlots[i] = ship.ShipActiveSlots != null && i < ship.ShipActiveSlots.Length && ship.ShipActiveSlots[i];
			r.InstalledItemNames[i] = ship.InstalledItemNames != null && i < ship.InstalledItemNames.Length && ship.InstalledItemNames[i] != null ? ship.InstalledItemNames[i] : string.Empty;
			r.InstalledItemTiers[i] = ship.InstalledItemTiers != null && i < ship.InstalledItemTiers.Length ? ship.InstalledItemTiers[i] : 0;
			r.ItemsDmg[i] = ship.ItemsDmg != null && i < ship.ItemsDmg.Length ? ship.ItemsDmg[i] : 1f;
			r.ItemsExtraDmg[i] = ship.ItemsExtraDmg != null && i < ship.ItemsExtraDmg.Length ? ship.ItemsExtraDmg[i] : 1f;
			r.ItemsCritChance[i] = ship.ItemsCritChance != null && i < ship.ItemsCritChance.Length ? ship.ItemsCritChance[i] : 1f;
			r.ItemsReload[i] = ship.ItemsReload != null && i < ship.ItemsReload.Length ? ship.ItemsReload[i] : 1f;
		}
		if (ship.ActiveAbilites != null)
		{
			r.ActiveAbilities.AddRange(ship.ActiveAbilites);
		}
		return r;
	}

	private static ShipSetupData FromRecord(PlayerRecord r)
	{
		ShipSetupData ship = ShipSetupData.DefaultValue();
		ship.ID = r.Id;
		ship.DeviceId = r.DeviceId;
		ship.NickName = r.NickName;
		ship.Lvl = r.Lvl;
		ship.Trophies = r.Trophies;
		ship.Mana = r.Mana;
		ship.ShipName = r.ShipName;
		ship.ShipTier = r.ShipTier;
		ship.ShipHpFromNominal = r.ShipHpFromNominal;
		for (int i = 0; i < SlotCount; i++)
		{
			ship.ShipActiveSlots[i] = r.ShipActiveSlots[i];
			ship.InstalledItemNames[i] = r.InstalledItemNames[i] ?? string.Empty;
			ship.InstalledItemTiers[i] = r.InstalledItemTiers[i];
			ship.ItemsDmg[i] = r.ItemsDmg[i];
			ship.ItemsExtraDmg[i] = r.ItemsExtraDmg[i];
			ship.ItemsCritChance[i] = r.ItemsCritChance[i];
			ship.ItemsReload[i] = r.ItemsReload[i];
		}
		ship.ActiveAbilites.AddRange(r.ActiveAbilities);
		return ship;
	}

	#endregion
}
