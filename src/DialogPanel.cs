/*
 * Fills a yes/no dialog's four texts, rebinds its two buttons and shows the panel. Each button
 * hides the panel before it runs its action. Other scripts reach the dialog through the static
 * instance that Awake sets.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogPanel : MonoBehaviour
{
    public static DialogPanel instance;
    public GameObject panel;
    public Text title, message, yesText, noText;
    public Button yesButton, noButton;

    void Awake()
    {
        instance = this;
    }

    public void Show(string title, string message, string yes, string no, UnityAction yesAction, UnityAction noAction)
    {
        this.title.text = title;
        this.message.text = message;
        yesText.text = yes;
        noText.text = no;

        // Clearing listeners first means a click after several Show calls runs only the latest
        // action, not every earlier one.
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(delegate
        {
            panel.SetActive(false);
            // A null action throws here on click, after the panel has already been hidden.
            yesAction();
        });
        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(delegate
        {
            panel.SetActive(false);
            noAction();
        });

        panel.SetActive(true);
    }
}
