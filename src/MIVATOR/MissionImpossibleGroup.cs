using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The level's objects for its challenge mode, hidden until the run of that mode starts.
    /// </summary>
    public class MissionImpossibleGroup : UnitySingleton<MissionImpossibleGroup>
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
