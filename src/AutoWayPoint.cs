using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A point of the street and building graph that the fire trucks drive along. waypoints are its
/// connected neighbours, wired in engine.
/// </summary>
public class AutoWayPoint : MonoBehaviour
{
	public List<AutoWayPoint> waypoints = new List<AutoWayPoint>();

	public Vector3 Position
	{
		get
		{
			return transform.position;
		}
	}
}
