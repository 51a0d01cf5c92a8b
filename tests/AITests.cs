/*
 * Xunit tests of the traffic AI: each test starts a level with Play, advances time with Frames or
 * Run, then checks the CarAISystem cars found in the scene, their wheel colliders and the
 * WaypointSystem singleton. The checks cover where city cars start, how they chain waypoints and
 * steer, braking for obstacles and overspeed, lane placement and re-placement on the highway,
 * parked cars, and the waypoint geometry itself. Tests steer the AI by setting transforms,
 * rigidbody velocity, the public waypoint fields and the private MaxSpeed field through
 * reflection, and read its response back from motor, brake and steer values.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AITests : GameTest
{
    static WaypointSystem Ws => WaypointSystem.instance;
    static Waypoint W(int id) => Ws.getWaypoints().getWaypointWithID(id);
    static CarAISystem[] Cars() => Object.FindObjectsOfType<CarAISystem>();
    /// <summary>
    /// Steering and braking are read from the front-left wheel, motor torque from the rear-left
    /// one.
    /// </summary>
    static WheelCollider FL(CarAISystem ai) => ai.wheels.frontWheels.FrontLeft.wheelCollider;
    static float Motor(CarAISystem ai) => ai.wheels.rearWheels.RearLeft.wheelCollider.motorTorque;

    /// <summary>
    /// Reads the private MaxSpeed field by reflection, first writing set into it when one is given,
    /// so a test can both check and override the speed limit the AI holds.
    /// </summary>
    static float Max(CarAISystem ai, float? set = null)
    {
        FieldInfo f = typeof(CarAISystem).GetField("MaxSpeed", BindingFlags.NonPublic | BindingFlags.Instance);
        if (set.HasValue)
            f.SetValue(ai, set.Value);
        return (float)f.GetValue(ai);
    }

    /// <summary>
    /// Signed shortest turn from angle a to angle b in degrees, in [-180, 180): for a = 350, b =
    /// 10, (10 - 350) % 360 = -340, + 540 = 200, % 360 = 200, - 180 = 20; the 540 keeps the operand
    /// positive because C#'s % keeps the dividend's sign.
    /// </summary>
    static float Turn(float a, float b) => ((b - a) % 360 + 540) % 360 - 180;

    /// <summary>
    /// Compares only x and z within 0.01, so a lane point and a car at a different height still
    /// match.
    /// </summary>
    static void Flat(Vector3 expected, Vector3 actual)
    {
        Assert.True(new Vector2(expected.x - actual.x, expected.z - actual.z).magnitude < 0.01f, expected + " != " + actual);
    }

    // Gives the car a waypoint and point, then puts it on the target it was heading for.
    static void Reach(CarAISystem ai, int waypoint, int point)
    {
        // The target is read from the car's current waypoint before the fields are overwritten, so
        // the car lands on its old target while holding the given waypoint and point; the frame
        // then shows what the AI moves on to from there.
        Vector3 target = Ws.getActivePosition(ai.waypoint, ai.activePoint, ai.activeStrip);
        ai.waypoint = W(waypoint);
        ai.activePoint = point;
        ai.transform.position = target;
        Frames(1);
    }

    [Fact]
    public void CityCarsStartOnLanePointsFollowAndChainWaypoints()
    {
        Play(LevelType.FreeRide);
        // FreeRide spawns six city cars, and they mustn't all share one spawn position.
        Assert.Equal(6, Cars().Length);
        Assert.True(Cars().Select(c => c.transform.position).Distinct().Count() > 1);
        foreach (CarAISystem car in Cars())
        {
            // Single fails unless the car stands on exactly one lane point of one waypoint for its
            // strip; the car must then face that point's heading and hold that point's maxSpeed as
            // its limit.
            var start = Ws.getWaypoints().list.SelectMany(w => w.points.Select((p, i) => (w, i)))
                .Single(s => (Ws.getActivePosition(s.w, s.i, car.activeStrip) - car.transform.position).magnitude < 0.01f);
            Assert.Equal(0, Turn(car.transform.eulerAngles.y, Ws.eulerAnglesCalculator(start.w, start.i)), 2);
            Assert.Equal(car.waypoint.points[car.activePoint].maxSpeed, Max(car));
        }

        CarAISystem ai = Cars()[0];
        // Zeroing MaxSpeed first shows that the 40 read after Reach is set by advancing: reaching
        // point 2, the last of waypoint 0, moves the car to waypoint 1, point 0.
        Max(ai, 0);
        Reach(ai, 0, 2);
        Assert.Same(W(1), ai.waypoint);
        Assert.Equal(0, ai.activePoint);
        Assert.Equal(40, Max(ai));
        // Standing on that last point facing yaw 0 (+z), the car must steer toward waypoint 1,
        // point 0, which lies to its right.
        ai.transform.position = Ws.getActivePosition(W(0), 2, ai.activeStrip);
        ai.transform.eulerAngles = Vector3.zero;
        Run(3);
        Vector3 rel = ai.transform.InverseTransformPoint(Ws.getActivePosition(W(1), 0, ai.activeStrip));
        // The expected angle is 40 degrees scaled by the target's sideways share in the car's own
        // frame: a target at local (1, 0, 1) gives 40 * 1 / 1.414 ≈ 28.3.
        Assert.Equal(40 * rel.x / rel.magnitude, FL(ai).steerAngle, 1);
        Assert.True(FL(ai).steerAngle > 10);

        // Arriving at the last point of waypoint 1 likewise chains to waypoint 2, point 0.
        Reach(ai, 1, 2);
        Assert.Same(W(2), ai.waypoint);
        Assert.Equal(0, ai.activePoint);
    }

    // The car stands (kinematic) at the middle of the city loop facing its target, reporting the given speed.
    static void Drive(CarAISystem ai, float kmh, GameObject obstacle, float distance)
    {
        // Kinematic keeps the physics step from moving the car, so it stays where it is put while
        // its velocity still shows a speed.
        ai.GetComponent<Rigidbody>().isKinematic = true;
        ai.transform.position = new Vector3(50, 0, 50);
        Vector3 to = Ws.getActivePosition(ai.waypoint, ai.activePoint, ai.activeStrip) - ai.transform.position;
        // Atan2(x, z) turns the target offset into a yaw where 0 faces +z and 90 faces +x.
        ai.transform.eulerAngles = Vector3.up * Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg;
        // km/h to m/s: 36 km/h gives a 10 m/s velocity along the car's forward.
        ai.GetComponent<Rigidbody>().velocity = ai.transform.forward * kmh / 3.6f;
        // The obstacle goes distance metres beyond a point 2.5 m ahead of the car's origin, 0.6 m
        // up, straight along its heading.
        obstacle.transform.position = ai.transform.TransformPoint(new Vector3(0, 0.6f, 2.5f + distance));
        Frames(5);
    }

    [Fact]
    public void ObstaclesAheadAndOverspeedBrake()
    {
        Play(LevelType.FreeRide);
        CarAISystem ai = Cars()[0];
        GameObject obstacle = new GameObject("Obstacle");
        obstacle.AddComponent<BoxCollider>();
        float max = Max(ai);

        // At 10 m/s an obstacle 20 m on is ignored: no brake and the full 300 motor torque.
        Drive(ai, 36, obstacle, 20);
        Assert.Equal(0, FL(ai).brakeTorque);
        Assert.Equal(300, Motor(ai));

        // At 12 m and then 4 m the motor cuts out and the brake rises from 1000-3000 by at least
        // 100 more, up to the 3000 cap, so a nearer obstacle brakes harder.
        Drive(ai, 36, obstacle, 12);
        float far = FL(ai).brakeTorque;
        Assert.Equal(0, Motor(ai));
        Drive(ai, 36, obstacle, 4);
        Assert.Equal(0, Motor(ai));
        Assert.InRange(far, 1000, 3000);
        Assert.InRange(FL(ai).brakeTorque, far + 100, 3000);

        // With the obstacle 100 m away, 1 km/h over MaxSpeed only coasts while 3 km/h over brakes
        // fully at 3000, so MaxSpeed is compared in km/h.
        Drive(ai, max + 1, obstacle, 100);
        Assert.Equal(0, FL(ai).brakeTorque);
        Assert.Equal(0, Motor(ai));
        Drive(ai, max + 3, obstacle, 100);
        Assert.Equal(3000, FL(ai).brakeTorque);
        Assert.Equal(0, Motor(ai));
    }

    // Sideways offsets from the road's middle (x 2000) of the lanes a car facing +z (or -z) may take.
    static void InLane(CarAISystem ai, bool oneWay)
    {
        float x = ai.transform.position.x - SceneBuilders.HighwayPosition.x, z = ai.transform.position.z;
        bool back = ai.transform.forward.z < 0;
        // The car must face along ±z within 0.99 and stand upright; on a one-way road no car may
        // face -z.
        Assert.True(System.Math.Abs(ai.transform.forward.z) > 0.99f && !(oneWay && back));
        Assert.True(ai.transform.up == Vector3.up);
        // One-way roads allow all four lanes; on two-way roads +z cars use x 2 or 6 and -z cars x
        // -2 or -6, always within z 0 to 500.
        float[] lanes = oneWay ? new float[] { -6, -2, 2, 6 } : back ? new float[] { -2, -6 } : new float[] { 2, 6 };
        Assert.Contains(lanes, l => System.Math.Abs(l - x) < 0.01f);
        Assert.InRange(z, 0, 500);
    }

    [Fact]
    public void HighwayCarsTakeLanesAndArePlacedAgain()
    {
        // FreeOneWay gives one-way traffic even with DoubleDirection and FreeTwoWay two-way even
        // with OneDirection, while Highway follows the directions setting.
        var plays = new[] { (LevelType.Highway, HighwayDirections.OneDirection, true), (LevelType.FreeOneWay, HighwayDirections.DoubleDirection, true),
            (LevelType.Highway, HighwayDirections.DoubleDirection, false), (LevelType.FreeTwoWay, HighwayDirections.OneDirection, false) };
        foreach (var (mode, directions, oneWay) in plays)
        {
            LevelManager.instance.activeLevel.highway.directions = directions;
            Play(mode);
            CarAISystem[] cars = Cars();
            // Highway spawns eight cars, the free modes six.
            Assert.Equal(mode == LevelType.Highway ? 8 : 6, cars.Length);
            foreach (CarAISystem car in cars)
                InLane(car, oneWay);
            Assert.True(oneWay || cars.Any(c => c.transform.forward.z < 0));
            Run(3.1f);
            // A car dropped 3 m below the road must be back in a valid lane one frame later.
            cars[0].transform.position += Vector3.down * 3;
            Frames(1);
            InLane(cars[0], oneWay);
        }

        // The loop leaves the FreeTwoWay level running, so the checks below use two-way lanes.
        Run(3.1f);
        CarAISystem[] ai = Cars();
        // Car 0 falls below the road, cars 1 and 2 stand before z 0 and past z 500, car 3 hits
        // another AI car and car 4 hits the player car.
        ai[0].transform.position += Vector3.down * 3;
        ai[1].transform.position = new Vector3(2002, 0, -5);
        ai[2].transform.position = new Vector3(2002, 0, 505);
        ai[3].gameObject.SendMessage("OnCollisionEnter", new Collision(ai[4].GetComponent<BoxCollider>()));
        ai[4].gameObject.SendMessage("OnCollisionEnter", new Collision(CarMovement.playerCar.GetComponent<BoxCollider>()));
        Frames(1);
        for (int i = 0; i < 5; i++)
        {
            InLane(ai[i], false);
            // Cars 0 to 3 end in a lane moving at 5 m/s at road height; car 4, hit by the player,
            // ends stopped in a lane, and untouched car 5 keeps zero velocity.
            Assert.Equal(i < 4 ? 5 : 0, ai[i].GetComponent<Rigidbody>().velocity.magnitude, 3);
            Assert.Equal(0, i < 4 ? ai[i].transform.position.y : 0, 3);
        }
        Assert.Equal(0, ai[5].GetComponent<Rigidbody>().velocity.magnitude);
    }

    [Fact]
    public void ParkedCarsHoldBrakesAndStay()
    {
        Play(LevelType.Park);
        // In the Park level all cars but two are parked, and the two others carry activeStrip -1.
        CarAISystem[] parked = Cars().Where(c => c.parked).ToArray();
        Assert.Equal(Cars().Length - 2, parked.Length);
        Assert.All(Cars().Where(c => !c.parked), c => Assert.Equal(-1, c.activeStrip));
        Vector3[] at = parked.Select(c => c.transform.position).ToArray();
        Transform spots = Obj("Map/ParkPoints").transform;
        var points = Enumerable.Range(0, spots.childCount).Select(k => spots.GetChild(k).position).ToList();
        Run(2);
        for (int i = 0; i < parked.Length; i++)
        {
            // Exact equality after 2 s holds because the non-kinematic parked bodies keep zero
            // velocity, with 5000 brake and no motor; each sits on a child of Map/ParkPoints.
            Assert.Equal(at[i], parked[i].transform.position);
            Assert.Contains(at[i], points);
            Assert.Equal(5000, FL(parked[i]).brakeTorque);
            Assert.Equal(0, Motor(parked[i]));
            Assert.False(parked[i].GetComponent<Rigidbody>().isKinematic);
        }
    }

    [Fact]
    public void WaypointLanesHeadingsAndLinks()
    {
        Play(LevelType.FreeRide);
        // Along waypoint 0, strip 1 lies at x 2 and strip -1 at x -2.
        Flat(new Vector3(2, 0, 20), Ws.getActivePosition(W(0), 0, 1));
        Flat(new Vector3(-2, 0, 80), Ws.getActivePosition(W(0), 2, -1));
        Flat(new Vector3(50, 0, 98), Ws.getActivePosition(W(1), 1, 1));
        Flat(new Vector3(98, 0, 20), Ws.getActivePosition(W(2), 2, 1));
        // Waypoints 0 to 3 head 0, 90, 180 and -90 degrees at all three of their points, compared
        // through Turn so -90 and 270 count alike.
        float[] yaw = { 0, 90, 180, -90 };
        for (int i = 0; i < 4; i++)
            for (int p = 0; p < 3; p++)
                Assert.Equal(0, Turn(yaw[i], Ws.eulerAnglesCalculator(W(i), p)), 3);
        // From waypoint 1 on strip 1 and from waypoint 3 on strip -1 the next waypoint is fixed;
        // from waypoint 0 only membership in the list is checked.
        Assert.Same(W(2), Ws.getRandomWaypointWithStartID(1, 1));
        Assert.Same(W(0), Ws.getRandomWaypointWithStartID(3, -1));
        Assert.Contains(Ws.getRandomWaypointWithStartID(0, 1), Ws.getWaypoints().list);
    }
}
