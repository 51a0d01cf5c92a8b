/*
 * Drives the rpm and speed dashboard needles the same way: Start records the needle's resting z
 * angle, and each set call stores a target, eases the shown value toward it and turns the needle
 * back from rest by that value's share of maxAngle.
 */
using UnityEngine;

[System.Serializable]
public class CarInteriorRpmMeter
{
	public int maxValue;
	[Range(0,360)] public float maxAngle;
	[HideInInspector] public float startAngle;
	[HideInInspector] public float targetValue;
	public Transform rpmDashboardLine;

	float currentValue;

    public void Start()
	{
		startAngle = rpmDashboardLine.localEulerAngles.z;
	}

	public void setRpmValue(float value)
	{
		targetValue = value;
		ValueUpdate();
	}

	public float getValue => currentValue / maxValue;

    public void ValueUpdate()
	{
		// Easing advances only on a set or ValueUpdate call, moving 2·deltaTime of the remaining
		// gap, e.g. 4% at a 0.02 s frame.
		currentValue = Mathf.Lerp(currentValue, targetValue, Time.deltaTime * 2);
		float angle = startAngle;
		// E.g. maxValue 8000, maxAngle 240 and value 4000 give 120, so z = startAngle − 120;
		// values above maxValue stop at −maxAngle.
		angle += Mathf.Clamp(currentValue / maxValue * maxAngle, 0, maxAngle) * -1;
		rpmDashboardLine.localEulerAngles = new Vector3(rpmDashboardLine.localEulerAngles.x, rpmDashboardLine.localEulerAngles.y, angle);
	}
}

[System.Serializable]
public class CarInteriorSpeedMeter
{
	public int maxValue;
	[Range(0,360)] public float maxAngle;
	[HideInInspector] public float startAngle;
	[HideInInspector] public float targetValue;
	public Transform speedDashboardLine;

	float currentValue;

    public void Start()
	{
		startAngle = speedDashboardLine.localEulerAngles.z;
	}

	public void setSpeedValue(float value)
	{
		targetValue = value;
		ValueUpdate();
	}

    public void ValueUpdate()
	{
		currentValue = Mathf.Lerp(currentValue, targetValue, Time.deltaTime * 2);
		float angle = startAngle;
		angle += Mathf.Clamp(currentValue / maxValue * maxAngle, 0, maxAngle) * -1;
		speedDashboardLine.localEulerAngles = new Vector3(speedDashboardLine.localEulerAngles.x, speedDashboardLine.localEulerAngles.y, angle);
	}
}
