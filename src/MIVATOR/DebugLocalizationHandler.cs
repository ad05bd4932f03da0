/*
 * A debug popup panel that lists every text pack held by LocalizationManager as a row cloned from
 * a hidden template. display hides the template, destroys earlier rows and walks each text group.
 * Before creating one row per pack, it stamps the pack with its group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace MIVATOR
{
    public class DebugLocalizationHandler : MainPopupPanelBase
    {
        public TextMeshProUGUI headerText;

        public LocalizationDebugItem templateItem;

        public List<LocalizationManager.TextPack> items;

        public override void display(Dictionary<string, string> optionDictVar = null)
        {
            Debug.Log("DebugLocalizationHandler :: display");
            _optionDict = optionDictVar;
            
            
            templateItem.gameObject.SetActive(false);
            
            // Clearing before creating keeps rows from piling up across repeated display calls;
            // the destroyed rows disappear at the end of the frame.
            clearButtons();
            createButtons();
        }

        public void createButtons()
        { 
            var container = LocalizationManager.Instance.textPacksContainer;
            Debug.Log("Create Group, " + container.textGroups.Count);

            for (int i = 0; i < container.textGroups.Count; i++)
            {
                LocalizationManager.TextPacksSubContainer subContainer = LocalizationManager.Instance.textPacksContainer.textGroups[i];
                Debug.Log("TextPacksSubContainer, " + subContainer.textPacks.Count);

                for (var index = 0; index < subContainer.textPacks.Count; index++)
                {
                    var textPack = subContainer.textPacks[index];
                    // The pack is given its containing group's value before it is handed to the
                    // row, so SetData can read the group from the pack.
                    textPack.group = subContainer.group;
                    var newButtonTransform = UnityEngine.Object.Instantiate(templateItem.transform,templateItem.transform.parent);
                    LocalizationDebugItem newButton = newButtonTransform.GetComponent<LocalizationDebugItem>();
                   
                    newButton.gameObject.SetActive(true);
                    newButton.SetData(textPack);
                }
            }
        }
        
        public void clearButtons()
        {
            var objs = templateItem.transform.parent.transform.GetComponentsInChildren<LocalizationDebugItem>().ToList();
            for (int i = 0; i < objs.Count; i++)
            {
                // The template is excluded so it stays available for cloning on the next display.
                if (objs[i] != templateItem)
                {
                    GameObject.Destroy(objs[i].gameObject);
                }
            }
        } 
    }
}
