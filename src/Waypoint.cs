using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Waypoints
{
    public List<Waypoint> list = new List<Waypoint>();

    public Waypoint getWaypointWithID(int id)
    {
        return list.Find(w => w.id == id);
    }
}

[Serializable]
public class Waypoint
{
    public int id;
    // The waypoint this one continues from (-1: none).
    public int startWaypointId = -1;
    public List<WaypointPoint> points = new List<WaypointPoint>();
    // The waypoint to go on with after the last point (-1: a random one that starts from this one).
    public int endWaypointId = -1;
    public int endWaypointPointId;
}

[Serializable]
public class WaypointPoint
{
    public Vector3 position;
    public float maxSpeed;
}
