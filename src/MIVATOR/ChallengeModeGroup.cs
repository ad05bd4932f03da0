using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The level's objects for one challenge mode, hidden until the run of that mode starts.
    /// </summary>
    public abstract class ChallengeModeGroup<T> : UnitySingleton<T> where T : MonoBehaviour
    {
        public List<GameObject> items = new List<GameObject>();

        protected override void Init()
        {
            Persist = false;
        }

        public void itsGoTime()
        {
            foreach (GameObject item in items)
            {
                item.SetActive(true);
            }
        }
    }
}
