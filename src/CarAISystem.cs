/*
 * Drives a Rigidbody AI car whose behavior depends on the active level mode. In Highway,
 * FreeOneWay and FreeTwoWay modes it runs straight along one lane of the highway map, and in other
 * modes it follows WaypointSystem paths. Start sets the lane, color and center of mass, and snaps
 * a non-parked waypoint car to a random start point. Each frame, Update advances the target point,
 * throttles or brakes from speed and the forward ray, and steers toward the target.
 * RandomHighwayStartPosition places a highway car and starts HighwayController, which respawns the
 * car through RandomHighwayPosition when it leaves the road.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarAISystem : MonoBehaviour
{
    #region PUBLIC_VARIABLES

    /// <summary>
    /// Lane side, -1 or 1, set in Start. It is passed to WaypointSystem to offset target positions
    /// and to pick the next path.
    /// </summary>
    public int activeStrip = 1;

    /// <summary>
    /// Set only when the local rotation is exactly (0,180,0) or (0,0,0), because Vector3.Equals
    /// compares exactly. Any other orientation leaves it empty.
    /// </summary>
    public string direction = string.Empty;
    /// <summary>
    /// Speed in km/h (m/s times 3.6), clamped to 0..MaxSpeed, so 10 m/s reads 36. The clamped value
    /// can never exceed MaxSpeed, so overspeed checks use the unclamped property below.
    /// </summary>
    public float getSpeed
    {
        get { return Mathf.Clamp(myRb.velocity.magnitude * 3.6f, 0, MaxSpeed); }
    }

    public float getSpeedWithoutClamp
    {
        get { return myRb.velocity.magnitude * 3.6f; }
    }
    public Wheels wheels;
    public AIRays rays;
    public GameObject body;

    /// <summary>
    /// Current path. activePoint indexes its points list.
    /// </summary>
    [HideInInspector]
    public Waypoint waypoint;

    [HideInInspector]
    public int activePoint;
    public bool parked;

    #endregion
    #region PRIVATE_VARIABLES

    /// <summary>
    /// Speed limit in km/h. Start overwrites it with 80 in waypoint modes, and each reached point
    /// then replaces it.
    /// </summary>
    [SerializeField]
    private float MaxSpeed;
    [SerializeField]
    private float EngineTorque;
    [SerializeField]
    private Transform centerOfMass;

    /// <summary>
    /// Current target. Only x and z are used, because every use swaps in the car's own y.
    /// </summary>
    private Vector3 activePointPosition = Vector3.zero;
    /// <summary>
    /// Direction along which the highway target is projected. Only the highway placement methods
    /// change it.
    /// </summary>
    private Vector3 startForward = Vector3.forward;

    private Rigidbody myRb;
    private float currentSteerAngle;
    private bool visible;
    private Transform parentCache;

    /// <summary>
    /// Height recorded by RandomHighwayStartPosition and reused by RandomHighwayPosition. Until the
    /// first call it keeps its default of 0.
    /// </summary>
    private float startYPos;

    /// <summary>
    /// Seconds HighwayController waits before checking bounds. Each respawn resets it to 3.
    /// </summary>
    private float resetTime = 3f;
    #endregion
    #region UNITY_SYSTEM

    private void Start()
    {
        if (transform.localEulerAngles.Equals(Vector3.up * 180))
        {
            direction = "left";
        }
        else if (transform.localEulerAngles.Equals(Vector3.zero))
        {
            direction = "right";
        }

        wheels.Start();
        myRb = GetComponent<Rigidbody>();

        if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Park))
        {
            activeStrip = -1;
        }
        else
        {
            // Random.Range with int arguments excludes the maximum, so index 0 or 1 picks -1 or 1
            // with equal odds.
            activeStrip = new int[] { -1, 1 }[Random.Range(0, 2)];
        }

        myRb.centerOfMass = centerOfMass.localPosition;

        Color c = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
        // Reading materials gives this renderer its own material copies, so the random color
        // affects only this car.
        body.GetComponent<MeshRenderer>().materials[0].color = c;

        if (!parked)
        {
            if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway))
            {
                if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay))
                {
                    if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay))
                    {
                        waypoint = null;
                        activePoint = -1;

                        // Picks the path and point index. The car keeps its own height and takes
                        // x, z and yaw from that point.
                        WaypointSystem.instance.getRandomStartPoint(out waypoint, out activePoint);

                        activePointPosition = WaypointSystem.instance.getActivePosition(waypoint, activePoint, activeStrip);
                        transform.position = new Vector3(activePointPosition.x, transform.position.y, activePointPosition.z);
                        transform.eulerAngles = Vector3.up * WaypointSystem.instance.eulerAnglesCalculator(waypoint, activePoint);
                    }
                }
            }
        }

        if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway))
        {
            if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay))
            {
                if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay))
                {
                    // Provisional limit for waypoint modes until the first point is reached and
                    // sets its own maxSpeed.
                    MaxSpeed = 80;
                }
            }
        }

        if (parked)
        {
            // Parked cars stay under physics. Update holds them in place with a 5000 brake force
            // instead of moving them.
            myRb.isKinematic = false;
        }
        
    }


    private void Update()
    {
        if (parked)
        {
            wheels.setWheelPositions();
            wheels.setFootBreakeForce(5000f);
        }
        else
        {
            

            if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway))
            {
                if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay))
                {
                    if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay))
                    {
                        // The target counts as reached within 3 units, measured at the car's
                        // height so vertical offset is ignored.
                        if (Vector3.Distance(transform.position, new Vector3(activePointPosition.x, transform.position.y, activePointPosition.z)) < 3)
                        {
                            if (activePoint < waypoint.points.Count - 1)
                            {
                                activePoint++;
                            }
                            else
                            {
                                Waypoint tempWaypoint = null;
                                // A non-negative endWaypointId names an explicit continuation path
                                // and entry point. Otherwise a random path starting from this one
                                // is chosen for the car's lane, entered at its first point.
                                if (waypoint.endWaypointId > -1)
                                {
                                    tempWaypoint = WaypointSystem.instance.getWaypoints().getWaypointWithID(waypoint.endWaypointId);
                                    activePoint = waypoint.endWaypointPointId;
                                }
                                else
                                {
                                    tempWaypoint = WaypointSystem.instance.getRandomWaypointWithStartID(waypoint.id, activeStrip);
                                    activePoint = 0;
                                }

                                waypoint = tempWaypoint;
                            }

                            // Keeps the index valid for the new path; for example, an entry point
                            // of 6 on a 4-point path becomes 3.
                            activePoint = Mathf.Clamp(activePoint, 0, waypoint.points.Count - 1);

                            MaxSpeed = waypoint.points[activePoint].maxSpeed;
                            activePointPosition = WaypointSystem.instance.getActivePosition(waypoint, activePoint, activeStrip);
                        }
                    }
                }
            }

            wheels.setWheelPositions();
            // The brake is released every frame, and the checks below reapply it only when needed.
            wheels.setFootBreakeForce(0);

            if (getSpeed > 0)
            {
                RaycastHit sensor = rays.forwardHit;

                // The look-ahead distance is half the speed in km/h, but at least 1. At 40 km/h an
                // obstacle closer than 20 units triggers braking.
                if (sensor.collider != null && sensor.distance < Mathf.Clamp(getSpeed * 0.5f, 1, Mathf.Infinity))
                {

                    // The brake scales with how short the distance is relative to MaxSpeed,
                    // limited to 1000..3000. With MaxSpeed 80 and a hit at 20, the force is
                    // 3000*60/80 = 2250. The early return skips throttle and steering for this
                    // frame.
                    wheels.setFootBreakeForce(Mathf.Clamp(3000 * ((MaxSpeed - sensor.distance) / MaxSpeed), 1000, 3000));
                    wheels.setForce(0);
                    return;
                }
            }

            if (getSpeedWithoutClamp < MaxSpeed)
            {
                wheels.setForce(EngineTorque);
            }
            else
            {
                wheels.setForce(0);
            }

            // More than 2 km/h over the limit, for example after a lower point limit or on a
            // slope, adds a full 3000 brake.
            if (getSpeedWithoutClamp - MaxSpeed > 2)
            {
                wheels.setFootBreakeForce(3000);
            }

            // Skipped when the car sits exactly on the target, where the vector below would have
            // zero length.
            if (!new Vector3(activePointPosition.x, transform.position.y, activePointPosition.z).Equals(transform.position))
            {
                Vector3 relativeVec = transform.InverseTransformPoint(new Vector3(activePointPosition.x, transform.position.y, activePointPosition.z));
                // Lateral offset divided by distance lies in -1..1, so the steer target ranges
                // over ±40 degrees: 0 for a target straight ahead, 40 for one directly to the
                // right.
                float newSteer = 40f * (relativeVec.x / relativeVec.magnitude);


                // Eases toward the new angle at a rate of 3 per second instead of snapping.
                currentSteerAngle = Mathf.Lerp(currentSteerAngle, newSteer, Time.deltaTime * 3);

                // The forward ray turns by 70% of the steering so the sensor looks into the curve.
                rays.setForwardRaySteerY(currentSteerAngle * 0.7f);
                wheels.setSteerAngle(currentSteerAngle);
            }

            if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway))
            {
                if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay))
                {
                    if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay))
                    {
                        // Waypoint modes end here. Highway modes fall through and move the target
                        // every frame.
                        return;
                    }
                }
            }

            // Keeps the target a fixed resetDistance ahead along the spawn direction, so the car
            // holds its lane in a straight line.
            activePointPosition = transform.position + (startForward * HighwayMap.resetDistance);
        } 
    }

    /// <summary>
    /// Each call starts another HighwayController coroutine, so it should run once per car. It also
    /// records startYPos for later respawns.
    /// </summary>
    public void RandomHighwayStartPosition()
    {
        startYPos = transform.position.y;

        // A strip of -1 turns the car 180 degrees about the road direction.
        int strip = new int[] { -1, 1 }[Random.Range(0, 2)];
        transform.rotation = Quaternion.LookRotation(GameManager.instance.highwayMap.partGroup.TransformDirection(Vector3.forward));
        transform.eulerAngles += Vector3.up * (strip == -1 ? 180 : 0);
        int side = Random.Range(0, 2);

        // Spawns along parts[0]'s local x axis, between 10 and 10 + partLength*(part count - 1).
        transform.position = GameManager.instance.highwayMap.parts[0].TransformPoint(Vector3.right * (10f + Random.Range(0f, GameManager.instance.highwayMap.partLength * (GameManager.instance.highwayMap.parts.Count - 1))));
        transform.position = new Vector3(transform.position.x, startYPos, transform.position.z);

        if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay) || (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway) && LevelManager.instance.activeLevel.highway.directions.Equals(HighwayDirections.DoubleDirection)))
        {
            // Two-way roads offset to the car's own right by 0.5 or 1.5 strip widths. A flipped
            // car therefore lands on the opposite half of the road.
            transform.position += transform.right * ((GameManager.instance.highwayMap.stripWidth * 0.5f) + (GameManager.instance.highwayMap.stripWidth * side));
        }
        else
        {
            // One-way roads drop the flip and use world orientation. They shift 2 strips left,
            // then 0.5 to 3.5 strips right, giving lanes at -1.5, -0.5, 0.5 or 1.5 strip widths;
            // with a width of 4 these are -6, -2, 2 or 6.
            transform.eulerAngles = Vector3.zero;
            transform.position -= transform.right * (GameManager.instance.highwayMap.stripWidth * 2);
            side = Random.Range(0, 4);

            transform.position += transform.right * ((GameManager.instance.highwayMap.stripWidth * 0.5f) + (GameManager.instance.highwayMap.stripWidth * side));
        }
        
        startForward = transform.forward;

        StartCoroutine(HighwayController());
    }

    private IEnumerator HighwayController()
    {
        // Runs for the life of the component. During the grace period it only counts down, and
        // afterwards it checks bounds once per frame.
        while (true)
        {
            if(resetTime > 0)
            {
                resetTime -= Time.deltaTime;
                yield return null;
            }
            else
            {
                // Out of bounds means more than 2 units below the road group, or a world z more
                // than 2 units before parts[0] or past the end of the last road part.
                if(transform.position.y < GameManager.instance.highwayMap.partGroup.position.y - 2 || (transform.position.z < GameManager.instance.highwayMap.parts[0].position.z - 2 || transform.position.z > GameManager.instance.highwayMap.lastRoadPart.position.z + GameManager.instance.highwayMap.partLength + 2))
                {
                    RandomHighwayPosition();
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Respawns the car: stops it, picks a direction and lane, places it near the road start or in
    /// the far range from 7 part lengths on, restores startYPos, and launches it forward.
    /// </summary>
    public void RandomHighwayPosition()
    {
        resetTime = 3f;

        myRb.velocity  = Vector3.zero;
        int strip = new int[] { -1, 1 }[Random.Range(0, 2)];
        transform.rotation = Quaternion.LookRotation(GameManager.instance.highwayMap.partGroup.TransformDirection(Vector3.forward));
        transform.eulerAngles += Vector3.up * (strip == -1 ? 180 : 0);

        int side = Random.Range(0, 2);

        // Provisional position, which both branches below overwrite.
        transform.position = GameManager.instance.highwayMap.parts[0].TransformPoint((Vector3.right * 5f));

        if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay) || (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway) && LevelManager.instance.activeLevel.highway.directions.Equals(HighwayDirections.DoubleDirection)))
        {
            // Cars facing back always go to the far range. Forward cars pick either end with equal
            // odds.
            if (strip == -1)
            {
                transform.position = GameManager.instance.highwayMap.parts[0].TransformPoint(Vector3.right * Random.Range(GameManager.instance.highwayMap.partLength * 7, GameManager.instance.highwayMap.partLength * GameManager.instance.highwayMap.parts.Count - 1));
            }
            else
            {
                int roadEnd = Random.Range(0, 2);

                if (roadEnd.Equals(0))
                {
                    transform.position = GameManager.instance.highwayMap.parts[0].TransformPoint(Vector3.right * Random.Range(0f, GameManager.instance.highwayMap.partLength * 2));
                }else
                {
                    transform.position = GameManager.instance.highwayMap.parts[0].TransformPoint(Vector3.right * Random.Range(GameManager.instance.highwayMap.partLength * 7, GameManager.instance.highwayMap.partLength * GameManager.instance.highwayMap.parts.Count - 1));
                }
            }

            transform.position += transform.right * ((GameManager.instance.highwayMap.stripWidth * 0.5f) + (GameManager.instance.highwayMap.stripWidth * side));
        }
        else
        {
            // One-way roads undo the flip, so every respawned car faces the road direction.
            transform.rotation = Quaternion.LookRotation(GameManager.instance.highwayMap.partGroup.TransformDirection(Vector3.forward));
            int roadEnd = Random.Range(0, 2);

            if (roadEnd.Equals(0))
            {
                transform.position = GameManager.instance.highwayMap.parts[0].TransformPoint(Vector3.right * Random.Range(0f, GameManager.instance.highwayMap.partLength * 2));
            }
            else
            {
                transform.position = GameManager.instance.highwayMap.parts[0].TransformPoint(Vector3.right * Random.Range(GameManager.instance.highwayMap.partLength * 7, GameManager.instance.highwayMap.partLength * GameManager.instance.highwayMap.parts.Count - 1));
            }

            transform.position -= transform.right * (GameManager.instance.highwayMap.stripWidth * 2);

            side = Random.Range(0, 4);

            transform.position += transform.right * ((GameManager.instance.highwayMap.stripWidth * 0.5f) + (GameManager.instance.highwayMap.stripWidth * side));
        }

        transform.position = new Vector3(transform.position.x, startYPos, transform.position.z);
        
        // Starts at 5 m/s (18 km/h) along the new facing so the car is already moving.
        myRb.velocity = transform.TransformDirection(Vector3.forward) * 5f;

        startForward = transform.forward;
    }

    #endregion
    #region TRIGGER_SYSTEM
    /// <summary>
    /// In highway modes, touching another car tagged AICar respawns this car.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider != null)
        {
            if (collision.transform.tag == "AICar")
            {
                if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway) || LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay) || LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay))
                {
                    RandomHighwayPosition();
                }
            }
        }
    }
    #endregion
}
