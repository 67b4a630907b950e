/*
 * Fills a pooled popup with text, an optional title and an optional icon; confirm popups also wait
 * for a choice and report it. The callback overloads start a coroutine that polls flag each frame.
 * Confirm or Cancel clears flag, then the coroutine calls the callback with isConfirm and returns
 * the popup to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class PopUpHelper : MonoBehaviour, IReset {
    public Text InfoText;
    public Text PopUpTitle;
    public Image OptionalIcon;
    bool flag;
    bool isConfirm;
    Action<bool> confirmCallback;
    string defaultTitle = "Are You Sure?";

    public void Initialize(string InfoMessage) {
        InfoText.text = InfoMessage;
    }

    public void Initialize(string message, Action<bool> onConfirmAction ) {
        confirmCallback = onConfirmAction;
        this.InfoText.text = message;
        StartCoroutine(waitForConfirm());
    }

    public void Initialize(string message, string title, Action<bool> onConfirmAction) {
        if(PopUpTitle != null) {
            PopUpTitle.text = title;
        }
        Initialize(message, onConfirmAction);
    }

    public void Initialize(string message, string title, Action<bool> onConfirmAction, string iconID) {
        if(PopUpTitle != null) {
            PopUpTitle.text = title;
        }
        if(OptionalIcon != null) {
            OptionalIcon.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor(iconID);
        }
        Initialize(message, onConfirmAction);
    }

    /// <summary>
    /// The callback runs only after a button clears flag, and before the popup goes back to the
    /// pool.
    /// </summary>
    IEnumerator waitForConfirm() {
        flag = true;
        while(flag) {
            yield return null;
        }
        confirmCallback(isConfirm);
        CloseMenu();
    }

    /// <summary>
    /// With no wait in progress, the button just closes the popup and no callback runs.
    /// </summary>
    public void Confirm() {
        if(flag) {
            isConfirm = true;
            flag = false;
        }else {
            isConfirm = true;
            CloseMenu();	
        }
    }

    public void Cancel() {
        if(flag) {
            isConfirm = false;
            flag = false;
        }else {
            isConfirm = true;
            CloseMenu();	
        }
    }

    public void Ok() {
        CloseMenu();
    }

    public void CloseMenu() {
        Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
    }

    /// <summary>
    /// Restores the placeholder text, the default title and an empty icon, so a reused popup shows
    /// nothing from its last use.
    /// </summary>
    public void ResetToDefaults() {
        InfoText.text = "Default Message";
        isConfirm = false;
        flag = false;
        confirmCallback = null;

        if(PopUpTitle != null) {
            PopUpTitle.text = defaultTitle;
        }

        if(OptionalIcon != null) {
            OptionalIcon.sprite = Singleton<SpritesManager>.Instance.GetEmptySprite();
        }
    }
}
