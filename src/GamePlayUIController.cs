using UnityEngine;
using UnityEngine.UI;

public class GamePlayUIController : MonoBehaviour
{
    public static GamePlayUIController controller;
    public Text distanceText, closeOvertakesText, wrongWayText;
    public GameObject CloseOvertakeCounterUI;

    // Held true while the on-screen handbrake button is pressed.
    public bool handbrake;

    void Awake()
    {
        controller = this;
    }
}
