/*
 * Answers placement questions over the scene's waypoint paths: random start points, positions
 * moved sideways into a lane, heading angles and the path to take next. Both lane positions and
 * angles come from roadDirection, the flattened vector between neighbouring points.
 */
using UnityEngine;

public class WaypointSystem : MonoBehaviour
{
    public static WaypointSystem instance;
    public Waypoints waypoints;
    public float stripWidth = 4;

    void Awake()
    {
        instance = this;
    }

    public Waypoints getWaypoints()
    {
        return waypoints;
    }

    public void getRandomStartPoint(out Waypoint waypoint, out int point)
    {
        // If the list is empty, or the chosen waypoint has no points, the index falls out of
        // range.
        waypoint = waypoints.list[Random.Range(0, waypoints.list.Count)];
        point = Random.Range(0, waypoint.points.Count);
    }

    // Strip -1 is the lane left of the road line, 1 the lane right of it.
    public Vector3 getActivePosition(Waypoint waypoint, int point, int strip)
    {
        Vector3 side = Vector3.Cross(Vector3.up, roadDirection(waypoint, point));
        // With stripWidth 4, strip 1 lands 2 units right of the line, the middle of a 4-wide lane.
        // Cross(up, forward) points right.
        return waypoint.points[point].position + side * (strip * stripWidth / 2);
    }

    public float eulerAnglesCalculator(Waypoint waypoint, int point)
    {
        Vector3 direction = roadDirection(waypoint, point);
        // Atan2(x, z) gives the Y rotation in degrees: a heading along +Z gives 0, along +X gives
        // 90.
        return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
    }

    public Waypoint getRandomWaypointWithStartID(int id, int strip)
    {
        // If no waypoint continues from this id, the pick falls back to the whole list.
        var next = waypoints.list.FindAll(w => w.startWaypointId == id);
        if (next.Count == 0)
        {
            next = waypoints.list;
        }
        return next[Random.Range(0, next.Count)];
    }

    // Horizontal direction towards the next point; at the last point, on from the previous one.
    private Vector3 roadDirection(Waypoint waypoint, int point)
    {
        // At the last index the segment before it is used: with 3 points, point 2 takes the
        // direction from point 1 to point 2. A waypoint therefore needs at least two points.
        int from = point < waypoint.points.Count - 1 ? point : point - 1;
        Vector3 direction = waypoint.points[from + 1].position - waypoint.points[from].position;
        direction.y = 0;
        return direction.normalized;
    }
}
