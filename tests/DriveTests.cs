/*
 * Drives the player car in a FreeRide level by setting its rigidbody velocity, holding keys and
 * stepping frames, then checks wheel torques and steer angles, dashboard texts, lights, skid marks
 * and camera switching. Each test starts through GameTest's Play. Every helper reads the car
 * through CarMovement.playerCar, so when a newly enabled car replaces it, all later reads go to
 * that car. Speed and Slip set the velocity once, before their frames run, so each assertion shows
 * what the car made of that speed.
 */
using UnityEngine;
using Xunit;

public class DriveTests : GameTest
{
    /// <summary>
    /// Read on every access, which is why the helpers follow the second car once it becomes
    /// playerCar.
    /// </summary>
    static CarMovement Car => CarMovement.playerCar;
    static string Gear => TextOf("Canvas/ModernDashboard/GearText");
    static bool Lit(CarLight light) => light.lightOn.activeSelf;

    /// <summary>
    /// Index order is front left, front right, rear left, rear right: 0 and 1 are front wheels, 2
    /// and 3 rear, as the torque asserts expect.
    /// </summary>
    static WheelCollider W(int i)
    {
        Wheels w = Car.wheels;
        return new[] { w.frontWheels.FrontLeft, w.frontWheels.FrontRight, w.rearWheels.RearLeft, w.rearWheels.RearRight }[i].wheelCollider;
    }

    static void Speed(float kmh, int frames = 1)
    {
        // Turns km/h into m/s along the car's facing; for example 36 km/h / 3.6 gives 10 m/s.
        Car.carRb.velocity = Car.transform.forward * kmh / 3.6f;
        Frames(frames);
    }

    static void Slip(float sideways, int frames)
    {
        // Sideways speed in m/s along the car's right axis with no forward part, which makes the
        // wheels slip sideways.
        Car.carRb.velocity = Car.transform.right * sideways;
        Frames(frames);
    }

    /// <summary>
    /// Includes inactive children, so a mark that waits disabled is still found; gives null when
    /// the wheel has no LineRenderer at all.
    /// </summary>
    static LineRenderer Mark(int wheel) => W(wheel).GetComponentInChildren<LineRenderer>(true);

    [Fact]
    public void PedalsGearsAndDashboard()
    {
        Play(LevelType.FreeRide);
        float idleRpm = Car.interiorRpmMeter.getValue;
        Key(KeyCode.UpArrow, true);
        Speed(0);
        // Throttle puts 400 on the rear wheels only; the front wheels stay at 0.
        Assert.Equal(new[] { 0f, 0, 400, 400 }, new[] { W(0).motorTorque, W(1).motorTorque, W(2).motorTorque, W(3).motorTorque });
        // 36 km/h held for 30 frames is expected to settle in gear 2 and show "36" on the
        // dashboard.
        Speed(36, 30);
        Assert.Equal("2", Gear);
        Assert.Equal("36", TextOf("Canvas/ModernDashboard/SpeedText"));
        Assert.True(Car.interiorRpmMeter.getValue > idleRpm);
        Speed(80, 2);
        Assert.Equal("3", Gear);
        Key(KeyCode.UpArrow, false);
        Key(KeyCode.DownArrow, true);
        // Down arrow while still moving forward brakes instead of reversing: brake light on and
        // 1500 brake torque on a front wheel.
        Speed(80);
        Assert.True(Lit(Car.lights.breakeLight));
        Assert.Equal(1500, W(0).brakeTorque);
        // Once stopped with down still held, three frames are enough to select R, swap the brake
        // light for the reverse light and drive the rear wheels with -400.
        Speed(0, 3);
        Assert.Equal("R", Gear);
        Assert.True(Lit(Car.lights.reverseLight));
        Assert.False(Lit(Car.lights.breakeLight));
        Assert.Equal(-400, W(2).motorTorque);

        // A second gameplay car takes the first one's place.
        GameObject second = SceneBuilders.BuildCar(true);
        second.SetActive(true);
        Frames(1);
        // The new car sees the down arrow that is still held and also reverses with -400.
        Assert.Same(second.GetComponent<CarMovement>(), Car);
        Assert.Equal(-400, W(2).motorTorque);
    }

    [Fact]
    public void ArrowsSteerAndHandbrakeHolds()
    {
        Play(LevelType.FreeRide);
        Key(KeyCode.LeftArrow, true);
        Frames(1);
        // Full left lock is -30 on both front wheels and turns the steering wheel to 140 on its
        // local z.
        Assert.Equal(-30, W(0).steerAngle);
        Assert.Equal(-30, W(1).steerAngle);
        Assert.Equal(140, Car.carConfig.steeringWheelTrans.localEulerAngles.z, 3);
        Key(KeyCode.Space, true);
        Frames(1);
        // Space puts 150 on the rear wheels only; releasing it drops them to 0 within a frame.
        Assert.Equal(150, W(2).brakeTorque);
        Assert.Equal(150, W(3).brakeTorque);
        Key(KeyCode.Space, false);
        Frames(1);
        Assert.Equal(0, W(3).brakeTorque);
        // Setting the UI controller's handbrake flag gives the same 150 as the key.
        GamePlayUIController.controller.handbrake = true;
        Frames(2);
        Assert.Equal(150, W(2).brakeTorque);
        Assert.Equal(150, W(3).brakeTorque);
    }

    [Fact]
    public void SidewaysSlipLaysSkidMarks()
    {
        Play(LevelType.FreeRide);
        // 5 m/s sideways for 3 frames gives every wheel an active mark with 3 points, set at the
        // wheel centre height minus its radius.
        Slip(5, 3);
        for (int i = 0; i < 4; i++)
        {
            Assert.True(Mark(i).gameObject.activeSelf);
            Assert.Equal(3, Mark(i).positionCount);
            Assert.Equal(W(i).transform.position.y - W(i).radius, Mark(i).transform.position.y, 3);
        }
    }

    [Fact]
    public void NoSkidMarksAtQualityOne()
    {
        // Set before Play so that the level is built at quality 1, where the rear wheel gets no
        // skid mark object.
        PlayerPrefs.SetInt("Quality", 1);
        Play(LevelType.FreeRide);
        Slip(5, 3);
        Assert.Null(Mark(2));
    }

    [Fact]
    public void CamChangeSwitchesViewSoundAndEases()
    {
        Play(LevelType.FreeRide);
        CarCameras cams = Car.carCameras;
        // Kept so that the camera it replaces can be checked after the switch.
        CarCamera interior = cams.activeCam;
        Click("Canvas/CameraButton");
        Assert.Equal("Exterior", cams.activeCam.camName);
        Assert.True(Car.carSounds.Interior.mute);
        Assert.False(Car.carSounds.Exterior.mute);
        Assert.False(interior.camera.gameObject.activeSelf);
        // The new camera starts more than 1 unit from its startPos and has eased there after 2
        // seconds.
        Vector3 start = cams.activeCam.startPos;
        Assert.True(Vector3.Distance(cams.activeCam.transform.localPosition, start) > 1);
        Run(2);
        Assert.Equal(start, cams.activeCam.transform.localPosition);
    }

    [Fact]
    public void CarLightStatusChangeSwitchesTheLight()
    {
        Play(LevelType.FreeRide);
        CarLight light = Car.lights.frontLight;
        // The first Toggle turns the light on, so the light starts off; On and Off set the state
        // directly.
        light.statusChange(StatusChange.Toggle);
        Assert.True(Lit(light));
        Assert.Equal(LightStatus.On, light.getStatus);
        light.statusChange(StatusChange.Toggle);
        Assert.False(Lit(light));
        light.statusChange(StatusChange.On);
        Assert.True(Lit(light));
        light.statusChange(StatusChange.Off);
        Assert.False(Lit(light));
    }

    [Fact]
    public void GearLadderAndReverseRules()
    {
        Play(LevelType.FreeRide);
        // 16 km/h stays in gear 1 and 17 selects gear 2; going back to 16 gives 1 again, so the
        // change happens between those speeds in both directions.
        Speed(16);
        Assert.Equal("1", Gear);
        Speed(17);
        Assert.Equal("2", Gear);
        Speed(17);
        Assert.Equal("2", Gear);
        Speed(16);
        Assert.Equal("1", Gear);
        Key(KeyCode.DownArrow, true);
        // With down held, 1.5 km/h still counts as moving and brakes in gear 1; at 0.5 km/h the
        // car selects R.
        Speed(1.5f);
        Assert.Equal("1", Gear);
        Assert.True(Lit(Car.lights.breakeLight));
        Speed(0.5f);
        Assert.Equal("R", Gear);
        Key(KeyCode.DownArrow, false);
        Key(KeyCode.UpArrow, true);
        // The reverse case works the other way: up arrow at 2 km/h in R brakes, and at 0.5 km/h
        // the car returns to gear 1 with the reverse light off.
        Speed(2);
        Assert.Equal("R", Gear);
        Assert.True(Lit(Car.lights.breakeLight));
        Speed(0.5f);
        Assert.Equal("1", Gear);
        Assert.False(Lit(Car.lights.reverseLight));
    }

    [Fact]
    public void TopSpeedCutsTheMotorAndQuartersTheSteering()
    {
        Play(LevelType.FreeRide);
        Key(KeyCode.UpArrow, true);
        Key(KeyCode.RightArrow, true);
        // 400 km/h is past top speed: gear 5, no motor torque on the rear wheel, and right lock
        // cut to a quarter of 30, that is 7.5.
        Speed(400, 6);
        Assert.Equal("5", Gear);
        Assert.Equal(0, W(2).motorTorque);
        Assert.Equal(7.5f, W(0).steerAngle, 3);
    }

    [Fact]
    public void SkidMarkEndsWithTheSlipAndANewOneWaits()
    {
        Play(LevelType.FreeRide);
        // 0.3 m/s sideways is too little slip, so the mark stays inactive.
        Slip(0.3f, 3);
        Assert.False(Mark(2).gameObject.activeSelf);
        Slip(5, 3);
        LineRenderer mark = Mark(2);
        // When the slip stops, the mark is detached from the wheel and a new inactive one takes
        // its place; the old one is destroyed within 16 seconds, so the check uses == rather than
        // Assert.Null.
        Slip(0, 2);
        Assert.Null(mark.transform.parent);
        Assert.NotSame(mark, Mark(2));
        Assert.False(Mark(2).gameObject.activeSelf);
        Run(16);
        Assert.True(mark == null);
    }

    [Fact]
    public void CamChangeWrapsBackToTheFirstCamera()
    {
        Play(LevelType.FreeRide);
        CarCameras cams = Car.carCameras;
        // The frames between the clicks let the exterior view settle; the second click goes back
        // to Interior and unmutes its sound.
        Click("Canvas/CameraButton");
        Frames(2);
        Click("Canvas/CameraButton");
        Run(2);
        Assert.Equal("Interior", cams.activeCam.camName);
        Assert.False(Car.carSounds.Interior.mute);
        Assert.Equal(cams.activeCam.startPos, cams.activeCam.transform.localPosition);

        // With the second entry removed from the list, a click still leaves the active camera's
        // object enabled.
        cams.cameras.RemoveAt(1);
        Click("Canvas/CameraButton");
        Assert.True(cams.activeCam.camera.gameObject.activeSelf);
    }
}
