using UnityEngine;

public class GarageManager : MonoBehaviour
{
    public static GarageManager instance;
    public CarProperties activeCarProperties;
    public GameObject firstPanel;

    void Awake()
    {
        instance = this;
        PlayerPrefsManager.ActiveCarId = activeCarProperties.carId;
    }

    // Back from the car change panel to the first panel, which has nothing to go back to.
    public void BackButtonBaseEvent()
    {
        MenuUI.instance.carChangePanel.SetActive(false);
        firstPanel.SetActive(true);
        MenuUI.instance.carFeaturesPanel.SetActive(false);
        MenuUI.instance.backButton.onClick.RemoveAllListeners();
    }
}
