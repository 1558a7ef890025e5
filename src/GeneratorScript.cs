/*
 * Runs one level of a side-scrolling sea battle. At Awake it draws the level's enemy patterns and
 * picks the weather; each frame it keeps pooled scenery strips (shore, background, midground,
 * three wave rows, clouds) tiled around the camera and returns strips that leave that range to the
 * pool. Enemies come through a callback chain: Update's first pass spawns the boss or multiplayer
 * opponent with one announcement pattern, StartCameraComplete hides them and spawns the player,
 * and SetPlayerSpawnedFlag starts OnPatternDead, which spawns tutorial patterns, then drawn
 * patterns one at a time, then reactivates the final enemy. The placement methods share the
 * scratch fields tmpObj, tmpVector and the loop counter i, and objectsToRemove gathers strips for
 * a later despawn batch. DespawnLevel stops Update and spreads pool returns over several frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SecPlayerPrefs;
using SPStudios.Tools;

public class GeneratorScript : MonoBehaviour
{
	/// <summary>
	/// Set only by SetPlayerSpawnedFlag; until then OnPatternDead clears the current pattern but
	/// spawns nothing, so nothing advances the level while start dialogs are open.
	/// </summary>
	private bool isPlayerSetUp;
	
	[SerializeField] private GameObject Shore;
	/// <summary>
	/// A shoreWidth of 0 or less switches the shore layer off in Start; the same rule holds for the
	/// background, midground and cloud widths below.
	/// </summary>
	[SerializeField] private float shoreYPos, shoreWidth;
	[SerializeField] private GameObject Background;
	[SerializeField] private GameObject Midground;
	[SerializeField] private float backgroundYPos, backgroundWidth, midgroundYPos, midgroundWidth;
	/// <summary>
	/// AddWave treats index 0 as the front row, 1 as the mid row and any higher index as the back
	/// row. GenerateWavesIfRequred always reads waveWidths[0], [1] and [2], so both arrays need at
	/// least three entries.
	/// </summary>
	[SerializeField] private GameObject[] availableWavesForZone;
	[SerializeField] private float[] waveWidths;
	[SerializeField] private GameObject Clouds;
	/// <summary>
	/// cloudHight is copied to CameraFollow.cloudsHeight in Awake. cloudYPos is applied as a local
	/// Y under cloudsConteiner by AddCloud.
	/// </summary>
	[SerializeField] private float cloudYPos, cloudWidth, cloudHight;
	[SerializeField] private float groundWidth = 20.48f;
	[SerializeField] private GameObject Ground;

	/// <summary>
	/// Wave blocks are tracked by localPosition under these parents, so the wave bounds subtract
	/// each parent's world X.
	/// </summary>
	[SerializeField] private Transform frontWaves;
	[SerializeField] private Transform midWaves;
	[SerializeField] private Transform backWaves;
	[SerializeField] private Transform frontLayerConteiner;
	[SerializeField] private Transform shoreConteiner;
	[SerializeField] private Transform backgroundConteiner;
	[SerializeField] private Transform midgroundConteiner;
	[SerializeField] private Transform groundConteiner;
	[SerializeField] private Transform cloudsConteiner;
	
	[SerializeField] private Transform mpOpponentContainer;
	
	/// <summary>
	/// Each list holds the live pooled pieces of one layer. A piece leaves its list only in
	/// Update's despawn batch, and DespawnLevelAsync walks every list again at the end.
	/// </summary>
	private List<GameObject> currentShoreBlocks;
	private List<GameObject> currentBackgroundBlocks;
	private List<GameObject> currentMidgroundBlocks;
	private List<GameObject> currentFrontWavesBlocks;
	private List<GameObject> currentMidWavesBlocks;
	private List<GameObject> currentBackWavesBlocks;
	private List<GameObject> currentGround;
	private List<GameObject> currentClouds;
	/// <summary>
	/// Visible world width is 2 * orthographic size * aspect; for example, size 5 at aspect 16/9
	/// gives about 17.78. InBurstMode switches screenWidthInPoints between the original and tesla
	/// widths.
	/// </summary>
	private float screenWidthInPoints, origScreenWidthInPoints, teslaScreenWidthInPoints;
	
	private GameObject bossObject;
	private GameObject opponentObj;
	private float cameraOrigXPos;
	
	/// <summary>
	/// The scenery pass runs when the frame counter reaches this value; the counter then resets to
	/// 0. So 5 means every 6th frame during the intro, and the 30 set by StartCameraComplete means
	/// every 31st frame.
	/// </summary>
	private int generateLvlEveryFrame = 5;
	/// <summary>
	/// Queue of pattern pool names. AddObject spawns entry 0 and removes it, while the announcement
	/// spawns the last entry and leaves it in place.
	/// </summary>
	private List<string> availablePatterns;
	private PlayerScript player;
	/// <summary>
	/// Stays 0 when no avatar level is saved; level 0 also keeps the HUD buttons hidden in
	/// SpawnPlayer.
	/// </summary>
	private int Level;
	
	public GameObject BossObject
	{
		get { return bossObject; }
	}

	
	
	private bool inBurstMode;
	/// <summary>
	/// This property has only a setter. Flipping it changes every bound and spawn X built from
	/// screenWidthInPoints; bounds that use teslaScreenWidthInPoints directly do not move.
	/// </summary>
	public bool InBurstMode
	{
		set {
			inBurstMode = value;
			screenWidthInPoints = inBurstMode ? teslaScreenWidthInPoints : origScreenWidthInPoints;
		}
	}
	
	// SPAWN MANAGEMENT
	void Awake()
	{
		// Awake runs before any Start or Update, so availablePatterns and the layer lists already
		// exist when the first Update pass uses them.
		CameraFollow.cloudsHeight = cloudHight;
		
		if (SecurePlayerPrefs.HasKey("current_avatar_lvl"))
			Level = SecurePlayerPrefs.GetInt("current_avatar_lvl");
		
		// The presence of the quick-fight key chooses the progression name; for example, level 3
		// gives "League3" without the key and "QuickFight3" with it.
		if(!SecurePlayerPrefs.HasKey("quick_fight_flag"))
			AnalyticsEventsHandler.TrackProgressionStart("League"+Level);
		else
			AnalyticsEventsHandler.TrackProgressionStart("QuickFight"+Level);
		
		availablePatterns = new List<string>();
		
		// Patterns are drawn without replacement from a copy, so one level never repeats a
		// pattern. With fewer unlocked than patternsInLvl (two boats before the quick-fight drop
		// guarantee), all the unlocked ones are drawn.
		List<string> undrawnPatterns = new List<string>(LevelsLibrary.unlockedPatterns);
		for (int i = 0; i < LevelsLibrary.patternsInLvl && undrawnPatterns.Count > 0; ++i)
		{
			int rnd = UnityEngine.Random.Range(0, undrawnPatterns.Count);
			availablePatterns.Add(undrawnPatterns[rnd]);
			undrawnPatterns.RemoveAt(rnd);
		}
		
		// Only indexes 1 to 4 start anything. Index 4 plays no particle system here; instead it
		// enables timed ground bubbles, which Update starts on its first pass.
		if (LevelsLibrary.weatherEffectsIdx == 1)
			RainEffect.Play();
		else if(LevelsLibrary.weatherEffectsIdx == 2)
			FullGroundBubbles.Play();
		else if(LevelsLibrary.weatherEffectsIdx == 3)
			SnowEffect.Play();
		else if(LevelsLibrary.weatherEffectsIdx == 4)
			isBubblesFromGroundActive = true;
		
		currentShoreBlocks = new List<GameObject>();
		currentBackgroundBlocks = new List<GameObject>();
		currentMidgroundBlocks = new List<GameObject>();
		currentFrontWavesBlocks = new List<GameObject>();
		currentMidWavesBlocks = new List<GameObject>();
		currentBackWavesBlocks = new List<GameObject>();
		currentGround = new List<GameObject>();
		currentClouds = new List<GameObject>();

		// EnemiesInLvlCount is static and outlives this component, so it is zeroed per level here.
		// OnEnemyPatternSpawned and ActivateFinalEnemy add to it.
		EnemiesInLvlCount = 0;
	}
	
	/// <summary>
	/// Called once the camera has reached the level start. It records the camera X used as the
	/// anchor for player and pattern placement, hides the announced boss or opponent until
	/// ActivateFinalEnemy shows it again, removes the announcement pattern, slows the scenery pass
	/// and spawns the player.
	/// </summary>
	public void StartCameraComplete()
	{
		// load current leader board
		if(BackendCommunicationHandler.instance != null)
			BackendCommunicationHandler.instance.LoadLevelHighscores(Level);

		// cameraOrigXPos anchors the player X here and the X of normal patterns in AddObject, so
		// it must be read only after the camera move ends.
		cameraOrigXPos = cameraScript.transform.position.x;
		if (LevelsLibrary.bossIdx > 0)
			bossObject.SetActive(false);
		else
			opponentObj.SetActive(false);
		
		// currentPatternScript still points at the announcement pattern from AddObject(true). Only
		// OnPatternDead in this class sets it back to null, and until then AddObject refuses to
		// spawn.
		currentPatternScript.DespawnAnauncementPattern();
		generateLvlEveryFrame = 30;
		
		SpawnPlayer();
	}
	
	/// <summary>
	/// Player X is the spawn point X plus cameraOrigXPos minus half the screen width plus 2.2. For
	/// example, camera 10, width 17.78 and spawn X 0 give 10 - 8.89 + 2.2 = 3.31, i.e. 2.2 units in
	/// from the left edge. If the pool returns null, HandleStartDialogs is never scheduled.
	/// </summary>
	void SpawnPlayer()
	{
		GameObject playerObj =  QuickPool.ObjectsPool.Spawn(SpecialEffectsHelper.playerShip.ShipName);
		if (playerObj != null) {
			playerObj.transform.parent = transform.parent;

			player = playerObj.GetComponent<PlayerScript>();
			Vector3 playerPos = player.SpawnPoint;
			playerPos.x += cameraOrigXPos-screenWidthInPoints*0.5f+2.2f;
			playerObj.transform.localPosition = playerPos;

			Singletons.Get<SpecialEffectsHelper>().SetPlayerScript(player);
			
			if(Level > 0)
				player.GameHud.ShowButtons();
			
			// Invoke runs on scaled time, so this 1.25 s delay stretches under slow motion.
			Invoke("HandleStartDialogs", 1.25f);
		}
	}
	
	/// <summary>
	/// When a start dialog is shown, the flag is not set here, so the pattern chain waits until
	/// SetPlayerSpawnedFlag is called from outside.
	/// </summary>
	void HandleStartDialogs()
	{
		if(!Singletons.Get<SpecialEffectsHelper>().ShowStartLvlDialogIfExists())
			SetPlayerSpawnedFlag();
	}
	
	/// <summary>
	/// With no current pattern, this OnPatternDead call spawns the first tutorial or drawn pattern.
	/// </summary>
	public void SetPlayerSpawnedFlag()
	{
		isPlayerSetUp = true;
		OnPatternDead();
	}
	
	CameraFollow cameraScript;
	Transform cameraTransform;
	/// <summary>
	/// Start runs after Awake. It derives the two view widths from the camera, sets the layer
	/// switches and builds the tutorial queue that OnPatternDead drains before any drawn pattern.
	/// </summary>
	void Start()
	{
		objectsToRemove = new List<GameObject>();
		
		cameraScript = Camera.main.GetComponent<CameraFollow>();
		cameraTransform = cameraScript.transform;

		// For example, originalSize 5 at aspect 1.5 gives 15 world units.
		origScreenWidthInPoints = 2 * cameraScript.originalSize * Camera.main.aspect;
		teslaScreenWidthInPoints = 2 * cameraScript.teslaSize * Camera.main.aspect;
		screenWidthInPoints = origScreenWidthInPoints;

		tmpVector = Vector3.zero;

		hasClouds = cloudWidth > 0;
		hasMidground = midgroundWidth > 0;
		hasBackground = backgroundWidth > 0;
		hasShore = shoreWidth > 0;
		
		tutorialIndexes = new List<int>();
		tutorialPatterns = new List<string>();

		// tutorialIndexes and tutorialPatterns are parallel lists filled in this fixed order. Each
		// feature is queued when it has a saved tier but no learned key; the cannon needs only the
		// missing learned key.
		if(!SecurePlayerPrefs.HasKey("cannon_is_learned"))
		{
			tutorialIndexes.Add(0);
			tutorialPatterns.Add("pattern_base_boat_0");
		}
		if(SecurePlayerPrefs.HasKey("underwater_thunderstrike_current_tier") && !SecurePlayerPrefs.HasKey("underwater_thunderstrike_is_learned"))
		{
			tutorialIndexes.Add(6);
			tutorialPatterns.Add("pattern_15_1");
		}
		if(SecurePlayerPrefs.HasKey("water_thunderstrike_current_tier") && !SecurePlayerPrefs.HasKey("water_thunderstrike_is_learned"))
		{
			tutorialIndexes.Add(16);
			tutorialPatterns.Add("pattern_17");
		}
		if(SecurePlayerPrefs.HasKey("air_thunderstrike_current_tier") && !SecurePlayerPrefs.HasKey("air_thunderstrike_is_learned"))
		{
			tutorialIndexes.Add(26);
			tutorialPatterns.Add("pattern_16_1");
		}
		if(SecurePlayerPrefs.HasKey("slowmo_current_tier") && !SecurePlayerPrefs.HasKey("slowmo_is_learned"))
		{
			tutorialIndexes.Add(7);
			tutorialPatterns.Add("pattern_9_1");
		}
		if(SecurePlayerPrefs.HasKey("shield_current_tier") && !SecurePlayerPrefs.HasKey("shield_is_learned"))
		{
			tutorialIndexes.Add(8);
			tutorialPatterns.Add("pattern_18_1");
		}
		if(SecurePlayerPrefs.HasKey("tesla_current_tier") && !SecurePlayerPrefs.HasKey("tesla_is_learned"))
		{
			tutorialIndexes.Add(9);
			tutorialPatterns.Add("pattern_19_1");
		}
		
		// The rocket tutorial is set directly and queues no pattern, and only when no other
		// tutorial is queued.
		if(tutorialIndexes.Count == 0 && SecurePlayerPrefs.HasKey("must_show_rocket_tutor"))
			SpecialEffectsHelper.currentTutorial = 2;
	}

    GameObject tmpObj;

    /// <summary>
    /// Spawns the head tutorial pattern with its right edge on the camera's right screen edge: x =
    /// camera x + half width - half pattern width. The entry is not removed here; CompleteTutorial
    /// pops it. On a null spawn, currentPatternScript stays null and nothing is rescheduled.
    /// </summary>
    void SpawnTutorialPattern()
	{
		tmpObj = null;
		tmpObj = QuickPool.ObjectsPool.Spawn(tutorialPatterns[0]);
		if (tmpObj == null)
		{
			return;
		}
		SpecialEffectsHelper.currentTutorial = tutorialIndexes[0];
		currentPatternScript = tmpObj.GetComponent<EnemyPatternScript>();
		tmpVector = Vector3.zero;
		tmpVector.x = cameraTransform.position.x + screenWidthInPoints * 0.5f - currentPatternScript.PatternWidth/2;
		tmpObj.transform.position = tmpVector;
		
		currentPatternScript.Reset(true); 
	}
	
	/// <summary>
	/// Invoked 0.5 s after OnEnemyPatternSpawned(true). Values of 2000 and above take the
	/// multi-connect path with all alive enemies; lower values point at the first alive enemy, so
	/// at least one must be alive.
	/// </summary>
	void ShowTutorial()
	{
		if (tutorialIndexes.Count > 0) {
			if(tutorialIndexes[0] >= 2000) // this is number of tutor NOT index of tutorial
			{
				Singletons.Get<SpecialEffectsHelper>().SetMultiConnectTutorial(tutorialIndexes[0], currentPatternScript.GetAliveEnemies());
			}
			else
				Singletons.Get<SpecialEffectsHelper>().ShowTutorial(tutorialIndexes[0], currentPatternScript.GetAliveEnemies()[0].transform.position);
		}
	}
	
	/// <summary>
	/// Pops the head of both tutorial lists together to keep them aligned; entry 0 also re-enables
	/// the weapon and touch. It reads index 0, so it must only run while a tutorial is queued.
	/// </summary>
	public void CompleteTutorial()
	{
		if (tutorialIndexes[0] == 0) {
			PlayerScript.weaponDisabledForTutor = false;
			player.EnableTouch();
		}

		tutorialIndexes.RemoveAt(0);
		tutorialPatterns.RemoveAt(0);
		player.GameHud.CompleteTutorial();
	}
	
	
	// LevelGeneration
	bool levelBaseSpawned;
	
	/// <summary>
	/// The first pass builds every layer at once and spawns the announcement. After that, the
	/// bubble timer runs on unscaled time, so it keeps counting under slow motion, and the scenery
	/// pass runs only on counter frames.
	/// </summary>
	void Update()
	{
		if(LvlDespawned) return;
		
		if (!levelBaseSpawned)
		{
			if (hasShore)
				GenerateShoreIfRequred();
			if (hasBackground)
				GenerateBackgroundIfRequred();
			GenerateWavesIfRequred();
			if (hasMidground)
				GenerateMidgroundIfRequred();
			if (hasClouds)
				GenerateCloudsIfRequred();
			
			// This list must exist before SpawnBubbleIfRequired first prunes it.
			bubblesFromGroundList = new List<GameObject>();
			if (isBubblesFromGroundActive)
				SpawnBubbleIfRequired();
			SpawnEnemyAnouncement();
			levelBaseSpawned = true;
		}
		
		if (timerToNextBubbleSpawn > 0) {
			timerToNextBubbleSpawn -= Time.unscaledDeltaTime;
			if(timerToNextBubbleSpawn <= 0)
				SpawnBubbleIfRequired();
		}
		
		if (frameCounterEnemyAndWaterSpawn == generateLvlEveryFrame) {
			frameCounterEnemyAndWaterSpawn = 0;
			
			// objectsToRemove does not record a piece's layer, so each piece is removed from every
			// list; Remove on a list without it does nothing. Despawning first means the
			// generators below measure only pieces that are still live.
			for (i = 0; i < objectsToRemove.Count; ++i) {
				QuickPool.ObjectsPool.Despawn(objectsToRemove[i]);
				currentShoreBlocks.Remove(objectsToRemove[i]);
				currentBackgroundBlocks.Remove(objectsToRemove[i]);
				currentMidgroundBlocks.Remove(objectsToRemove[i]);
				currentGround.Remove(objectsToRemove[i]);
				currentFrontWavesBlocks.Remove(objectsToRemove[i]);
				currentMidWavesBlocks.Remove(objectsToRemove[i]);
				currentBackWavesBlocks.Remove(objectsToRemove[i]);
				currentClouds.Remove(objectsToRemove[i]);

			}
			
			objectsToRemove.Clear();
			
			if (hasShore)
				GenerateShoreIfRequred();
			if (hasBackground)
				GenerateBackgroundIfRequred();
			GenerateWavesIfRequred();
			if (hasMidground)
				GenerateMidgroundIfRequred();
			if (hasClouds)
				GenerateCloudsIfRequred();
		}
		else
			frameCounterEnemyAndWaterSpawn++;
	}
	
	/// <summary>
	/// Clears the current pattern, then chooses the next step: tutorials while any are queued, then
	/// the next drawn pattern, then the final enemy once both queues are empty. It does nothing
	/// before SetPlayerSpawnedFlag or after the player dies. If a tutorial pattern dies before
	/// CompleteTutorial pops it, the same tutorial is spawned again.
	/// </summary>
	public void OnPatternDead()
	{
		currentPatternScript = null;
		if (!isPlayerSetUp || player.Dead)
			return;
		
		if (availablePatterns.Count > 0 || tutorialIndexes.Count > 0)
		{
			if(tutorialIndexes.Count > 0) {
				SpawnTutorialPattern();
			}
			else
			{
				AddObject();
			}
		}
		else
		{
			ActivateFinalEnemy();
		}
	}
	
	/// <summary>
	/// Calls AddObject with default arguments, so it can be named in Invoke.
	/// </summary>
	void AddObjectAfterDelay(){
		AddObject();
	}
	
	/// <summary>
	/// Looks for the alive enemy with the smallest local X, i.e. the leftmost, and points the tesla
	/// hand at it. A NullReferenceException from that call is caught and ignored.
	/// </summary>
	public void ShowTeslaTutorial()
	{
		player.GameHud.HideTutorialHand();

		Transform firstEnemy = null;
		
		if(currentPatternScript.GetAliveEnemies().Count > 0){
			firstEnemy = currentPatternScript.GetAliveEnemies()[0].transform;
		}
		
		for (i = 0; i < currentPatternScript.GetAliveEnemies().Count; ++i)
		{
			if(currentPatternScript.GetAliveEnemies()[i].transform.localPosition.x < firstEnemy.localPosition.x)
				firstEnemy = currentPatternScript.GetAliveEnemies()[i].transform;
		}
		
		try
		{
			Singletons.Get<SpecialEffectsHelper>().ShowTeslaTutorialHand(firstEnemy);
		}
		catch (System.NullReferenceException){
		}
	}
	
	/// <summary>
	/// The new strip's left edge is shoreEndX, so its center is shoreEndX + half width; for
	/// example, end 12 and width 8 put the center at 16. AddBackground and AddMidground place their
	/// strips the same way.
	/// </summary>
	void AddShore(float shoreEndX) {
		tmpObj = null;
		tmpObj = QuickPool.ObjectsPool.Spawn(Shore);
		if (tmpObj == null) {
			return;
		}
		tmpObj.transform.parent = shoreConteiner.transform;
		
		tmpVector.x = shoreEndX + shoreWidth/2;
		tmpVector.y = shoreYPos;
		tmpObj.transform.position = tmpVector;
		
		currentShoreBlocks.Add(tmpObj);
	}
	
	void AddBackground(float backgroundEndX)
	{
		tmpObj = null;
		tmpObj = QuickPool.ObjectsPool.Spawn(Background);
		if (tmpObj == null) {
			return;
		}
		tmpObj.transform.parent = backgroundConteiner.transform;
		
		tmpVector.x = backgroundEndX + backgroundWidth/2;
		tmpVector.y = backgroundYPos;
		tmpObj.transform.position = tmpVector;
		
		currentBackgroundBlocks.Add(tmpObj);
	}
	
	void AddMidground(float midgroundEndX)
	{
		tmpObj = null;
		tmpObj = QuickPool.ObjectsPool.Spawn(Midground);
		if (tmpObj == null) {
			return;
		}
		tmpObj.transform.parent = midgroundConteiner.transform;
		
		tmpVector.x = midgroundEndX + midgroundWidth/2;
		tmpVector.y = midgroundYPos;
		tmpObj.transform.position = tmpVector;
		
		currentMidgroundBlocks.Add(tmpObj);
	}
	
	/// <summary>
	/// The Y here matches the ground-bubble Y in SpawnBubbleIfRequired: -3.92 on 4:3 screens and
	/// -2.95 otherwise.
	/// </summary>
	void AddGround(float farthestGroundEndX)
	{
		tmpObj = null;
		tmpObj = QuickPool.ObjectsPool.Spawn(Ground);
		if (tmpObj == null) {
			return;
		}
		tmpObj.transform.parent = groundConteiner.transform;
		
		tmpVector.x = farthestGroundEndX + groundWidth*0.5f;
		if(SpecialEffectsHelper.is43Screen)
			tmpVector.y = -3.92f;
		else
			tmpVector.y = -2.95f;
		tmpObj.transform.position = tmpVector;
		currentGround.Add(tmpObj);
	}
	
	/// <summary>
	/// Unlike the other Add methods, xPos is a local X under the row's parent and is used as the
	/// block's center, not its left edge.
	/// </summary>
	void AddWave(float xPos, int waveIdx)
	{
		tmpObj = null;
		tmpObj = QuickPool.ObjectsPool.Spawn(availableWavesForZone[waveIdx]);
		if (tmpObj == null) {
			return;
		}
		
		tmpVector = Vector2.zero;
		tmpVector.x = xPos;
		if (waveIdx == 0)
		{
			currentFrontWavesBlocks.Add(tmpObj);
			tmpVector.y = -0.36f;
			tmpObj.transform.parent = frontWaves.transform;
		}
		else if(waveIdx == 1)
		{
			currentMidWavesBlocks.Add(tmpObj);
			tmpVector.y = 0.4f;
			tmpObj.transform.parent = midWaves.transform;
		}
		else
		{
			currentBackWavesBlocks.Add(tmpObj);
			tmpVector.y = 0;
			tmpObj.transform.parent = backWaves.transform;
		}
		
		tmpObj.transform.localPosition = tmpVector;
	}

	/// <summary>
	/// After parenting, the world X is set first, then read back as a local X and written together
	/// with cloudYPos as a local Y. So X follows the world layout while Y sits in the container's
	/// space, and local Z becomes 0.
	/// </summary>
	void AddCloud(float xPos)
	{
		tmpObj = null;
		tmpObj = QuickPool.ObjectsPool.Spawn(Clouds);
		if (tmpObj == null) {
			return;
		}
		
		tmpVector = Vector3.zero;
		tmpVector.x = xPos + cloudWidth*0.5f;
		tmpVector.y = cloudYPos;

		currentClouds.Add(tmpObj);
		tmpObj.transform.parent = cloudsConteiner;
		
		tmpObj.transform.position = tmpVector;
		tmpVector.x = tmpObj.transform.localPosition.x;
		tmpVector.y = cloudYPos;
		tmpObj.transform.localPosition = tmpVector;
	}

    /// <summary>
    /// The range runs from camera x - 0.6 * tesla width to camera x + 0.6 * current width, which
    /// reaches 10% past each half view. Pieces fully outside it are queued for removal; the kept
    /// pieces give the highest end and lowest begin, and the loops tile outward from there. For
    /// example, camera 0, tesla width 20, current width 15 and width 8 with no pieces: the right
    /// loop places left edges at -12, -4 and 4, and nearestBeginX drops to -12, so the left loop
    /// adds nothing.
    /// </summary>
    void GenerateShoreIfRequred()
	{
		float farLEFT = cameraTransform.position.x - teslaScreenWidthInPoints * 0.6f;
		float farRIGHT = cameraTransform.position.x + screenWidthInPoints*0.6f;
		
		float farthestEndX = farLEFT;
		float nearestBeginX = farRIGHT;
		
		for (i = 0; i < currentShoreBlocks.Count; ++i)
		{
			float shoreBeginX = currentShoreBlocks[i].transform.position.x - shoreWidth * 0.5f;
			float shoreEndX = shoreBeginX + shoreWidth;
			
			if (shoreEndX < farLEFT || shoreBeginX > farRIGHT)
			{
				objectsToRemove.Add(currentShoreBlocks[i]);
				continue;
			}
			else
			{
				farthestEndX = Mathf.Max(farthestEndX, shoreEndX);
				nearestBeginX = Mathf.Min(nearestBeginX, shoreBeginX);
			}
		}
		while (farthestEndX < farRIGHT)
		{
			AddShore(farthestEndX);
			nearestBeginX = Mathf.Min(nearestBeginX, farthestEndX);
			farthestEndX += shoreWidth;
		}
		while (nearestBeginX > farLEFT)
		{
			AddShore(nearestBeginX - shoreWidth);
			nearestBeginX -= shoreWidth;
		}
	}
	
	void GenerateBackgroundIfRequred()
	{
		// Unlike the shore, the wider tesla width sets the right bound here and the current width
		// the left one.
		float farRIGHT = cameraTransform.position.x + teslaScreenWidthInPoints*0.6f;
		float farLEFT = cameraTransform.position.x - screenWidthInPoints*0.6f;
		
		float farthestEndX = farLEFT;
		float nearestBeginX = farRIGHT;
		
		for (i = 0; i < currentBackgroundBlocks.Count; ++i)
		{
			// Blocks are measured around their world X center; this works like the shore method
			// apart from the mirrored bounds.
			float backgroundBeginX = currentBackgroundBlocks[i].transform.position.x - backgroundWidth * 0.5f;
			float backgroundEndX = currentBackgroundBlocks[i].transform.position.x + backgroundWidth * 0.5f;
			
			if (backgroundEndX < farLEFT || backgroundBeginX > farRIGHT)
			{
				objectsToRemove.Add(currentBackgroundBlocks[i]);
			}
			else
			{
				farthestEndX = Mathf.Max(farthestEndX, backgroundEndX);
				nearestBeginX = Mathf.Min(nearestBeginX, backgroundBeginX);
			}
		}
		while (farthestEndX < farRIGHT)
		{
			AddBackground(farthestEndX);
			nearestBeginX = Mathf.Min(nearestBeginX, farthestEndX);
			farthestEndX += backgroundWidth;
		}
		while (nearestBeginX > farLEFT)
		{
			AddBackground(nearestBeginX - backgroundWidth);
			nearestBeginX -= backgroundWidth;
		}
	}
	
	void GenerateMidgroundIfRequred()
	{
		// Midground uses the same bounds and tiling as the shore.
		float farLEFT = cameraTransform.position.x - teslaScreenWidthInPoints*0.6f;
		float farRIGHT = cameraTransform.position.x + screenWidthInPoints*0.6f;
		
		float farthestEndX = farLEFT;
		float nearestBeginX = farRIGHT;

		for (i = 0; i < currentMidgroundBlocks.Count; ++i)
		{
			float midgroundBeginX = currentMidgroundBlocks[i].transform.position.x - midgroundWidth * 0.5f;
			float midgroundEndX = midgroundBeginX + midgroundWidth;
			
			if (midgroundEndX < farLEFT || midgroundBeginX > farRIGHT)
			{
				objectsToRemove.Add(currentMidgroundBlocks[i]);
				continue;
			}
			else
			{
				farthestEndX = Mathf.Max(midgroundEndX, farthestEndX);
				nearestBeginX = Mathf.Min(midgroundBeginX, nearestBeginX);
			}
		}
		while (farthestEndX < farRIGHT)
		{
			AddMidground(farthestEndX);
			nearestBeginX = Mathf.Min(farthestEndX, nearestBeginX);
			farthestEndX += midgroundWidth;
		}
		while (nearestBeginX > farLEFT)
		{
			AddMidground(nearestBeginX - midgroundWidth);
			nearestBeginX -= midgroundWidth;
		}
	}

    void GenerateCloudsIfRequred()
    {
        // As in the background method, the tesla width sets the right bound and the current width
        // the left one.
        float farRIGHT = cameraTransform.position.x + teslaScreenWidthInPoints * 0.6f;
        float farLEFT = cameraTransform.position.x - screenWidthInPoints * 0.6f;
        
        float farthestEndX = farLEFT;
        float nearestBeginX = farRIGHT;
        
        for (i = 0; i < currentClouds.Count; ++i)
        {
            float cloudBeginX = currentClouds[i].transform.position.x - cloudWidth * 0.5f;
            float cloudEndX = cloudBeginX + cloudWidth;
            
            if (cloudEndX < farLEFT || cloudBeginX > farRIGHT)
            {
                objectsToRemove.Add(currentClouds[i]);
            }
            else
            {
                farthestEndX = Mathf.Max(farthestEndX, cloudEndX);
                nearestBeginX = Mathf.Min(nearestBeginX, cloudBeginX);
            }
        }
        while (farthestEndX < farRIGHT)
        {
            // AddCloud receives the left edge and adds half of cloudWidth to find the center.
            AddCloud(farthestEndX);
            nearestBeginX = Mathf.Min(nearestBeginX, farthestEndX);
            farthestEndX += cloudWidth;
        }
        while (nearestBeginX > farLEFT)
        {
            AddCloud(nearestBeginX - cloudWidth);
            nearestBeginX -= cloudWidth;
        }
    }
	
	/// <summary>
	/// This method only extends to the right. Pieces whose right edge has passed the left bound are
	/// queued for removal but still count toward farthestGroundEndX. Starting from -7, the first
	/// strip is centered at -7 + 10.24 = 3.24 with the default width of 20.48.
	/// </summary>
	void GenerateGroundIfRequred()
	{
		float groundLEFT = cameraTransform.position.x - screenWidthInPoints*0.6f;
		float groundRIGHT = cameraTransform.position.x + screenWidthInPoints*0.6f;
		
		float farthestGroundEndX = -7;
		
		for (i = 0; i < currentGround.Count; ++i)
		{
			float groundEndX = currentGround[i].transform.position.x + groundWidth * 0.5f;
			if (groundEndX < groundLEFT)
			{
				objectsToRemove.Add(currentGround[i]);
			}
			farthestGroundEndX = Mathf.Max(farthestGroundEndX, groundEndX);
		}
		while (farthestGroundEndX < groundRIGHT)
		{
			AddGround(farthestGroundEndX);
			farthestGroundEndX += groundWidth;
		}
	}
	
	/// <summary>
	/// Applies the shore-style fill to each wave row in its parent's local space, with a wider 0.8
	/// margin: the current width sets the left bound and the tesla width sets the right one.
	/// Subtracting the parent's world X gives a local X only while the parent is unrotated and at
	/// scale 1.
	/// </summary>
	void GenerateWavesIfRequred()
	{
		float farLEFT = cameraTransform.position.x - screenWidthInPoints*0.8f - frontWaves.position.x;
		float farRIGHT = cameraTransform.position.x + teslaScreenWidthInPoints*0.8f - frontWaves.position.x;
		
		float farthestEndX = farLEFT;
		float nearestBeginX = farRIGHT;
		
		for (i = 0; i < currentFrontWavesBlocks.Count; ++i)
		{
			float blockLocalPosX = currentFrontWavesBlocks[i].transform.localPosition.x;
			
			float waveBeginX = blockLocalPosX - waveWidths[0] * 0.5f;
			float waveEndX = waveBeginX + waveWidths[0];
			
			if (waveEndX < farLEFT || waveBeginX > farRIGHT)
			{
				objectsToRemove.Add(currentFrontWavesBlocks[i]);
			}
			else
			{
				farthestEndX = Mathf.Max(farthestEndX, waveEndX);
				nearestBeginX = Mathf.Min(nearestBeginX, waveBeginX);
			}
		}
		// New blocks are centered on the current end and the step is half a width, so neighbours
		// overlap by half. For example, width 4 from a block centered at 0 (end 2) adds centers at
		// 2, 4, 6 and so on. The mid and back rows below repeat this with their own parent and
		// width.
		while (farthestEndX < farRIGHT)
		{
			AddWave(farthestEndX, 0);
			nearestBeginX = Mathf.Min(nearestBeginX, farthestEndX);
			farthestEndX += waveWidths[0]*0.5f;
		}
		while (nearestBeginX > farLEFT)
		{
			AddWave(nearestBeginX, 0);
			nearestBeginX -= waveWidths[0]*0.5f;
		}

		farLEFT = cameraTransform.position.x - screenWidthInPoints*0.8f - midWaves.position.x;
		farRIGHT = cameraTransform.position.x + teslaScreenWidthInPoints*0.8f - midWaves.position.x;
		
		farthestEndX = farLEFT;
		nearestBeginX = farRIGHT;
		
		for (i = 0; i < currentMidWavesBlocks.Count; ++i)
		{
			float blockLocalPosX = currentMidWavesBlocks[i].transform.localPosition.x;
			
			float waveBeginX = blockLocalPosX - waveWidths[1] * 0.5f;
			float waveEndX = waveBeginX + waveWidths[1];
			
			if (waveEndX < farLEFT || waveBeginX > farRIGHT)
			{
				objectsToRemove.Add(currentMidWavesBlocks[i]);
			}
			else
			{
				farthestEndX = Mathf.Max(farthestEndX, waveEndX);
				nearestBeginX = Mathf.Min(nearestBeginX, waveBeginX);
			}
		}
		while (farthestEndX < farRIGHT)
		{
			AddWave(farthestEndX, 1);
			nearestBeginX = Mathf.Min(nearestBeginX, farthestEndX);
			farthestEndX += waveWidths[1]*0.5f;
		}
		while (nearestBeginX > farLEFT)
		{
			AddWave(nearestBeginX, 1);
			nearestBeginX -= waveWidths[1]*0.5f;
		}

		farLEFT = cameraTransform.position.x - screenWidthInPoints*0.8f - backWaves.position.x;
		farRIGHT = cameraTransform.position.x + teslaScreenWidthInPoints*0.8f - backWaves.position.x;
		
		farthestEndX = farLEFT;
		nearestBeginX = farRIGHT;
		
		for (i = 0; i < currentBackWavesBlocks.Count; ++i)
		{
			float blockLocalPosX = currentBackWavesBlocks[i].transform.localPosition.x;
			
			float waveBeginX = blockLocalPosX - waveWidths[2] * 0.5f;
			float waveEndX = waveBeginX + waveWidths[2];
			
			if (waveEndX < farLEFT || waveBeginX > farRIGHT)
			{
				objectsToRemove.Add(currentBackWavesBlocks[i]);
			}
			else
			{
				farthestEndX = Mathf.Max(farthestEndX, waveEndX);
				nearestBeginX = Mathf.Min(nearestBeginX, waveBeginX);
			}
		}
		while (farthestEndX < farRIGHT)
		{
			AddWave(farthestEndX, 2);
			nearestBeginX = Mathf.Min(nearestBeginX, farthestEndX);
			farthestEndX += waveWidths[2]*0.5f;
		}
		while (nearestBeginX > farLEFT)
		{
			AddWave(nearestBeginX, 2);
			nearestBeginX -= waveWidths[2]*0.5f;
		}
	}
	
	/// <summary>
	/// Spawns one pattern by pool name, and does nothing while the queue is empty or a pattern is
	/// current. Since normal spawns take entry 0 and the announcement takes the last entry, the
	/// announced pattern is also the level's last normal pattern. On a null spawn it logs, and
	/// OnPatternDead retries 1 s later; entry 0 stays, so the same name is tried again.
	/// </summary>
	void AddObject(bool enemyAnouncement = false)
	{
		if (availablePatterns.Count == 0 || currentPatternScript != null)
			return;
		tmpObj = null;
		tmpObj = QuickPool.ObjectsPool.Spawn(enemyAnouncement ? availablePatterns[availablePatterns.Count-1] : availablePatterns[0]);
		if (tmpObj == null) {
			if(enemyAnouncement)
			{
				Debug.Log("can't spawn "+availablePatterns[availablePatterns.Count-1]);
				Singletons.Get<SpecialEffectsHelper>().GameHud.ScreenLog("can't spawn "+availablePatterns[availablePatterns.Count-1]);
			}
			else
			{
				Debug.Log("can't spawn "+availablePatterns[0]);
				Singletons.Get<SpecialEffectsHelper>().GameHud.ScreenLog("can't spawn "+availablePatterns[0]);
			}
			
			Invoke("OnPatternDead", 1);
			return;
		}
		currentPatternScript = tmpObj.GetComponent<EnemyPatternScript>();
		tmpVector = Vector3.zero;
		
		if (enemyAnouncement) {
			// The announcement is placed from the live camera: right-edge aligned, then 5 units
			// further left.
			tmpVector.x = cameraTransform.position.x + screenWidthInPoints * 0.5f - currentPatternScript.PatternWidth/2 - 5;
		}
		else {
			// Normal patterns are measured from the level-start camera with the original width.
			// SpawnOnScreen puts the pattern just inside the right edge, otherwise just past it;
			// for example, camera 10, width 16 and pattern width 6 give X 15 inside or 21 outside.
			if(currentPatternScript.SpawnOnScreen)
				tmpVector.x = cameraOrigXPos + origScreenWidthInPoints * 0.5f - currentPatternScript.PatternWidth/2;
			else
				tmpVector.x = cameraOrigXPos + origScreenWidthInPoints*0.5f + currentPatternScript.PatternWidth/2;
		}
		
		currentPatternScript.transform.position = tmpVector;
		
		currentPatternScript.Reset(false, enemyAnouncement);
		if(!enemyAnouncement)
			availablePatterns.RemoveAt(0);
	}
	
	/// <summary>
	/// Reads currentPatternScript, so it relies on a pattern being current when called. A true flag
	/// schedules ShowTutorial 0.5 s later.
	/// </summary>
	public void OnEnemyPatternSpawned(bool tutor){
		if(tutor)
			Invoke("ShowTutorial", 0.5f);
		EnemiesInLvlCount += currentPatternScript.GetAliveEnemies().Count;
	}
	
	/// <summary>
	/// Uses the same 1 s retry through OnPatternDead as AddObject's own failure path.
	/// </summary>
	public void FaildToSpawnPattern()
	{
		Invoke("OnPatternDead", 1);
	}
	
	/// <summary>
	/// Only bossIdx 1 to 4 assign bossObject, each with its own pool name and offset from the right
	/// screen edge. The boss stays marked as an announcement until ActivateFinalEnemy clears that
	/// flag.
	/// </summary>
	void GenerateBoss()
	{
		if(LevelsLibrary.bossIdx == 1)
			bossObject =  QuickPool.ObjectsPool.Spawn("Boss", new Vector3(cameraTransform.position.x + screenWidthInPoints*0.5f - 2.5f, -0.65f, 0));
		else if(LevelsLibrary.bossIdx == 2)
			bossObject =  QuickPool.ObjectsPool.Spawn("Boss2", new Vector3(cameraTransform.position.x + screenWidthInPoints*0.5f - 2f, -0.03f, 0));
		else if(LevelsLibrary.bossIdx == 3)
			bossObject =  QuickPool.ObjectsPool.Spawn("FatBoss", new Vector3(cameraTransform.position.x + screenWidthInPoints*0.5f - 2f, -0.4f, 0));
		else if(LevelsLibrary.bossIdx == 4)
			bossObject =  QuickPool.ObjectsPool.Spawn("BossForCutScene", new Vector3(cameraTransform.position.x + screenWidthInPoints*0.5f - 2f, 0.0f, 0));
		bossObject.GetComponent<BossScript>().SetIsAnouncement(true);
	}

	/// <summary>
	/// Spawns the opponent ship turned 180 degrees about Y to face the player, 2 units inside the
	/// right screen edge. It writes the X of the pooled script's stored SpawnPoint, so that value
	/// stays on the instance. On a null spawn, opponentObj stays null.
	/// </summary>
	void GenerateMpOpponent()
	{
		float xPos = cameraTransform.position.x + screenWidthInPoints * 0.5f - 2;
		opponentObj =  QuickPool.ObjectsPool.Spawn(SpecialEffectsHelper.opponentShip.ShipName);
		if (opponentObj == null) {
			return;
		}
		
		opponentObj.transform.localEulerAngles = new Vector3(0.0f, 180f, 0.0f);
		opponentObj.transform.parent = mpOpponentContainer;
		
		PlayerScript opponentObjScript = opponentObj.GetComponent<PlayerScript>();
		opponentObjScript.SpawnPoint.x = xPos;
		opponentObj.transform.position = opponentObjScript.SpawnPoint;

		opponentObjScript.parallax = Singletons.Get<SpecialEffectsHelper>().GetParralaxScript();
		opponentObjScript.MPOpponent = true;
		opponentObjScript.SetUp();
	}
	
	/// <summary>
	/// Runs once, from Update's first pass. It previews the final enemy and the last drawn pattern,
	/// and EndEnemyAnouncement starts the camera move 3 s later.
	/// </summary>
	void SpawnEnemyAnouncement()
	{
		if(LevelsLibrary.bossIdx > 0)
			GenerateBoss();
		else
		{
			GenerateMpOpponent();
			Singletons.Get<SpecialEffectsHelper>().GameHud.ShowMpOpponentAnouncement();
		}
		
		AddObject(true);

		Invoke("EndEnemyAnouncement", 3);
	}
	
	/// <summary>
	/// Reached when both queues are empty. The boss reappears 2.5 units inside the live right edge,
	/// gets its balance values and counts as one enemy. The opponent is placed at camera x + aspect
	/// * teslaSize + 3, i.e. 3 units past the right edge of the tesla view, and linked to the
	/// player both ways. A screenshot is scheduled 6 s later.
	/// </summary>
	void ActivateFinalEnemy(){
		if (LevelsLibrary.bossIdx > 0) {
			bossObject.SetActive(true);
			
			tmpVector = bossObject.transform.position;
			tmpVector.x = cameraTransform.position.x + screenWidthInPoints * 0.5f - 2.5f;
			bossObject.transform.position = tmpVector;
			
			BossScript bossScript = bossObject.GetComponent<BossScript>();
			bossScript.SetIsAnouncement(false);
			bossScript.SetBalanceValues(LevelsLibrary.bossHp, LevelsLibrary.bossWeaponDmg, LevelsLibrary.bossRocketDmg, LevelsLibrary.bossPiastre);
			EnemiesInLvlCount++;
		}
		else
		{
			opponentObj.SetActive(true);
			tmpVector = opponentObj.transform.position;
			tmpVector.x = cameraTransform.position.x + Camera.main.aspect * cameraScript.teslaSize + 3;
			opponentObj.transform.position = tmpVector;
			
			cameraScript.GetComponent<AdjustParallaxLayersScript>().ResetMpOpponentLayerSpeed();
			
			PlayerScript opponentObjScript = opponentObj.GetComponent<PlayerScript>();
			opponentObjScript.OpponentPlayerScript = player;
			player.OpponentPlayerScript = opponentObjScript;
			player.MpOpponentSpawned();
		}
		
		Invoke("TekeScreenshot", 6);
	}
	
	void EndEnemyAnouncement()
	{
		cameraScript.MoveCameraToLevelStart();
		Singletons.Get<SpecialEffectsHelper>().GameHud.HideMpOpponentAnouncement();
	}
	
	void TekeScreenshot(){
		if(!screenshotWasTaken)
			StartCoroutine(screenShotCoroutine());
	}
	
	/// <summary>
	/// Waits for the end of the frame and creates a screen-sized render texture with no depth
	/// buffer and point filtering. A frame later it renders the main camera once into that texture,
	/// then detaches it so normal drawing resumes. Each call creates a new texture.
	/// </summary>
	private IEnumerator screenShotCoroutine() {
		yield return new WaitForEndOfFrame();
		
		screenshotTexture = new RenderTexture(Screen.width, Screen.height, 0);
		screenshotTexture.useMipMap = false;
		screenshotTexture.filterMode = FilterMode.Point;
		screenshotTexture.anisoLevel = 0;
		
		yield return new WaitForEndOfFrame();
		Camera.main.targetTexture = screenshotTexture;
		Camera.main.Render();
		Camera.main.targetTexture = null;
	}
	
	public void LevelEnd()
	{
		player.StartWinAnimation();
	}

	void SpawnBubbleIfRequired()
	{
		// Unity's == treats destroyed objects as null, so this prunes destroyed bubbles before the
		// count is compared with the cap.
		bubblesFromGroundList.RemoveAll(item => item == null);
		if(bubblesFromGroundList.Count < maxBubblesCount)
		{
			// X is random within the visible width around the camera, and Y matches the ground
			// level used by AddGround.
			tmpVector.x = cameraTransform.position.x + UnityEngine.Random.Range (-screenWidthInPoints * 0.5f, screenWidthInPoints * 0.5f);
			if(SpecialEffectsHelper.is43Screen)
				tmpVector.y = -3.92f;
			else
				tmpVector.y = -2.95f;
			tmpObj = null;
			tmpObj = QuickPool.ObjectsPool.Spawn("GroundBubbles", tmpVector);
		
			// ReferenceEquals tests only for a true null reference, without Unity's
			// destroyed-object check.
			if (!ReferenceEquals(tmpObj, null)) {
				tmpObj.transform.parent = groundConteiner;
				tmpObj.GetComponent<ReturnParticleSysToPool>().InitEffect();
			}
		}
		// At the cap the timer still runs, so spawning goes on once bubbles are gone.
		timerToNextBubbleSpawn = UnityEngine.Random.Range (bubblesSpawnTimeMin, bubblesSpawnTimeMax);
	}
	
	WaitForSecondsRealtime waitTime;
	public void DespawnLevel()
	{
		// The wait is built from the current frame's unscaled delta, so each step below lasts
		// roughly one real frame even when the time scale is 0.
		waitTime = new WaitForSecondsRealtime(Time.unscaledDeltaTime);
		StartCoroutine (DespawnLevelAsync());
	}

	/// <summary>
	/// Sets LvlDespawned first so Update stops both generating and batch despawning. Then it
	/// returns queued pieces, each layer in turn, the player with its weapons and the opponent if
	/// one exists, one group per wait. The lists themselves are not cleared.
	/// </summary>
	IEnumerator DespawnLevelAsync()
	{
		LvlDespawned = true;

		for (i = 0; i < objectsToRemove.Count; i ++)
			QuickPool.ObjectsPool.Despawn(objectsToRemove[i]);
		yield return waitTime;
		
		
		for (i = 0; i < currentShoreBlocks.Count; i ++)
			QuickPool.ObjectsPool.Despawn(currentShoreBlocks[i]);
		yield return waitTime;

		for (i = 0; i < currentBackgroundBlocks.Count; i ++)
			QuickPool.ObjectsPool.Despawn(currentBackgroundBlocks[i]);
		yield return waitTime;

		for (i = 0; i < currentMidgroundBlocks.Count; i ++)
			QuickPool.ObjectsPool.Despawn(currentMidgroundBlocks[i]);
		yield return waitTime;
		
		for (i = 0; i < currentClouds.Count; i ++)
			QuickPool.ObjectsPool.Despawn(currentClouds[i]);
		yield return waitTime;
		
		for (i = 0; i < currentGround.Count; i ++)
			QuickPool.ObjectsPool.Despawn(currentGround[i]);
		yield return waitTime;

		for (i = 0; i < currentFrontWavesBlocks.Count; i ++)
			QuickPool.ObjectsPool.Despawn(currentFrontWavesBlocks[i]);
		yield return waitTime;

		for (i = 0; i < currentMidWavesBlocks.Count; i ++)
			QuickPool.ObjectsPool.Despawn(currentMidWavesBlocks[i]);
		yield return waitTime;

		for (i = 0; i < currentBackWavesBlocks.Count; i ++)
			QuickPool.ObjectsPool.Despawn(currentBackWavesBlocks[i]);
		yield return waitTime;
		
		player.DespawnWeapons(true);
		QuickPool.ObjectsPool.Despawn(player.gameObject);
		yield return waitTime;
		
		if (opponentObj != null)
		{
			opponentObj.GetComponent <PlayerScript>().DespawnWeapons(true);
			QuickPool.ObjectsPool.Despawn(opponentObj);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// A non-null value means a pattern is active; AddObject will not spawn while it is set.
	/// </summary>
	public EnemyPatternScript currentPatternScript;
	
	[SerializeField] private ParticleSystem RainEffect;
	[SerializeField] private ParticleSystem FullGroundBubbles;
	[SerializeField] private ParticleSystem SnowEffect;
	
	List<GameObject> bubblesFromGroundList;
	bool isBubblesFromGroundActive;
	/// <summary>
	/// Spawn times are seconds on the unscaled clock; maxBubblesCount caps the pruned list count.
	/// </summary>
	[SerializeField] float bubblesSpawnTimeMin, bubblesSpawnTimeMax, maxBubblesCount;
	float timerToNextBubbleSpawn;
	
	/// <summary>
	/// Scratch vector shared by the placement methods; some reset it to zero first, while others
	/// overwrite only x and y.
	/// </summary>
	Vector3 tmpVector;
	
	/// <summary>
	/// Filled by the generators and emptied by Update's batch, so a queued piece stays in its layer
	/// list until the next batch.
	/// </summary>
	List<GameObject> objectsToRemove;
	bool screenshotWasTaken;
	public RenderTexture screenshotTexture;
	
	public static LevelsLibrary levelData;
	/// <summary>
	/// Every loop in this class uses this shared counter, so a loop body must not call a method
	/// that also loops with i.
	/// </summary>
	int i;
	bool LvlDespawned;
	int frameCounterEnemyAndWaterSpawn;
	/// <summary>
	/// Static, so it keeps its value across level loads unless Awake resets it.
	/// </summary>
	public static int EnemiesInLvlCount;
	
	bool shouldCallMakeScreenshot;
	
	/// <summary>
	/// Parallel queues: index k of tutorialIndexes belongs to pattern k of tutorialPatterns.
	/// </summary>
	List<int> tutorialIndexes;
	List<string> tutorialPatterns;
	
	public static bool rifleRequired;
	public static bool torpedoRequired;
	public static bool barrelRequired;
	public static bool harpoonRequired;
	public static bool rocketRequired;
	
	/// <summary>
	/// Set in Start from the layer widths; the wave rows have no switch and are always generated.
	/// </summary>
	bool hasClouds;
	bool hasMidground;
	bool hasBackground;
	bool hasShore;
}
