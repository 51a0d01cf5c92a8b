/*
 * Pairs a wheel collider with the mesh transform that Wheels.Start fills in.
 */
using System;
using UnityEngine;

[Serializable]
public class Wheel
{
    [HideInInspector]
    public Transform wheelTransform;
    public WheelCollider wheelCollider;
}
