/*
 * Drives the minimap's time, score and health bars. Each MinimapBar keeps its raw value and shows
 * value / maxValue as its image fill.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MinimapBarManager : MonoBehaviour
{
    public static MinimapBarManager instance;
    public MinimapBar time, score, health;

    void Awake()
    {
        instance = this;
        // Awake starts every bar full.
        time.SetValue(time.maxValue);
        score.SetValue(score.maxValue);
        health.SetValue(health.maxValue);
    }

    public void EnableBar(bool time, bool score, bool health)
    {
        this.time.bar.SetActive(time);
        this.score.bar.SetActive(score);
        this.health.bar.SetActive(health);
    }
}

[Serializable]
public class MinimapBar
{
    public GameObject bar;
    public Image fill;
    public float maxValue = 1;

    // Kept apart from the fill, which may clamp (health goes below zero).
    private float value;

    public void SetValue(float value)
    {
        this.value = value;
        // For example, a value of 30 with maxValue 120 fills a quarter of the image.
        fill.fillAmount = value / maxValue;
    }

    public float getValue
    {
        get { return value; }
    }

    public bool Activated
    {
        // Reports the bar's own active flag, which EnableBar sets, not whether the bar is visible
        // through its parents.
        get { return bar.activeSelf; }
    }
}
