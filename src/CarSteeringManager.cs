/*
 * Reads the arrow keys into a steering value and shares it through the static instance that Awake
 * sets.
 */
using UnityEngine;

public class CarSteeringManager : MonoBehaviour
{
    public static CarSteeringManager instance;

    void Awake()
    {
        instance = this;
    }

    // Right is positive, left negative.
    public float getSteeringValue
    {
        get
        {
            // Holding both arrows cancels to 0, so the result is only ever -1, 0 or 1.
            float value = 0;
            if (Input.GetKey(KeyCode.RightArrow))
            {
                value += 1;
            }
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                value -= 1;
            }
            return value;
        }
    }
}
