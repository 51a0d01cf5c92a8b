using UnityEngine;

public class FixedDistance : MonoBehaviour
{
    public Transform center;
    public Transform marker;
    public float maxDistance = 10;

    // The marker shows this object's place on the minimap, pulled in to maxDistance from center
    // (horizontally) when farther, so it stays on the minimap's edge.
    void Update()
    {
        Vector3 offset = transform.position - center.position;
        offset.y = 0;
        if (offset.magnitude > maxDistance)
        {
            offset = offset.normalized * maxDistance;
        }
        marker.position = new Vector3(center.position.x + offset.x, marker.position.y, center.position.z + offset.z);
    }
}
