/*
 * Waypoints for moving through a house: each finds the waypoints within its reach among all the
 * handler's waypoints and picks, as the next step toward a target, the one nearest that target.
 */
using UnityEngine;
using System.Collections.Generic;
using IsoTools;

[System.Serializable] 
public class HouseRoomWaypoint : MonoBehaviour 
{
	public HouseRoom room;
	public IsoObject isoObject;
	public float reach = 0.5f;

	// Use this for initialization
	void Start () 
	{
		isoObject = transform.GetComponent<IsoObject>();
	}
	
	/// <summary>
	/// Returns null when nothing is in reach; a waypoint 1000 or more from the target is never
	/// picked.
	/// </summary>
	public HouseRoomWaypoint GetNextWaypoint(HouseRoomWaypoint targetPoint)
	{
		HouseRoomWaypoint retVal = null;

		List<HouseRoomWaypoint>waypoints = GetWaypointsInReach();
		float lowestDistance = 1000f;
		foreach(var w in waypoints)
		{
			float distance = Vector3.Distance(w.isoObject.position, targetPoint.isoObject.position);
			if(distance < lowestDistance)
			{
				lowestDistance = distance;
				retVal = w;
			}
		}

		return retVal;
	}

	public List<HouseRoomWaypoint> GetWaypointsInReach()
	{
		List<HouseRoomWaypoint> waypoints = new List<HouseRoomWaypoint>();

		foreach(var w in HouseHandler.instance.AllWaypoints(false))
		{
			float distance = Vector3.Distance(this.isoObject.position, w.isoObject.position);
			// Strictly less: with reach 0.5, a waypoint exactly 0.5 away is left out.
			if(distance < reach)
			{
				waypoints.Add(w);
			}
		}

		return waypoints;
	}
}
