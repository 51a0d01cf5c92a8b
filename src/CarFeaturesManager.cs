/*
 * Fills eight stat bars from a car's CarProperties, dividing each value by its limit in Constants
 * so that a value at the limit fills its bar. The single instance registers itself in Awake, and
 * the garage's modify button calls setValues through that static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarFeaturesManager : MonoBehaviour
{
    public static CarFeaturesManager instance;
    public Image acceleration, accelerationLast, maxSpeed, maxSpeedLast, handling, handlingLast, brake, brakeLast;

    void Awake()
    {
        // Each Awake overwrites the instance, so a later one replaces an earlier one.
        instance = this;
    }

    // Each bar shows the part against the game's limit; the *Last bars show the car's best part.
    public void setValues(CarProperties properties)
    {
        acceleration.fillAmount = properties.acceleration / Constants.MAX_ACCELERATION;
        accelerationLast.fillAmount = properties.accelerationLast / Constants.MAX_ACCELERATION;
        maxSpeed.fillAmount = properties.maxSpeed / Constants.MAX_SPEED;
        maxSpeedLast.fillAmount = properties.maxSpeedLast / Constants.MAX_SPEED;
        handling.fillAmount = properties.handling / Constants.HANDLING.MAX;
        handlingLast.fillAmount = properties.handlingLast / Constants.HANDLING.MAX;
        brake.fillAmount = properties.brakeForce / Constants.BRAKE_FORCE.MAX;
        brakeLast.fillAmount = properties.brakeForceLast / Constants.BRAKE_FORCE.MAX;
    }
}
