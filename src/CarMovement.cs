/*
 * Drives a Unity car every frame from pedal, steering and handbrake input. It handles gear
 * changes, engine torque, braking, steering, the gauges, engine pitch, skid marks, close-overtake
 * counting, collision damage and the crash outcome. Awake caches components and, in GamePlay mode,
 * makes this car the static playerCar. Start runs only outside the menu: it starts sounds and
 * meters and sets up the gear speed limits. gearUpOrDown alone sets currentGearMaxSpeed and
 * previousGearMaxSpeed, which cap getSpeed and drive both automatic shifting and the RPM estimate.
 * OnCollisionEnter lowers carHealth, and Update checks it to offer a revive or end the level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// Unity adds a CarProperties component if it is missing, so the GetComponent call in Awake finds
/// one.
/// </summary>
[RequireComponent(typeof(CarProperties))]
public class CarMovement : MonoBehaviour
{
    /// <summary>
    /// In GamePlay mode this holds the car that ran Awake most recently; Awake destroys any earlier
    /// holder.
    /// </summary>
    public static CarMovement playerCar;
    [HideInInspector]
    public CarProperties properties;
    [HideInInspector]
    public CarCameras carCameras;
    public GameObject skidMark;
    public CarConfig carConfig;
    public CarLights lights;
    public Wheels wheels;
    public CarSounds carSounds;
    public CarInteriorRpmMeter interiorRpmMeter;
    public CarInteriorSpeedMeter interiorSpeedMeter;
    /// <summary>
    /// Menu mode skips all input and holds the foot brake on; GamePlay mode runs the full driving
    /// loop.
    /// </summary>
    public GameMode gameMode = GameMode.GamePlay;
    /// <summary>
    /// -1 is reverse, 0 is first gear, and the highest value is GearboxGearRatio.Count - 1;
    /// gearUpOrDown clamps it to that range.
    /// </summary>
    [HideInInspector]
    public int currentGear;
    [HideInInspector]
    public float currentEngineRPM;

    /// <summary>
    /// Top speed of the current gear in km/h, summed over all gears up to and including it.
    /// </summary>
    private float currentGearMaxSpeed;
    /// <summary>
    /// Top speed of the gear below the current one; it stays 0 for first gear and for reverse.
    /// </summary>
    private float previousGearMaxSpeed;

    /// <summary>
    /// AI cars already counted as close overtakes, each kept for 3 seconds so the per-frame
    /// raycasts count a car only once.
    /// </summary>
    public List<GameObject> overtakeCars = new List<GameObject>();
    [HideInInspector]
    public Rigidbody carRb;

    public enum GearUpDown
    {
        up,
        down,
        none,
    }

    /// <summary>
    /// Audio sources of the skid marks that are still live, used by SkidmarkAudioMute.
    /// </summary>
    private List<AudioSource> skidmarkAudioList = new List<AudioSource>();
    /// <summary>
    /// Uses a 0–100 scale; the minimap health bar shows it scaled to its own maxValue.
    /// </summary>
    private float carHealth = 100;

    /// <summary>
    /// Limits the rewarded revive to once per car instance.
    /// </summary>
    private bool rewardUsed;
    /// <summary>
    /// Damage cooldown that Update counts down; a collision applies damage only when it has reached
    /// 0 or below.
    /// </summary>
    private float collisionTime;

    void Awake()
    {
        if (gameMode.Equals(GameMode.GamePlay))
        {
            if (playerCar == null)
            {
                playerCar = this;
            }
            else if (playerCar != this)
            {
                Destroy(playerCar.gameObject);
                playerCar = this;
            }
            carCameras = GetComponent<CarCameras>();
        }

        carRb = GetComponent<Rigidbody>();
        // The CenterOfMass transform's localPosition is used as a rigidbody-local point, so it
        // matches only when that transform is a direct child of the car root.
        GetComponent<Rigidbody>().centerOfMass = carConfig.CenterOfMass.localPosition;
        wheels.Start();

        properties = GetComponent<CarProperties>();
    }

    void Start()
    {
        if (gameMode.Equals(GameMode.Menu))
        {
            return;
        }

        carSounds.Start();
        interiorRpmMeter.Start();
        interiorSpeedMeter.Start();
        // Passing none leaves the gear unchanged but computes the speed limits for gear 0. Without
        // this call currentGearMaxSpeed stays 0 and getSpeed clamps every speed to 0.
        gearUpOrDown(GearUpDown.none);
        // Skid-mark coroutines start only when the mode is none of FreeOneWay, FreeTwoWay or
        // Highway.
        if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay))
        {
            if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay))
            {
                if (!LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway))
                {
                    StartCoroutine(wheelSkid(wheels.frontWheels.FrontLeft));
                    StartCoroutine(wheelSkid(wheels.frontWheels.FrontRight));
                    StartCoroutine(wheelSkid(wheels.rearWheels.RearLeft));
                    StartCoroutine(wheelSkid(wheels.rearWheels.RearRight));
                }
            }
        }
    }

    public void CloseOvertakeControl(RaycastHit hit)
    {
        // The collider null check runs first, so a missed ray never reaches GetComponentInParent.
        // The player must be at least 1.15 times faster: against an AI car at 100 km/h, 115 km/h
        // or more counts.
        if (hit.collider != null && hit.collider.tag == "AICar" && !overtakeCars.Contains(hit.collider.gameObject) && getSpeed >= hit.collider.GetComponentInParent<CarAISystem>().getSpeed * 1.15f)
        {
            GameManager.instance.highwayMap.CloseOvertakes++;
            overtakeCars.Add(hit.collider.gameObject);
            StartCoroutine(DeleteOvertakeCar(hit.collider.gameObject));
        }
    }

    IEnumerator DeleteOvertakeCar(GameObject car)
    {
        yield return new WaitForSeconds(3);
        overtakeCars.Remove(car);
    }

    void Update()
    {
        wheels.setWheelPositions();
        carSounds.UpdateInit();
        // The countdown is placed before the menu return, so it runs in both modes.
        collisionTime -= Time.deltaTime;
        if (gameMode.Equals(GameMode.Menu))
        {
            wheels.setFootBreakeForce(5000, lights.breakeLight);
            return;
        }

        // The branch fires only if the health bar and carHealth are both depleted and
        // Time.timeScale is exactly 1; the revive callback sets timeScale back to 1.
        if (MinimapBarManager.instance.health.getValue <= 0 && carHealth <= 0 && Time.timeScale == 1)
        {
             // The revive is offered once, and only while ReklamScript.RewardedReklamHazirMi
             // returns true; otherwise the else branch ends the run at once, the same way a
             // declined revive does.
             if (!rewardUsed && ReklamScript.RewardedReklamHazirMi())
            {
                RebirthPanel.instance.Show(LanguageManager.instance.GetKeyValue("REPAIR_CAR"), new RebirthPanel.ChangeProcess((bool completed) =>
                {
                    if (completed)
                    {
                        rewardUsed = true;
                        Time.timeScale = 1;
                        carHealth = 100;
                        // Restores full health and points the car along the forward direction of
                        // highwayMap.partGroup, stopped, so it can drive on.
                        MinimapBarManager.instance.health.SetValue(carHealth / 100 * MinimapBarManager.instance.health.maxValue);
                        CarMovement.playerCar.transform.rotation = Quaternion.LookRotation(GameManager.instance.highwayMap.partGroup.TransformDirection(Vector3.forward));
                        CarMovement.playerCar.carRb.velocity = Vector3.zero;
                    }
                    else
                    {
                        Debug.Log("Araç Fazla Hasar Aldı");
                        // Free modes that earn money end as a completed level and credit
                        // FreeRideHighwayReward to the money total; every other mode ends as a
                        // failed level.
                        if (LevelManager.instance.activeLevel.freeRideEarningMoney && (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay) || LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay)))
                        {
                            GameManager.instance.StartCoroutine(GameManager.instance.FinishNumerator(new GameManager.StartProcess(() =>
                            {
                                int freeRideHighwayRwd = GameManager.instance.highwayMap.FreeRideHighwayReward();
                                PlayerPrefsManager.money += freeRideHighwayRwd;
                                StartCoroutine(GameManager.instance.levelCompleted.Init(LanguageManager.instance.GetKeyValue("HIGHWAY"), freeRideHighwayRwd, GameManager.instance.levelCompleted.highwayIco));
                            })));
                        }
                        else
                        {
                            SoundManager.instance.PlayFailed();
                            GameManager.instance.StartCoroutine(GameManager.instance.FinishNumerator(new GameManager.StartProcess(() =>
                            {
                                GameManager.instance.levelFailed.Init(LanguageManager.instance.GetKeyValue("CRASH_FAILED"), GameManager.instance.levelModeStr, GameManager.instance.levelModeIco);
                            })));
                        }
                    }
                }));
            }
            else
            {
                Debug.Log("Araç Fazla Hasar Aldı");
                if (LevelManager.instance.activeLevel.freeRideEarningMoney && (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay) || LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay)))
                {
                    GameManager.instance.StartCoroutine(GameManager.instance.FinishNumerator(new GameManager.StartProcess(() =>
                    {
                        int freeRideHighwayRwd = GameManager.instance.highwayMap.FreeRideHighwayReward();
                        PlayerPrefsManager.money += freeRideHighwayRwd;
                        StartCoroutine(GameManager.instance.levelCompleted.Init(LanguageManager.instance.GetKeyValue("HIGHWAY"), freeRideHighwayRwd, GameManager.instance.levelCompleted.highwayIco));
                    })));
                }
                else
                {
                    SoundManager.instance.PlayFailed();
                    GameManager.instance.StartCoroutine(GameManager.instance.FinishNumerator(new GameManager.StartProcess(() =>
                    {
                        GameManager.instance.levelFailed.Init(LanguageManager.instance.GetKeyValue("CRASH_FAILED"), GameManager.instance.levelModeStr, GameManager.instance.levelModeIco);
                    })));
                }
            }

            // No driving input is processed in a frame where the game-over branch ran.
            return;
        }

        // A signed pedal value: positive pushes toward forward drive, negative toward braking or
        // reverse, depending on gear and gearbox.
        float _footBrake = Pedals.instance.getValue;

        if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway) || (LevelManager.instance.activeLevel.freeRideEarningMoney && (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay) || LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay))))
        {
            //Predict Close Overtake
            RaycastHit hit;
            // The ray is cast sideways to the right and then to the left from RearRayTrans. The
            // Raycast return value is ignored; on a miss the hit has no collider, so
            // CloseOvertakeControl does nothing.
            Physics.Raycast(carConfig.RearRayTrans.position, carConfig.RearRayTrans.TransformDirection(Vector3.right), out hit, Constants.CLOSE_OVERTAKE_DISTANCE);
            CloseOvertakeControl(hit);
            Physics.Raycast(carConfig.RearRayTrans.position, carConfig.RearRayTrans.TransformDirection(Vector3.left), out hit, Constants.CLOSE_OVERTAKE_DISTANCE);
            CloseOvertakeControl(hit);
        }

        Pedals.instance.setAudioValue(_footBrake);

        // Maps the speed's position between the previous and current gear top speeds onto
        // IdleRPM..MaxEngineRPM. Example: range 40–80 km/h at 60 km/h gives 0.5; with idle 800 and
        // max 6000 that is 0.5 × 5200 + 800 = 3400.
        float _speedRate = getSpeed - previousGearMaxSpeed;
        _speedRate = _speedRate / (currentGearMaxSpeed - previousGearMaxSpeed);
        float _rpmInterval = carConfig.MaxEngineRPM - carConfig.IdleRPM;
        _speedRate *= _rpmInterval;
        _speedRate += carConfig.IdleRPM;

        // Clears the foot brake each frame and passes the brake light only while its lightOn
        // object is active; the braking calls below pass it only while it is inactive.
        wheels.setFootBreakeForce(0, lights.breakeLight.lightOn.activeSelf ? lights.breakeLight : null);

        if (carConfig.gearType == GearTypes.FullAutomatic)
        {
            // Shifts up at the gear's top speed and down at or below the previous gear's top
            // speed. From reverse to first it needs a positive pedal at under 1 km/h; from first
            // to reverse it needs a negative pedal at under 1 km/h.
            if ((currentGear >= 0 && getSpeed >= currentGearMaxSpeed) || (currentGear == -1 && _footBrake > 0 && getSpeed < 1))
            {
                gearUpOrDown(GearUpDown.up);
            }
            if ((currentGear > 0 && getSpeed <= previousGearMaxSpeed) || (currentGear == 0 && _footBrake < 0 && getSpeed < 1))
            {
                gearUpOrDown(GearUpDown.down);
            }
        }
        else if (carConfig.gearType == GearTypes.SemiAutomatic)
        {
            // Key presses shift at any speed, one gear per press.
            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                gearUpOrDown(GearUpDown.up);
            }
            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                gearUpOrDown(GearUpDown.down);
            }
        }
        else if (carConfig.gearType == GearTypes.RealAutomatic)
        {
            // Forward gears shift automatically, but reverse is entered and left only by key
            // presses while under 1 km/h.
            if (currentGear >= 0 && getSpeed >= currentGearMaxSpeed)
            {
                gearUpOrDown(GearUpDown.up);
            }
            if (currentGear > 0 && getSpeed <= previousGearMaxSpeed)
            {
                gearUpOrDown(GearUpDown.down);
            }

            if (Input.GetKeyDown(KeyCode.LeftShift) && currentGear == -1 && getSpeed < 1)
            {
                gearUpOrDown(GearUpDown.up);
            }
            if (Input.GetKeyDown(KeyCode.LeftControl) && currentGear == 0 && getSpeed < 1)
            {
                gearUpOrDown(GearUpDown.down);
            }
        }

        if (carConfig.gearType == GearTypes.FullAutomatic)
        {
            // A pedal pointing against the gear's direction acts as a brake: drive torque and
            // pedal audio are zeroed.
            if ((_footBrake > 0 && currentGear == -1) || (_footBrake < 0 && currentGear >= 0))
            {
                wheels.setFootBreakeForce(carConfig.BreakePower, !lights.breakeLight.lightOn.activeSelf ? lights.breakeLight : null);
                Pedals.instance.setAudioValue(0);
                _footBrake = 0;
            }
        }
        else
        {
            // In reverse, a negative pedal brakes, and the sign is then flipped so that a positive
            // pedal produces backward torque.
            if (currentGear == -1)
            {
                if (_footBrake < 0)
                {
                    wheels.setFootBreakeForce(carConfig.BreakePower, !lights.breakeLight.lightOn.activeSelf ? lights.breakeLight : null);
                    Pedals.instance.setAudioValue(0);
                    _footBrake = 0;
                }
                _footBrake *= -1;
            }
            else if (_footBrake < 0)
            {
                wheels.setFootBreakeForce(carConfig.BreakePower, !lights.breakeLight.lightOn.activeSelf ? lights.breakeLight : null);
                Pedals.instance.setAudioValue(0);
                _footBrake = 0;
            }
        }

        // getSpeed never exceeds currentGearMaxSpeed, so drive torque stops as soon as the gear's
        // top speed is reached.
        if (getSpeed < currentGearMaxSpeed)
        {
            wheels.setForce(carConfig.EngineTorque * _footBrake);
        }
        else
        {
            wheels.setForce(0);
        }

        // The handbrake is held while Space is down or the on-screen handbrake is pressed.
        if (Input.GetKey(KeyCode.Space) || GamePlayUIController.controller.handbrake)
        {
            wheels.setHandBreakeForce(properties.brakeForce);
        }
        else
        {
            wheels.setHandBreakeForce(0);
        }
        // Steering shrinks as speed rises, never below a quarter: at half of maxSpeed the factor
        // is 0.5, and above 75% of maxSpeed it stays at 0.25.
        wheels.setSteerAngle(Mathf.Clamp(1 - (getSpeed / properties.maxSpeed), 0.25f, 1) * CarSteeringManager.instance.getSteeringValue * CarConfig.MaxSteerAngle);
        // Turns the visible steering wheel on its local z axis, opposite in sign to the steering
        // input.
        carConfig.steeringWheelTrans.localEulerAngles = new Vector3(carConfig.steeringWheelTrans.localEulerAngles.x, carConfig.steeringWheelTrans.localEulerAngles.y, CarSteeringManager.instance.getSteeringValue * CarConfig.WheelSteeringMaxAngle * -1);

        ModernDashboard.instance.setSpeed((int)getSpeed);
        interiorRpmMeter.setRpmValue(_speedRate);
        interiorSpeedMeter.setSpeedValue(getSpeed);

        // Example: a meter value of 0.8 and a pedal audio value of 0.5 give a pitch of 0.3 + 0.4 =
        // 0.7. While braking the pedal audio is 0, so the 0.1 floor keeps a little RPM in the
        // pitch.
        float _pitch = 0.3f;
        _pitch += Mathf.Clamp(interiorRpmMeter.getValue * Mathf.Clamp(Mathf.Abs(Pedals.instance.getAudioValue), 0.1f, 1), 0, Mathf.Infinity);
        carSounds.getAudioSource(carCameras.activeCam.camLocation).pitch = _pitch;
    }

    /// <summary>
    /// Converts m/s to km/h and caps it at the current gear's top speed: 20 m/s reads 72 km/h if
    /// the gear allows it.
    /// </summary>
    public float getSpeed
    {
        get { return Mathf.Clamp(carRb.velocity.magnitude * 3.6f, 0, currentGearMaxSpeed); }
    }

    public void gearUpOrDown(GearUpDown gearUpDown)
    {
        if (gearUpDown.Equals(GearUpDown.up))
        {
            currentGear = currentGear + 1;
        }
        if (gearUpDown.Equals(GearUpDown.down))
        {
            currentGear = currentGear - 1;
        }
        // Repeated presses at either end stay in range, from -1 up to the last gearbox ratio.
        currentGear = Mathf.Clamp(currentGear, -1, carConfig.GearSettings.GearboxGearRatio.Count - 1);

        currentGearMaxSpeed = 0;
        previousGearMaxSpeed = 0;
        if (currentGear >= 0)
        {
            for (int gear = 0; gear <= currentGear; gear++)
            {
                // Each forward gear adds EngineTorque / ratio / LastGearRatio. Example: torque
                // 300, ratios [3, 2], last ratio 2.5. Gear 0 tops at 40; gear 1 tops at 40 + 60 =
                // 100, with a previous top of 40.
                currentGearMaxSpeed += (carConfig.EngineTorque / carConfig.GearSettings.GearboxGearRatio[gear]) / carConfig.GearSettings.LastGearRatio;
                if (gear < currentGear)
                {
                    previousGearMaxSpeed = currentGearMaxSpeed;
                }
            }
        }
        else
        {
            // Reverse has a single limit from ReverseGearRatio, and its previous top speed stays
            // 0.
            currentGearMaxSpeed = (carConfig.EngineTorque / carConfig.GearSettings.ReverseGearRatio) / carConfig.GearSettings.LastGearRatio;
        }

        // The dashboard shows forward gears counted from 1 and shows reverse as -1.
        ModernDashboard.instance.setGear(currentGear >= 0 ? (currentGear+1) : currentGear);
        lights.reverseLight.statusChange(currentGear == -1 ? StatusChange.On : StatusChange.Off);
    }

    /// <summary>
    /// Each run owns one skid-mark instance on one wheel. The mark is spawned under the wheel
    /// collider, lowered by the wheel radius and hidden until the wheel slips. Quality level 1
    /// disables skid marks entirely.
    /// </summary>
    IEnumerator wheelSkid(Wheel wheel)
    {
        if (SettingsManager.instance.getQuality == 1)
        {
            yield break;
        }

        WheelHit hit;
        wheel.wheelCollider.GetGroundHit(out hit);

        Transform skidMarkTrans = Instantiate(skidMark, wheel.wheelCollider.transform.position, Quaternion.identity, wheel.wheelCollider.transform).transform;
        LineRenderer skidRenderer = skidMarkTrans.GetComponent<LineRenderer>();
        skidRenderer.widthMultiplier = carConfig.skidmarkWidth;
        skidMarkTrans.transform.localEulerAngles = new Vector3(90, 0, 0);
        skidMarkTrans.transform.localPosition += wheel.wheelCollider.transform.TransformDirection(Vector3.down) * wheel.wheelCollider.radius;
        skidMarkTrans.gameObject.SetActive(false);

        AudioSource skidmarkAudio = skidMarkTrans.GetComponent<AudioSource>();
        skidmarkAudioList.Add(skidmarkAudio);

        while (true)
        {
            wheel.wheelCollider.GetGroundHit(out hit);

            // Sideways slip above 0.32 reports Drift(false) in Drift mode. A mark point is drawn
            // only above 0.35 slip and while the wheel is grounded.
            if (Mathf.Abs(hit.sidewaysSlip) > 0.32f)
            {
                if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Drift))
                {
                    GameManager.instance.Drift(false);
                }
            }

            if (Mathf.Abs(hit.sidewaysSlip) > 0.35f && wheel.wheelCollider.isGrounded)
            {
                skidRenderer.positionCount++;
                // Each slipping frame appends one point, 0.01 above the contact point so it does
                // not fight with the ground surface.
                skidRenderer.SetPosition(skidRenderer.positionCount - 1, (hit.point + (Vector3.up * 0.01f)));
                skidMarkTrans.gameObject.SetActive(true);
                if (skidmarkAudio != null)
                {
                    skidmarkAudio.volume = SoundManager.instance.GetSoundVolume * 0.05f;
                    skidmarkAudio.mute = SoundManager.instance.sfxSource.mute;
                }
            }
            else
            {
                // When a visible mark stops slipping, its audio is silenced and a fresh run is
                // started for the next mark, then the loop ends. Without the new run the wheel
                // would stop leaving marks.
                if (skidMarkTrans.gameObject.activeSelf == true)
                {
                    skidMarkTrans.GetComponent<AudioSourceVolume>().enabled = false;
                    if (skidmarkAudio != null)
                    {
                        skidmarkAudio.volume = 0;
                    }
                    StartCoroutine(wheelSkid(wheel));
                    break;
                }
            }

            yield return null;
        }
        // The finished mark is detached from the wheel so it stays behind, and it is destroyed
        // after 15 seconds.
        Destroy(skidMarkTrans.gameObject, 15);
        if (skidmarkAudio != null)
        {
            skidmarkAudioList.Remove(skidmarkAudio);
        }
        skidMarkTrans.parent = null;
    }

    public void SkidmarkAudioMute()
    {
        // Destroys only the AudioSource components; the marks keep drawing, and wheelSkid's null
        // checks skip the destroyed sources.
        for (int i = 0; i < skidmarkAudioList.Count; i++)
        {
            Destroy(skidmarkAudioList[i]);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Damage is the squared speed in m/s times 0.05, applied at most once per second. A hit at
        // 20 m/s removes 400 × 0.05 = 20 health.
        if (MinimapBarManager.instance.health.Activated && collisionTime <= 0)
        {
            collisionTime = 1;
            carHealth -= carRb.velocity.sqrMagnitude * 0.05f;
            MinimapBarManager.instance.health.SetValue((carHealth / 100) * MinimapBarManager.instance.health.maxValue);
        }

        // In Drift mode every collision reports Drift(true), since a collision always has a
        // collider.
        if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Drift))
        {
            GameManager.instance.Drift(collision.collider != null);
        }
    }

}
