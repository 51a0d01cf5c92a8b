/*
 * Holds an interior and an exterior audio source for the car's idle sound. Start sets both clips
 * to loop, UpdateInit copies the SoundManager volume to both sources, and ChangeSound mutes the
 * source that does not match the camera location so that only one is heard.
 */
using System;
using UnityEngine;

[Serializable]
public class CarSounds
{
    public AudioClip interiorIdle;
    public AudioSource Interior;

    public AudioClip exteriorIdle;
    public AudioSource Exterior;
	// Use this for initialization
	public void Start () 
    {
        this.Interior.clip = interiorIdle;
        this.Exterior.clip = exteriorIdle;
        this.Interior.loop = true;
        this.Exterior.loop = true;
        this.Interior.Play();
        this.Exterior.Play();
    }

    public void UpdateInit()
    {
        this.Interior.volume = SoundManager.instance.GetSoundVolume;
        this.Exterior.volume = SoundManager.instance.GetSoundVolume;
    }

    /// <summary>
    /// Returns the source that matches the camera location. Any other location value returns null.
    /// </summary>
    public AudioSource getAudioSource(CamLocation cam)
    {
        switch (cam)
        {
            case CamLocation.Interior:
                return Interior;
        }
        switch (cam)
        {
            case CamLocation.Exterior:
                return Exterior;
        }
        return null;
    }

    public void Mute()
    {
        this.Interior.mute = true;
        this.Exterior.mute = true;
    }

    public void ChangeSound(CamLocation location)
    {
        // Any other location leaves both mute flags as they were.
        switch (location)
        {
            case CamLocation.Exterior:
                this.Interior.mute = true;
                this.Exterior.mute = false;
                break;
            case CamLocation.Interior:
                this.Interior.mute = false;
                this.Exterior.mute = true;
                break;
        }
    }
}
