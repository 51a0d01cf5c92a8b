/*
 * Turns the up and down arrow keys into a pedal value from -1 to 1. It also stores one more number
 * that other scripts set and read for audio.
 */
using UnityEngine;

public class Pedals : MonoBehaviour
{
    public static Pedals instance;
    private float audioValue;

    void Awake()
    {
        instance = this;
    }

    // Gas is positive, brake/reverse negative.
    public float getValue
    {
        get
        {
            // Holding both arrows gives 0.
            float value = 0;
            if (Input.GetKey(KeyCode.UpArrow))
            {
                value += 1;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                value -= 1;
            }
            return value;
        }
    }

    public void setAudioValue(float value)
    {
        audioValue = value;
    }

    public float getAudioValue
    {
        get { return audioValue; }
    }
}
