/*
 * Shows the active language on a button and, when the button is pressed, opens a list of toggles
 * cloned from a hidden template, one for each language in the manager's display set. Start wires
 * both buttons and calls OnChange once, so the label matches the language already stored. OnClick
 * shows the dismiss button and rebuilds the list through Display, which first clears any earlier
 * clones. Picking a toggle goes through OnChange, which sets the language, relabels the button,
 * notifies the StoryManager if one exists and hides the dismiss button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UILocalizationDropDown : MonoBehaviour
  {
    public Toggle toggleButtonTemplate;
    public TextMeshProUGUI buttonLabelText;
    public Button dismissButton;

    Button button;
    int value;

    List<Toggle> toggleList;

    void Start()
    {
      dismissButton.gameObject.SetActive(false);
      toggleButtonTemplate.gameObject.SetActive(false);

      button = GetComponent<Button>();
      button.onClick.AddListener(() => OnClick());
      dismissButton.onClick.RemoveAllListeners();
      dismissButton.onClick.AddListener(() => OnClickDismiss());

      OnChange((int)LocalizationManager.GetActiveLanguage());
    }

    public void Display()
    {
      clearOptions();
      // The enum names are indexed by the same integer that is cast back to AvailableLanguages, so
      // name i and language i always match.
      List<string> languageStringList = Enum.GetNames(typeof(LocalizationManager.AvailableLanguages)).ToList<string>();
      List<string> displayStringList = new List<string>();

      // Starting at 1 leaves the enum's first value out of the list.
      for (int i = 1; i < Enum.GetNames(typeof(LocalizationManager.AvailableLanguages)).ToList<string>().Count; i++) {
        if (UnitySingleton<LocalizationManager>.Instance.displayLanguages.Contains((LocalizationManager.AvailableLanguages)i))
        {
          Transform t = Instantiate(toggleButtonTemplate.transform, toggleButtonTemplate.transform.parent);
          t.gameObject.SetActive(true);
          Toggle tog = t.GetComponent<Toggle>();
          // isOn is set before the listener is attached, so marking the active language does not
          // fire OnChange.
          tog.isOn = false;

          if (i == (int)LocalizationManager.GetActiveLanguage())
            tog.isOn = true;

          // Copy of the loop variable so each lambda captures its own index instead of the one
          // shared i.
          int indexVar = i;
          // The handler ignores the new toggle state and selects this language whether the toggle
          // turned on or off.
          tog.onValueChanged.AddListener((a) => OnChange(indexVar, true));

          TextMeshProUGUI label = t.GetComponentInChildren<TextMeshProUGUI>();
          // Each option's name is looked up in that option's own language.
          label.text = LocalizationManager.LookUpString(languageStringList[i].ToString(), (LocalizationManager.AvailableLanguages)i, true);
        }
      }
    }

    public void clearOptions()
    {
      toggleList = new List<Toggle>();
      // Every sibling of the template is destroyed, and the template stays as the source for the
      // next Display.
      foreach (Transform t in toggleButtonTemplate.transform.parent)
      {
        if (t.gameObject != toggleButtonTemplate.gameObject)
          Destroy(t.gameObject);
      }
    }

    /// <summary>
    /// valueVar must be a valid index into the enum names, or the list lookup throws.
    /// </summary>
    void OnChange(int valueVar, bool dismissVar = false)
    {
      List<string> languageStringList = Enum.GetNames(typeof(LocalizationManager.AvailableLanguages)).ToList<string>();

      LocalizationManager.SetActiveLanguage((LocalizationManager.AvailableLanguages)valueVar);

      buttonLabelText.text = LocalizationManager.LookUpString(languageStringList[valueVar].ToString(), (LocalizationManager.AvailableLanguages)valueVar, true);

      if (StoryManager.Instance != null)
        StoryManager.Instance.OnLocalizationChangeEvent();


      // Only toggle picks pass true, so the call from Start leaves the dismiss button as it is.
      if (dismissVar)
        OnClickDismiss();
    }

    void OnClickDismiss()
    {
      dismissButton.gameObject.SetActive(false);
    }

    void OnClick()
    {
      dismissButton.gameObject.SetActive(true);
      Display();
    }
  }
}
