/*
 * Builds the objects of the garage and gameplay scenes in code, and registers BuildGarage and
 * BuildScene under the names "Garage" and "Scene" so that loading a scene by that name runs its
 * builder. CreateLevelManager must run once before any load, because it makes the LevelManager
 * that holds the level data and the park prefab. Each builder first creates the shared managers,
 * then the car from BuildCar and the UI it needs. Last come the managers whose fields are filled
 * with references to those objects. Small helpers create named objects, UI nodes, box colliders,
 * sprites and clips that carry only a name, and templates that sit under one inactive Prefabs
 * root.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The scenes "Garage" and "Scene" as the editor would hold them; Awakes run in creation order.
public static class SceneBuilders
{
    /// <summary>
    /// Id given to the built player car and to both of its suspension entries.
    /// </summary>
    public const string CarId = "car1";
    // Beside the road, just past the last park point (0, 0, 60).
    public static readonly Vector3 ParkAreaPosition = new Vector3(6, 0, 64);
    /// <summary>
    /// World position of the highway road group. It lies far outside the city ground, which spans
    /// -250 to 350 on x and z, so the two never overlap.
    /// </summary>
    public static readonly Vector3 HighwayPosition = new Vector3(2000, 0, 0);

    /// <summary>
    /// Shared by every BuildCar and BuildGarage call. Prefabs creates it once and reuses it for as
    /// long as it is not null.
    /// </summary>
    static GameObject prefabs;

    /// <summary>
    /// Must run before Program's first SceneManager.LoadScene, which finds the builders by these
    /// two names.
    /// </summary>
    public static void Register()
    {
        SceneManager.RegisterScene("Garage", BuildGarage);
        SceneManager.RegisterScene("Scene", BuildScene);
    }

    /// <summary>
    /// Program calls this once, before it loads the garage. The returned object carries the level
    /// data that later scene loads read through LevelManager.instance.
    /// </summary>
    public static LevelManager CreateLevelManager()
    {
        GameObject root = new GameObject("LevelManager");
        // The park prefab lives inactive under the persistent level object, so it survives scene loads.
        GameObject templates = Obj("LevelPrefabs", root.transform, Vector3.zero, false);
        GameObject parkPrefab = Obj("ParkArea", templates.transform, ParkAreaPosition);
        // PARK_AREA carries the "park" tag, a thin 3 x 0.04 x 6 box, an Animator with a 0.5 second
        // state, and a FixedDistance whose marker floats 10 units above the area.
        GameObject area = Obj("PARK_AREA", parkPrefab.transform, Vector3.zero);
        area.tag = "park";
        Box(area, Vector3.zero, new Vector3(3, 0.04f, 6));
        area.AddComponent<Animator>().stateLength = 0.5f;
        FixedDistance fixedDistance = area.AddComponent<FixedDistance>();
        fixedDistance.marker = Obj("ParkMarker", area.transform, Vector3.up * 10).transform;

        LevelManager manager = root.AddComponent<LevelManager>();
        // FreeRide is the default, and Program overwrites activeMode when a mode argument is
        // given. The checkpoint route runs up the first road of BuildScene's square map and ends
        // at (50, 0, 100), which is also the drift finish point. Both park points, (0,0,30) and
        // (0,0,60), lie on that first road too.
        manager.activeLevel = new Level
        {
            activeMode = LevelType.FreeRide,
            playerStartPoint = Vector3.zero,
            playerStartYAngle = 0,
            freeRideTrafficDensity = 6,
            freeRideEarningMoney = true,
            checkpoint = new CheckpointLevel { traffic = 4, time = 90, reward = 500, pointList = new List<Vector3> { new Vector3(0, 0, 40), new Vector3(0, 0, 90), new Vector3(50, 0, 100) } },
            drift = new DriftLevel { traffic = 2, time = 120, reward = 700, finishPoint = new Vector3(50, 0, 100), driftScore = 300 },
            park = new ParkLevel { traffic = 2, time = 90, reward = 600, pointList = new List<Vector3> { new Vector3(0, 0, 30), new Vector3(0, 0, 60) }, parkPrefab = parkPrefab },
            highway = new HighwayLevel { traffic = 8, time = 120, reward = 800, distance = 400, closeTransition = 2, directions = HighwayDirections.DoubleDirection },
        };
        return manager;
    }

    /// <summary>
    /// With gamePlay false it builds a kinematic car and leaves it active. With gamePlay true it
    /// builds a dynamic car with cameras and leaves it inactive.
    /// </summary>
    public static GameObject BuildCar(bool gamePlay)
    {
        GameObject car = new GameObject("PlayerCar");
        // Inactive while built, so that no Awake runs on half-set components outside a scene builder.
        car.SetActive(false);
        car.tag = "Player";
        // Kinematic in the garage, so physics never moves the car on display. In gameplay the
        // Rigidbody is dynamic.
        car.AddComponent<Rigidbody>().isKinematic = !gamePlay;
        CarBox(car);
        GameObject body = Obj("Body", car.transform, Vector3.zero);
        MeshRenderer bodyMesh = body.AddComponent<MeshRenderer>();
        bodyMesh.sharedMaterial = new Material(StandardShader()) { name = "CarPaint" };
        Wheels wheels = BuildWheels(car.transform);
        // SelectRim copies the chosen rim from the front-left wheel onto the other three.
        Transform rimParent = wheels.frontWheels.FrontLeft.wheelCollider.transform.GetChild(0);
        Transform dashboard = Obj("InteriorDashboard", car.transform, new Vector3(-0.4f, 1.1f, 0.6f)).transform;
        Transform lights = Obj("Lights", car.transform, Vector3.zero).transform;
        Transform sounds = Obj("Sounds", car.transform, Vector3.zero).transform;

        // The skid mark template goes under the inactive Prefabs root, so it does not run. A new
        // template is added on every BuildCar call, and CarMovement receives it as skidMark.
        GameObject skidMark = Obj("SkidMark", Prefabs(), Vector3.zero);
        skidMark.AddComponent<LineRenderer>();
        skidMark.AddComponent<AudioSource>().clip = Clip("SkidClip");
        skidMark.AddComponent<AudioSourceVolume>();

        List<Engine> engines = new List<Engine>();
        // Engine i takes its torque and price from the same index: engine0 gives 400 for free,
        // engine1 gives 600 for 5000, and engine2 gives 800 for 12000. Each engine gets its own
        // Gear with identical five-speed ratios.
        int[] torques = { 400, 600, 800 }, enginePrices = { 0, 5000, 12000 };
        for (int i = 0; i < 3; i++)
            engines.Add(new Engine { id = "engine" + i, price = enginePrices[i], torque = torques[i], image = Sprite("EngineIcon" + i), gear = new Gear { ReverseGearRatio = 4, GearboxGearRatio = new List<float> { 4, 2.5f, 1.8f, 1.4f, 1.1f }, LastGearRatio = 6 } });

        CarProperties properties = car.AddComponent<CarProperties>();
        properties.carId = CarId;
        properties.bodyMesh = bodyMesh;
        // The arrays line up by index: paint0 is white and free, paint1 is red for 1500, and
        // paint2 is blue for 3000.
        Color[] colors = { Color.white, Color.red, Color.blue };
        int[] paintPrices = { 0, 1500, 3000 };
        for (int i = 0; i < 3; i++)
            properties.paintList.Add(new Paint { id = "paint" + i, price = paintPrices[i], color = colors[i] });
        // Each part list gets two entries: index 0 is free and index 1 costs one price step. For
        // example, brake1 costs 3000 and gives 3000 force against brake0's 1500, and handling1
        // grips 1.8 against handling0's 1.0.
        for (int i = 0; i < 2; i++)
        {
            // Both spoilers and both roofs are created as children of the body at the same time,
            // at fixed offsets behind and above it.
            properties.spoilerList.Add(new Spoiler { id = "spoiler" + i, price = i * 2500, image = Sprite("SpoilerIcon" + i), spoiler = Obj("Spoiler" + i, body.transform, new Vector3(0, 1.2f, -2)) });
            properties.roofList.Add(new Roof { id = "roof" + i, price = i * 1000, image = Sprite("RoofIcon" + i), roof = Obj("Roof" + i, body.transform, new Vector3(0, 1.4f, 0)) });
            // Rim objects hang under the front-left wheel's first child, its mesh object. Radius
            // grows by 0.05 per rim, so rim0 is 0.35 and rim1 is 0.40.
            properties.rimList.Add(new Rim { id = "rim" + i, price = i * 2000, radius = 0.35f + i * 0.05f, image = Sprite("RimIcon" + i), rim = Obj("Rim" + i, rimParent, Vector3.zero) });
            properties.brakeList.Add(new Brake { id = "brake" + i, price = i * 3000, brakeForce = 1500 + i * 1500, image = Sprite("BrakeIcon" + i) });
            properties.handlingList.Add(new Handling { id = "handling" + i, price = i * 3500, roadGrip = 1 + i * 0.8f, image = Sprite("HandlingIcon" + i) });
        }
        properties.engineList = engines;
        // Both suspensions start at 0.15 front and rear. Only suspension1 sets air, and it costs
        // 4000.
        properties.suspensionList.Add(new Suspension { id = "suspension0", price = 0, frontSuspensionHeight = 0.15f, rearSuspensionHeight = 0.15f, carId = CarId, image = Sprite("SuspensionIcon0") });
        properties.suspensionList.Add(new Suspension { id = "suspension1", price = 4000, air = true, frontSuspensionHeight = 0.15f, rearSuspensionHeight = 0.15f, carId = CarId, image = Sprite("SuspensionIcon1") });

        CarMovement movement = car.AddComponent<CarMovement>();
        movement.gameMode = gamePlay ? GameMode.GamePlay : GameMode.Menu;
        movement.skidMark = skidMark;
        movement.wheels = wheels;
        // The config starts from the index-0 parts, engine0's 400 torque and gears plus brake0's
        // 1500 force, so the fresh car matches the first entry of each list.
        movement.carConfig = new CarConfig
        {
            IdleRPM = 800,
            MaxEngineRPM = 7000,
            skidmarkWidth = 0.25f,
            EngineTorque = engines[0].torque,
            BreakePower = properties.brakeList[0].brakeForce,
            GearSettings = engines[0].gear,
            gearType = GearTypes.FullAutomatic,
            steeringWheelTrans = Obj("SteeringWheel", car.transform, new Vector3(-0.4f, 1, 0.5f)).transform,
            CenterOfMass = Obj("CenterOfMass", car.transform, new Vector3(0, 0.4f, 0)).transform,
            RearRayTrans = Obj("RearRay", car.transform, new Vector3(0, 0.8f, -1.9f)).transform,
        };
        // Each CarLight refers only to the inactive On child that Light creates under the named
        // light object.
        movement.lights = new CarLights { frontLight = Light("FrontLight", lights), reverseLight = Light("ReverseLight", lights), breakeLight = Light("BrakeLight", lights) };
        movement.carSounds = new CarSounds
        {
            interiorIdle = Clip("InteriorIdle"),
            Interior = Obj("InteriorSound", sounds, Vector3.zero).AddComponent<AudioSource>(),
            exteriorIdle = Clip("ExteriorIdle"),
            Exterior = Obj("ExteriorSound", sounds, Vector3.zero).AddComponent<AudioSource>(),
        };
        // Each dial pairs a maxValue with a 240 degree maxAngle: 8000 rpm for the rev meter and
        // 260 for the speed meter.
        movement.interiorRpmMeter = new CarInteriorRpmMeter { maxValue = 8000, maxAngle = 240, rpmDashboardLine = Obj("RpmLine", dashboard, Vector3.zero).transform };
        movement.interiorSpeedMeter = new CarInteriorSpeedMeter { maxValue = 260, maxAngle = 240, speedDashboardLine = Obj("SpeedLine", dashboard, Vector3.zero).transform };

        // Only the gameplay car gets CarCameras. BuildScene's CAMERA button looks that component
        // up with GetComponent.
        if (gamePlay)
        {
            CarCameras cameras = car.AddComponent<CarCameras>();
            cameras.cameraGroup = Obj("CameraGroup", car.transform, Vector3.zero).transform;
            // The interior camera starts active and is the only one that shows dashboards. The
            // exterior camera sits 2.5 up and 6 behind the car, inactive.
            cameras.cameras = new List<CarCamera>
            {
                CarCam("Interior", CamLocation.Interior, cameras.cameraGroup, new Vector3(-0.4f, 1.2f, 0), true),
                CarCam("Exterior", CamLocation.Exterior, cameras.cameraGroup, new Vector3(0, 2.5f, -6), false),
            };
        }
        // The garage car is switched on here, so its components wake now. The gameplay car stays
        // inactive and is handed to GameManager through PlayerCars.
        car.SetActive(!gamePlay);
        return car;
    }

    /// <summary>
    /// Managers come first, then the display car, the panels and buttons, and the managers that
    /// take references to them. Button listeners are wired last.
    /// </summary>
    public static void BuildGarage()
    {
        Managers();
        GameObject car = BuildCar(false);

        Transform canvas = Ui("Canvas", null).transform;
        GameObject firstPanel = Ui("FirstPanel", canvas);
        Button garageButton = Btn("GarageButton", firstPanel.transform, "GARAGE");
        Button shopButton = Btn("ShopButton", firstPanel.transform, "SHOP");
        // Only the first panel and the dialog start visible. The shop, car-change, modification,
        // list and features panels start switched off.
        GameObject shopPanel = Ui("ShopPanel", canvas, false);
        GameObject carChangePanel = Ui("CarChangePanel", canvas, false);
        Button modifyButton = Btn("ModifyButton", carChangePanel.transform, "MODIFY");

        GameObject modificationPanel = Ui("ModificationPanel", canvas, false);
        // All eight modification buttons call handlers on this one ModificationButtonEvents.
        ModificationButtonEvents events = modificationPanel.AddComponent<ModificationButtonEvents>();
        Btn("PaintButton", modificationPanel.transform, "PAINT").onClick.AddListener(events.PaintClickEvent);
        Btn("SpoilerButton", modificationPanel.transform, "SPOILER").onClick.AddListener(events.SpoilerClickEvent);
        Btn("RoofButton", modificationPanel.transform, "ROOF").onClick.AddListener(events.RoofClickEvent);
        Btn("RimButton", modificationPanel.transform, "RIM").onClick.AddListener(events.RimClickEvent);
        Btn("EngineButton", modificationPanel.transform, "ENGINE").onClick.AddListener(events.EngineClickEvent);
        Btn("BrakeButton", modificationPanel.transform, "BRAKE").onClick.AddListener(events.BrakeClickEvent);
        Btn("HandlingButton", modificationPanel.transform, "HANDLING").onClick.AddListener(events.HandlingClickEvent);
        Btn("SuspensionButton", modificationPanel.transform, "SUSPENSION").onClick.AddListener(events.SuspensionClickEvent);

        GameObject scrollView = Ui("ModificationListScrollView", canvas, false);
        events.modificationListContent = Ui("Content", scrollView.transform).transform;
        // The buy and use buttons start hidden.
        events.buyButton = Btn("BuyButton", canvas, "BUY");
        events.buyButton.gameObject.SetActive(false);
        events.useButton = Btn("UseButton", canvas, "USE");
        events.useButton.gameObject.SetActive(false);
        // The air panel starts hidden. Its two sliders feed AirSuspension, which maps each 0..1
        // value onto the allowed suspension heights.
        events.AirSuspension = Ui("AirSuspension", canvas, false);
        AirSuspension air = events.AirSuspension.AddComponent<AirSuspension>();
        Ui("FrontHeightSlider", events.AirSuspension.transform).AddComponent<Slider>().onValueChanged.AddListener(air.FrontHeightChanged);
        Ui("RearHeightSlider", events.AirSuspension.transform).AddComponent<Slider>().onValueChanged.AddListener(air.RearHeightChanged);
        events.iconCar = Sprite("IconCar");

        // Template row for the modification list, placed under the inactive Prefabs root and
        // handed to events as ScrollViewItem. Its children are named Correct, Icon, IconBg and
        // Title.
        GameObject item = Ui("ScrollViewItem", Prefabs());
        item.AddComponent<Image>();
        item.AddComponent<Button>();
        Ui("Correct", item.transform);
        Img("Icon", item.transform);
        Img("IconBg", item.transform);
        Label("Title", item.transform, "");
        events.ScrollViewItem = item;

        GameObject featuresPanel = Ui("CarFeaturesPanel", canvas, false);
        // Eight bars in pairs, each value followed by its Last bar. stats[0] to stats[7] are
        // assigned to CarFeaturesManager's fields in that same order below.
        Image[] stats = new Image[8];
        string[] statNames = { "Acceleration", "AccelerationLast", "MaxSpeed", "MaxSpeedLast", "Handling", "HandlingLast", "Brake", "BrakeLast" };
        for (int i = 0; i < 8; i++)
            stats[i] = Img(statNames[i] + "Bar", featuresPanel.transform);

        Button backButton = Btn("BackButton", canvas, "BACK");
        // Black at 0.8 alpha.
        Image backdrop = Img("Backdrop", canvas);
        backdrop.color = new Color(0, 0, 0, 0.8f);

        GameObject dialog = Ui("DialogPanel", canvas);
        DialogPanel dialogPanel = dialog.AddComponent<DialogPanel>();
        dialogPanel.panel = Ui("DialogWindow", dialog.transform, false);
        dialogPanel.title = Label("DialogTitle", dialogPanel.panel.transform, "");
        dialogPanel.message = Label("DialogMessage", dialogPanel.panel.transform, "");
        dialogPanel.yesButton = Btn("YesButton", dialogPanel.panel.transform, "");
        // Btn names its label child name + "Text", so this Find returns the label that Btn has
        // just made.
        dialogPanel.yesText = dialogPanel.yesButton.transform.Find("YesButtonText").GetComponent<Text>();
        dialogPanel.noButton = Btn("NoButton", dialogPanel.panel.transform, "");
        dialogPanel.noText = dialogPanel.noButton.transform.Find("NoButtonText").GetComponent<Text>();

        MenuUI menu = Obj("MenuUI").AddComponent<MenuUI>();
        menu.modificationPanel = modificationPanel;
        menu.modificationListScrollView = scrollView;
        menu.carFeaturesPanel = featuresPanel;
        menu.carChangePanel = carChangePanel;
        menu.backButton = backButton;
        menu.shopButton = shopButton;
        menu.BlueButton = Sprite("BlueButton");
        menu.RedButton = Sprite("RedButton");
        menu.backdrop = backdrop;

        // The display car's CarProperties becomes the object that AirSuspension and the modify
        // button read through GarageManager.instance.
        GarageManager garage = Obj("GarageManager").AddComponent<GarageManager>();
        garage.activeCarProperties = car.GetComponent<CarProperties>();
        garage.firstPanel = firstPanel;

        CarFeaturesManager features = Obj("CarFeaturesManager").AddComponent<CarFeaturesManager>();
        features.acceleration = stats[0];
        features.accelerationLast = stats[1];
        features.maxSpeed = stats[2];
        features.maxSpeedLast = stats[3];
        features.handling = stats[4];
        features.handlingLast = stats[5];
        features.brake = stats[6];
        features.brakeLast = stats[7];

        // The listeners read GarageManager.instance and CarFeaturesManager.instance when clicked,
        // not when built. Those managers only need to have woken before the first click.
        garageButton.onClick.AddListener(delegate
        {
            firstPanel.SetActive(false);
            carChangePanel.SetActive(true);
            // Clearing first means back runs only the handler of the screen just opened, not
            // handlers added on earlier screens.
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(GarageManager.instance.BackButtonBaseEvent);
        });
        shopButton.onClick.AddListener(delegate { shopPanel.SetActive(true); });
        modifyButton.onClick.AddListener(delegate
        {
            carChangePanel.SetActive(false);
            modificationPanel.SetActive(true);
            featuresPanel.SetActive(true);
            // The feature bars are refilled from the active car on every press of modify.
            CarFeaturesManager.instance.setValues(GarageManager.instance.activeCarProperties);
            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(events.BackClickEvent);
        });
    }

    /// <summary>
    /// Builds the input managers, the map with waypoints and park points, the highway parts, the
    /// HUD, the player car and 12 AI cars. A GameManager that receives references to all of them is
    /// added last.
    /// </summary>
    public static void BuildScene()
    {
        Managers();
        Obj("Pedals").AddComponent<Pedals>();
        Obj("CarSteeringManager").AddComponent<CarSteeringManager>();

        GameObject map = Obj("Map");
        // The box is centred at y -0.5 with height 1, so its top face is at y 0. It covers x and z
        // from -250 to 350, around the 100 by 100 road square.
        Box(Obj("Ground", map.transform, new Vector3(50, -0.5f, 50)), Vector3.zero, new Vector3(600, 1, 600));
        WaypointSystem waypointSystem = Obj("WaypointSystem", map.transform, Vector3.zero).AddComponent<WaypointSystem>();
        waypointSystem.stripWidth = 4;
        waypointSystem.waypoints = new Waypoints();
        Vector3[] corners = { new Vector3(0, 0, 0), new Vector3(0, 0, 100), new Vector3(100, 0, 100), new Vector3(100, 0, 0) };
        // Roads 0 and 2 get endWaypointId 1 and 3 and startWaypointId 3 and 1. Roads 1 and 3 keep
        // -1 for both.
        for (int i = 0; i < 4; i++)
        {
            // Even roads name the next one (endWaypointId); odd ones are found by it through startWaypointId.
            Waypoint waypoint = new Waypoint { id = i, endWaypointId = i % 2 == 0 ? i + 1 : -1, startWaypointId = i % 2 == 0 ? (i + 3) % 4 : -1 };
            // Each road gets three points at 20%, 50% and 80% of its length, with max speeds 40,
            // 50 and 60. For example, road 1 gets (20,0,100), (50,0,100) and (80,0,100).
            for (int p = 0; p < 3; p++)
                waypoint.points.Add(new WaypointPoint { position = Vector3.Lerp(corners[i], corners[(i + 1) % 4], 0.2f + p * 0.3f), maxSpeed = 40 + p * 10 });
            waypointSystem.waypoints.list.Add(waypoint);
        }
        Transform parkPoints = Obj("ParkPoints", map.transform, Vector3.zero).transform;
        List<Transform> aiParkPoints = new List<Transform>();
        // Sixty AI park points in two columns of 30, at x -10 and x 110 just outside the square.
        // They are spaced 4 apart in z from -8, so ParkPoint29 is at z 108 and ParkPoint30 starts
        // again at z -8.
        for (int i = 0; i < 60; i++)
            aiParkPoints.Add(Obj("ParkPoint" + i, parkPoints, new Vector3(i < 30 ? -10 : 110, 0, -8 + (i % 30) * 4)).transform);

        Transform partGroup = Obj("PartGroup", null, HighwayPosition).transform;
        List<Transform> parts = new List<Transform>();
        for (int i = 0; i < 10; i++)
        {
            Transform part = Obj("RoadPart" + i, partGroup, new Vector3(0, 0, i * 50)).transform;
            // Local +x runs along world +z; the ground child turns back so its box is axis-aligned.
            part.localEulerAngles = new Vector3(0, -90, 0);
            // The ground sits 25 ahead along the part, so part i covers z from 50i to 50i+50
            // relative to HighwayPosition and is 24 wide. The ten parts make a 500 unit road.
            GameObject road = Obj("RoadGround" + i, part, new Vector3(25, -0.5f, 0));
            road.transform.localEulerAngles = new Vector3(0, 90, 0);
            Box(road, Vector3.zero, new Vector3(24, 1, 50));
            parts.Add(part);
        }

        Transform canvas = Ui("Canvas", null).transform;
        GamePlayUIController ui = Ui("GamePlayUI", canvas).AddComponent<GamePlayUIController>();
        ui.distanceText = Label("DistanceText", Ui("DistancePanel", canvas, false).transform, "");
        GameObject overtakesPanel = Ui("CloseOvertakesPanel", canvas, false);
        ui.closeOvertakesText = Label("CloseOvertakesText", overtakesPanel.transform, "");
        ui.CloseOvertakeCounterUI = Ui("CloseOvertakeCounter", overtakesPanel.transform);
        // The label is created and then hidden, so it starts off.
        ui.wrongWayText = Label("WrongWayText", canvas, "WRONG WAY");
        ui.wrongWayText.gameObject.SetActive(false);

        // Time, score and health bars, each with a Fill image child and maxValue 1.
        MinimapBarManager bars = Ui("MinimapBars", canvas).AddComponent<MinimapBarManager>();
        bars.time = Bar("TimeBar", bars.transform);
        bars.score = Bar("ScoreBar", bars.transform);
        bars.health = Bar("HealthBar", bars.transform);

        RebirthPanel rebirth = Ui("RebirthPanel", canvas).AddComponent<RebirthPanel>();
        rebirth.panel = Ui("RebirthWindow", rebirth.transform, false);
        rebirth.message = Label("RebirthMessage", rebirth.panel.transform, "");
        rebirth.watchButton = Btn("WatchButton", rebirth.panel.transform, "WATCH");
        rebirth.noButton = Btn("NoButton", rebirth.panel.transform, "NO");

        ModernDashboard dashboard = Ui("ModernDashboard", canvas).AddComponent<ModernDashboard>();
        dashboard.speedText = Label("SpeedText", dashboard.transform, "0");
        dashboard.gearText = Label("GearText", dashboard.transform, "1");

        // The drift score label starts hidden. It is passed to GameManager below rather than to
        // any UI component.
        Text driftScoreText = Label("DriftScoreText", canvas, "");
        driftScoreText.color = Color.white;
        driftScoreText.gameObject.SetActive(false);

        // A plain object, not a component. Its panel starts hidden, and its animator state lasts
        // 0.5 seconds.
        LevelCompleted levelCompleted = new LevelCompleted { panel = Ui("LevelCompletedPanel", canvas, false), waitingTime = 1 };
        levelCompleted.animator = levelCompleted.panel.AddComponent<Animator>();
        levelCompleted.animator.stateLength = 0.5f;
        levelCompleted.reward = Label("LevelCompletedReward", levelCompleted.panel.transform, "");
        levelCompleted.title = Label("LevelCompletedTitle", levelCompleted.panel.transform, "");
        levelCompleted.icon = Img("LevelCompletedIcon", levelCompleted.panel.transform);
        levelCompleted.restart = Btn("LevelCompletedRestart", levelCompleted.panel.transform, "RESTART").gameObject;
        levelCompleted.home = Btn("LevelCompletedHome", levelCompleted.panel.transform, "HOME").gameObject;
        levelCompleted.driftIco = Sprite("DriftIcon");
        levelCompleted.parkIco = Sprite("ParkIcon");
        levelCompleted.highwayIco = Sprite("HighwayIcon");
        levelCompleted.checkpointIco = Sprite("CheckpointIcon");
        levelCompleted.cityIco = Sprite("CityIcon");

        LevelFailed levelFailed = new LevelFailed { panel = Ui("LevelFailedPanel", canvas, false) };
        levelFailed.animator = levelFailed.panel.AddComponent<Animator>();
        levelFailed.animator.stateLength = 0.5f;
        levelFailed.title = Label("LevelFailedTitle", levelFailed.panel.transform, "");
        levelFailed.panelTitle = Label("LevelFailedPanelTitle", levelFailed.panel.transform, "");
        levelFailed.icon = Img("LevelFailedIcon", levelFailed.panel.transform);

        // The same pivot, 50 units above the origin, is given to both GPSSystem and GameManager.
        Transform gpsPivot = Obj("GPSPivot", null, Vector3.up * 50).transform;
        Obj("GPSSystem").AddComponent<GPSSystem>().pivot = gpsPivot;

        // The car is built after the canvas so that the CAMERA button can be wired straight to its
        // CarCameras.CamChange.
        GameObject playerCar = BuildCar(true);
        Btn("CameraButton", canvas, "CAMERA").onClick.AddListener(playerCar.GetComponent<CarCameras>().CamChange);
        Transform aiRoot = Obj("AICars").transform;
        List<GameObject> aiCars = new List<GameObject>();
        for (int i = 0; i < 12; i++)
            aiCars.Add(BuildAICar(i, aiRoot));

        // Added last, after every object it references exists.
        GameManager game = Obj("GameManager").AddComponent<GameManager>();
        game.aiCarPrefabs = aiCars;
        // One player car, whose id Car.getId reads as car1.
        game.PlayerCars = new List<Car> { new Car { car = playerCar } };
        game.aiParkPoints = aiParkPoints;
        game.instancePoint = Obj("InstancePoint").transform;
        game.gpsPivot = gpsPivot;
        game.postProcessingProfile = new PostProcessingProfile { name = "PostProcessingProfile" };
        game.checkPoint = Obj("CheckPoint");
        game.finishPoint = Obj("FinishPoint");
        game.driftScoreText = driftScoreText;
        game.timeImage = Img("TimeImage", canvas);
        game.timeIconImage = Img("TimeIcon", canvas);
        game.driftScoreImage = Img("DriftScoreImage", canvas);
        game.timeLowColor = Color.red;
        game.levelCompleted = levelCompleted;
        game.levelFailed = levelFailed;
        // stripWidth 4 matches the waypoint system, and partLength 50 matches the spacing of the
        // road parts.
        game.highwayMap = new HighwayMap { parts = parts, partGroup = partGroup, stripWidth = 4, partLength = 50 };
    }

    /// <summary>
    /// The AI car is built inactive and placed in a row at z -20, 5 apart starting from x -30, so
    /// car 11 sits at x 25. SetPrivate fills the non-public fields of AIRays and CarAISystem.
    /// </summary>
    static GameObject BuildAICar(int index, Transform parent)
    {
        GameObject car = Obj("AICar" + index, parent, new Vector3(-30 + index * 5, 0, -20), false);
        car.tag = "AICar";
        car.AddComponent<Rigidbody>().isKinematic = true;
        CarBox(car);
        GameObject body = Obj("Body", car.transform, Vector3.zero);
        body.AddComponent<MeshRenderer>().sharedMaterial = new Material(StandardShader()) { name = "AIPaint" };
        AIRays rays = new AIRays();
        // Three ray origins 2 ahead of the centre and 0.6 up: left, middle and right, 0.7 apart.
        SetPrivate(rays, "FL", Obj("RayFL", car.transform, new Vector3(-0.7f, 0.6f, 2)).transform);
        SetPrivate(rays, "FM", Obj("RayFM", car.transform, new Vector3(0, 0.6f, 2)).transform);
        SetPrivate(rays, "FR", Obj("RayFR", car.transform, new Vector3(0.7f, 0.6f, 2)).transform);

        CarAISystem ai = car.AddComponent<CarAISystem>();
        ai.wheels = BuildWheels(car.transform);
        ai.rays = rays;
        ai.body = body;
        // The values are boxed as float, and FieldInfo.SetValue throws if the field's type cannot
        // accept them.
        SetPrivate(ai, "MaxSpeed", 80f);
        SetPrivate(ai, "EngineTorque", 300f);
        SetPrivate(ai, "centerOfMass", Obj("CenterOfMass", car.transform, new Vector3(0, 0.4f, 0)).transform);
        return car;
    }

    /// <summary>
    /// The wheels sit at x ±0.8 and z ±1.3, and only the rear pair has useMotor set. The curve is
    /// left empty.
    /// </summary>
    static Wheels BuildWheels(Transform car)
    {
        return new Wheels
        {
            frontWheels = new FrontWheels { useMotor = false, FrontLeft = Wheel("FrontLeftWheel", car, -0.8f, 1.3f), FrontRight = Wheel("FrontRightWheel", car, 0.8f, 1.3f) },
            rearWheels = new RearWheels { useMotor = true, RearLeft = Wheel("RearLeftWheel", car, -0.8f, -1.3f), RearRight = Wheel("RearRightWheel", car, 0.8f, -1.3f) },
            curve = new AnimationCurve(),
        };
    }

    /// <summary>
    /// The wheel object holds the WheelCollider, and its Mesh child is its first child, which
    /// BuildCar's rim lookup relies on.
    /// </summary>
    static Wheel Wheel(string name, Transform car, float x, float z)
    {
        GameObject wheel = Obj(name, car, new Vector3(x, 0.35f, z));
        WheelCollider collider = wheel.AddComponent<WheelCollider>();
        collider.radius = 0.35f;
        // WheelFrictionCurve is a struct, so it is copied out, changed, and assigned back. Editing
        // the copy alone would not change the collider.
        WheelFrictionCurve sideways = collider.sidewaysFriction;
        sideways.extremumValue = 1;
        sideways.asymptoteValue = 0.75f;
        collider.sidewaysFriction = sideways;
        Obj(name + "Mesh", wheel.transform, Vector3.zero);
        return new Wheel { wheelCollider = collider };
    }

    /// <summary>
    /// The body box for both player and AI cars is 1.8 x 1 x 4.2 and centred 0.8 up, so it spans y
    /// 0.3 to 1.3.
    /// </summary>
    static void CarBox(GameObject car)
    {
        // The wheels and ray origins sit inside the body box, so their rays pass through it.
        Box(car, new Vector3(0, 0.8f, 0), new Vector3(1.8f, 1, 4.2f));
    }

    static CarLight Light(string name, Transform parent)
    {
        GameObject light = Obj(name, parent, Vector3.zero);
        return new CarLight { lightOn = Obj(name + "On", light.transform, Vector3.zero, false) };
    }

    static CarCamera CarCam(string name, CamLocation location, Transform group, Vector3 position, bool active)
    {
        // The active flag decides which camera is on when the car starts.
        GameObject camera = Obj(name + "Camera", group, position, active);
        return new CarCamera { camName = name, camLocation = location, camera = camera.AddComponent<Camera>(), showDashboards = location == CamLocation.Interior };
    }

    /// <summary>
    /// Both builders call this first, so these managers' Awakes run before those of later objects.
    /// </summary>
    static void Managers()
    {
        Obj("LanguageManager").AddComponent<LanguageManager>();
        GameObject sound = Obj("SoundManager");
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        soundManager.sfxSource = sound.AddComponent<AudioSource>();
        soundManager.checkpointClip = Clip("CheckpointClip");
        soundManager.failedClip = Clip("FailedClip");
        soundManager.completeClip = Clip("CompleteClip");
        soundManager.rewardClip = Clip("RewardClip");
        Obj("SettingsManager").AddComponent<SettingsManager>();
        Obj("LoadingManager").AddComponent<LoadingManager>();
    }

    static MinimapBar Bar(string name, Transform parent)
    {
        GameObject bar = Ui(name, parent);
        return new MinimapBar { bar = bar, fill = Img(name + "Fill", bar.transform), maxValue = 1 };
    }

    // Templates: an inactive root keeps them from running; their copies are active.
    static Transform Prefabs()
    {
        // Also rebuilt if the root has become null after the first call.
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        return prefabs.transform;
    }

    /// <summary>
    /// When active is false, the object is switched off before it is parented. The local position
    /// is set after parenting, so it is relative to the parent.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default(Vector3), bool active = true)
    {
        GameObject obj = new GameObject(name);
        if (!active)
            obj.SetActive(false);
        if (parent != null)
            obj.transform.SetParent(parent, false);
        obj.transform.localPosition = localPosition;
        return obj;
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // UI nodes get a RectTransform and no position. Parenting keeps the local values.
        GameObject obj = new GameObject(name, typeof(RectTransform));
        if (!active)
            obj.SetActive(false);
        if (parent != null)
            obj.transform.SetParent(parent, false);
        return obj;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Img(string name, Transform parent)
    {
        return Ui(name, parent).AddComponent<Image>();
    }

    static Button Btn(string name, Transform parent, string text)
    {
        GameObject obj = Ui(name, parent);
        obj.AddComponent<Image>();
        // The label child is named name + "Text", a name that DialogPanel's Find calls depend on.
        Label(name + "Text", obj.transform, text);
        return obj.AddComponent<Button>();
    }

    static void Box(GameObject obj, Vector3 center, Vector3 size)
    {
        BoxCollider box = obj.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
    }

    static Shader StandardShader()
    {
        Shader shader = Shader.Find("Standard");
        // Shader.Add is used only when Find returns null.
        return shader != null ? shader : Shader.Add("Standard");
    }

    static Sprite Sprite(string name)
    {
        // Only the name is set; no image data is attached.
        return new Sprite { name = name };
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    static void SetPrivate(object target, string field, object value)
    {
        // If no field with that name exists, GetField returns null and the SetValue call throws a
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
