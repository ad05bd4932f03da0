/*
 * Snaps a ScrollRect to its items after a drag. Start turns off the ScrollRect's inertia, scrolls
 * to each child in turn to record the content container's local position for it, then returns to
 * the start item. During a drag, Update records the container's per-frame movement. On release,
 * that movement is projected ahead and the nearest recorded position becomes the target, which
 * Update eases toward for restDuration seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    [AddComponentMenu("UI/Extensions/Horizontal Scroll Snap")] 
    public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public enum ScrollDirection
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// The countdown is clamped to this value, so 0 keeps the timer at 0 and disables easing.
        /// </summary>
        [TooltipAttribute("Number of seconds that it takes to come to a rest after dragging.")]
        public float restDuration = 2f;

        /// <summary>
        /// Scales release velocity into a projection distance: 600 units per second times 0.1 puts
        /// the landing point 60 units ahead.
        /// </summary>
        [TooltipAttribute("How fast/slow the scrolling will come to a rest after dragging.")]
        public float decelerationRate = 0.1f;

        [TooltipAttribute("Ignore the first/last item in the scroll list if they are right on the edge, ie a spacer.")]
        public bool ignoreEndItems =  true;

        /// <summary>
        /// This is a child index that counts end items; if no child has this index, the start
        /// position stays 0.
        /// </summary>
        [TooltipAttribute("Which Item to start on?")]
        public int _startItemIndex =  0;
        
        private int _items = 1;

        /// <summary>
        /// This field is static, so every instance shares it, and the last Start to run decides the
        /// axis for all instances, including the static sort.
        /// </summary>
        private static ScrollDirection scrollDirection = ScrollDirection.Horizontal;

        private Vector3 _startPosition = new Vector3();
        private Vector3 _lerp_target = new Vector3();


        /// <summary>
        /// Holds the container movement over the latest frame of a drag; its value at release
        /// drives the projection.
        /// </summary>
        private Vector3 _deltaPosition = new Vector3();
        private Vector3 _previousPosition = new Vector3();
        private Vector3 _projectedPosition = new Vector3();

        private Transform _itemContainer;

        private float _restTimer;
        private float _restRatio;
        private int _containerWidth;

        private ScrollRect _scroll_rect;
        private int _scrollRectWidth;

        private List<Vector3> _itemPositions;
        private List<Vector3> _itemPositionsSorted;

        private float _relativeStartPosition;
        private int _startIndex;
        private int _currentScreen;

        private bool _onDrag = false;

        // Use this for initialization
        void Start()
        {
            _scroll_rect = gameObject.GetComponent<ScrollRect>();
            
            // check if we are using a Horizontal or Vertical Scroll Snap
            if (_scroll_rect.horizontal)
            {
                scrollDirection = ScrollDirection.Horizontal;
            }
            else
            {
                scrollDirection = ScrollDirection.Vertical;
            }


            this._scrollRectWidth = getRectSize(gameObject.GetComponent<RectTransform>());
            this._itemContainer = _scroll_rect.content;
            _items = _itemContainer.childCount;
            this._containerWidth = getRectSize(_itemContainer.gameObject.GetComponent<RectTransform>());
            // With inertia off, the container moves after release only through the easing in
            // Update.
            this._scroll_rect.inertia = false;

            this._restTimer = 0.0f;

            this._previousPosition = Vector3.zero;

            // Items within half a viewport of either end cannot be centred, so anchors are clamped
            // to this range. With viewport 400 and container 1600, the range is 200 to 1400 and
            // the scrollable width is 1200. An item at 800 gives (800 - 200) / 1200 = 0.5; an item
            // at 100 clamps to 0.
            float min = (this._scrollRectWidth / 2);
            float max = _containerWidth - (this._scrollRectWidth / 2);

            _itemPositions = new List<Vector3>();

            if (_items > 0)
            {
                // We only need to calculate item positions on load for static layouts. Use this if the list items will be changing size/positions.
                for (int i = 0; i < _items; i++)
                {
                    GameObject item = _itemContainer.GetChild(i).gameObject;

                    float itemPosition = getAnchorPosition(item.GetComponent<RectTransform>(), _containerWidth);
                    float clamped_itemPosition = Mathf.Clamp(itemPosition, min, max) - (this._scrollRectWidth / 2);
                    float widthToScroll = _containerWidth - this._scrollRectWidth;

                    float normalized_position = (clamped_itemPosition / widthToScroll);

                    // Setting the normalized position moves the content, so the container position
                    // read next is where it sits for this item.
                    setScrollRectPosition(_scroll_rect, normalized_position);

                    // This reads as (ignoreEndItems && middle item) || !ignoreEndItems, so every
                    // item is kept when ignoring is off.
                    if (ignoreEndItems && (i != 0 && i != _items -1) || !ignoreEndItems)
                    {
                        _itemPositions.Add(_itemContainer.localPosition);
                    }

                    if (i == _startItemIndex)
                    {
                        this._relativeStartPosition = normalized_position;
                    }

                }

                _itemPositionsSorted = SortListV3OnX(_itemPositions);
            }

            // Scrolling through every item leaves the last one showing, so this returns to the
            // start item.
            setScrollRectPosition(_scroll_rect, _relativeStartPosition); 

        }

        private void setScrollRectPosition(ScrollRect sr, float value)
        {
            if(scrollDirection == ScrollDirection.Horizontal)
            {
                sr.horizontalNormalizedPosition = value;
            }
            else
            {
                sr.verticalNormalizedPosition = value;
            }
        }

        private float getAnchorPosition(RectTransform rt, float containerSize)
        {
            if(scrollDirection == ScrollDirection.Horizontal)
            {
                return (int)rt.anchoredPosition3D.x;
            }
            else
            {
                // With container height 1000, an item at y -200 gives 800.
                return containerSize - Mathf.Abs((int)rt.anchoredPosition3D.y);
            }
        }

        private int getRectSize(RectTransform rt)
        {
            if(scrollDirection == ScrollDirection.Horizontal)
            {
                return (int)rt.rect.width;
            }
            else
            {
                return (int)rt.rect.height;
            }
        }
	
        // Update is called once per frame
        void Update()
        {
            if (_onDrag)
            {
                this._deltaPosition = this._itemContainer.localPosition - this._previousPosition;
                this._previousPosition = this._itemContainer.localPosition;
            }

            this._restTimer = Mathf.Clamp(this._restTimer - Time.deltaTime, 0.0f, restDuration);

            if (this._restTimer > 0 && !this._onDrag)
            {
                // The ratio rises along a square-root curve toward 1 as the timer runs out. With
                // restDuration 2 and 1.5 s left, the ratio is sqrt(0.25) = 0.5. Because each frame
                // lerps from the current position, the approach speeds up near the end.
                this._restRatio = Mathf.Pow(1.0f - (this._restTimer / restDuration), 0.5f);

                this._itemContainer.localPosition = Vector3.Lerp(this._itemContainer.localPosition, this._lerp_target, this._restRatio);
            }

        }

        /// <summary>
        /// Moves the lowest and highest entries on the scroll axis to the front and back, leaving
        /// the middle order unchanged. The list is edited in place and returned, so the sorted list
        /// is the same object as _itemPositions. Lists with fewer than two entries come back as
        /// they are.
        /// </summary>
        static List<Vector3> SortListV3OnX(List<Vector3> data)
        {
            if (data.Count < 2)
            {
                return data;
            }

            Vector3 first;
            Vector3 last;

            if(scrollDirection == ScrollDirection.Horizontal)
            {
                first = data.OrderBy(x => x.x).First();
                last = data.OrderByDescending(x => x.x).First();
            }
            else
            {
                first = data.OrderBy(y => y.y).First();
                last = data.OrderByDescending(y => y.y).First();
            }

            data.Remove(first);
            data.Remove(last);
            data.Insert(0, first);
            data.Add(last);

            return data;
        }

        /// <summary>
        /// Scans _itemPositions for the entry nearest start. The strict comparison keeps the
        /// earlier of two equal distances, and an empty list returns Vector3.zero.
        /// </summary>
        private Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
        {
            Vector3 closest = Vector3.zero;
            float distance = Mathf.Infinity;

            foreach (Vector3 position in _itemPositions)
            {
                if (Vector3.Distance(start, position) < distance)
                {
                    distance = Vector3.Distance(start, position);
                    closest = position;
                }
            }
            return closest;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            this._onDrag = true;
            this._startPosition = _itemContainer.localPosition;
            // Resetting the previous position here stops the first delta of this drag from being
            // measured against a stale position.
            this._previousPosition = this._startPosition;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            this._onDrag = false;
            // Starting the timer begins the easing in Update. Below, dividing the last frame's
            // movement by Time.deltaTime turns it into a velocity.
            this._restTimer = restDuration;

            // calculate projected landing position based on drag
            _projectedPosition = this._itemContainer.localPosition + (this._deltaPosition / Time.deltaTime) * decelerationRate;

            // find the closest item to projected position
            this._lerp_target = FindClosestFrom(this._projectedPosition, _itemPositionsSorted);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Starts the drag here if OnBeginDrag was not delivered, so position tracking begins
            // anyway.
            if (!_onDrag)
            {
                OnBeginDrag(eventData);
            }
        }
    }
}
