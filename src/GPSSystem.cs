using UnityEngine;

public class GPSSystem : MonoBehaviour
{
    public static GPSSystem instance;
    public Transform pivot;
    private Transform target;

    void Awake()
    {
        instance = this;
    }

    public void setTarget(Transform target)
    {
        this.target = target;
    }

    // The minimap pivot stays over the target, at its own height.
    void Update()
    {
        if (target == null)
        {
            return;
        }
        pivot.position = new Vector3(target.position.x, pivot.position.y, target.position.z);
    }
}
