/*
 * Serializable gear ratios: reverse, a gearbox list, and LastGearRatio; no logic here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Gear
{
    public float ReverseGearRatio;
    public List<float> GearboxGearRatio = new List<float>();
    public float LastGearRatio;
}
