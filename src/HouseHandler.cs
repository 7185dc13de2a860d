/*
 * Scene-wide singleton for the house: it holds the registered rooms, the worldEmma reference and
 * the play-button flow into the loading and crossword scenes. Rooms are registered through
 * AddRoomToList and read through Rooms, AllWaypoints and GetObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HouseHandler : MonoBehaviour {

	public static HouseHandler instance = null;

	public GameObject IntroStartPosition;
	public static bool AUTO_OPEN_TODO = false;
	public List<string> roomsScenes = new List<string>();

	public HouseRoom StartRoom;
	private List<HouseRoom> rooms = new List<HouseRoom>();

	public WorldEmma worldEmma;
	public TMPro.TextMeshProUGUI starsAmountText;

	bool canClickPlay = true;

	public int AssetBundleVersion = -1;

	void Awake()
	{
		// Written before the singleton check, so even a duplicate handler that is about to be
		// destroyed sets the version.
		MetaGameManager.AssetBundleVersion = AssetBundleVersion;

		if (instance == null)
			instance = this;
		else
		{
			Destroy(gameObject);
			return;
		}
	}

	private int AmountOfTasksRunning() {
		int result = 0;
		WorldEmmaTaskChain[] tasks = FindObjectsOfType<WorldEmmaTaskChain>();
		foreach(WorldEmmaTaskChain task in tasks) {
			if (task.IsRunning) {
				result++;
			}
		}
		return result;
	}

	public void PressedPlayButton( int starGoal ) 
	{
		// canClickPlay blocks repeated presses until BeginLoadingGame re-enables it one second
		// after the loading animation starts.
		if (!canClickPlay)
			return;

		canClickPlay = false;
		BasePuzzleHandler.starGoal = starGoal;


		StartCoroutine (BeginLoadingGame ());

	}
		
	public IEnumerator BeginLoadingGame() {
		// The loading scene is added on top, so the house scene stays loaded beneath it.
		yield return SceneManager.LoadSceneAsync ("LoadingScene", LoadSceneMode.Additive);

		LoadingHandler.instance.PlayFirstAnimation (delegate {
			PopupHandler.Instance.ShowPlayPopup();
		});
		yield return Yielders.Get(1f);

		canClickPlay = true;
	}

	public void ContinueLoadingGame() {
		LoadingHandler.instance.PlaySecondAnimation (delegate {
			// Loads in single mode, replacing the house and loading scenes.
			SceneManager.LoadSceneAsync ("Scenes/Puzzles/Crossword");
		});
	}

	internal void PressedPoint(Vector3 point)
	{
	}

	public void ShowIOSRating() 
	{
	}

	/// <summary>
	/// Locked rooms add nothing; with forceSameRoom only the unlocked room holding the current room
	/// object counts, so a locked current room yields an empty list.
	/// </summary>
	public List<HouseRoomWaypoint> AllWaypoints( bool forceSameRoom = false ) {
		List<HouseRoomWaypoint> waypoints = new List<HouseRoomWaypoint>();
		foreach( HouseRoom room in rooms ) {
			if (!room.Unlocked) {
				continue;
			}
			if (forceSameRoom) {
				if(room == MetaGameManager.instance.CurrentRoomObject.ParentHouseRoom) {
					foreach(HouseRoomWaypoint waypoint in room.Waypoints()) {
						waypoints.Add( waypoint );
					}
				}
			} else {
				foreach(HouseRoomWaypoint waypoint in room.Waypoints()) {
					waypoints.Add( waypoint );
				}
			}
		}
		return waypoints;
	}

	public void AddRoomToList(HouseRoom room) {
		rooms.Add (room);
	}

	public HouseRoomObject GetObject(string id) {
		HouseRoomObject result = null;
		HouseRoomObject[] objects = FindObjectsOfType<HouseRoomObject> ();
		foreach (HouseRoomObject ro in objects) {
			// With no break, the last object with a matching id wins; null when none match.
			if (ro.ItemId == id) {
				result = ro;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the list itself, not a copy, so callers see later additions.
	/// </summary>
	public List<HouseRoom> Rooms {
		get {
			return rooms;
		}
	}

}
