/*
 * Drives the in-game reset button, which has a normal mode and a crashed mode shown through an
 * Animator bool and a crash-count label. Short and long presses come from
 * UILongShortButtonHandler, and crash and crash-reset events from PlayerObserver switch the mode.
 * A short press in normal mode simulates a crash and clears it 0.2 seconds later. In crashed mode
 * a short press only clears the crash, and a long hold resets the whole track.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UIResetButton : MonoBehaviour
  {
    [System.Serializable]
    public enum ResetButtonModes { Default, Crashed };

    public Color DefaultColor;
    public Color CrashColor;

    public GameObject regularModeObject;
    public Image regularImage;
    public TextMeshProUGUI crashCountTextObject;
    public GameObject resetModeObject;

    public int crashCount;

    Animator animator;
    UILongShortButtonHandler buttonHandler;

    public ResetButtonModes buttonState;

    /// <summary>
    /// These subscriptions are paired with removals in OnDisable, so a disabled button receives no
    /// presses.
    /// </summary>
    private void OnEnable()
    {
      buttonHandler = GetComponent<UILongShortButtonHandler>();
      buttonHandler.onShortClick += shortClick;
      buttonHandler.onLongHold += longHold;
    }

    private void OnDisable()
    {
      buttonHandler.onShortClick -= shortClick;
      buttonHandler.onLongHold -= longHold;
    }

    public void Start()
    {
      crashCount = 0;
      setCrashColors();

      // Subscribes only if an observer exists when Start runs, and one that appears later is not
      // picked up.
      if (PlayerObserver.Instance != null)
      {
        PlayerObserver.Instance.onCrashEvent += onCrashEvent;
        PlayerObserver.Instance.onCrashResetEvent += onCrashResetEvent;
      }

      buttonState = ResetButtonModes.Default;
      updateDisplay();
    }

    public void setCrashColors()
    {
      // Any nonzero count switches both the label and the image to CrashColor.
      crashCountTextObject.color = (crashCount != 0) ? CrashColor : DefaultColor;
      regularImage.color = (crashCount != 0) ? CrashColor : DefaultColor;
    }

    public void onCrashEvent(int crashCountVar)
    {
      crashCount = crashCountVar;

      buttonState = ResetButtonModes.Crashed;

      updateDisplay();
      setCrashColors();
    }

    /// <summary>
    /// The mode returns to Default, but crashCount and the colors stay as they were.
    /// </summary>
    public void onCrashResetEvent()
    {
      buttonState = ResetButtonModes.Default;
      updateDisplay();
    }

    public void updateDisplay()
    {
      // Fetched on first use and then cached.
      if (animator == null)
      {
        animator = GetComponent<Animator>();
      }

      animator.SetBool("isCrashed", buttonState == ResetButtonModes.Crashed);

      // A count of 3 shows "3X".
      crashCountTextObject.text = crashCount.ToString() + "X";
    }

    public void longHold()
    {
      GameplayMenuManager.Instance.ResetTrack();
    }

    public void shortClick()
    {
      if (buttonState == ResetButtonModes.Default)
      {
        if (CrashHandler.Instance != null)
        {
          StartCoroutine(nonCrashReset());
        }
      }
      else
      {
        if (CrashHandler.Instance != null)
        {
          CrashHandler.Instance.ResetCrash();
        }
      }
    }

    public IEnumerator nonCrashReset()
    {
      CrashHandler.Instance.onCrash(true);

      yield return new WaitForSeconds(0.2f);
      CrashHandler.Instance.ResetCrash();
    }
  }
}
