/*
 * Drives four WheelColliders and keeps their visible meshes matched to them. Start must run first.
 * It stores each mesh transform and records baseline sideways friction, which setHandBreakeForce
 * later restores. The setters push torque, braking, steering, grip, radius and suspension values
 * to the colliders, and setWheelPositions copies each collider's pose onto its mesh.
 */
using System;
using UnityEngine;

[Serializable]
public class Wheels
{
    public FrontWheels frontWheels;
    public RearWheels rearWheels;
    //SpeedVsGrip
    public AnimationCurve curve;
    // Sidewave
    private float sidewayAsymptote;
    /// <summary>
    /// Together with sidewayAsymptote, holds the baseline that setHandBreakeForce restores on all
    /// four wheels when the force is 0.
    /// </summary>
    private float sidewayExtremum;

    /// <summary>
    /// Keeps the first nonzero value passed to setRoadGrip; later calls do not change it.
    /// </summary>
    private float roadGrip;
    private bool handbrake = false;

    public void Start()
    {
        // Expects each collider's first child to be the wheel mesh; a collider with no children
        // makes this fail.
        this.frontWheels.FrontLeft.wheelTransform = this.frontWheels.FrontLeft.wheelCollider.transform.GetChild(0).transform;
        this.frontWheels.FrontRight.wheelTransform = this.frontWheels.FrontRight.wheelCollider.transform.GetChild(0).transform;

        this.rearWheels.RearLeft.wheelTransform = this.rearWheels.RearLeft.wheelCollider.transform.GetChild(0).transform;
        this.rearWheels.RearRight.wheelTransform = this.rearWheels.RearRight.wheelCollider.transform.GetChild(0).transform;

        // Only the rear-left collider is read, so its values become the baseline for every wheel.
        this.sidewayAsymptote = this.rearWheels.RearLeft.wheelCollider.sidewaysFriction.asymptoteValue;
        this.sidewayExtremum = this.rearWheels.RearLeft.wheelCollider.sidewaysFriction.extremumValue;
    }

    public void setRadius(float value)
    {
        this.frontWheels.FrontLeft.wheelCollider.radius = value;
        this.frontWheels.FrontRight.wheelCollider.radius = value;

        this.rearWheels.RearLeft.wheelCollider.radius = value;
        this.rearWheels.RearRight.wheelCollider.radius = value;
    }

    public void setFrontSuspensionHeight(float value)
    {
        this.frontWheels.FrontLeft.wheelCollider.suspensionDistance = value;
        this.frontWheels.FrontRight.wheelCollider.suspensionDistance = value;
    }

    public void setRearSuspensionHeight(float value)
    {
        this.rearWheels.RearLeft.wheelCollider.suspensionDistance = value;
        this.rearWheels.RearRight.wheelCollider.suspensionDistance = value;
    }

    public void setRoadGrip(float value)
    {
        // WheelFrictionCurve is a struct, so the copy is edited and then assigned back. All four
        // wheels get the front-left curves, which overwrites any other curve fields that differed
        // per wheel.
        WheelFrictionCurve F_Fc = this.frontWheels.FrontLeft.wheelCollider.forwardFriction;
        F_Fc.stiffness = value;
        WheelFrictionCurve S_Fc = this.frontWheels.FrontLeft.wheelCollider.sidewaysFriction;
        S_Fc.stiffness = value;

        this.frontWheels.FrontLeft.wheelCollider.forwardFriction = F_Fc;
        this.frontWheels.FrontLeft.wheelCollider.sidewaysFriction = S_Fc;

        this.frontWheels.FrontRight.wheelCollider.forwardFriction = F_Fc;
        this.frontWheels.FrontRight.wheelCollider.sidewaysFriction = S_Fc;

        this.rearWheels.RearLeft.wheelCollider.forwardFriction = F_Fc;
        this.rearWheels.RearLeft.wheelCollider.sidewaysFriction = S_Fc;

        this.rearWheels.RearRight.wheelCollider.forwardFriction = F_Fc;
        this.rearWheels.RearRight.wheelCollider.sidewaysFriction = S_Fc;

        // Zero means not yet set; a call with 0 leaves it at 0.
        if(this.roadGrip == 0)
        {
            this.roadGrip = value;
        }
    }

    public void setForce(float force)
    {
        // Both flags may be set to drive all four wheels; with neither set, the force goes
        // nowhere.
        if (this.frontWheels.useMotor)
        {
            this.frontWheels.FrontLeft.wheelCollider.motorTorque = force;
            this.frontWheels.FrontRight.wheelCollider.motorTorque = force;
        }
        if(this.rearWheels.useMotor)
        {
            this.rearWheels.RearLeft.wheelCollider.motorTorque = force;
            this.rearWheels.RearRight.wheelCollider.motorTorque = force;
        }
    }

    public void setSteerAngle(float angle)
    {
        this.frontWheels.FrontLeft.wheelCollider.steerAngle = angle;
        this.frontWheels.FrontRight.wheelCollider.steerAngle = angle;
    }

    public float getSteerAngle
    {
        get { return this.frontWheels.FrontLeft.wheelCollider.steerAngle; }
    }

    public void setHandBreakeForce(float breakeForce)
    {
        
        // Starts from front-left's current curve. A force of 0 restores the baseline from Start;
        // any other value sets extremum 1 and asymptote 0.75.
        WheelFrictionCurve S_Fc = this.frontWheels.FrontLeft.wheelCollider.sidewaysFriction;
        S_Fc.extremumValue = (breakeForce == 0) ? this.sidewayExtremum : 1;
        S_Fc.asymptoteValue = (breakeForce == 0) ? this.sidewayAsymptote : 0.75f;

        this.rearWheels.RearLeft.wheelCollider.sidewaysFriction = S_Fc;
        this.rearWheels.RearRight.wheelCollider.sidewaysFriction = S_Fc;
        this.frontWheels.FrontLeft.wheelCollider.sidewaysFriction = S_Fc;
        this.frontWheels.FrontRight.wheelCollider.sidewaysFriction = S_Fc;

        // Rear-left is written while braking and on the first call after release, which clears it.
        // For example, a force of 4000 gives 400 torque, and the next call with 0 sets it to 0
        // once.
        if (this.handbrake || breakeForce > 0)
        {
            this.rearWheels.RearLeft.wheelCollider.brakeTorque = breakeForce * .1f;
        }
        
        // Rear-right is written on every call, at a tenth of the given force.
        this.rearWheels.RearRight.wheelCollider.brakeTorque = breakeForce * .1f;

        // Updated last so that the check above sees the previous call's state.
        this.handbrake = (breakeForce > 0);
    }

    /// <summary>
    /// Brakes only the front wheels; the rear torque comes from setHandBreakeForce. Any nonzero
    /// force turns the optional light on and zero turns it off.
    /// </summary>
    public void setFootBreakeForce(float breakeForce, CarLight breakeLight = null)
    {
        if (breakeLight != null)
        {
            breakeLight.statusChange((breakeForce == 0) ? StatusChange.Off : StatusChange.On);
        }
        this.frontWheels.FrontLeft.wheelCollider.brakeTorque = breakeForce;
        this.frontWheels.FrontRight.wheelCollider.brakeTorque = breakeForce;

    }

    public void setWheelPositions()
    {
        Vector3 Position;
        Quaternion Rotation;

        // GetWorldPose gives the collider's simulated pose, including suspension travel and spin.
        // wheelTransform must already be set by Start.
        this.frontWheels.FrontLeft.wheelCollider.GetWorldPose(out Position, out Rotation);
        this.frontWheels.FrontLeft.wheelTransform.position = Position;
        this.frontWheels.FrontLeft.wheelTransform.rotation = Rotation;

        this.frontWheels.FrontRight.wheelCollider.GetWorldPose(out Position, out Rotation);
        this.frontWheels.FrontRight.wheelTransform.position = Position;
        this.frontWheels.FrontRight.wheelTransform.rotation = Rotation;

        this.rearWheels.RearLeft.wheelCollider.GetWorldPose(out Position, out Rotation);
        this.rearWheels.RearLeft.wheelTransform.position = Position;
        this.rearWheels.RearLeft.wheelTransform.rotation = Rotation;

        this.rearWheels.RearRight.wheelCollider.GetWorldPose(out Position, out Rotation);
        this.rearWheels.RearRight.wheelTransform.position = Position;
        this.rearWheels.RearRight.wheelTransform.rotation = Rotation;
    }
}
