/*
 * Holds one selectable view of the player car: its Camera, its location (used for sound
 * selection), damping, and the local pose recorded at Start that CarCameras eases back to.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

[System.Serializable]
public class CarCamera
{
    public string camName;
    public Camera camera;
    [HideInInspector]
    public Transform transform
    {
        get { return camera.transform; } 
    }
    
    public CamLocation camLocation;

    [Range(0, 20)]
    public float rotateDamping = 10f;

    public bool showDashboards;

    [HideInInspector]
    public Vector3 startPos;
    [HideInInspector]
    public Quaternion startRotation;

    public void Start()
    {
        // Post-processing is added only at quality level 3 or higher.
        if (SettingsManager.instance.getQuality >= 3)
        {
            this.camera.gameObject.AddComponent<PostProcessingBehaviour>().profile = GameManager.instance.postProcessingProfile;
        }

        // The rest pose is recorded after setup. CarCameras restores every camera to it after a
        // switch.
        startPos = transform.localPosition;
        startRotation = transform.localRotation;
    }

    public void setPosition(Vector3 position)
    {
        this.transform.localPosition = position;
    }

    public void setRotation(Quaternion rotation)
    {
        this.transform.localRotation = rotation;
    }
}
