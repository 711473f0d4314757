/*
 * Draws editor gizmos for a route of waypoint transforms. Each waypoint gets a small solid sphere
 * and a 20-unit wire sphere, consecutive waypoints are joined by green lines, and a line from the
 * last waypoint back to the first closes the loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAICWaypointsContainer : MonoBehaviour
{


	public List<Transform> waypoints = new List<Transform>();
	void OnDrawGizmos()
	{
		for (int i = 0; i < waypoints.Count; i++)
		{
			Gizmos.color = new Color(0f, 1f, 1f, 0.3f);
			Gizmos.DrawSphere(waypoints[i].transform.position, 2f);
			Gizmos.DrawWireSphere(waypoints[i].transform.position, 20f);

			// Both the current and the next transform must exist before any connecting line is
			// drawn.
			if (i < waypoints.Count - 1 && waypoints[i] && waypoints[i + 1] && waypoints.Count > 0)
			{
				Gizmos.color = Color.green;
				if (i < waypoints.Count - 1)
				{
					Gizmos.DrawLine(waypoints[i].position, waypoints[i + 1].position);
				}

				if (i < waypoints.Count - 2)
				{
					// This closing edge from the last waypoint back to the first is drawn from
					// inside the loop.
					Gizmos.DrawLine(waypoints[waypoints.Count - 1].position, waypoints[0].position);
				}
			}
		}
	}
}
