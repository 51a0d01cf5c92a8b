using UnityEngine;

public class SettingsManager : MonoBehaviour
{
    public static SettingsManager instance;

    void Awake()
    {
        instance = this;
    }

    // 1 turns skid marks off, 3 and up add post-processing.
    public int getQuality
    {
        get { return PlayerPrefs.GetInt("Quality", 2); }
    }
}
