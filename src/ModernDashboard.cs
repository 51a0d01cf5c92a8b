/*
 * Writes speed and gear numbers into the dashboard texts, shared through a static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModernDashboard : MonoBehaviour
{
    public static ModernDashboard instance;
    public Text speedText, gearText;

    void Awake()
    {
        instance = this;
    }

    public void setSpeed(int speed)
    {
        speedText.text = speed.ToString();
    }

    public void setGear(int gear)
    {
        // Only -1 is special here; 0 prints as 0.
        gearText.text = gear == -1 ? "R" : gear.ToString();
    }
}
