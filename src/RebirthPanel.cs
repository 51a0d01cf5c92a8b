/*
 * Shows a paused prompt that offers to continue after a rewarded ad. Show stores the callback and
 * sets timeScale to 0, and the buttons wired once in Awake answer it. Watching to the end resumes
 * time and reports true. Declining hides the panel, reports false and leaves timeScale as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class RebirthPanel : MonoBehaviour
{
    public static RebirthPanel instance;
    public GameObject panel;
    public Text message;
    public Button watchButton, noButton;

    public delegate void ChangeProcess(bool completed);
    private ChangeProcess callback;

    void Awake()
    {
        instance = this;

        watchButton.onClick.AddListener(delegate
        {
            ReklamScript.RewardedReklamGoster(finished =>
            {
                // If the ad does not finish, the panel stays up and the game stays paused, so the
                // player can try again or decline.
                if (finished)
                {
                    panel.SetActive(false);
                    Time.timeScale = 1;
                    callback(true);
                }
            });
        });
        noButton.onClick.AddListener(delegate
        {
            panel.SetActive(false);
            callback(false);
        });
    }

    // Pauses the game until a button answers; CarMovement's crash check relies on timeScale 0.
    public void Show(string message, ChangeProcess callback)
    {
        this.message.text = message;
        this.callback = callback;
        panel.SetActive(true);
        Time.timeScale = 0;
    }
}
