/*
 * Holds the menu's shared panels, buttons, sprites and backdrop for other scripts, through the
 * instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuUI : MonoBehaviour
{
    public static MenuUI instance;
    public GameObject modificationPanel, modificationListScrollView, carFeaturesPanel, carChangePanel;
    public Button backButton, shopButton;
    public Sprite BlueButton, RedButton;
    public Image backdrop;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Keeps the backdrop's RGB and replaces only its alpha, from 0 (clear) to 1 (opaque).
    /// </summary>
    public void setTransparancy(float alpha)
    {
        Color color = backdrop.color;
        backdrop.color = new Color(color.r, color.g, color.b, alpha);
    }
}
