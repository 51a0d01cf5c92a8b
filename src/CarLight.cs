/*
 * Keeps an on/off state for a light object and sets the object's active flag to match. Toggle
 * works by calling this method again with On or Off.
 */
using System;
using UnityEngine;

[Serializable]
public class CarLight
{
    //Lights
    private LightStatus status;
    public GameObject lightOn;
    

    public void statusChange(StatusChange param)
    {
        switch (param)
        {
            case StatusChange.On:
                this.lightOn.SetActive(true);
                this.status = LightStatus.On;
                break;
            case StatusChange.Off:
                this.lightOn.SetActive(false);
                this.status = LightStatus.Off;
                break;
            case StatusChange.Toggle:
                // Toggle checks the stored status, not lightOn's active flag, so it does not see
                // changes made to the object in other places.
                if (this.status.Equals(LightStatus.On))
                {
                    this.statusChange(StatusChange.Off);
                }
                else
                {
                    this.statusChange(StatusChange.On);
                }
                break;
        }
    }
    public LightStatus getStatus
    {
        get { return this.status; }
    }
}
