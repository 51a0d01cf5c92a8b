/*
 * Casts a forward ray from FM and caches the RaycastHit, recasting only once about 0.04 s of
 * unscaled time has built up across reads; setForwardRaySteerY turns all three ray transforms to
 * the same yaw.
 */
using UnityEngine;

[System.Serializable]
public class AIRays {
    [SerializeField]
    private Transform FL;
    [SerializeField]
    private Transform FM;
    [SerializeField]
    private Transform FR;

    float time;
    RaycastHit cache;
    float timeout = .04f;
    public void setForwardRaySteerY(float angle) {
        FL.localEulerAngles = Vector3.up * angle;
        FM.localEulerAngles = Vector3.up * angle;
        FR.localEulerAngles = Vector3.up * angle;
    }

    public RaycastHit forwardHit { 
        get {
            if (time < timeout) {
                // Time advances only when forwardHit is read, so at one read per 60 fps frame
                // (about 0.0167 s) the ray is recast on every fourth read.
                time += Time.unscaledDeltaTime;
                return cache; 
            } else {
                time = 0;
                // On a miss, cache becomes a default RaycastHit with a null collider.
                Physics.Raycast(FM.position, FM.TransformDirection(Vector3.forward), out cache);
                return cache;
            }
        }
    }
}
