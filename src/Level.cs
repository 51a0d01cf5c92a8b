/*
 * Serializable level data: the player's start pose and free-ride options, plus one settings block
 * per mode. Each block gets traffic, time and reward from LevelMode. Calling completed() on a mode
 * adds its reward to the saved money.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Level
{
    public LevelType activeMode;
    public Vector3 playerStartPoint;
    public float playerStartYAngle;
    public int freeRideTrafficDensity;
    public bool freeRideEarningMoney;

    public CheckpointLevel checkpoint;
    public DriftLevel drift;
    public ParkLevel park;
    public HighwayLevel highway;

    public LevelType getActiveMode()
    {
        return activeMode;
    }
}

[Serializable]
public class LevelMode
{
    public int traffic;
    public float time;
    public int reward;

    public void completed()
    {
        // This reads the saved money by decrypting it, adds the reward and saves the sum encrypted
        // again. A negative reward lowers the balance.
        PlayerPrefsManager.money += reward;
    }
}

[Serializable]
public class CheckpointLevel : LevelMode
{
    public List<Vector3> pointList = new List<Vector3>();
}

[Serializable]
public class DriftLevel : LevelMode
{
    public Vector3 finishPoint;
    public float driftScore;
}

[Serializable]
public class ParkLevel : LevelMode
{
    public List<Vector3> pointList = new List<Vector3>();
    public GameObject parkPrefab;
}

[Serializable]
public class HighwayLevel : LevelMode
{
    public float distance;
    public int closeTransition;
    public HighwayDirections directions;
}
