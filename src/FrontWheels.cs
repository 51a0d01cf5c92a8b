/*
 * Front wheel pair; useMotor decides whether Wheels.setForce drives them.
 */
using System;

[Serializable]
public class FrontWheels
{
    public bool useMotor;
    public Wheel FrontLeft;
    public Wheel FrontRight;
}
