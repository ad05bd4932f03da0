/*
 * Tests interactive UI widgets: turntable swiping, a card carousel with card scaling, scroll
 * snapping, a counting number, a flipboard text, random placement and a two-handle range slider.
 * The UI helper comes from the options tests through the static using. Inactive builds objects
 * that are still inactive, so fields are set before the component enables. Swipe feeds EasyTouch
 * one point per frame and then runs 0.3 s, which gives any snap motion time to settle before the
 * assertions.
 */
using System.Linq;
using HedgehogTeam.EasyTouch;
using MIVATOR;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using static Game.Tests.Options.OptionsTests;

namespace Game.Tests.Widgets
{
    public class WidgetTests : World
    {
        /// <summary>
        /// The object carries a RectTransform and is deactivated before the component is added.
        /// Activating it later runs the component's enable code with its fields already set.
        /// </summary>
        static T Inactive<T>(string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Each frame the swipe moves dx further from its start at height 500. Swipe(500, -20, 3),
        /// for example, ends at x 440.
        /// </summary>
        static void Swipe(float x, float dx, int frames)
        {
            EasyTouch.SwipeStart(new Vector2(x, 500));
            for (int i = 1; i <= frames; i++)
            {
                EasyTouch.SwipeTo(new Vector2(x + dx * i, 500), 1f / 60);
                EngineHost.Step();
            }
            EasyTouch.SwipeEnd();
            EngineHost.Run(0.3f);
        }

        [Fact]
        public void ATurntableSwipeInsideTheBoundsSnapsToTheNextRiderSlot()
        {
            var table = new GameObject("Turntable");
            var select = new GameObject("Select").AddComponent<UI_TurnTableSwipe>();
            select.ETCSwipeArea = new GameObject("EasyTouch", typeof(EasyTouch));
            select.SwipeAreaBounds = UI<RectTransform>("Bounds").gameObject;
            select.SwipeAreaBounds.transform.position = new Vector3(500, 500, 0);
            // The bounds are centred at (500,500) and are 1000 wide, so they cover x 0 to 1000.
            select.SwipeAreaBounds.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 1000);
            var rotations = select.gameObject.AddComponent<UI_TurnTableSwipeRotations>();
            rotations.turnTable = table;
            rotations.textComponent = UI<Text>("Name");
            EngineHost.Step();
            Assert.Equal("Lina", rotations.textComponent.text);

            // The swipe starting at x 1500 lies outside the bounds, so the selection stays on the
            // first rider.
            Swipe(1500, -20, 3);
            Assert.Equal("Lina", rotations.textComponent.text);
            Swipe(500, -20, 3);
            // The swipe starting at x 500 lies inside the bounds. It moves to the next rider and
            // turns the table to 30° about y.
            Assert.Equal("Helmutt", rotations.textComponent.text);
            Assert.Equal(30f, table.transform.localEulerAngles.y, 3);
        }

        [Fact]
        public void CardsFaceTheCameraNearestOnTopAndShrinkAwayFromTheCentre()
        {
            var cam = new GameObject("Camera");
            cam.transform.position = new Vector3(0, 0, -10);
            var carousel = new GameObject("Carousel").AddComponent<UI_TurnTableCardsRotation>();
            carousel.cam = cam;
            // The cards sit at (z,0,z) for z 3, 1 and 2. Seen from the camera at z -10, the card
            // with z 1 is nearest.
            carousel.imageCards = new[] { 3f, 1f, 2f }.Select(z =>
            {
                var slot = new GameObject("Slot" + z, typeof(CanvasGroup));
                slot.transform.SetParent(carousel.transform);
                var card = new GameObject("Card" + z);
                card.transform.SetParent(slot.transform);
                card.transform.position = new Vector3(z, 0, z);
                return card;
            }).ToArray();
            var scaling = UI<LayoutElement>("Card").gameObject.AddComponent<UI_CharacterSelectCardScaling>();
            scaling.GetComponent<LayoutElement>().preferredWidth = 200;
            scaling.centerObject = UI<RectTransform>("Centre");
            scaling.childCard = UI<RectTransform>("Image", scaling.gameObject);
            scaling.transform.position = new Vector3(100, 0, 0);
            EngineHost.Step();

            // Alpha rises 1/3, 2/3, 1 along the imageCards order.
            Assert.Equal(new[] { 1f / 3, 2f / 3, 1f }, carousel.imageCards.Select(c => c.transform.parent.GetComponent<CanvasGroup>().alpha));
            // The nearest card's slot becomes the last child, so it is drawn on top of the others.
            Assert.Equal("Slot1", carousel.transform.GetChild(2).name);
            var card1 = carousel.imageCards[2].transform;
            // The card's forward axis matches the direction from the camera to the card.
            Assert.Equal(0f, Vector3.Distance(card1.forward, (card1.position - cam.transform.position).normalized), 4);
            Assert.Equal(0.75f, scaling.childCard.localScale.x, 4);
            // The preferred width is the 200 set above times the child's 0.75 scale, giving 150.
            Assert.Equal(150f, scaling.GetComponent<LayoutElement>().preferredWidth, 3);
        }

        [Fact]
        public void AScrollSnapEasesToTheItemNearestWhereTheDragWouldCarry()
        {
            var view = Inactive<ScrollRect>("View");
            view.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 100);
            view.content = UI<RectTransform>("Content", view.gameObject);
            // The content is 1000 wide, with its pivot at the left edge, inside a view 200 wide.
            // Items sit at x 100, 300, 500, 700 and 900.
            view.content.sizeDelta = new Vector2(1000, 100);
            view.content.pivot = new Vector2(0, 0.5f);
            for (int x = 100; x < 1000; x += 200)
                UI<RectTransform>("Item" + x, view.content.gameObject).localPosition = new Vector3(x, 0, 0);
            var snap = view.gameObject.AddComponent<HorizontalScrollSnap>();
            view.gameObject.SetActive(true);
            EngineHost.Step();
            // On enable the content snaps to -100, which brings the item at x 100 to the view's
            // centre. It also turns inertia off.
            Assert.Equal(-100f, view.content.localPosition.x, 3);
            Assert.False(view.inertia);

            // The content is moved by 20 between two frames, which gives the drag a velocity
            // before it ends.
            snap.OnBeginDrag(null);
            view.content.localPosition = new Vector3(-400, 0, 0);
            EngineHost.Step();
            view.content.localPosition = new Vector3(-420, 0, 0);
            EngineHost.Step();
            snap.OnEndDrag(null);
            EngineHost.Run(2.1f);
            // After 2.1 s of easing, the content rests at -500, centring the item at x 500.
            Assert.Equal(-500f, view.content.localPosition.x, 2);
        }

        [Fact]
        public void TheNumberCountsUpToItsTargetAndNeverDown()
        {
            var counter = new GameObject("Counter").AddComponent<UINumberIncreaser>();
            counter.textObject = UI<TextMeshProUGUI>("Text");
            EngineHost.Step();
            counter.SetTargetValue(10);
            EngineHost.Step();
            // One frame after the target is set, the text shows 1 and not 10, so the number counts
            // up over several frames.
            Assert.Equal("1", counter.textObject.text);
            EngineHost.Run(0.3f);
            Assert.Equal("10", counter.textObject.text);
            Assert.Equal(1f, counter.textObject.transform.localScale.x);

            // A target below the value shown leaves the text at 10.
            counter.SetTargetValue(4);
            EngineHost.Step();
            Assert.Equal("10", counter.textObject.text);
        }

        [Fact]
        public void TheFlipboardRollsEachCellForwardToTheNewText()
        {
            var board = Inactive<UI_FlipboardTextAnim>("Board");
            board.textObject = UI<TextMeshProUGUI>("Text");
            board.gameObject.SetActive(true);
            // Before any text is set, the board shows 14 dashes, one per cell.
            Assert.Equal(new string('-', 14), board.textObject.text);

            board.setText("Go BMX");
            EngineHost.Run(0.2f);
            // 0.2 s after setText, the cells are still rolling. By 1.7 s the text is padded with
            // spaces to all 14 cells.
            Assert.NotEqual("Go BMX".PadRight(14), board.textObject.text);
            EngineHost.Run(1.5f);
            Assert.Equal("Go BMX".PadRight(14), board.textObject.text);

            // On two rows the shown text holds a row break, which is no cell: showing the same text again rolls nothing.
            var rows = Inactive<UI_FlipboardTextAnim>("Rows");
            rows.textObject = UI<TextMeshProUGUI>("RowsText");
            rows.characterGrid = new Vector2(4, 2);
            rows.gameObject.SetActive(true);
            rows.setText("ABCD EFGH");
            EngineHost.Run(1.6f);
            // With a grid 4 cells wide and 2 rows, the space in the text falls between the rows
            // and is shown as a row break.
            Assert.Equal("ABCD\nEFGH", rows.textObject.text);
            rows.setText("ABCD EFGH");
            EngineHost.Step();
            Assert.Equal("ABCD\nEFGH", rows.textObject.text);
        }

        [Fact]
        public void ARandomPositionOffsetsThePivotAndTiltWithinTheirRanges()
        {
            var item = UI<UIRandomizePosition>("Item");
            var pivot = item.GetComponent<RectTransform>().pivot;
            Assert.NotEqual(new Vector2(0.5f, 0.5f), pivot);
            Assert.InRange(pivot.x, 0.4f, 0.6f);
            Assert.InRange(pivot.y, 0.4f, 0.6f);
            // DeltaAngle maps an Euler angle such as 350 to -10, so the tilt is checked in either
            // direction.
            Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(0, item.transform.localEulerAngles.z)), 0f, 10f);
            var other = UI<UIRandomizePosition>("Other", item.gameObject);
            for (var i = 0; i < 30; i++)
            {
                item.gameObject.SetActive(false);
                // The child "Other" is re-enabled along with its parent. On each of the 30 passes
                // the two must still get different pivots.
                item.gameObject.SetActive(true);    // the two enabled together
                Assert.NotEqual(item.GetComponent<RectTransform>().pivot, other.GetComponent<RectTransform>().pivot);
                Assert.InRange(item.GetComponent<RectTransform>().pivot.x, 0.4f, 0.6f);
            }
        }

        [Fact]
        public void TheRangeHandlesKeepTwoHandleWidthsApartAndTheFillSpansThem()
        {
            var widget = Inactive<UIRangeSliderWidget>("Range");
            widget.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 40);
            // Each handle is 20 wide on a widget 400 wide, so two handle widths come to 40/400 =
            // 0.1 in slider value.
            Slider Slider(string name, float value)
            {
                var slider = UI<Slider>(name, widget.gameObject);
                slider.handleRect = UI<RectTransform>("Handle", slider.gameObject);
                slider.handleRect.sizeDelta = new Vector2(20, 40);
                slider.value = value;
                return slider;
            }
            widget.inSlider = Slider("In", 0.2f);
            widget.outSlider = Slider("Out", 0.8f);
            widget.fillRect = UI<RectTransform>("Fill", widget.gameObject);
            widget.gameObject.SetActive(true);

            widget.outSlider.value = 0.25f;
            // Setting the out handle to 0.25 is pushed up to 0.3, which is the in handle's 0.2
            // plus 0.1.
            Assert.Equal(0.3f, widget.outSlider.value, 5);
            widget.inSlider.value = 0.5f;
            // Setting the in handle to 0.5 is held at 0.2, which is the out handle's 0.3 minus
            // 0.1.
            Assert.Equal(0.2f, widget.inSlider.value, 5);
            Assert.Equal(0.2f, widget.fillRect.anchorMin.x, 5);
            // The fill is anchored between the two handle values, 0.2 and 0.3.
            Assert.Equal(0.3f, widget.fillRect.anchorMax.x, 5);
        }
    }
}
