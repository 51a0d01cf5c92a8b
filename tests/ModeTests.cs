/*
 * Plays each level mode through the shared GameTest harness and asserts on what the game exposes:
 * score, sound, markers, UI panels, saved money and the active scene. The helpers teleport the
 * player car, read and clear the sound-effect flag, push the car sideways for a timed slide, and
 * parse the reward shown on the completion panel. Every test starts with Play and then advances
 * time with Frames or Run before each assertion, so the order and timing of steps is part of what
 * is checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ModeTests : GameTest
{
    /// <summary>
    /// These shortcuts read the singletons on each access, so they always reflect the level and car
    /// set up by the latest Play call.
    /// </summary>
    static Level L { get { return LevelManager.instance.activeLevel; } }
    static CarMovement Car { get { return CarMovement.playerCar; } }
    static float Score { get { return MinimapBarManager.instance.score.getValue; } }
    static bool Completed { get { return Obj("Canvas/LevelCompletedPanel").activeSelf; } }

    /// <summary>
    /// Teleports the car and then advances frames so position checks run at the new spot; callers
    /// pass larger frame counts, such as 54 or 48, where a condition must hold over time.
    /// </summary>
    static void At(Vector3 position, int frames = 1)
    {
        Car.transform.position = position;
        Frames(frames);
    }

    /// <summary>
    /// Stops the effects source after reading it, so each call reports only sounds started since
    /// the previous call.
    /// </summary>
    static bool Sound()
    {
        AudioSource sfx = SoundManager.instance.sfxSource;
        bool played = sfx.isPlaying;
        sfx.Stop();
        return played;
    }

    /// <summary>
    /// Velocity along the car's right axis moves it sideways like a drift. Zeroing it afterwards
    /// stops the car so later steps start from rest.
    /// </summary>
    static void Slide(float seconds)
    {
        Car.carRb.velocity = Car.transform.right * 5;
        Run(seconds);
        Car.carRb.velocity = Vector3.zero;
    }

    static int Reward()
    {
        // Takes the first run of digits in the reward text; int.Parse throws if the text has none.
        return int.Parse(Regex.Match(TextOf("Canvas/LevelCompletedPanel/LevelCompletedReward"), @"\d+").Value);
    }

    [Fact]
    public void CheckpointsPlayTheSoundFillTheScoreAndTheFinishCompletes()
    {
        Play(LevelType.Checkpoint);
        List<Vector3> points = L.checkpoint.pointList;
        Assert.Equal(0, Score);
        Assert.False(Sound());
        At(points[0]);
        Assert.True(Sound());
        // With three points in the list, each reached point adds a third to the score, compared to
        // three decimal places.
        Assert.Equal(1f / 3, Score, 3);
        At(points[1]);
        Assert.True(Sound());
        Assert.Equal(2f / 3, Score, 3);
        // After the second point, the last point becomes the finish marker and the checkpoint
        // marker is hidden.
        Assert.True(GameManager.instance.finishPoint.activeSelf);
        Assert.Equal(points[2], GameManager.instance.finishPoint.transform.position);
        Assert.False(GameManager.instance.checkPoint.activeSelf);
        Assert.False(Completed);
        At(points[2]);
        Run(0.1f);
        Assert.True(Completed);
        Assert.Equal("Checkpoint", TextOf("Canvas/LevelCompletedPanel/LevelCompletedTitle"));
    }

    [Fact]
    public void CheckpointCountsOnlyTheActiveOneWithinReach()
    {
        Play(LevelType.Checkpoint);
        List<Vector3> points = L.checkpoint.pointList;
        // Visiting later points first counts nothing, since only the current one is active. The
        // first point counts from 3.9 units away but not from 4.1.
        At(points[1]);
        At(points[2]);
        At(points[0] + Vector3.right * 4.1f);
        Assert.Equal(0, Score);
        Assert.False(Sound());
        At(points[0] + Vector3.right * 3.9f);
        Assert.Equal(1f / 3, Score, 3);
    }

    [Fact]
    public void DriftPointsAreBankedAfterTwoCalmSecondsOrLostOnAHitAndTheTargetOpensTheFinish()
    {
        Play(LevelType.Drift);
        Text text = GameManager.instance.driftScoreText;
        GameObject finish = GameManager.instance.finishPoint;
        Slide(1);
        // One second of sliding shows a plus sign and four digits, with a value between 150 and
        // 250.
        Assert.Matches(@"^\+\d{4}$", text.text);
        float points = float.Parse(text.text.Substring(1));
        Assert.InRange(points, 150, 250);
        // Points bank only after about two calm seconds: at 1.9 s the score is still zero, and at
        // 2.1 s it is the points divided by the level's drift target.
        Run(1.9f);
        Assert.Equal(0, Score);
        Run(0.2f);
        Assert.Equal(points / L.drift.driftScore, Score, 3);
        Run(0.5f);
        Assert.False(text.gameObject.activeSelf);

        Slide(0.5f);
        // Simulates a hit by an AI car through the collision message. The pending drift text turns
        // gray and its points are not banked.
        Car.gameObject.SendMessage("OnCollisionEnter", new Collision(Obj("AICars/AICar0").GetComponent<Collider>()));
        Frames(1);
        Assert.Equal(Color.gray, text.color);
        Run(3);
        Assert.False(text.gameObject.activeSelf);
        Assert.Equal(points / L.drift.driftScore, Score, 3);
        Assert.False(finish.activeSelf);

        // A hit between drifts costs the next one nothing.
        Car.gameObject.SendMessage("OnCollisionEnter", new Collision(Obj("AICars/AICar0").GetComponent<Collider>()));
        // A full slide plus banking time is expected to reach the target, which opens the finish
        // at the level's finish point.
        Slide(1);
        Run(2.7f);
        Assert.True(finish.activeSelf);
        Assert.Equal(L.drift.finishPoint, finish.transform.position);
        // Once the target is reached, further sliding shows no drift text.
        Slide(0.3f);
        Assert.False(text.gameObject.activeSelf);
        Assert.False(Completed);
        At(L.drift.finishPoint);
        Run(0.1f);
        Assert.True(Completed);
        // Waits out the reward count-up before checking the title and the money.
        Run(1.5f);
        Assert.Equal("Drift", TextOf("Canvas/LevelCompletedPanel/LevelCompletedTitle"));
        Assert.Equal(L.drift.reward, PlayerPrefsManager.money);
    }

    [Fact]
    public void ParkAfterTheCheckpointsNeedsFourWheelsOnTheAreaForASecond()
    {
        Play(LevelType.Park);
        Transform spots = Obj("Map/ParkPoints").transform;
        // Parked AI cars must sit on distinct Map/ParkPoints spots and face sideways: a yaw of 90
        // or 270 gives 90 modulo 180.
        CarAISystem[] parked = Object.FindObjectsOfType<CarAISystem>().Where(c => c.parked).ToArray();
        Assert.NotEmpty(parked);
        Assert.Equal(parked.Length, parked.Select(c => c.transform.position).Distinct().Count());
        foreach (CarAISystem ai in parked)
        {
            Assert.Contains(ai.transform.position, Enumerable.Range(0, spots.childCount).Select(i => spots.GetChild(i).position));
            Assert.Equal(90, Mathf.Round(Mathf.Abs(ai.transform.eulerAngles.y)) % 180);
        }

        // The park area is absent until both checkpoints are passed, and each of them adds half
        // the score.
        Assert.Null(GameObject.Find("PARK_AREA"));
        At(L.park.pointList[0]);
        Assert.True(Sound());
        Assert.Equal(0.5f, Score, 3);
        Assert.Null(GameObject.Find("PARK_AREA"));
        At(L.park.pointList[1]);
        Assert.Equal(1, Score, 3);
        GameObject area = GameObject.Find("PARK_AREA");
        Assert.False(GameManager.instance.checkPoint.activeSelf);
        // After 54 frames on the area its Animator is lit, but completion needs another 0.2 s.
        At(area.transform.position, 54);
        Assert.True(area.GetComponent<Animator>().GetBool("Active"));
        Assert.False(Completed);
        Run(0.2f);
        Assert.True(Completed);
        Run(1.5f);
        Assert.Equal("Park", TextOf("Canvas/LevelCompletedPanel/LevelCompletedTitle"));
        Assert.Equal(L.park.reward, PlayerPrefsManager.money);
    }

    [Fact]
    public void ParkCountsOnlyAfterTheCheckpointsWithAllWheelsOnAndRestartsOnABreak()
    {
        Play(LevelType.Park);
        // Parking before the checkpoints are passed counts nothing.
        At(SceneBuilders.ParkAreaPosition, 90);
        Assert.False(Completed);
        foreach (Vector3 point in L.park.pointList)
            At(point);
        Vector3 area = SceneBuilders.ParkAreaPosition;
        Animator lit = GameObject.Find("PARK_AREA").GetComponent<Animator>();
        // 1.5 units off centre takes wheels off the area, and leaving after 48 frames resets the
        // timer. Another 48-frame stay plus 0.3 s is then needed to complete.
        At(area + Vector3.right * 1.5f, 90);
        Assert.False(lit.GetBool("Active"));
        At(area, 48);
        At(area + Vector3.right * 1.5f);
        Assert.False(lit.GetBool("Active"));
        At(area, 48);
        Assert.False(Completed);
        Run(0.3f);
        Assert.True(Completed);
    }

    [Fact]
    public void LevelCompletedCountsTheRewardUpCreditsItOnceAndLoadsTheGarage()
    {
        Play(LevelType.Checkpoint);
        PlayerPrefsManager.money = 1000;
        foreach (Vector3 point in L.checkpoint.pointList)
            At(point);
        Run(0.1f);
        List<int> shown = new List<int>();
        // Samples the shown reward each frame until money changes, with a cap of 200 samples.
        while (PlayerPrefsManager.money == 1000 && shown.Count < 200)
        {
            shown.Add(Reward());
            Frames(1);
        }
        // The count-up starts at 0, passes through values in between, never decreases, ends at the
        // full reward, and credits exactly that amount.
        Assert.Equal(0, shown[0]);
        Assert.Contains(shown, r => r > 0 && r < L.checkpoint.reward);
        Assert.Equal(shown.OrderBy(r => r), shown);
        Assert.Equal(L.checkpoint.reward, Reward());
        Assert.Equal(1000 + L.checkpoint.reward, PlayerPrefsManager.money);
        // Within two seconds the Garage scene loads with time scale back at 1, and money is not
        // credited again.
        Assert.Equal("Scene", SceneManager.GetActiveScene().name);
        Run(2);
        Assert.Equal("Garage", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
        Run(1);
        Assert.Equal(1000 + L.checkpoint.reward, PlayerPrefsManager.money);
    }

    [Fact]
    public void MinimapFollowsTheCarAndKeepsTheParkMarkerInReach()
    {
        Play(LevelType.Park);
        foreach (Vector3 point in L.park.pointList)
            At(point);
        Transform pivot = GameManager.instance.gpsPivot, marker = GameObject.Find("ParkMarker").transform;
        Assert.Equal(new Vector3(0, 50, 60), pivot.position);
        // With the car on the last park point, the marker sits 6 and 4 units from the pivot.
        // Driving far away clamps the marker to 10 units from the pivot in the horizontal plane.
        Assert.Equal(new Vector2(6, 4), new Vector2(marker.position.x - pivot.position.x, marker.position.z - pivot.position.z));
        At(new Vector3(0, 0, -40));
        Assert.Equal(10, Vector3.Distance(new Vector3(marker.position.x, pivot.position.y, marker.position.z), pivot.position), 3);
    }
}
