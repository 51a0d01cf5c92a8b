/*
 * Plays the highway and free-ride levels and checks distance, road parts, close overtakes, the
 * wrong-way warning, time and damage limits, the rebirth offer and the money paid. Tests set the
 * player's velocity along world forward, hide the level's traffic, and reuse those cars as
 * overtaken cars placed beside the player. Crashes are faked by sending OnCollisionEnter with the
 * first BoxCollider found. Rebirth answers are clicks on the RebirthWindow buttons; which failure
 * title follows depends on whether the ad was watched, declined or already used.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HighwayTests : GameTest
{
    static CarMovement Car { get { return CarMovement.playerCar; } }
    static HighwayMap Map { get { return GameManager.instance.highwayMap; } }
    static float Health { get { return MinimapBarManager.instance.health.getValue; } }
    static bool Offer { get { return Obj("Canvas/RebirthPanel/RebirthWindow").activeSelf; } }
    static string Failed { get { return TextOf("Canvas/LevelFailedPanel/LevelFailedPanelTitle"); } }
    static string Overtakes { get { return TextOf("Canvas/CloseOvertakesPanel/CloseOvertakesText"); } }

    /// <summary>
    /// World forward, not the car's facing, so the velocity stays forward while the car is turned
    /// round in the wrong-way test.
    /// </summary>
    static void Drive(float speed) { Car.carRb.velocity = Vector3.forward * speed; }
    static void Answer(string button) { Click("Canvas/RebirthPanel/RebirthWindow/" + button); }

    static CarAISystem[] Traffic()
    {
        return Object.FindObjectsOfType<CarAISystem>();
    }

    // Hides the traffic, so that only the cars a test places are overtaken.
    static CarAISystem[] NoTraffic()
    {
        CarAISystem[] cars = Traffic();
        foreach (CarAISystem car in cars)
            car.gameObject.SetActive(false);
        return cars;
    }

    // Puts the car just beside the player's rear ray (side 1 right, -1 left), driving forward.
    static void Beside(CarAISystem car, float speed, int side = 1)
    {
        car.gameObject.SetActive(true);
        // 2 units to the side and 0.8 below the rear ray origin; the frame after it lets the
        // overtake check see the car.
        car.transform.position = Car.carConfig.RearRayTrans.position + new Vector3(2 * side, -0.8f, 0);
        car.GetComponent<Rigidbody>().velocity = Vector3.forward * speed;
        Frames(1);
    }

    static void Hit(float speed)
    {
        Drive(speed);
        // The speed set first decides the damage this collision does.
        Car.gameObject.SendMessage("OnCollisionEnter", new Collision(Object.FindObjectOfType<BoxCollider>()));
        Frames(1);
    }

    [Fact]
    public void Highway_DistanceGrowsPartsMoveAheadOvertakesCountFinishCompletes()
    {
        Play(LevelType.Highway);
        CarAISystem[] cars = NoTraffic();
        Drive(20);
        Run(1);
        // 20 m/s for 1 s shows 20 m padded to four digits.
        Assert.Equal("DISTANCE: 0020 M", TextOf("Canvas/DistancePanel/DistanceText"));
        Assert.Equal("RoadPart0", Map.lastRoadPart.name);
        // After one second the last road part is RoadPart0 at z 500.
        Assert.Equal(500, Map.lastRoadPart.position.z, 3);
        Beside(cars[0], 10);
        Beside(cars[1], 10, -1);
        // Two slower cars, one on each side, count as two overtakes.
        Assert.Equal("CLOSE OVERTAKES: 02", Overtakes);
        // At 60 m/s the finish is not reached after 6 more seconds but is after 7; two seconds
        // after completing, 800 money has been paid.
        Drive(60);
        Run(6);
        Assert.False(Obj("Canvas/LevelCompletedPanel").activeSelf);
        Run(1);
        Assert.True(Obj("Canvas/LevelCompletedPanel").activeSelf);
        Assert.Equal("Highway", TextOf("Canvas/LevelCompletedPanel/LevelCompletedTitle"));
        Run(2);
        Assert.Equal(800, PlayerPrefsManager.money);
    }

    // Facing the road again restarts the warning's second.
    [Fact]
    public void Highway_WrongWayWarnsThenTurnsTheCarBack()
    {
        Play(LevelType.Highway);
        Drive(10);
        // Facing 180 for 0.6 s shows the warning; one frame facing forward hides it and restarts
        // its count, so 0.6 s more does not yet turn the car, while 0.5 s after that sets it to 0
        // with zero velocity.
        Car.transform.eulerAngles = new Vector3(0, 180, 0);
        Run(0.6f);
        Assert.True(Obj("Canvas/WrongWayText").activeSelf);
        Car.transform.eulerAngles = Vector3.zero;
        Frames(1);
        Assert.False(Obj("Canvas/WrongWayText").activeSelf);
        Car.transform.eulerAngles = new Vector3(0, 180, 0);
        Run(0.6f);
        Assert.Equal(180, Car.transform.eulerAngles.y, 3);
        Run(0.5f);
        Assert.False(Obj("Canvas/WrongWayText").activeSelf);
        Assert.Equal(0, Car.transform.eulerAngles.y, 3);
        Assert.Equal(Vector3.zero, Car.carRb.velocity);
    }

    // Too slow a car, or the same car again within 3 s, is no close overtake: one is too few at the finish.
    [Fact]
    public void Highway_OnlySlowerCarsCountOnceAndTooFewFailAtTheFinish()
    {
        Play(LevelType.Highway);
        CarAISystem[] cars = NoTraffic();
        Drive(20);
        Run(1);
        // 18 against the player's 20 is too slow to count; 10 counts; the same car again a second
        // later does not count.
        Beside(cars[0], 18);
        Assert.Equal("CLOSE OVERTAKES: 00", Overtakes);
        Beside(cars[1], 10, -1);
        Assert.Equal("CLOSE OVERTAKES: 01", Overtakes);
        Run(1);
        Beside(cars[1], 10, -1);
        Assert.Equal(1, Map.CloseOvertakes);
        // Reaching the finish with a single overtake fails with the overtake message.
        Car.transform.position = GameManager.instance.finishPoint.transform.position;
        Run(1);
        Assert.Equal("Not enough close overtakes", Failed);
    }

    [Theory]
    [InlineData(LevelType.FreeRide)]
    [InlineData(LevelType.FreeOneWay)]
    [InlineData(LevelType.FreeTwoWay)]
    public void FreeRide_TrafficOfTheLevelsDensityAndBars(LevelType mode)
    {
        Play(mode);
        CarAISystem[] cars = Traffic();
        bool city = mode == LevelType.FreeRide, twoWay = mode == LevelType.FreeTwoWay;
        // Every mode places 6 traffic cars; time and score bars stay hidden, and the health and
        // distance displays show only outside the city.
        Assert.Equal(6, cars.Length);
        Assert.False(Obj("Canvas/MinimapBars/TimeBar").activeSelf || Obj("Canvas/MinimapBars/ScoreBar").activeSelf);
        Assert.Equal(!city, Obj("Canvas/MinimapBars/HealthBar").activeSelf);
        Assert.Equal(!city, Obj("Canvas/DistancePanel").activeSelf);
        // City traffic lies below x 200 and highway traffic beyond x 1980; in two-way mode the
        // cars below x 2000 face back (y above 90), and in one-way mode none do.
        Assert.All(cars, car => Assert.True(city ? car.transform.position.x < 200 : car.transform.position.x > 1980));
        if (!city)
        {
            Assert.All(cars, car => Assert.Equal(twoWay && car.transform.position.x < 2000, car.transform.eulerAngles.y > 90));
            Assert.Equal(twoWay, cars.Any(car => car.transform.eulerAngles.y > 90));
        }
        // A crash at 50 offers rebirth only outside the city.
        Hit(50);
        Assert.Equal(!city, Offer);
    }

    // 20 for the overtake and 0.25 a metre for 621.7 m; past 500 m the road group went back by resetDistance.
    [Fact]
    public void FreeRide_HighwayCrashCreditsOvertakesAndDistance()
    {
        Play(LevelType.FreeOneWay);
        CarAISystem[] cars = NoTraffic();
        Drive(20);
        Run(1);
        Beside(cars[0], 10);
        Drive(80);
        Run(7.5f);
        // 0.25 × 621.7 is 155.4, plus 20 gives the 175 asserted; declining the offer pays it.
        Hit(80);
        Assert.Equal(-500, Map.partGroup.position.z);
        Assert.Equal(175, Map.FreeRideHighwayReward());
        Answer("NoButton");
        Assert.Equal(175, PlayerPrefsManager.money);
    }

    [Fact]
    public void FreeRide_HighwayWithoutEarningMoneyShowsAndCountsNothing()
    {
        // Set before Play, so the level is built without earning: no distance or health display,
        // and overtakes are not counted.
        LevelManager.instance.activeLevel.freeRideEarningMoney = false;
        Play(LevelType.FreeTwoWay);
        CarAISystem[] cars = NoTraffic();
        Assert.False(Obj("Canvas/DistancePanel").activeSelf || Obj("Canvas/MinimapBars/HealthBar").activeSelf);
        Drive(20);
        Run(1);
        Beside(cars[0], 10);
        Assert.Equal(0, Map.CloseOvertakes);
    }

    // Watched once, the ad adds 5 s; the next time over fails at once.
    [Fact]
    public void TimeOver_WatchingTheAdGivesFiveSecondsOnce()
    {
        // With a 1 s limit the offer shows at 1.1 s; after watching, the time bar reads 0.1 4.5 s
        // later, and 1.2 s more ends in TIME OVER with no second offer.
        LevelManager.instance.activeLevel.highway.time = 1;
        Play(LevelType.Highway);
        Run(1.1f);
        Assert.True(Offer);
        Assert.Equal("Watch an ad for 5 more seconds?", TextOf("Canvas/RebirthPanel/RebirthWindow/RebirthMessage"));
        Answer("WatchButton");
        Run(4.5f);
        Assert.Equal(0.1f, MinimapBarManager.instance.time.getValue, 2);
        Assert.False(Obj("Canvas/LevelFailedPanel").activeSelf);
        Run(1.2f);
        Assert.False(Offer);
        Assert.Equal("TIME OVER", Failed);
    }

    [Fact]
    public void TimeOver_DecliningFailsWithTimeOver()
    {
        LevelManager.instance.activeLevel.highway.time = 1;
        Play(LevelType.Highway);
        Run(1.1f);
        // Declining fails at once.
        Answer("NoButton");
        Assert.Equal("TIME OVER", Failed);
    }

    // A hit within a second of the last does no harm; once repaired, the next wreck fails at once.
    [Fact]
    public void Damage_LowersHealthRepairsOnceThenCrashFails()
    {
        Play(LevelType.Highway);
        // A hit at 20 leaves 0.8 health; the hit at 50 in the same second changes nothing; a
        // second later a 50 hit drops health below 0 and brings the offer.
        Hit(20);
        Assert.Equal(0.8f, Health, 3);
        Hit(50);
        Assert.Equal(0.8f, Health, 3);
        Run(1);
        Hit(50);
        Assert.True(Health < 0 && Offer);
        // Turned to 30 before watching, so the repair can be seen to reset rotation and velocity
        // as well as health to 1.
        Car.transform.eulerAngles = new Vector3(0, 30, 0);
        Answer("WatchButton");
        Assert.Equal(1, Health);
        Assert.True(Car.transform.eulerAngles == Vector3.zero);
        Assert.Equal(Vector3.zero, Car.carRb.velocity);
        Run(1);
        // After the repair has been used, a wreck brings no offer, and the failure shows a second
        // later.
        Hit(50);
        Assert.False(Offer);
        Run(1);
        Assert.Equal("Your car is wrecked", Failed);
    }

    [Fact]
    public void Damage_DecliningTheRepairFailsWithCrashFailed()
    {
        Play(LevelType.Highway);
        // Declining the repair fails with the wrecked message.
        Hit(50);
        Answer("NoButton");
        Assert.Equal("Your car is wrecked", Failed);
    }
}
