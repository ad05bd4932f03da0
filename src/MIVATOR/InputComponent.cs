/*
 * Gathers on-screen joystick, button and swipe input into shared static state objects that other
 * components read. Start fills dictionaries with one JoystickState and three ButtonState entries,
 * then wires them to the touch controls' events, and wires the static SwipeState to EasyTouch's
 * static swipe events; OnDestroy removes only the swipe subscriptions. Update stamps the static
 * time that the state objects use, and in the editor with controls enabled also pushes axis and
 * button readings from Unity's input manager through the same handlers. FixedUpdate advances every
 * button's released timer. The static accessors throw until Start has created the dictionaries, so
 * readers must tolerate or wait for that.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using HedgehogTeam.EasyTouch;
using UnityEngine.UI;

namespace MIVATOR
{
    public class InputComponent : UnitySingleton<InputComponent>
    {

        public GameObject MainCanvas;
        public CanvasGroup displayCanvas;


        public GameObject Joystick;
        public GameObject GoButton;
        public GameObject StopButton;
        public GameObject ETCSwipeArea;
        public GameObject SwipeAreaBounds;

        // Statics
        private static GameObject _SwipeAreaBounds;

        // Privates
        private ETCJoystick _ETCJoystick;
        private ETCButton _ETCGoButton;
        private ETCButton _ETCStopButton;
        private EasyTouch _ETCSwipeArea;
        private CanvasGroup _ControlCanvas;
        /// <summary>
        /// Static, like _SwipeAreaBounds, so SwipeState's handlers can reach the bounds without an
        /// InputComponent reference; both are assigned in Start.
        /// </summary>
        private static RectTransform _SwipeAreaBoundsRectTransform;



        /// <summary>
        /// A single shared instance for all readers; Start subscribes its three handlers, and in
        /// the editor the spin button drives it through forceSwipe.
        /// </summary>
        static public SwipeState swipeState = new SwipeState();
        bool _controlEnabled;



        public string unityLeftXAxisName;
        public string unityLeftYAxisName;
        public string unityGoButtonName;
        public string unityStopButtonName;
        public string unitySpinButtonName;
        public string unityResetButtonName;
        /// <summary>
        /// Editor-only axis readings, keyed like joystickStateByName; Start creates just the
        /// "leftJoystick" entry.
        /// </summary>
        static public Dictionary<string, usbJoystickState> usbJoystickStateByName;
        public bool useUSBJoystick = true;

        /// <summary>
        /// Keeps this frame's and last frame's axis so SendUnityInputEventsJoystick can tell
        /// whether the stick is moving toward or away from center; being a class, its Vector2
        /// fields can be assigned through the dictionary lookup.
        /// </summary>
        public class usbJoystickState
        {
            public Vector2 axis;
            public Vector2 previousAxis;
            public Vector2 delta;

            public usbJoystickState()
            {
                axis = new Vector2(0f, 0f);
                previousAxis = new Vector2(0f, 0f);
                delta = new Vector2(0f, 0f);

            }


            /// <summary>
            /// Compares magnitudes strictly, so an unchanged magnitude makes both this and
            /// isContracting return false.
            /// </summary>
            public bool isExpanding()
            {
                if (previousAxis.magnitude < axis.magnitude)
                    return true;
                return false;
            }

            public bool isContracting()
            {
                if (previousAxis.magnitude > axis.magnitude)
                    return true;
                return false;
            }
        }


        /// <summary>
        /// Latest swipe snapshot; onSwipe stays true from the first On_Swipe until On_SwipeEnd or
        /// forceSwipe(false).
        /// </summary>
        public class SwipeState
        {
            public SwipeState()
            {
                startPosition = new Vector2(0f, 0f);
                deltaPosition = new Vector2(0f, 0f);
                deltaTime = 0f;
                onSwipe = false;
                swipeString = string.Empty;
                isInBounds = false;


            }
            public bool isInBounds { get; set; }
            public Vector2 startPosition { get; set; }
            public Vector2 deltaPosition { get; set; }

            public float deltaTime { get; set; }
            public bool onSwipe { get; set; }

            public string swipeString { get; set; }

            /// <summary>
            /// Fakes a swipe: both flags take the argument, and deltaPosition is set to 3 screen
            /// widths per second horizontally (the units On_Swipe uses) with a 0.02 s step, on
            /// release as well as press.
            /// </summary>
            public void forceSwipe(bool swipeState)
            {
                isInBounds = swipeState;
                onSwipe = swipeState;
                deltaPosition = new Vector2(3f, 0f);
                deltaTime = 0.02f;


            }
            /// <summary>
            /// isInBounds is cleared first and only becomes true when the bounds object is assigned
            /// and the swipe's start point lies inside its rectangle.
            /// </summary>
            public void On_SwipeStart(Gesture gesture)
            {
                swipeString = gesture.swipe.ToString();


                startPosition = gesture.startPosition;
                isInBounds = false;
                if (_SwipeAreaBounds != null)
                    isInBounds = IsOverSwipeBounds(_SwipeAreaBoundsRectTransform, startPosition);

            }

            /// <summary>
            /// A null camera is what RectangleContainsScreenPoint expects for a screen-space
            /// overlay canvas.
            /// </summary>
            public bool IsOverSwipeBounds(RectTransform tr, Vector2 position)
            {
                return RectTransformUtility.RectangleContainsScreenPoint(tr, position, null);
            }

            /// <summary>
            /// Clears onSwipe and isInBounds but keeps the last deltaPosition and deltaTime.
            /// </summary>
            public void On_SwipeEnd(Gesture gesture)
            {
                swipeString = gesture.swipe.ToString();
                onSwipe = false;

                float ang = gesture.GetSwipeOrDragAngle();
                string str = "Last swipe : " + gesture.swipe.ToString() + " /  vector : " + gesture.swipeVector.normalized + " / angle : " + ang.ToString("f2") + " / " + gesture.deltaPosition.x.ToString("f5") + " / deltaPosition : " + (gesture.deltaPosition / Screen.width / gesture.deltaTime).ToString();
                isInBounds = false;

            }
            /// <summary>
            /// Converts the pixel delta into screen widths per second: 54 px on a 1080-wide screen
            /// over 0.02 s gives 0.05 / 0.02 = 2.5. With a zero deltaTime the division is skipped
            /// and the previous deltaPosition stays.
            /// </summary>
            public void On_Swipe(Gesture gesture)
            {
                swipeString = gesture.swipe.ToString();
                if (gesture.deltaTime > 0)
                {
                    deltaPosition = gesture.deltaPosition / Screen.width / gesture.deltaTime;
                }
                onSwipe = true;
                deltaTime = gesture.deltaTime;


            }

        }

        private InputComponent()
        {
        }


        protected override void Init()
        {
            Persist = false;

        }

        /// <summary>
        /// Copies of Time.time and Time.fixedTime, refreshed in Update and FixedUpdate;
        /// JoystickState and ButtonState stamp their readings with time.
        /// </summary>
        public static float time { get; private set; }
        public static float fixedTime { get; private set; }

        public bool isControlEnabled()
        {
            return _controlEnabled;
        }


        /// <summary>
        /// Needs Start to have run, since _ControlCanvas is set there; the visible alpha comes from
        /// the saved uiVisibility preference.
        /// </summary>
        public void ShowControls()
        {
            _ControlCanvas.interactable = true;
            _ControlCanvas.alpha = UserPrefs.LoadData("UserPrefsData").uiVisibility;

        }

        public void HideControls()
        {
            _ControlCanvas.interactable = false;
            _ControlCanvas.alpha = 0f;
        }


        /// <summary>
        /// Looks up the entry made in Start; before Start the dictionary is null, so this throws.
        /// </summary>
        public static JoystickState leftJoystickState
        {
            get
            {
                return joystickStateByName["leftJoystick"];
            }
        }

        public static ButtonState resetButtonState
        {
            get
            {
                return buttonStateByName["resetButton"];
            }
        }

        public static ButtonState goButtonState
        {
            get
            {
                return buttonStateByName["goButton"];
            }
        }

        public static ButtonState stopButtonState
        {
            get
            {
                return buttonStateByName["stopButton"];
            }
        }

        static Dictionary<string, JoystickState> joystickStateByName;
        static Dictionary<string, ButtonState> buttonStateByName;


        /// <summary>
        /// Latest joystick reading plus values derived from the previous one. PreviousJoystickState
        /// is created on the first update and overwritten at the end of each update, so deltas,
        /// speeds and direction always compare against the preceding call.
        /// </summary>
        public class JoystickState
        {
            private float stateTime;

            private Vector2 _direction;
            public JoystickState()
            {
                xRaw = 0;
                this.x = 0;

                yRaw = 0;
                y = 0;

                xAbs = 0;
                yAbs = 0;
                touchUpTime = 0f;
                stateTime = InputComponent.time;
                deltaTime = 0;
                deltaY = 0;
                deltaX = 0;
                ySpeed = 0;
                xSpeed = 0;
                flipV = 1;
                flipH = 1;
                _direction = new Vector2(0f, 0f);
            }

            public JoystickState PreviousJoystickState { get; private set; }
            public string name { get; private set; }
            public float touchUpTime { get; private set; }
            public float deltaTime { get; private set; }
            public float x { get; private set; }
            public float y { get; private set; }
            public float xRaw { get; private set; }
            public float yRaw { get; private set; }
            public float xAbs { get; private set; }
            public float yAbs { get; private set; }
            public float deltaX { get; private set; }
            public float deltaY { get; private set; }
            public float xSpeed { get; private set; }
            public float ySpeed { get; private set; }
            public float magnitude { get; private set; }
            public float angle { get; private set; }
            public int flipH { get; set; }
            public int flipV { get; set; }
            /// <summary>
            /// Maps the -1..1 range to 0..1; for example x = -0.5 gives (−0.5 + 1) / 2 = 0.25.
            /// </summary>
            public float xScaled { get { return Scale(x); } }
            public float yScaled { get { return Scale(y); } }
            public float xClampedPositive { get { return Mathf.Clamp(x, 0f, +1f); } }
            public float yClampedPositive { get { return Mathf.Clamp(y, 0f, +1f); } }
            public float xClampedNegative { get { return Mathf.Clamp(x, -1f, 0f); } }
            public float yClampedNegative { get { return Mathf.Clamp(y, -1f, 0f); } }
            /// <summary>
            /// Returns a fresh Vector2 built from _direction's components.
            /// </summary>
            public Vector2 direction
            {
                get
                {
                    return 

                    new Vector2(_direction.x,_direction.y);
                }
            }


            private float Scale(float value)
            {
                return (value + 1.0f) / 2.0f;
            }

            public override string ToString()
            {
                return "GoTrials.JoystickState x, y: " + x + ", " + y
                    + " speed x, y: " + xSpeed + ", " + ySpeed + " direction x, y: " + direction.x + ", " + direction.y
                    + ", touchUpTime" + touchUpTime;
            }

            /// <summary>
            /// xRaw and yRaw keep the incoming values before flipping; the parameters are then
            /// flipped and clamped, so with flipV = -1 an input y of 0.7 stores y = -0.7.
            /// touchUpTime is 0 while touching and the release time otherwise.
            /// </summary>
            public void UpdateJoystickState(float x, float y, float touchUpTime)
            {
                if (PreviousJoystickState == null)
                    PreviousJoystickState = new JoystickState();
                this.xRaw = x;
                this.yRaw = y;
                x = Mathf.Clamp(x * flipH, -1, 1f);
                y = Mathf.Clamp(y * flipV, -1f, 1f);
                this.x = x;
                this.y = y;

                this.stateTime = InputComponent.time;
                this.xAbs = Mathf.Abs(x);
                this.yAbs = Mathf.Abs(y);
                this.deltaTime = this.stateTime - this.PreviousJoystickState.stateTime;
                this.deltaX = x - this.PreviousJoystickState.x;
                this.deltaY = y - this.PreviousJoystickState.y;
                this.touchUpTime = touchUpTime;


                // Speed is zeroed when the gap exceeds half a second or is zero, which happens
                // when two updates fall in the same frame and share InputComponent.time; otherwise
                // a move of 0.1 over 0.02 s gives speed 5.
                if ((this.deltaTime > 0.5) || (this.deltaTime == 0))
                {
                    this.xSpeed = this.ySpeed = 0;
                }
                else
                {
                    this.xSpeed = Mathf.Abs(this.deltaX) / this.deltaTime;
                    this.ySpeed = Mathf.Abs(this.deltaY) / this.deltaTime;

                }
                // Per axis a negative delta gives -1, zero gives 0 and a positive delta its
                // ceiling: 0.3 gives 1, while a jump from -1 to 1 (delta 2) gives 2.
                this._direction = new Vector2((this.deltaX < 0) ? -1 : Mathf.CeilToInt(this.deltaX), (this.deltaY < 0) ? -1 : Mathf.CeilToInt(this.deltaY));
                this.magnitude = Mathf.Clamp(Vector2.Distance(new Vector2(x, y), Vector2.zero), 0, 1f);
                // Vector2.Angle is unsigned (0..180), so for y below zero it is reflected to give
                // a 0..360 counterclockwise angle: (0, -1) yields 90 and becomes 270.
                this.angle = Vector2.Angle(Vector2.right, new Vector2(x, y));
                if (y < 0f)
                    this.angle = 360f - angle;
                // Copies this call's results into the companion so the next call measures its
                // deltas and deltaTime from here.
                PreviousJoystickState.x = this.x;
                PreviousJoystickState.y = this.y;
                PreviousJoystickState.touchUpTime = this.touchUpTime;
                PreviousJoystickState.stateTime = this.stateTime;
                PreviousJoystickState.deltaTime = this.deltaTime;
                PreviousJoystickState.deltaX = this.deltaX;
                PreviousJoystickState.deltaY = this.deltaY;
                PreviousJoystickState.xSpeed = this.xSpeed;
                PreviousJoystickState.ySpeed = this.ySpeed;
                PreviousJoystickState.flipH = this.flipH;
                PreviousJoystickState.flipV = this.flipV;

                PreviousJoystickState._direction = this._direction;

            }


            /// <summary>
            /// A move passes touchUpTime 0, meaning held; end and touch-up pass the current time,
            /// which InputCircleScale reads as released.
            /// </summary>
            public void OnMoveEvent(Vector2 value)
            {
                this.UpdateJoystickState(value.x, value.y, 0);
            }
            public void OnMoveEndEvent()
            {
                this.UpdateJoystickState(0, 0, InputComponent.time);
            }

            public void OnMoveTouchUpEvent()
            {
                this.UpdateJoystickState(0, 0, InputComponent.time);
            }
        }

        /// <summary>
        /// isPressedTime is 0 after down and up events and the current time after a press event;
        /// justReleased stays true from an up until the next down or press.
        /// </summary>
        public class ButtonState
        {
            public ButtonState()
            {
                isDown = false;
                isPressedTime = 0f;
                isReleasedTime = 0f;
                justReleased = false;
            }
            public bool isDown { get; set; }

            public bool justReleased { get; private set; }
            public float isPressedTime { get; private set; }
            public float isReleasedTime { get; private set; }

            public void UpdateButtonState(bool isDown, float isPressedTime, bool justReleased)
            {
                this.isDown = isDown;
                this.isPressedTime = isPressedTime;
                this.justReleased = justReleased;
            }

            public override string ToString()
            {
                return "Button: is down: " + isDown + ", is pressed time: " + isPressedTime;
            }

            public void onButtonPressEvent() { UpdateButtonState(true, InputComponent.time, false); }
            public void OnButtonDownEvent() { UpdateButtonState(true, 0f, false); }
            public void OnButtonUpEvent() { UpdateButtonState(false, 0f, true); }

            /// <summary>
            /// Called every FixedUpdate: reset while down, otherwise grows by the fixed step, so 50
            /// steps of 0.02 s after release give 1.0. A button never pressed counts up from
            /// startup.
            /// </summary>
            public void UpdateIsReleasedTime()
            {
                if (isDown)
                {
                    isReleasedTime = 0f;
                }
                else
                {
                    isReleasedTime += Time.fixedDeltaTime;
                }
            }
        }

        /// <summary>
        /// The listeners are bound to the dictionary's instances, so replacing an entry later would
        /// leave the touch controls updating the old object.
        /// </summary>
        private void Start()
        {
            EnableGameplayControls(false);
            joystickStateByName = new Dictionary<string, JoystickState>();
            joystickStateByName["leftJoystick"] = new JoystickState();

            buttonStateByName = new Dictionary<string, ButtonState>();
            buttonStateByName["goButton"] = new ButtonState();
            buttonStateByName["stopButton"] = new ButtonState();
            buttonStateByName["resetButton"] = new ButtonState();

            usbJoystickStateByName = new Dictionary<string, usbJoystickState>();
            usbJoystickStateByName["leftJoystick"] = new usbJoystickState();


            _ETCJoystick = Joystick.GetComponent<ETCJoystick>();
            _ETCGoButton = GoButton.GetComponent<ETCButton>();
            _ETCStopButton = StopButton.GetComponent<ETCButton>();

            _ControlCanvas = MainCanvas.GetComponent<CanvasGroup>();


            _ETCSwipeArea = ETCSwipeArea.GetComponent<EasyTouch>();
            _SwipeAreaBoundsRectTransform = SwipeAreaBounds.GetComponent<RectTransform>();
            _SwipeAreaBounds = SwipeAreaBounds;

            _ETCJoystick.onMove.AddListener(joystickStateByName["leftJoystick"].OnMoveEvent);
            _ETCJoystick.onMoveEnd.AddListener(joystickStateByName["leftJoystick"].OnMoveEndEvent);
            _ETCJoystick.onTouchUp.AddListener(joystickStateByName["leftJoystick"].OnMoveTouchUpEvent);

            _ETCGoButton.onDown.AddListener(buttonStateByName["goButton"].OnButtonDownEvent);
            _ETCGoButton.onPressed.AddListener(buttonStateByName["goButton"].onButtonPressEvent);
            _ETCGoButton.onUp.AddListener(buttonStateByName["goButton"].OnButtonUpEvent);

            _ETCStopButton.onDown.AddListener(buttonStateByName["stopButton"].OnButtonDownEvent);
            _ETCStopButton.onPressed.AddListener(buttonStateByName["stopButton"].onButtonPressEvent);
            _ETCStopButton.onUp.AddListener(buttonStateByName["stopButton"].OnButtonUpEvent);

            // Static EasyTouch events feeding the static swipeState; OnDestroy unsubscribes.
            EasyTouch.On_Swipe += swipeState.On_Swipe;
            EasyTouch.On_SwipeStart += swipeState.On_SwipeStart;
            EasyTouch.On_SwipeEnd += swipeState.On_SwipeEnd;

        }

        /// <summary>
        /// The static events would keep invoking the static swipeState after this object is gone,
        /// and a later instance's Start would add each handler a second time, calling it twice per
        /// gesture.
        /// </summary>
        private void OnDestroy()
        {
            EasyTouch.On_Swipe -= swipeState.On_Swipe;
            EasyTouch.On_SwipeStart -= swipeState.On_SwipeStart;
            EasyTouch.On_SwipeEnd -= swipeState.On_SwipeEnd;
        }

        /// <summary>
        /// Toggles the main canvas's interactivity and raycasting and the display canvas's
        /// visibility; the main canvas alpha is set to 0 either way, and ShowControls is what gives
        /// it a visible alpha.
        /// </summary>
        public void EnableGameplayControls(bool state)
        {

            MainCanvas.GetComponent<CanvasGroup>().interactable = state;
            MainCanvas.GetComponent<GraphicRaycaster>().enabled = state;
            MainCanvas.GetComponent<CanvasGroup>().alpha = 0f;
            displayCanvas.alpha = state ? 1f : 0f;
            _controlEnabled = state;

        }

        /// <summary>
        /// time is refreshed before the editor input is sent so those events are stamped with this
        /// frame's time.
        /// </summary>
        private void Update()
        {

            time = Time.time;

            if (useUSBJoystick && Application.isEditor && isControlEnabled())
            {
                SendUnityInputEventsJoystick();
                SendUnityInputEventsButtons();
            }

        }


        /// <summary>
        /// Runs the released timers on the fixed step, matching their use of Time.fixedDeltaTime.
        /// </summary>
        void FixedUpdate()
        {
            fixedTime = Time.fixedTime;
            UpdateButtons();
        }


        private void UpdateButtons()
        {
            foreach (KeyValuePair<string, InputComponent.ButtonState> entry in InputComponent.buttonStateByName)
            {
                entry.Value.UpdateIsReleasedTime();
            }
        }

        /// <summary>
        /// Readings under magnitude 0.1 snap to zero. While moving away or holding, the reading is
        /// sent as a move; while moving back, nothing is sent unless the step exceeds 0.6, then a
        /// move end. Example: (0.9, 0) to (0.2, 0) has delta 0.7 and ends the move; (0.5, 0) to
        /// (0.3, 0) sends nothing. Once both this and the previous axis are zero, a zero move is
        /// sent each frame, leaving touchUpTime at 0.
        /// </summary>
        void SendUnityInputEventsJoystick()
        {
            //GetLeftAxisValues
            usbJoystickStateByName["leftJoystick"].axis.x = Input.GetAxisRaw(unityLeftXAxisName);
            usbJoystickStateByName["leftJoystick"].axis.y = Input.GetAxisRaw(unityLeftYAxisName);


            if (usbJoystickStateByName["leftJoystick"].axis.magnitude < 0.1f)
            {
                usbJoystickStateByName["leftJoystick"].axis.x = 0f;
                usbJoystickStateByName["leftJoystick"].axis.y = 0f;
            }

            usbJoystickStateByName["leftJoystick"].delta = (usbJoystickStateByName["leftJoystick"].axis - usbJoystickStateByName["leftJoystick"].previousAxis);

            if (usbJoystickStateByName["leftJoystick"].axis.magnitude > 0.1f || usbJoystickStateByName["leftJoystick"].previousAxis.magnitude > 0f)
            {
                if (usbJoystickStateByName["leftJoystick"].isContracting())
                {
                    if (usbJoystickStateByName["leftJoystick"].delta.magnitude > 0.6f)
                    {
                        joystickStateByName["leftJoystick"].OnMoveEndEvent();
                    }

                }
                else
                {
                    joystickStateByName["leftJoystick"].OnMoveEvent(new Vector2(usbJoystickStateByName["leftJoystick"].axis.x, usbJoystickStateByName["leftJoystick"].axis.y));
                }
            }
            else
            {
                joystickStateByName["leftJoystick"].OnMoveEvent(new Vector2(usbJoystickStateByName["leftJoystick"].axis.x, usbJoystickStateByName["leftJoystick"].axis.y));
            }

            // Stored after the events so the next call's isContracting and delta compare against
            // this frame.
            usbJoystickStateByName["leftJoystick"].previousAxis = usbJoystickStateByName["leftJoystick"].axis;

        }

        /// <summary>
        /// Down and up map to the same handlers the touch buttons use; nothing calls
        /// onButtonPressEvent here, so isPressedTime stays 0 for editor input, and the spin button
        /// drives forceSwipe instead of a ButtonState.
        /// </summary>
        void SendUnityInputEventsButtons()
        {
            if (Input.GetButtonDown(unityGoButtonName))
            {
                buttonStateByName["goButton"].OnButtonDownEvent();

            }


            if (Input.GetButtonUp(unityGoButtonName))
            {


                buttonStateByName["goButton"].OnButtonUpEvent();
            }


            if (Input.GetButtonDown(unityStopButtonName))
            {
                buttonStateByName["stopButton"].OnButtonDownEvent();

            }


            if (Input.GetButtonUp(unityStopButtonName))
            {



                buttonStateByName["stopButton"].OnButtonUpEvent();
            }



            if (Input.GetButtonDown(unitySpinButtonName))
            {

                swipeState.forceSwipe(true);

            }


            if (Input.GetButtonUp(unitySpinButtonName))
            {

                swipeState.forceSwipe(false);
            }

            if (Input.GetButtonDown(unityResetButtonName))
            {
                buttonStateByName["resetButton"].OnButtonDownEvent();

            }


            if (Input.GetButtonUp(unityResetButtonName))
            {

                buttonStateByName["resetButton"].OnButtonUpEvent();
            }


        }



    }
}
