/*
 * On Start, this hides a placeholder, instantiates the customization prefab for the configured
 * type as a child and reads its PivotRef. It then moves each group of match pivots onto the prefab
 * pivot with the same index. Finally a coroutine gathers the distinct materials of all child
 * renderers. It waits up to about two seconds for CharacterLookup.Instance and then registers each
 * material as an x-ray material.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MIVATOR
{
    public class CustomizationPartsSwapper : MonoBehaviour
    {
        //TYPE
        public CustomizationManager.CustomizationType customizationType;
        
        //MODEL
        public GameObject removePlaceholderObject;
        public GameObject partObject;
        public PivotRef pivotRef;
        /// <summary>
        /// Entry i pairs with pivotRef.pivots[i], and every transform in group i is moved onto that
        /// pivot's position.
        /// </summary>
        public List<PivotRef.MatchPivots> matchPivots;
        
        public void Start()
        {
            //initial load of current customization data
            removePlaceholderObject.SetActive(false);
            // Parenting under this transform puts the new part's renderers within reach of the
            // GetComponentsInChildren scan in setXrayMaterials.
            partObject = UnityEngine.Object.Instantiate(CustomizationManager.GetCustomizationPrefab(customizationType), this.transform);
            // This is null if the prefab carries no PivotRef, in which case setMatchPivots returns
            // without moving anything.
            pivotRef = partObject.gameObject.GetComponent<PivotRef>();
            
            setMatchPivots();
            StartCoroutine(setXrayMaterials());
        }

        IEnumerator setXrayMaterials()
        {
            
            var renderers = GetComponentsInChildren<Renderer>().ToList();
            var materials = new List<Material>();
            for (int i = 0; i < renderers.Count(); i++)
            {
                var matList = renderers[i].materials.ToList();
                for (int j = 0; j < matList.Count; j++)
                {
                    Material m = matList[j];
                    // Skips materials already collected, so each material is added to the list
                    // only once.
                    if (!materials.Contains(m))
                    {
                        materials.Add(m);
                    }
                }
                
            }

            float timer = 0;
            // Polls once per frame until 2 seconds of deltaTime have accumulated; at 60 fps that
            // is about 120 frames.
            while (CharacterLookup.Instance == null && timer < 2)
            {
                timer+=Time.deltaTime;
                yield return null;
            }

            // If the lookup never appears within the wait, the collected materials are simply not
            // registered.
            if (CharacterLookup.Instance != null)
            {
                for (int i = 0; i < materials.Count; i++)
                {
                    Material m = materials[i];
                    CharacterLookup.Instance.AddXrayMaterial(m);
                }
            }
            
            yield return null;
        }


        public void setMatchPivots()
        {

            if (pivotRef == null)
            {
                return;
            }
            
            // Runs only when there are no more groups than pivots, which keeps pivotRef.pivots[i]
            // in range; with more groups than pivots nothing is moved at all.
            if (matchPivots.Count <= pivotRef.pivots.Count)
            {
                for(int i=0; i<matchPivots.Count; i++)
                {
                    for(int j=0; j<matchPivots[i].pivots.Count; j++)
                    {
                        matchPivots[i].pivots[j].transform.position = pivotRef.pivots[i].pivot.transform.position;
                    }
                }
            }
        }
    }
}
