/*
 * Plays one-shot effect clips through one shared AudioSource, each at the saved SoundVolume, which
 * defaults to 1.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource sfxSource;
    public AudioClip checkpointClip, failedClip, completeClip, rewardClip;

    void Awake()
    {
        instance = this;
    }

    public float GetSoundVolume
    {
        // The volume is read from PlayerPrefs on every play, so a changed setting applies to the
        // next sound without a restart.
        get { return PlayerPrefs.GetFloat("SoundVolume", 1); }
    }

    public void PlayCheckpoint()
    {
        play(checkpointClip);
    }

    public void PlayFailed()
    {
        play(failedClip);
    }

    public void PlayComplete()
    {
        play(completeClip);
    }

    public void PlayReward()
    {
        play(rewardClip);
    }

    private void play(AudioClip clip)
    {
        // PlayOneShot lets clips overlap on the one source instead of cutting each other off.
        sfxSource.PlayOneShot(clip, GetSoundVolume);
    }
}
