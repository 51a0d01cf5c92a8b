/*
 * Holds per-car drive tuning, where CarProperties overwrites EngineTorque, GearSettings and
 * BreakePower from the chosen parts; the two static angle limits are shared by all cars and are
 * not serialized.
 */
using UnityEngine;

[System.Serializable]
public class CarConfig
{
	public static float MaxSteerAngle = 30f;
	public static float WheelSteeringMaxAngle = 500f;
	public float skidmarkWidth;
	public float IdleRPM;
	public float MaxEngineRPM;
	public float EngineTorque;
	public float BreakePower;
	public Transform steeringWheelTrans;
	public Transform CenterOfMass;
	public Gear GearSettings;
    public GearTypes gearType = GearTypes.FullAutomatic;
    public Transform RearRayTrans;
}
