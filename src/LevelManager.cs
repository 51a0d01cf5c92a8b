using UnityEngine;

public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;
    public Level activeLevel;

    void Awake()
    {
        // Kept across scene loads; a copy built by a later scene load gives way to the first one.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }
}
