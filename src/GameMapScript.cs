/*
 * Runs the level map. It collects the level circles from the scene's blocks once, resets them and
 * the unlock items on rebuild, and animates the player's marker to a new league. After the marker
 * arrives, a chain of delayed calls rebuilds the map, hides the map UI, returns the camera to the
 * harbor and then shows the post-gameplay screens. MapLvlCircle.currentLeague is static state that
 * is read and advanced here. Friends' map pictures arrive through a backend event and are attached
 * as balloons to circles of matching level.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;


public class GameMapScript : MonoBehaviour {

	public struct ChestData
	{
		public int afterlevel;
		public int piastreReward;
		public int rubyReward;
		public int lifeReward;
		public string weaponReward;
		public Vector3 positionOnScene;
		/// <summary>
		/// A struct local declared without new must have every field assigned before it is
		/// returned, so each one is set here.
		/// </summary>
		public static ChestData DefaultValue(){
			ChestData res;
			res.afterlevel = 0;
			res.piastreReward = 0;
			res.rubyReward = 0;
			res.lifeReward = 0;
			res.weaponReward = string.Empty;
			res.positionOnScene = Vector3.zero;
			return res;		 
		}
	}


	

	[SerializeField] private List<GameObject> currentLvlBlocks;

	[SerializeField] private MapUnlockItem[] unlockItems;
	[SerializeField] private int[] levelsWithBoss;
	/// <summary>
	/// Only LoadLvlCircles fills this list, and RebuildMap is what calls it. RebuildMap must
	/// therefore run before league moves or balloon updates read the list.
	/// </summary>
	private List<MapLvlCircle> currentLvlCircles;



	[SerializeField] private EscHandlerMainMenu escHandler;

	private TouchCamera touchScroll;
    [SerializeField] private Transform mapPositionMarker;
	[SerializeField] private Transform bossPositionMarker;
    private Vector3 posForMarkerAfterReward;
	private Vector3 lastCameraPosition;
	[SerializeField]private List<FBFriendMapMarker> friendsMapMarkers;
	public static int bossMarkerCurrentLvl;
	
	bool lvlCirclesLoaded;

	void Awake(){
		touchScroll = GetComponent<TouchCamera>();


        // ReferenceEquals tests for a truly null reference and bypasses Unity's overloaded
        // equality.
        if (!object.ReferenceEquals(BackendCommunicationHandler.instance, null))
        {
            BackendCommunicationHandler.OnFriendsMarkersLoad += FBFriendsMapMarkersLoaded;
            BackendCommunicationHandler.instance.LoadFriendsMapMarkes();
        }     
	}
	
	private void LoadLvlCircles(){
		// The flag makes the gathering run only once, so circles added to blocks later are not
		// picked up.
		if(lvlCirclesLoaded){
			return;
		}
		currentLvlCircles = new List<MapLvlCircle>();
        for (int i = 0; i < currentLvlBlocks.Count; i++) {
			MapLvlCircle[] circles = currentLvlBlocks[i].GetComponentsInChildren<MapLvlCircle>();
			for (int j = 0; j < circles.Length; j++){
				currentLvlCircles.Add(circles[j]);
			}
		}

        lvlCirclesLoaded = true;
	}
	
	public void RebuildMap()
    {
		LoadLvlCircles ();
        for (int i = 0; i < currentLvlCircles.Count; i++)
        {
            currentLvlCircles[i].Reset();
        }
        for (int i = 0; i < unlockItems.Length; i++)
        {
            unlockItems[i].Reset();
        }

    }


	public void MoveToNextLeague()
	{
		// The league is advanced before the check. From 15 it becomes 16, the upcoming-levels
		// notice is shown and no animation runs, and the league stays at 16.
		MapLvlCircle.currentLeague++;

		if(MapLvlCircle.currentLeague > 15){
			escHandler.NewLvlSoon.Show(false);
			return;
		}
		DisableTouch ();
		Vector3 finalPosition = Vector3.zero;
        // If no circle has the new league's level, the marker tweens to the world origin.
        for (int i = 0; i<currentLvlCircles.Count; i++) {
			if(currentLvlCircles[i].Level == MapLvlCircle.currentLeague) {
				finalPosition = currentLvlCircles[i].transform.position;
				break;
			}
		} 
		// The balloon reappears on the league just left unless that is the boss marker's level. It
		// is hidden on the league the marker moves to.
		ShowBaloonVisibilityByLvl(MapLvlCircle.currentLeague-1);
		HideBaloonVisibilityByLvl(MapLvlCircle.currentLeague);
        DOTween.To(()=>mapPositionMarker.position, x=>mapPositionMarker.position = x, finalPosition, 1f).SetEase(Ease.InOutQuad).OnComplete(ShowStuffAfterLvlUp).Play();
	}

	public void MoveToLevelAfterChestReward()
	{
		DOTween.To(()=>mapPositionMarker.position, x=>mapPositionMarker.position = x, posForMarkerAfterReward, 1f).SetEase(Ease.InOutQuad).OnComplete(ShowStuffAfterLvlUp).Play();

		HideBaloonVisibilityByLvl(MapLvlCircle.currentLeague);
	}

	void ShowStuffAfterLvlUp () {
		RebuildMap ();
		// The timing runs as a 1 s tween, then 1 s until BackToHarbor, then 1.2 s until the
		// post-gameplay screens.
		Invoke("BackToHarbor", 1);
	}

	void BackToHarbor()
	{
		escHandler.mapUi.Hide ();
		escHandler.mapUi.ReturnCameraToHarbor ();
		Invoke("ShowStuffAfterMoveToNexLeague", 1.2f);
	}

	void ShowStuffAfterMoveToNexLeague()
	{
		escHandler.mapSceneMngr.ShowStuffAfterGameplay ();
	}

	public void EnableTouch(){
		touchScroll.enabled = true;
	}

	public void DisableTouch(){
		touchScroll.enabled = false;
	}

	private Dictionary<int, ChestData> LoadChestsData(string libraryName){
		Dictionary<int,ChestData> chestData = new Dictionary<int, ChestData> ();


		XmlDocument doc = new XmlDocument();
		// With a null resolver the parser does not fetch external entities or DTDs.
		doc.XmlResolver = null;
		doc.LoadXml(Resources.Load<TextAsset>(libraryName).text);


		XmlNodeList nodes = doc.GetElementsByTagName("chest");
		foreach (XmlNode chestNode in nodes) {
			// Each chest element needs all five attributes. A missing one makes GetNamedItem
			// return null and the access throws, a non-numeric value fails int.Parse, and a
			// repeated after_lvl makes Add throw.
			ChestData chest = ChestData.DefaultValue ();
			chest.afterlevel = int.Parse (chestNode.Attributes.GetNamedItem ("after_lvl").Value);
			chest.piastreReward = int.Parse (chestNode.Attributes.GetNamedItem ("piastre_reward").Value);
			chest.rubyReward = int.Parse (chestNode.Attributes.GetNamedItem ("ruby_reward").Value);
			chest.lifeReward = int.Parse (chestNode.Attributes.GetNamedItem ("life_reward").Value);
			chest.weaponReward = chestNode.Attributes.GetNamedItem ("weapon_reward").Value;
			chestData.Add (chest.afterlevel, chest);
		}

		return chestData;
	}

	public void SetMapMarkerPosition(Vector3 position){
		mapPositionMarker.position = position;
	}

	public void SetBossMapMarkerCurrentPosition(Vector3 position){
		bossPositionMarker.position = position;
	}

	public void SetPositionForChest(int afterLvl, Vector3 pos){
	}

	public void RefreshChests(){
        for (int j = 0; j < currentLvlBlocks.Count; j++)
        {
            // Circles are fetched again here, so this works whether or not LoadLvlCircles has run.
            MapLvlCircle[] circles = currentLvlBlocks[j].GetComponentsInChildren<MapLvlCircle>();
            for (int i = 0; i < circles.Length; i++)
            {
                circles[i].RefreshChestSprite();
            }
        }
	}

	private void HideBaloonVisibilityByLvl(int lvl) {
		for (int i = 0; i < currentLvlCircles.Count; i++)
        {
			if(currentLvlCircles[i].Level == lvl) {
				currentLvlCircles[i].HideBaloonVisibility();
			}
		}
	}

	private void ShowBaloonVisibilityByLvl(int lvl) {
        if (lvl == GameMapScript.bossMarkerCurrentLvl)
        {
            return;
        }
        for (int i = 0; i < currentLvlCircles.Count; i++)
        {
			if(currentLvlCircles[i].Level == lvl) {
				currentLvlCircles[i].ShowBaloonVisibility();
			}
		}
	}

    private void FBFriendsMapMarkersLoaded()
    {
        // The handler removes itself, so the subscription made in Awake handles a single load.
        BackendCommunicationHandler.OnFriendsMarkersLoad -= FBFriendsMapMarkersLoaded;

        // Friends beyond the scene's markers get none. A friend whose max level matches no circle
        // gets a picture but no balloon.
        for (int i = 0; i < BackendCommunicationHandler.instance.FriendsMapMarkers.markers.Count && i < friendsMapMarkers.Count; i++)
        {
            FBFriendMapMarker mapMarker = friendsMapMarkers[i];
            // Unassigned marker slots are skipped. Only the first circle whose level equals the
            // friend's max level gets the balloon.
            if (mapMarker == null) {
                continue;
            }
            mapMarker.ProfilePic.sprite = BackendCommunicationHandler.instance.FriendsMapMarkers.markers[i].picture;
            for (int j = 0; j < currentLvlCircles.Count; j++)
            {
                if (currentLvlCircles[j].Level == BackendCommunicationHandler.instance.FriendsMapMarkers.markers[i].max_level)
                {
                    currentLvlCircles[j].SetFriendBaloon(mapMarker.gameObject);
                    break;
                }
            }
        }       
    }
}
