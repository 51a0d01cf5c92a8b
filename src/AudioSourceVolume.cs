using UnityEngine;

public class AudioSourceVolume : MonoBehaviour
{
    private AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    void Update()
    {
        // The source may be destroyed on its own (CarMovement.SkidmarkAudioMute).
        if (source != null)
        {
            source.volume = SoundManager.instance.GetSoundVolume;
        }
    }
}
