/*
 * Manages the player car's camera rig. Start initializes every CarCamera, activates the first one
 * and detaches the rig from a Player parent. Each frame, Update moves the rig to the car and eases
 * its rotation and scale. CamChange cycles to the next camera: it copies the previous camera's
 * pose, then eases the new camera back to its rest pose over several frames. The sound location
 * follows the active camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarCameras : MonoBehaviour
{
    public static CarCameras instance;

    public Transform cameraGroup;

    [HideInInspector]
    public CarCamera activeCam;
    public List<CarCamera> cameras;

    private IEnumerator _CameraChange;

    public float camChangeSpeed = 5f;

    private void Start()
    {
        foreach (CarCamera cam in cameras)
        {
            cam.Start();
        }

        // The list must hold at least one camera. The first one is the starting view.
        activeCam = cameras[0];

        activeCam.transform.gameObject.SetActive(true);

        _CameraChange = CameraChange();

        // A rig under the Player object is unparented so it can follow with damping instead of
        // moving rigidly with the car. OnDestroy removes it because it no longer dies with its
        // parent.
        if (cameraGroup.parent.tag.Equals("Player"))
        {
            cameraGroup.transform.parent = null;
        }

        CarMovement.playerCar.carSounds.ChangeSound(activeCam.camLocation);
    }
    private void Update()
    {
        if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway) || (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay) || LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay)))
        {
            if (activeCam.camName.Equals("Exterior"))
            {
                // In highway modes the exterior view doubles its scale and aligns with the road
                // rather than the car, so the view stays steady while the car steers.
                cameraGroup.localScale = Vector3.Lerp(cameraGroup.localScale, Vector3.one * 2f, camChangeSpeed * Time.deltaTime);
                cameraGroup.rotation = Quaternion.Lerp(cameraGroup.rotation, GameManager.instance.highwayMap.partGroup.rotation, activeCam.rotateDamping * Time.deltaTime);
                cameraGroup.position = this.transform.position;
            }
            else
            {
                cameraGroup.localScale = Vector3.Lerp(cameraGroup.localScale, Vector3.one * 1f, camChangeSpeed * Time.deltaTime);
                cameraGroup.position = this.transform.position;
                cameraGroup.rotation = Quaternion.Lerp(cameraGroup.rotation, this.transform.rotation, activeCam.rotateDamping * Time.deltaTime);
            }
        }
        else
        {
            cameraGroup.localScale = Vector3.Lerp(cameraGroup.localScale, Vector3.one * 1f, camChangeSpeed * Time.deltaTime);
            cameraGroup.position = this.transform.position;
            cameraGroup.rotation = Quaternion.Lerp(cameraGroup.rotation, this.transform.rotation, activeCam.rotateDamping * Time.deltaTime);


            if (activeCam.camName.Equals("Exterior"))
            {
                // Outside highway modes the exterior view keeps only the yaw, which removes the
                // car's pitch and roll from the camera.
                cameraGroup.localEulerAngles = Vector3.up * cameraGroup.localEulerAngles.y;
            }
        }


        
    }
    public void CamChange()
    {
        // Any running transition is stopped first, so repeated presses never leave two coroutines
        // easing cameras.
        StopCoroutine(_CameraChange);
        _CameraChange = CameraChange();
        StartCoroutine(_CameraChange);
    }

    private void OnDestroy()
    {
        if(cameraGroup != null)
            Destroy(cameraGroup.gameObject);
    }

    private IEnumerator CameraChange()
    {
        CarCamera prevCam = activeCam;

        int nextCamIndex = cameras.IndexOf(activeCam) + 1;
        // Wraps past the end; with 3 cameras, index 2 moves to 0.
        nextCamIndex = nextCamIndex >= cameras.Count ? 0 : nextCamIndex;

        activeCam = cameras[nextCamIndex];

        CarMovement.playerCar.carSounds.ChangeSound(activeCam.camLocation);

        // The new camera starts at the old camera's pose so the switch looks continuous before
        // easing to its own rest pose.
        activeCam.setPosition(prevCam.transform.localPosition);
        activeCam.setRotation(prevCam.transform.localRotation);

        prevCam.transform.gameObject.SetActive(false);
        activeCam.transform.gameObject.SetActive(true);

        while (true)
        {
            activeCam.transform.localPosition = Vector3.Lerp(activeCam.transform.localPosition, activeCam.startPos, camChangeSpeed * Time.deltaTime);
            activeCam.transform.localRotation = Quaternion.Lerp(activeCam.transform.localRotation, activeCam.startRotation, camChangeSpeed * Time.deltaTime);

            // The loop ends only on position distance, so rotation may still be slightly off when
            // it stops. The reset below snaps every camera to its rest pose.
            if (Vector3.Distance(activeCam.transform.localPosition, activeCam.startPos) < 0.001f)
            {
                break;
            }
            else
            {
                yield return null;
            }
        }
        

        foreach (CarCamera cam in cameras)
        {
            cam.setPosition(cam.startPos);
            cam.setRotation(cam.startRotation);
        }
    }
}
