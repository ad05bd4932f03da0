/*
 * A popup panel that lists customization packages as buttons cloned from a hidden template.
 * display resets the filter to None, meaning show everything, and takes the package list from
 * CustomizationManager. It then wires each category button to replace the filter, rebuilds the
 * buttons and resizes the grid. Each rebuild destroys the earlier clones under the template's
 * parent and creates one button for each package that passes the filter.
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
    public class CustomizePanelHandler : MainPopupPanelBase
    {
        public TextMeshProUGUI headerText;
        public UICustomizeButton buttonTemplate;
        public UISetDynamicGridLayoutSize gridLayout;

        /// <summary>
        /// If this contains None there is no filtering; otherwise a package passes when any of its
        /// items has one of these types.
        /// </summary>
        public List<CustomizationManager.CustomizationType> displayFilters;

        /// <summary>
        /// Set only in display, so display must run before filterButtons or setFilters.
        /// </summary>
        private List<CustomizationManager.CustomizeItemGroupSimple> packages;

        public List<UICustomizeCategoryButton> categoryButtons;

        public override void display(Dictionary<string, string> optionDictVar = null)
        {
            _optionDict = optionDictVar;

            displayFilters = new List<CustomizationManager.CustomizationType> {CustomizationManager.CustomizationType.None};

            packages = CustomizationManager.Instance.packages;
          
            // The template stays hidden and serves only as the source for clones; clearButtons
            // leaves it in place.
            buttonTemplate.gameObject.SetActive(false);
            
            setupCategoryButtons();
            filterButtons();
            setGridLayoutSizes();
        }

        public void setGridLayoutSizes()
        {
            // Forces a layout pass so gridLayout.setSizes measures the newly created buttons.
            Canvas.ForceUpdateCanvases();
            gridLayout.setSizes();
        }

        public void setupCategoryButtons()
        {
            for (int i = 0; i < categoryButtons.Count; i++)
            {
                UICustomizeCategoryButton btn = categoryButtons[i];
                // Removing listeners first stops repeated display calls from stacking duplicate
                // handlers on the same button.
                btn.button.onClick.RemoveAllListeners();
                // btn is declared inside the loop, so each closure captures its own category
                // button rather than the last one.
                btn.button.onClick.AddListener(() =>
                {
                    setFilters(btn.displayFilters);
                });
            }
        }

        public void setFilters(List<CustomizationManager.CustomizationType> customizationTypesVar)
        {
            // Keeps a reference to the button's own list rather than a copy.
            displayFilters = customizationTypesVar;
            filterButtons();
        }

        public void filterButtons()
        {
            clearButtons();
            
            for (int i = 0; i < packages.Count; i++)
            {
                bool pass = false;
                CustomizationManager.CustomizeItemGroupSimple package = packages[i];
                if (displayFilters.Contains(CustomizationManager.CustomizationType.None))
                {
                    pass = true;
                }

                if (!pass)
                {
                    var _customizationTypes = new List<CustomizationManager.CustomizationType>();
                    for(int j=0; j<package.itemsList.Count(); j++)
                    {
                        var item = package.itemsList[j];
                        _customizationTypes.Add(item.customizationType);
                    }

                    // For example, items of types A and B with filters [B] give an intersection of
                    // {B}, so the package passes; with filters [C] the intersection is empty and
                    // the package is skipped.
                    var intersect = _customizationTypes.Intersect(displayFilters);
                    if (intersect.Count() > 0)
                    {
                        pass = true;
                    }
                }

                if (pass)
                {
                    // Clones are placed beside the template under the same parent, which is where
                    // clearButtons searches for them.
                    var newButtonTransform = UnityEngine.Object.Instantiate(buttonTemplate.transform,buttonTemplate.transform.parent);
                    UICustomizeButton newButton = newButtonTransform.GetComponent<UICustomizeButton>();
                   
                    newButton.gameObject.SetActive(true);
                    newButton.SetData(package);
                }
            }
        }

        public void clearButtons()
        {
            // By default GetComponentsInChildren skips inactive objects, so the hidden template is
            // normally not returned, and the check below excludes it in any case.
            var objs = buttonTemplate.transform.parent.transform.GetComponentsInChildren<UICustomizeButton>().ToList();
            for (int i = 0; i < objs.Count; i++)
            {
                if (objs[i] != buttonTemplate)
                {
                    // Unity defers Destroy until the end of the frame, so cleared buttons remain
                    // children while the new ones are being created.
                    GameObject.Destroy(objs[i].gameObject);
                }
            }
        }
    }
}
