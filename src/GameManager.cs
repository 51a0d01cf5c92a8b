/*
 * Runs one play session in a driving game. Awake places the chosen player car and starts a
 * coroutine for the active level mode. Because a coroutine runs until its first yield inside
 * StartCoroutine, each mode sets aiCarCount before Awake's traffic loop reads it. Each mode polls
 * every frame for the player reaching a target, with a TimeCounter coroutine running alongside
 * under the shared _timeNumerator handle. Success stops that timer and hands off to
 * LevelCompleted.Init, while an expired timer ends in LevelFailed.Init through FinishNumerator.
 * HighwayMap has no Unity callbacks, so HighwayMode's loop drives it each frame to recycle road
 * parts and keep positions near the origin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Set by Awake to the first GameManager that wakes; a later one destroys its own GameObject.
    /// </summary>
    public static GameManager instance;
    /// <summary>
    /// Park mode instantiates copies from this list. Awake's traffic loop activates the listed
    /// objects themselves and removes each one it uses, so no entry is picked twice.
    /// </summary>
    public List<GameObject> aiCarPrefabs;
    public List<Car> PlayerCars;
    /// <summary>
    /// Park mode removes each point once a car is placed on it, so two parked cars never share a
    /// point.
    /// </summary>
    public List<Transform> aiParkPoints;
    /// <summary>
    /// The mode coroutine or the FreeRide case overwrites this before Awake's spawn loop reads it.
    /// </summary>
    public int aiCarCount = 20;
    public Transform instancePoint;
    public Transform gpsPivot;
    public PostProcessingProfile postProcessingProfile;

    public GameObject checkPoint;
    public GameObject finishPoint;

    [HideInInspector]
    public float checkpointAndFinishPointMaxDistance = 4f;

    public Text driftScoreText;
    /// <summary>
    /// Seconds left before the current drift combo is banked. Drift() resets it to 2 on every
    /// accepted call, so a combo is banked 2 seconds after the last accepted call.
    /// </summary>
    private float driftTime = 2f;
    /// <summary>
    /// Replaced in DriftMode with the text's real colour, which is restored after each grey
    /// collision display.
    /// </summary>
    private Color driftScoreTextStartColor = Color.clear;

    private GameObject playerCar;

    private IEnumerator _timeNumerator;
    public Image timeImage;
    public Image timeIconImage;
    public Image driftScoreImage;
    public Color timeLowColor;

    public LevelCompleted levelCompleted;
    public LevelFailed levelFailed;
    public HighwayMap highwayMap;

    /// <summary>
    /// Set once the drift target is met; after that, Drift() no longer accumulates.
    /// </summary>
    private bool driftScoreCompleted;
    /// <summary>
    /// Marks that the current combo hit something while its text was shown, so DriftMode discards
    /// it instead of banking it.
    /// </summary>
    private bool collided;
    /// <summary>
    /// Points of the combo in progress, not yet added to the banked score.
    /// </summary>
    private float driftScoreCache;

    [HideInInspector]
    public string levelModeStr;
    [HideInInspector]
    public Sprite levelModeIco;

    /// <summary>
    /// Adds to the running combo on each call unless the target is met, a collision is reported, or
    /// the grey "discarded" text is showing. A collision zeroes driftTime so DriftMode settles the
    /// combo on its next frame.
    /// </summary>
    public void Drift(bool collision = false) {
        if (driftScoreCompleted || collision || driftScoreText.color.Equals(Color.gray)) {
            if (collision && driftScoreText.gameObject.activeSelf) {
                collided = true;
            }
            driftTime = 0;
            return;
        }

        driftTime = 2;
        // Grows with frame time, so the score does not depend on frame rate. One second of calls
        // on every frame adds 50, shown as "+0050".
        driftScoreCache += Time.deltaTime * 50;

        driftScoreText.gameObject.SetActive(true);
        driftScoreText.text = "+" + Mathf.Round(driftScoreCache).ToString("0000");
    }

    private IEnumerator DriftMode() {
        float driftScore = 0;

        // Captured before any grey recolouring so that DriftMode can restore the original look.
        driftScoreTextStartColor = driftScoreText.color;

        aiCarCount = LevelManager.instance.activeLevel.drift.traffic;

        _timeNumerator = TimeCounter(LevelManager.instance.activeLevel.drift.time, LanguageManager.instance.GetKeyValue("DRIFT"), levelCompleted.driftIco);
        StartCoroutine(_timeNumerator);

        checkPoint.SetActive(false);
        finishPoint.transform.position = LevelManager.instance.activeLevel.drift.finishPoint;
        finishPoint.SetActive(false);

        // driftScore is still 0 here, so the bar starts empty. Later updates scale it as banked
        // score over the target, so 250 of 1000 fills a quarter of maxValue.
        MinimapBarManager.instance.score.SetValue(MinimapBarManager.instance.score.maxValue * (driftScore / LevelManager.instance.activeLevel.drift.driftScore));

        while (true) {

            // Once the finish point is shown, only reaching it matters and no more combos are
            // banked.
            if (finishPoint.activeSelf) {
                if (Vector3.Distance(finishPoint.transform.position, CarMovement.playerCar.transform.position) < checkpointAndFinishPointMaxDistance) {
                    break;
                }
            } else {

                if (!driftScoreCompleted) {
                    // Counts down the 2-second grace that Drift() keeps refreshing; the combo is
                    // settled only after it runs out while the combo text is visible.
                    if (driftTime > 0) {
                        driftTime -= Time.deltaTime;
                    } else if (driftScoreText.gameObject.activeSelf) {

                        // A collided combo is shown in grey and not added. The grey colour also
                        // makes Drift() ignore input until the text is reset below.
                        if (collided) {
                            driftScoreText.color = Color.gray;
                        } else {
                            driftScore += driftScoreCache;
                            MinimapBarManager.instance.score.SetValue(MinimapBarManager.instance.score.maxValue * (driftScore / LevelManager.instance.activeLevel.drift.driftScore));
                        }

                        // Keeps the settled combo text on screen for half a second of scaled time.
                        // Any cache gathered meanwhile is cleared together with it below.
                        var waitTime = 0.5f;

                        while (waitTime > 0) {
                            waitTime -= Time.deltaTime;
                            yield return null;
                        }

                        driftScoreText.gameObject.SetActive(false);

                        driftScoreCache = 0;

                        collided = false;

                        driftScoreText.color = driftScoreTextStartColor;
                    }
                }

                // Checked every frame after banking. Reaching the target stops all further drift
                // scoring and reveals the finish point.
                if (driftScore >= LevelManager.instance.activeLevel.drift.driftScore) {
                    driftScoreCompleted = true;
                    finishPoint.SetActive(true);
                }
            }

            yield return null;
        }

        // The timer is stopped first so it cannot run out and fail a level that is already won.
        if (_timeNumerator != null)
            StopCoroutine(_timeNumerator);

        // The completed callback runs only after LevelCompleted.Init has finished counting up the
        // reward.
        StartCoroutine(levelCompleted.Init(LanguageManager.instance.GetKeyValue("DRIFT"), LevelManager.instance.activeLevel.drift.reward, levelCompleted.driftIco, new CompletedEvent(() => {
            LevelManager.instance.activeLevel.drift.completed();
        })));
    }

    private IEnumerator ParkMode() {

        aiCarCount = LevelManager.instance.activeLevel.park.traffic;

        _timeNumerator = TimeCounter(LevelManager.instance.activeLevel.park.time, LanguageManager.instance.GetKeyValue("PARK"), levelCompleted.parkIco);
        StartCoroutine(_timeNumerator);

        int activePoint = 0;
        checkPoint.transform.position = LevelManager.instance.activeLevel.park.pointList[activePoint];
        checkPoint.SetActive(true);

        GameObject parkPrefab = LevelManager.instance.activeLevel.park.parkPrefab;
        // Only the child named PARK_AREA is used. It stays hidden until every checkpoint in
        // pointList has been reached.
        GameObject parkObject = Instantiate(parkPrefab, null).transform.Find("PARK_AREA").gameObject;
        parkObject.SetActive(false);
        parkObject.GetComponent<FixedDistance>().center = gpsPivot;

        Animator parkAnimator = parkObject.GetComponent<Animator>();

        float time = 0;

        MinimapBarManager.instance.score.SetValue(0);

        // Random.Range with ints excludes the upper bound, so aiCarCount to 59 parked cars are
        // placed; this runs before Awake's traffic loop.
        int parkedAiCarCount = Random.Range(aiCarCount, 60);

        for (int i = 0; i < parkedAiCarCount; i++) {
            Transform parkPoint = aiParkPoints[Random.Range(0, aiParkPoints.Count)];
            int aiPrefabNo = Random.Range(0, aiCarPrefabs.Count);

            GameObject _aiVehicle = Instantiate(aiCarPrefabs[aiPrefabNo], parkPoint.position, parkPoint.rotation);
            // Turns each parked car 90 degrees left or right about the vertical axis relative to
            // its park point.
            _aiVehicle.transform.localEulerAngles += Vector3.up * new[] { -1, 1 }[Random.Range(0, 2)] * 90;
            _aiVehicle.SetActive(true);
            _aiVehicle.GetComponent<CarAISystem>().parked = true;
            _aiVehicle.GetComponent<Rigidbody>().isKinematic = false;
            aiParkPoints.Remove(parkPoint);
        }

        while (true) {
            // Checkpoints are only checked while the park area is hidden.
            if (!parkObject.activeSelf && Vector3.Distance(checkPoint.transform.position, CarMovement.playerCar.transform.position) < checkpointAndFinishPointMaxDistance) {
                SoundManager.instance.PlayCheckpoint();

                activePoint++;

                MinimapBarManager.instance.score.SetValue((float)activePoint / LevelManager.instance.activeLevel.park.pointList.Count * MinimapBarManager.instance.score.maxValue);

                // Every point in pointList is a checkpoint. With 3 points, activePoint values 1
                // and 2 move the checkpoint and 3 reveals the park area, with the bar at 1/3, 2/3
                // and then full.
                if (activePoint <= LevelManager.instance.activeLevel.park.pointList.Count - 1) {
                    checkPoint.transform.position = LevelManager.instance.activeLevel.park.pointList[activePoint];
                } else {
                    parkObject.SetActive(true);
                    checkPoint.SetActive(false);
                }
            }

            // The four-wheel test runs only within 5 units of the park area's origin.
            if (parkObject.activeSelf && Vector3.Distance(parkObject.transform.position, CarMovement.playerCar.transform.position) < 5) {
                RaycastHit _hit;
                bool parked = true;

                // Casts straight down from each wheel. A miss leaves no collider, so it counts as
                // not parked, the same as landing on a collider whose tag is not "park".
                Physics.Raycast(CarMovement.playerCar.wheels.frontWheels.FrontLeft.wheelTransform.position, Vector3.down, out _hit);
                if (_hit.collider == null || !_hit.collider.tag.Equals("park")) {
                    parked = false;
                }

                // Resets the hit before each cast so no earlier result carries over.
                _hit = new RaycastHit();
                Physics.Raycast(CarMovement.playerCar.wheels.frontWheels.FrontRight.wheelTransform.position, Vector3.down, out _hit);
                if (_hit.collider == null || !_hit.collider.tag.Equals("park")) {
                    parked = false;
                }

                _hit = new RaycastHit();
                Physics.Raycast(CarMovement.playerCar.wheels.rearWheels.RearLeft.wheelTransform.position, Vector3.down, out _hit);
                if (_hit.collider == null || !_hit.collider.tag.Equals("park")) {
                    parked = false;
                }

                _hit = new RaycastHit();
                Physics.Raycast(CarMovement.playerCar.wheels.rearWheels.RearRight.wheelTransform.position, Vector3.down, out _hit);
                if (_hit.collider == null || !_hit.collider.tag.Equals("park")) {
                    parked = false;
                }

                parkAnimator.SetBool("Active", parked);

                // Adds frame time while all four wheels are on "park" and otherwise subtracts the
                // whole value, so the timer measures continuous parking and drops to 0 on any
                // slip.
                time += parked ? Time.deltaTime : -time;

                // Parking counts as done after just over one second of uninterrupted parking.
                if (time > 1) {
                    break;
                }
            }

            yield return null;
        }

        if (_timeNumerator != null)
            StopCoroutine(_timeNumerator);

        StartCoroutine(levelCompleted.Init(LanguageManager.instance.GetKeyValue("PARK"), LevelManager.instance.activeLevel.park.reward, levelCompleted.parkIco, new CompletedEvent(() => {
            LevelManager.instance.activeLevel.park.completed();
        })));
    }

    private IEnumerator CheckpointMode() {

        aiCarCount = LevelManager.instance.activeLevel.checkpoint.traffic;

        _timeNumerator = TimeCounter(LevelManager.instance.activeLevel.checkpoint.time, LanguageManager.instance.GetKeyValue("CHECKPOINT"), levelCompleted.checkpointIco);
        StartCoroutine(_timeNumerator);

        int activePoint = 0;

        checkPoint.transform.position = LevelManager.instance.activeLevel.checkpoint.pointList[activePoint];
        checkPoint.SetActive(true);
        // Hidden until the last point is reached, which also keeps the finish check below
        // inactive.
        finishPoint.SetActive(false);

        MinimapBarManager.instance.score.SetValue(0);

        while (true) {

            // Checkpoint hits are ignored once the finish point is active.
            if (!finishPoint.activeSelf && Vector3.Distance(checkPoint.transform.position, CarMovement.playerCar.transform.position) < checkpointAndFinishPointMaxDistance) {
                SoundManager.instance.PlayCheckpoint();

                activePoint++;

                MinimapBarManager.instance.score.SetValue((float)activePoint / LevelManager.instance.activeLevel.checkpoint.pointList.Count * MinimapBarManager.instance.score.maxValue);

                // The last entry of pointList becomes the finish point, not a checkpoint. With 3
                // points, point 0 moves the checkpoint to point 1, and reaching point 1 puts the
                // finish at point 2.
                if (activePoint < LevelManager.instance.activeLevel.checkpoint.pointList.Count - 1) {
                    checkPoint.transform.position = LevelManager.instance.activeLevel.checkpoint.pointList[activePoint];
                } else {
                    finishPoint.transform.position = LevelManager.instance.activeLevel.checkpoint.pointList[activePoint];
                    finishPoint.SetActive(true);

                    checkPoint.SetActive(false);
                }
            }

            // The level ends only on reaching the finish point, and the bar is not updated after
            // the last checkpoint.
            if (finishPoint.activeSelf && Vector3.Distance(finishPoint.transform.position, CarMovement.playerCar.transform.position) < checkpointAndFinishPointMaxDistance) {
                break;
            }

            yield return null;
        }

        if (_timeNumerator != null)
            StopCoroutine(_timeNumerator);

        StartCoroutine(levelCompleted.Init(LanguageManager.instance.GetKeyValue("CHECKPOINT"), LevelManager.instance.activeLevel.checkpoint.reward, levelCompleted.checkpointIco, new CompletedEvent(() => {
            LevelManager.instance.activeLevel.checkpoint.completed();
        })));
    }

    private IEnumerator HighwayMode() {
        // Hides the object named "Map" so that only the highway road parts are in play.
        GameObject.Find("Map").SetActive(false);

        // Moves the player and cameras under partGroup. CloseOvertakes must be reset after this,
        // because its setter writes to the overtake UI.
        highwayMap.Start();

        aiCarCount = LevelManager.instance.activeLevel.highway.traffic;
        highwayMap.CloseOvertakes = 0;
        // In the free highway modes, traffic comes from the free-ride density, and the distance
        // and overtake panels show only when free ride earns money.
        if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay) || LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay)) {
            aiCarCount = LevelManager.instance.activeLevel.freeRideTrafficDensity;
            GamePlayUIController.controller.distanceText.transform.parent.gameObject.SetActive(LevelManager.instance.activeLevel.freeRideEarningMoney);
            GamePlayUIController.controller.closeOvertakesText.transform.parent.gameObject.SetActive(LevelManager.instance.activeLevel.freeRideEarningMoney);
        } else {
            GamePlayUIController.controller.distanceText.transform.parent.gameObject.SetActive(true);
            GamePlayUIController.controller.closeOvertakesText.transform.parent.gameObject.SetActive(true);
        }

        checkPoint.SetActive(false);
        finishPoint.SetActive(false);

        // Only the timed Highway mode gets a timer and a finish point. The free highway modes loop
        // forever without completing.
        if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway)) {

            _timeNumerator = TimeCounter(LevelManager.instance.activeLevel.highway.time, LanguageManager.instance.GetKeyValue("HIGHWAY"), levelCompleted.highwayIco);
            StartCoroutine(_timeNumerator);

            // Places the finish point (distance + 20) units ahead along partGroup's forward axis
            // from the player's offset within the group. With distance 1000, it sits 1020 units
            // ahead of the player.
            finishPoint.transform.position = highwayMap.partGroup.TransformPoint(Vector3.forward * (LevelManager.instance.activeLevel.highway.distance + 20) + (playerCar.transform.position - highwayMap.partGroup.position));
            // Parenting to partGroup makes the finish point move with every origin shift in
            // HighwayMap.Update.
            finishPoint.transform.SetParent(highwayMap.partGroup);
            finishPoint.SetActive(true);
        }

        while (true) {
            // Called by hand every frame, because HighwayMap is a plain serializable class and
            // gets no Unity callbacks.
            highwayMap.Update();

            if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway)) {
                if (finishPoint.activeSelf && Vector3.Distance(finishPoint.transform.position, CarMovement.playerCar.transform.position) < checkpointAndFinishPointMaxDistance) {
                    break;
                }
            }

            // Distance is counted from the start position that HighwayMap.Start recorded, rounded
            // and shown as four digits.
            GamePlayUIController.controller.distanceText.text = LanguageManager.instance.GetKeyValueWithFormat("DISTANCE_WITH_VALUE", TextTransform.UpperCase, Mathf.Round(highwayMap.Distance).ToString("0000"));

            yield return null;
        }

        if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway)) {

            if (_timeNumerator != null)
                StopCoroutine(_timeNumerator);

            // Reaching the finish is not enough: the level fails unless the close-overtake count
            // reaches the level's closeTransition.
            if (highwayMap.CloseOvertakes < LevelManager.instance.activeLevel.highway.closeTransition) {
                SoundManager.instance.PlayFailed();
                StartCoroutine(FinishNumerator(() => {
                    levelFailed.Init(LanguageManager.instance.GetKeyValue("OVERTAKE_FAILED"), LanguageManager.instance.GetKeyValue("HIGHWAY"), levelCompleted.highwayIco);
                }));
            } else {
                StartCoroutine(levelCompleted.Init(LanguageManager.instance.GetKeyValue("HIGHWAY"), LevelManager.instance.activeLevel.highway.reward, levelCompleted.highwayIco, new CompletedEvent(() => {
                    LevelManager.instance.activeLevel.highway.completed();
                })));
            }
        }
    }

    /// <summary>
    /// Allows a single time extension per GameManager, across every TimeCounter it starts.
    /// </summary>
    private bool rewardUsed;

    /// <summary>
    /// Counts value seconds down in scaled time and feeds both time displays. When time runs out it
    /// either offers one extension or fails the level. It also records the mode label and icon used
    /// by other UI.
    /// </summary>
    private IEnumerator TimeCounter(float value, string mode, Sprite ico) {

        // Kept so that both displays can show the remaining fraction of the starting time.
        float timeDefaultValue = value;

        levelModeStr = mode;
        levelModeIco = ico;

        while (value > 0) {
            value -= Time.deltaTime;
            // Scaled by 0.5, so a full timer fills the image only halfway. With 60 s set and 30 s
            // left, fillAmount is 0.25.
            timeImage.fillAmount = value / timeDefaultValue * .50F;
            MinimapBarManager.instance.time.SetValue(value / timeDefaultValue * MinimapBarManager.instance.time.maxValue);
            yield return null;
        }

        // The extension is offered only if none was used yet and
        // ReklamScript.RewardedReklamHazirMi() returns true; otherwise the level fails at once.
        if (!rewardUsed && ReklamScript.RewardedReklamHazirMi()) {
            RebirthPanel.instance.Show(LanguageManager.instance.GetKeyValueWithFormat("ADD_TIME", TextTransform.Default, Constants.REBIRTH_TIME_REWARD), (bool completed) => {
                Debug.Log("Completed: " + completed);
                if (completed) {
                    rewardUsed = true;
                    // An accepted extension starts a new TimeCounter with the bonus time and
                    // stores it in _timeNumerator, so the mode can still stop it on success.
                    _timeNumerator = TimeCounter(Constants.REBIRTH_TIME_REWARD, mode, ico);
                    StartCoroutine(_timeNumerator);
                } else {
                    SoundManager.instance.PlayFailed();
                    // Time is frozen first, so FinishNumerator's easing loop is skipped and the
                    // failure panel opens at once.
                    Time.timeScale = 0;
                    StartCoroutine(FinishNumerator(() => {
                        levelFailed.Init(LanguageManager.instance.GetKeyValue("TIME_OVER", TextTransform.UpperCase), mode, ico);
                    }));
                }
            });

            // Clears the shared handle so the mode's stop check skips this finished timer until a
            // callback stores a new one.
            StopCoroutine(_timeNumerator);
            _timeNumerator = null;
        } else {
            // Without an offer, the failure panel appears after FinishNumerator has eased the game
            // to a stop.
            SoundManager.instance.PlayFailed();
            StartCoroutine(FinishNumerator(() => {
                levelFailed.Init(LanguageManager.instance.GetKeyValue("TIME_OVER", TextTransform.UpperCase), mode, ico);
            }));
        }
    }

    private void Awake() {

        // Keeps the first GameManager as the singleton. A duplicate destroys its GameObject, but
        // the rest of its Awake still runs in the same call.
        if (instance == null) {
            instance = this;
        } else if (instance != this) {
            Destroy(gameObject);
        }

        // getCarWithId returns null when no entry in PlayerCars matches the active id.
        playerCar = getCarWithId().car;

        playerCar.transform.position = LevelManager.instance.activeLevel.playerStartPoint;
        playerCar.transform.localEulerAngles = new Vector3(playerCar.transform.localEulerAngles.x, LevelManager.instance.activeLevel.playerStartYAngle, playerCar.transform.localEulerAngles.z);
        playerCar.SetActive(true);

        // Each mode coroutine runs synchronously up to its first yield. That is how it sets
        // aiCarCount, and in Park mode places the parked cars, before the traffic loop below.
        switch (LevelManager.instance.activeLevel.getActiveMode()) {
            case LevelType.Checkpoint:
                StartCoroutine(CheckpointMode());
                MinimapBarManager.instance.EnableBar(true, true, true);
                break;
            case LevelType.Drift:
                StartCoroutine(DriftMode());
                MinimapBarManager.instance.EnableBar(true, true, true);
                break;
            case LevelType.FreeOneWay:
                StartCoroutine(HighwayMode());
                MinimapBarManager.instance.EnableBar(false, false, LevelManager.instance.activeLevel.freeRideEarningMoney);
                // The free highway modes set their label here, because HighwayMode starts no
                // TimeCounter for them.
                levelModeIco = levelCompleted.highwayIco;
                levelModeStr = LanguageManager.instance.GetKeyValue("FREE_RIDE") + " (" + LanguageManager.instance.GetKeyValue("HIGHWAY") + ")";
                break;
            case LevelType.FreeTwoWay:
                StartCoroutine(HighwayMode());
                MinimapBarManager.instance.EnableBar(false, false, LevelManager.instance.activeLevel.freeRideEarningMoney);
                levelModeIco = levelCompleted.highwayIco;
                levelModeStr = LanguageManager.instance.GetKeyValue("FREE_RIDE") + " (" + LanguageManager.instance.GetKeyValue("HIGHWAY") + ")";
                break;
            case LevelType.Highway:
                StartCoroutine(HighwayMode());
                MinimapBarManager.instance.EnableBar(true, false, true);
                break;
            case LevelType.Park:
                StartCoroutine(ParkMode());
                MinimapBarManager.instance.EnableBar(true, true, true);
                break;
            // FreeRide starts no mode coroutine: it has no goal, no timer and no completion.
            case LevelType.FreeRide:
                MinimapBarManager.instance.EnableBar(false, false, false);
                levelModeIco = levelCompleted.cityIco;
                aiCarCount = LevelManager.instance.activeLevel.freeRideTrafficDensity;
                levelModeStr = LanguageManager.instance.GetKeyValue("FREE_RIDE") + " (" + LanguageManager.instance.GetKeyValue("CITY") + ")";
                break;
        }

        Debug.Log("Starting Mode: " + LevelManager.instance.activeLevel.getActiveMode());

        GPSSystem.instance.setTarget(getCarWithId().car.transform);


        // Activates aiCarCount randomly chosen entries from aiCarPrefabs, removing each one so the
        // list shrinks by one per pass.
        for (int i = 0; i < aiCarCount; i++) {
            int aiPrefabNo = Random.Range(0, aiCarPrefabs.Count);

            aiCarPrefabs[aiPrefabNo].SetActive(true);

            // On the highway modes, each car is placed through CarAISystem's random highway start
            // instead of keeping its scene position.
            if (LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.Highway) || LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeOneWay) || LevelManager.instance.activeLevel.getActiveMode().Equals(LevelType.FreeTwoWay)) {
                aiCarPrefabs[aiPrefabNo].GetComponent<CarAISystem>().RandomHighwayStartPosition();
            }

            aiCarPrefabs[aiPrefabNo].GetComponent<Rigidbody>().isKinematic = false;
            aiCarPrefabs.RemoveAt(aiPrefabNo);
        }
    }

    private void Start() {
    }

    /// <summary>
    /// Returns the first PlayerCars entry whose getId equals id, defaulting to the active car id
    /// from PlayerPrefsManager, or null if none matches.
    /// </summary>
    public Car getCarWithId(string id = null) {

        if (id == null)
            id = PlayerPrefsManager.ActiveCarId;

        foreach (Car playerCar in PlayerCars) {
            if (playerCar.getId.Equals(id))
                return playerCar;
        }

        return null;
    }

    /// <summary>
    /// Mutes the player car, then eases the time scale to 0 at 2 per real second, which takes about
    /// half a second from 1. The process then runs; if time is already frozen, it runs at once.
    /// </summary>
    public IEnumerator FinishNumerator(StartProcess process) {
        CarMovement.playerCar.carSounds.Mute();
        CarMovement.playerCar.SkidmarkAudioMute();
        while (Time.timeScale > 0)
        {
            // Uses unscaled delta time, because scaled time shrinks toward zero as the slowdown
            // goes on.
            Time.timeScale = Mathf.MoveTowards(Time.timeScale, 0, 2 * Time.unscaledDeltaTime);
            yield return null;
        }

        process.Invoke();
    }

    /// <summary>
    /// Runs after LevelCompleted.Init has counted up the reward.
    /// </summary>
    public delegate void CompletedEvent();

    /// <summary>
    /// Runs once FinishNumerator has brought the time scale to 0.
    /// </summary>
    public delegate void StartProcess();
}

/// <summary>
/// Endless highway: a ring of road parts under partGroup is moved forward as the player passes. The
/// whole group is shifted back whenever it drifts too far along z.
/// </summary>
[Serializable]
public class HighwayMap {
    /// <summary>
    /// Origin shift step along z, in world units, applied once the first road part passes this z.
    /// </summary>
    public static float resetDistance = 500.0f;
    public List<Transform> parts;
    public Transform partGroup;
    public float stripWidth;
    public float partLength;

    /// <summary>
    /// Backing field for CloseOvertakes; FreeRideHighwayReward reads it directly.
    /// </summary>
    private int _CloseOvertakeCount;
    /// <summary>
    /// Player's Distance value at Start, subtracted so the distance reads 0 at the start.
    /// </summary>
    private float distanceOffset;
    private float reverseDirection;
    /// <summary>
    /// Cooldown in scaled seconds between two road-part recycles.
    /// </summary>
    private float time = 0.5f;

    private bool usable = true;

    /// <summary>
    /// Seconds the player may face the wrong way before being turned around.
    /// </summary>
    private float wrongWayTime = 1.0f;

    /// <summary>
    /// Each assignment, including resetting it to 0, toggles the counter UI off and on and rewrites
    /// the two-digit overtake text.
    /// </summary>
    public int CloseOvertakes {
        get {
            return _CloseOvertakeCount;
        }
        set {
            GamePlayUIController.controller.CloseOvertakeCounterUI.SetActive(false);
            GamePlayUIController.controller.CloseOvertakeCounterUI.SetActive(true);

            _CloseOvertakeCount = value;
            GamePlayUIController.controller.closeOvertakesText.text = LanguageManager.instance.GetKeyValueWithFormat("CLOSE_OVERTAKES_WITH_VALUE", TextTransform.UpperCase, value.ToString("00"));
        }
    }

    /// <summary>
    /// Combines overtakes and distance with their reward constants, rounded to the nearest whole
    /// number.
    /// </summary>
    public int FreeRideHighwayReward() {
        return Mathf.RoundToInt(_CloseOvertakeCount * Constants.CLOSE_OVERTAKE_REWARD + Distance * Constants.DISTANCE_REWARD);
    }

    /// <summary>
    /// After recycling, the last list entry is the part furthest ahead.
    /// </summary>
    public Transform lastRoadPart {
        get {
            return parts[parts.Count - 1];
        }
    }

    /// <summary>
    /// Player z minus partGroup z. An origin shift moves the player with the group, so this
    /// difference, and the distance, stays continuous.
    /// </summary>
    public float Distance {
        get {
            return CarMovement.playerCar.transform.position.z - partGroup.position.z - distanceOffset;
        }
    }

    /// <summary>
    /// Must run before Update. It parents the player, cameras and the "AICars" object under
    /// partGroup so that origin shifts move them all together.
    /// </summary>
    public void Start() {
        CarMovement.playerCar.transform.SetParent(partGroup);
        CarMovement.playerCar.carCameras.cameraGroup.SetParent(partGroup);

        // Puts the player three part lengths along the group at zero local rotation, which is the
        // same threshold Update uses for recycling.
        CarMovement.playerCar.transform.localPosition = Vector3.forward * partLength * 3;
        CarMovement.playerCar.transform.localEulerAngles = Vector3.zero;
        distanceOffset = Distance;

        GameObject.Find("AICars").transform.SetParent(partGroup);
    }

    /// <summary>
    /// Called every frame by HighwayMode: shifts the origin, recycles the rear road part, and
    /// handles wrong-way driving.
    /// </summary>
    public void Update() {
        // Moves the whole group back by resetDistance along z, taking the player, cameras and
        // traffic with it.
        if (parts[0].transform.position.z > resetDistance) {
            partGroup.transform.position -= Vector3.forward * resetDistance;
        }

        // Recycles the rear part once the player is three part lengths past it. With 5 parts of
        // length 100 at z 0 to 400, passing z 300 moves part 0 to z 500 and it goes to the end of
        // the list.
        if (CarMovement.playerCar.transform.position.z > parts[0].position.z + partLength * 3 && usable) {
            usable = false;
            parts[0].transform.position += Vector3.forward * partLength * parts.Count;
            parts.Add(parts[0]);
            parts.RemoveAt(0);
        }

        // The cooldown allows at most one recycle every 0.5 seconds.
        if (!usable) {
            time -= Time.deltaTime;

            if (time < 0) {
                time = 0.5f;
                usable = true;
            }
        }

        // A world yaw strictly between 90 and 270 degrees points the car backwards along z, so the
        // wrong-way text is shown.
        if (CarMovement.playerCar.transform.eulerAngles.y < 270 && CarMovement.playerCar.transform.eulerAngles.y > 90) {
            GamePlayUIController.controller.wrongWayText.gameObject.SetActive(true);
            wrongWayTime -= Time.deltaTime;

            if (wrongWayTime <= 0) {
                // After a second of wrong-way driving, the car faces partGroup's forward axis with
                // zero velocity. The new heading then resets the timer through the else branch.
                CarMovement.playerCar.transform.rotation = Quaternion.LookRotation(partGroup.TransformDirection(Vector3.forward));
                CarMovement.playerCar.carRb.velocity = Vector3.zero;
            }
        } else {
            GamePlayUIController.controller.wrongWayText.gameObject.SetActive(false);
            wrongWayTime = 1f;
        }
    }

}

/// <summary>
/// Success panel: freezes time, counts the reward up, runs the completion callback, and can then
/// hide itself and return to the garage.
/// </summary>
[Serializable]
public class LevelCompleted {
    public GameObject panel;
    public GameObject restart;
    public GameObject home;
    public Sprite driftIco, parkIco, highwayIco, checkpointIco, cityIco;
    public Animator animator;
    public Text reward;
    public Text title;
    public Image icon;
    public float waitingTime;

    /// <summary>
    /// The panel is shown with time frozen, so every wait uses real time. The callback and the
    /// scene change happen only after the count-up has ended.
    /// </summary>
    public IEnumerator Init(string mode, int reward, Sprite ico, GameManager.CompletedEvent _event = null, bool autoHide = true) {
        Debug.Log("Level Completed: " + mode + " Reward: " + reward);

        SoundManager.instance.PlayComplete();

        if (CarMovement.playerCar != null)
            CarMovement.playerCar.carSounds.Mute();

        CarMovement.playerCar.SkidmarkAudioMute();

        if (restart != null)
            restart.SetActive(false);

        if (home != null)
            home.SetActive(false);

        // Waits one short real-time moment before freezing time.
        yield return new WaitForSecondsRealtime(0.05f);

        Time.timeScale = 0;

        this.reward.text = LanguageManager.instance.GetKeyValueWithFormat("REWARD_WITH_VALUE", TextTransform.Default, "00000");
        title.text = mode;
        Debug.Log(mode);

        if (ico != null)
            icon.sprite = ico;

        panel.SetActive(true);

        // Waits for the length of whatever animator state is current right after the panel is
        // shown.
        yield return new WaitForSecondsRealtime(animator.GetCurrentAnimatorStateInfo(0).length);

        float rewardCache = 0;
        // Eases toward the reward at 10 times unscaled delta per frame and ends once it rounds to
        // the reward. For 500 at 60 fps, the first frame shows about 83. A reward of 0 or less
        // skips the loop.
        while (Mathf.Round(rewardCache) < reward) {
            rewardCache = Mathf.Lerp(rewardCache, reward, 10 * Time.unscaledDeltaTime);
            this.reward.text = LanguageManager.instance.GetKeyValueWithFormat("REWARD_WITH_VALUE", TextTransform.Default, Mathf.Round(rewardCache).ToString("00000"));
            yield return null;
        }

        SoundManager.instance.PlayReward();

        // In the modes above, this is where the level's completed() is called.
        if (_event != null)
            _event();

        // With autoHide, the panel waits, plays its "hide" trigger and closes, then loads "Garage"
        // if the active scene is named "Scene".
        if (autoHide) {

            yield return new WaitForSecondsRealtime(waitingTime);

            animator.SetTrigger("hide");
            yield return new WaitForSecondsRealtime(animator.GetCurrentAnimatorStateInfo(0).length);
            panel.SetActive(false);

            if (LoadingManager.instance.getActiveScene().name.Equals("Scene")) {
                LoadingManager.instance.LoadScene("Garage", true, true);
            }
        }

        // Restart and home buttons appear only when the panel stays open.
        if (restart != null)
            restart.SetActive(!autoHide);

        if (home != null)
            home.SetActive(!autoHide);
    }
}

/// <summary>
/// Failure panel: shown at once, with time frozen.
/// </summary>
[Serializable]
public class LevelFailed {
    public GameObject panel;
    public Animator animator;
    public Text title, panelTitle;
    public Image icon;

    /// <summary>
    /// The title parameter goes to panelTitle and mode goes to the title field. It calls
    /// ReklamScript.InsterstitialGoster() last.
    /// </summary>
    public void Init(string title, string mode, Sprite ico) {
        CarMovement.playerCar.carSounds.Mute();

        CarMovement.playerCar.SkidmarkAudioMute();

        // Freezing time here keeps the game stopped however Init is reached.
        Time.timeScale = 0;
        this.title.text = mode;
        panelTitle.text = title;
        icon.sprite = ico;

        panel.SetActive(true);

        ReklamScript.InsterstitialGoster();
    }
}
