/*
 * Steps the graphics quality setting through three values on each click, starting from the value
 * saved in UserPrefs, applying it through QualityManager and showing its localized name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UISetQualityToggle : MonoBehaviour
  {

    Button button;
    int qualitySetting;
    List<int> qualityList;
    List<string> qualityDescriptionList;
    public LocalizationText textMesh;

    void Start()
    {
      qualitySetting = UserPrefs.LoadData("UserPrefsData").quality;

      // Only this list's count is read, as the modulus for Wrap.
      qualityList = new List<int>() { 0, 1, 2 };

      qualityDescriptionList = new List<string>();

      qualityDescriptionList.Add(LocalizationManager.LookUpString("auto", LocalizationManager.AvailableLanguages.None, true));
      qualityDescriptionList.Add(LocalizationManager.LookUpString("low", LocalizationManager.AvailableLanguages.None, true));
      qualityDescriptionList.Add(LocalizationManager.LookUpString("high", LocalizationManager.AvailableLanguages.None, true));

      button = GetComponent<Button>();
      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(() => onClick());

      updateDisplay();
    }

    public void onClick()
    {
      // From 2 the next click gives Wrap(3, 3) = 0, which returns to the first step.
      qualitySetting = Wrap(qualitySetting + 1, qualityList.Count());
      QualityManager.setQuality(qualitySetting);

      updateDisplay();
    }

    public void updateDisplay()
    {
      string valueString = "auto";
      // 1 shows "low" and 2 shows "high", and any other value, including one loaded out of range,
      // shows "auto".
      if (qualitySetting == 1)
        valueString = "low";
      if (qualitySetting == 2)
        valueString = "high";

      textMesh.SetTextID(valueString);
    }

    /// <summary>
    /// Adding n before the second modulo keeps negative input in range: Wrap(-1, 3) = ((-1 % 3) +
    /// 3) % 3 = 2.
    /// </summary>
    public static int Wrap(int index, int n)
    {
      return (index % n + n) % n;
    }
  }
}
