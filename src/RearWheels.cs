/*
 * Rear wheel pair; useMotor decides whether Wheels.setForce drives them.
 */
using System;

[Serializable]
public class RearWheels
{
    public bool useMotor;
    public Wheel RearLeft;
    public Wheel RearRight;
}
