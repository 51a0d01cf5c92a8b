/*
 * Holds a car object and reads its id from its CarProperties component.
 */
using System;
using UnityEngine;

[Serializable]
public class Car
{
    public GameObject car;

    public string getId
    {
        get { return car.GetComponent<CarProperties>().carId; }
    }
}
