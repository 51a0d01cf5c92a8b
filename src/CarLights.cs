/*
 * Groups the front, reverse and brake CarLight references of one car.
 */
using UnityEngine;

[System.Serializable]
public class CarLights
{
    public CarLight frontLight;
    public CarLight reverseLight;
    public CarLight breakeLight;
}
