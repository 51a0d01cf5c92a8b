using UnityEngine;

// Slider handlers of the air suspension panel: each slider's 0..1 value maps onto the allowed
// suspension heights of the car shown in the garage.
public class AirSuspension : MonoBehaviour
{
    public void FrontHeightChanged(float value)
    {
        CarProperties properties = GarageManager.instance.activeCarProperties;
        properties.activeSuspension.airFrontHeight = Mathf.Lerp(Constants.SUSPENSION_HEIGHT.MIN, Constants.SUSPENSION_HEIGHT.MAX, value);
        properties.SelectSuspension(properties.activeSuspension);
    }

    public void RearHeightChanged(float value)
    {
        CarProperties properties = GarageManager.instance.activeCarProperties;
        properties.activeSuspension.airRearHeight = Mathf.Lerp(Constants.SUSPENSION_HEIGHT.MIN, Constants.SUSPENSION_HEIGHT.MAX, value);
        properties.SelectSuspension(properties.activeSuspension);
    }
}
