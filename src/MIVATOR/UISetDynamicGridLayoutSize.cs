using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    /// <summary>
    /// Sizes the grid's cells so that the given number of columns fills the grid's width, each cell as high as
    /// its width times the aspect.
    /// </summary>
    [RequireComponent(typeof(GridLayoutGroup))]
    public class UISetDynamicGridLayoutSize : MonoBehaviour
    {
        public int columns = 3;
        public float aspect = 1f;

        public void setSizes()
        {
            float width = GetComponent<RectTransform>().rect.width / columns;
            GetComponent<GridLayoutGroup>().cellSize = new Vector2(width, width * aspect);
        }
    }
}
