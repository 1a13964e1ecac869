/*
 * Makes the Escape key press only the most recently enabled back button, tracked in a static list
 * shared by all instances.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AndroidBackButton : MonoBehaviour
{
    Button button;

    static List<Button> backButtons = new List<Button>();

    void Awake()
    {
        button = GetComponent<Button>();
    }

    void Update()
    {
        if (this.GetActiveInPageProp() == true && Input.GetKeyDown(KeyCode.Escape))
        {
            // A global escape lock or a non-interactable button swallows the key press.
            if (UIAssistant.isEscapeLocked() || this.GetLockedProp())
                return;
            button.onClick.Invoke();
        }
    }

    bool GetActiveInPageProp()
    {
        // Enabled buttons are appended in order, so the last entry is the newest; when it is
        // disabled, the previous one takes over.
        int ind = backButtons.FindIndex(x => x == button);
        return backButtons.Count - 1 == ind;
    }

    public bool GetLockedProp()
    {
        return !this.button.interactable;
    }

    void OnEnable()
    {
        backButtons.Add(this.button);
    }

    void OnDisable()
    {
        backButtons.Remove(this.button);
    }
}
