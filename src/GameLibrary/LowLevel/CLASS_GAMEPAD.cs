/*
 * Turns keyboard, mouse and up to four XNA gamepads into one per-frame table of virtual buttons.
 * Each button has a state, a held-frame counter and a strength, and the table also holds stick
 * angles, eight-way directions and matched input combinations. Ark_GpadInit builds the single
 * instance kept in m_gpad, and InitControlsPC must run before any device snapshot is read. Each
 * frame, UpdateControlsPC stores keyboard, mouse and pad snapshots in static fields, and Update
 * then reads them in this order: keyboard, pads, wheel, sticks, remappable actions and mouse aim,
 * then release of unclaimed buttons, mirroring and combination matching. A shared last-used-device
 * value, -1 for keyboard and mouse, steers vibration, mouse aiming and the combination patterns.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HELLYEAH_4_0.PCONLY;

namespace GameLibrary.LowLevel
{
    public class CLASS_GAMEPAD : GameComponent
    {
        /// <summary>
        /// Sizes m_allPlayerIndexes and both pad snapshot arrays in InitControlsPC, so pad indexes
        /// run from 0 to 3 everywhere in this class.
        /// </summary>
        private const int NB_GAMEPAD = 4;
        /// <summary>
        /// Slot count of the circular step buffer m_gpadInputArray. IsSequenceLegal empties it
        /// after a full match or when no combination starts with its contents, so it never grows
        /// past the longest combination, which has five steps.
        /// </summary>
        private const int NB_INPUT_STORED = 16;
        /// <summary>
        /// Counted in Update calls, not time. UpdateInputSequence adds one per Update that has no
        /// input, or the same input as the last stored step, and empties the buffer when the count
        /// reaches this value.
        /// </summary>
        private const int TIMER_BEFORE_CLEAR_INPUT = (60);
        /// <summary>
        /// Number of rows built in InitGpadCombinations; IsSequenceLegal walks every row each time
        /// a new step is stored.
        /// </summary>
        private const int NB_GPAD_COMBINATION = 5;

        public const int LARGEST_KEY_SPR_WIDTH = 70;
        public const int LARGEST_MOUSE_SPR_WIDTH = 40;
        public const int LARGEST_WASD_SPR_WIDTH = 60;

        //
        // FLAGS DES INPUTS POUR LES COMBINAISONS
        //
        private const int INPUT_FLG_NONE = 0;
        /// <summary>
        /// Bit flags OR-ed into one int per frame in Update. A combination step matches when the
        /// stored int contains all of its bits. The values are distinct powers of two; INPUT_FLG_9
        /// is 2^21, which leaves 2^20 unassigned.
        /// </summary>
        private const int INPUT_FLG_LEFT = 1;
        private const int INPUT_FLG_RIGHT = 2;
        private const int INPUT_FLG_UP = 4;
        private const int INPUT_FLG_DOWN = 8;
        /// <summary>
        /// Aim bits are added directly by the aim actions in CheckCustomControl and from the right
        /// stick's eight-way sector at the end of Update. When keyboard and mouse are the last used
        /// device, GetVirtualPadCombination swaps them for the move bits above.
        /// </summary>
        private const int INPUT_FLG_AIM_LEFT = 16;
        private const int INPUT_FLG_AIM_RIGHT = 32;
        private const int INPUT_FLG_AIM_UP = 64;
        private const int INPUT_FLG_AIM_DOWN = 128;
        /// <summary>
        /// Mouse button bits are added only by CheckCustomControl for the mouse actions; none of
        /// the rows in InitGpadCombinations uses them.
        /// </summary>
        private const int INPUT_FLG_MOUSE_LEFT = 256;
        private const int INPUT_FLG_MOUSE_RIGHT = 512;
        private const int INPUT_FLG_MOUSE_MIDDLE = 1024;
        private const int INPUT_FLG_MOUSE_XBUTTON1 = 2048;
        /// <summary>
        /// Action-button bits, set when the matching remappable action is active in
        /// CheckCustomControl. CUSTOM_10 to CUSTOM_14 pass INPUT_FLG_NONE instead, so they never
        /// reach the combination buffer.
        /// </summary>
        private const int INPUT_FLG_A = 4096;
        private const int INPUT_FLG_B = 8192;
        private const int INPUT_FLG_X = 16384;
        private const int INPUT_FLG_Y = 32768;
        private const int INPUT_FLG_5 = 65536;
        private const int INPUT_FLG_6 = 131072;
        private const int INPUT_FLG_7 = 262144;
        private const int INPUT_FLG_8 = 524288;
        private const int INPUT_FLG_9 = 2097152;


        //=========================================================================================

        //
        // COMBINAISONS DE TOUCHES
        //
        static int[][] m_gpadCombinations;


        //
        // VIBRATION SAUVEGARDÉ POUR CHAQUE FRAME
        //
        private float m_vibraLeftData = 0f;
        /// <summary>
        /// Motor strengths for the current request. StartVibrate merges them and clamps them to
        /// 0..0.8; Update sends them to the active pad and zeroes them when the request ends.
        /// </summary>
        private float m_vibraRightData = 0f;
        /// <summary>
        /// Update calls left for the current request. A positive value counts down once per Update;
        /// -1 lasts until StopVibrate, a failed send, or vibration being disabled; 0 ends the
        /// request on the next Update.
        /// </summary>
        private int m_vibraTimer = 0;
        /// <summary>
        /// True while a request is pending. StartVibrate uses it to merge a new request into the
        /// running one by keeping the stronger value per motor.
        /// </summary>
        private bool m_vibraRequested = false;
        /// <summary>
        /// Flipped on every Update while a request is pending. The motor values are sent only on
        /// calls where it is false, so SetVibration with the requested strengths happens every
        /// other frame.
        /// </summary>
        private bool m_vibraAllowedFrame = false;


        //
        // COMPTEUR DE TEMPS ENTRE LES FRAMES
        //

        private static long m_inputMouseTimer = 0;

        //
        // SAVE DE LA DERNIÈRE POSITION DE LA SOURIS OÙ LE BOUTON À ÉTÉ PRESSÉ
        //

        private static int m_previousPressedCursorPCX;
        /// <summary>
        /// The last two left-button press positions, in logical coordinates. They are shifted on
        /// each left press in UpdateControlsPC, and IsMouseLeftButtonDoublePressed requires the two
        /// to be equal.
        /// </summary>
        private static int m_previousPressedCursorPCY;
        private static int m_pressedCursorPCX;
        private static int m_pressedCursorPCY;

        /// <summary>
        /// Set by the private constructor. Update, SelectPlayer and EnableGlobalPadVibra reach
        /// instance state through it, so Ark_GpadInit must run before any of them.
        /// </summary>
        public static CLASS_GAMEPAD m_gpad;// Singleton

        //=========================================================================================

        public GAMEPAD_STATE[] m_gpadButtons;
        /// <summary>
        /// Frames held per virtual button: -1 when UP, 0 on the PRESSED frame, then one more per
        /// held Update. For example, a key held for four Updates reads 3.
        /// </summary>
        public int[] m_gpadButtonsPressedTimer;
        /// <summary>
        /// Strength per virtual button. Stick directions store the magnitude past the centre (stick
        /// X at -0.8 gives 0.8 on the negative-X entry), remapped actions store 1.0, and released
        /// buttons store 0. The AS_ARROW pair holds signed X and Y instead.
        /// </summary>
        public float[] m_gpadButtonsAnalogValue;
        /// <summary>
        /// Threshold a stick axis must strictly exceed to count as a held direction;
        /// ResetPadAnalogLimit sets it to 0.5.
        /// </summary>
        private float m_gpadButtonsAnalogLimit;
        /// <summary>
        /// Eight-way direction per stick, recomputed at the end of every Update from
        /// m_gpadStickAngle. It is NONE when both AS_ARROW values are zero.
        /// </summary>
        public GAMEPAD_STICK_DIRECTION[] m_gpadStickDirection;
        /// <summary>
        /// Degrees in [0, 360), counted counter-clockwise from right with up positive, taken from
        /// Atan2 of the AS_ARROW pair.
        /// </summary>
        public float[] m_gpadStickAngle;
        /// <summary>
        /// Grows by ElapsedGameTime on each Update with nothing held and drops to zero on any
        /// press; IsInactive compares it with three minutes.
        /// </summary>
        private TimeSpan m_gpadInactivityTime;
        //--------------------------------

        public bool m_gpadConnected;
        /// <summary>
        /// Latched by SelectPlayer; within this class only Initialize sets it back to false.
        /// </summary>
        public bool m_gpadPlayerIndexSelected;
        /// <summary>
        /// SelectPlayer sets PlayerIndex.One here. Update overwrites it with the last used pad's
        /// index whenever vibration is enabled and a pad, rather than the keyboard, was last used.
        /// </summary>
        public PlayerIndex m_gpadPlayerIndex;// Un seul PAD actif à la fois


        //--------------------------------
        // DATA POUR LES COMBINAISONS DE TOUCHES
        //--------------------------------
        private int[] m_gpadInputArray;
        /// <summary>
        /// Ring indexes: stored steps run from start up to end (exclusive), modulo NB_INPUT_STORED.
        /// start == end means empty, and every clear moves end back to start while start stays put.
        /// </summary>
        private int m_gpadIdxStartArray;
        private int m_gpadIdxEndArray;
        /// <summary>
        /// Shared counter for idle frames and repeated-input frames. It resets only when it
        /// triggers a clear, not when a new step is stored, so idle frames between steps add up.
        /// </summary>
        private int m_gpadTimerBeforeClearInput;

        //--------------------------------
        // ETATS DES PERIPHERIQUES PC
        //--------------------------------
        public static PlayerIndex[] m_allPlayerIndexes;
        /// <summary>
        /// Remappable action bindings, created in InitControlsPC. CheckCustomControl asks it
        /// whether each action is active.
        /// </summary>
        public static ARKControlActions m_allControlsPC;

        /// <summary>
        /// Logical cursor in the game's physical resolution, with its previous position and
        /// per-frame delta, all rebuilt by InternalUpdateMousePos. In relative mode the cursor is
        /// clamped to 1280x720.
        /// </summary>
        private static int m_cursorPCX;
        private static int m_cursorPCY;
        private static int m_previousCursorPCX;
        private static int m_previousCursorPCY;
        private static int m_cursorPCDeltaX;
        private static int m_cursorPCDeltaY;

        /// <summary>
        /// Current and previous snapshots used for edge detection. The current one is shifted into
        /// previous before a new read, so each Pressed helper compares one update with the one
        /// before.
        /// </summary>
        private static KeyboardState m_keyboardState;
        private static KeyboardState m_keyboardPreviousState;
        private static MouseState m_mouseState;
        private static MouseState m_mousePreviousState;
        /// <summary>
        /// Indexed by pad 0..3 and allocated in InitControlsPC. Update and CheckGpadButton read
        /// only the current array; IsPadButtonPressed also reads the previous one.
        /// </summary>
        private static GamePadState[] m_gamepadState;
        private static GamePadState[] m_gamepadPreviousState;


        public bool IsInactive
        {
            get
            {
                // The comparison is strict, so exactly three minutes still reads as active; any
                // press seen by Update restarts the clock.
                return m_gpadInactivityTime > new TimeSpan(0, 3, 0);// 3 minutes d'inactivité
            }
        }

        /// <summary>
        /// Private, so only Ark_GpadInit creates an instance. The constructor sizes the arrays from
        /// the enum counts and sets up the combination table and analog limit; Initialize later
        /// sets the UP and -1 baselines.
        /// </summary>
        private CLASS_GAMEPAD(Game game) : base(game)
        {
            m_gpad = this;
            m_gpadButtons = new GAMEPAD_STATE[(int)GAMEPAD_BUTTONS_ENUM._GPAD_BUTTONS_NB_OF];
            m_gpadButtonsPressedTimer = new int[(int)GAMEPAD_BUTTONS_ENUM._GPAD_BUTTONS_NB_OF];
            m_gpadButtonsAnalogValue = new float[(int)GAMEPAD_BUTTONS_ENUM._GPAD_BUTTONS_NB_OF];
            m_gpadStickDirection = new GAMEPAD_STICK_DIRECTION[(int)GAMEPAD_STICK_ENUM._GPAD_STICK_NB_OF];
            m_gpadStickAngle = new float[(int)GAMEPAD_STICK_ENUM._GPAD_STICK_NB_OF];
            InitGpadCombinations();
            ResetPadAnalogLimit();
        }

        // INIT SINGLETON
        public static void Ark_GpadInit(Game _game)
        {
            // Replaces any earlier instance, so every path through m_gpad then refers to this one.
            // This call only constructs the component.
            m_gpad = new CLASS_GAMEPAD(_game);
        }


        private void InitGpadCombinations()
        {
            // Empties the step buffer as well as building the table, so calling this also drops
            // any partly entered combination.
            m_gpadInputArray = new int[NB_INPUT_STORED];
            m_gpadIdxStartArray = 0;
            m_gpadIdxEndArray = 0;
            m_gpadTimerBeforeClearInput = 0;

            m_gpadCombinations = new int[NB_GPAD_COMBINATION][];

            // Row 0: FLG_7 held throughout while the aim goes down, down-right, right, right.
            // Steps 2 and 3 share one pattern. UpdateInputSequence stores a value only when it
            // differs from the last one, so these two steps are met by two different successive
            // inputs that both contain FLG_7 and AIM_RIGHT, for example one that also carries a
            // move bit.
            m_gpadCombinations[0] = new int[4];
            m_gpadCombinations[0][0] = INPUT_FLG_7 | INPUT_FLG_AIM_DOWN;
            m_gpadCombinations[0][1] = INPUT_FLG_7 | INPUT_FLG_AIM_DOWN | INPUT_FLG_AIM_RIGHT;
            m_gpadCombinations[0][2] = INPUT_FLG_7 | INPUT_FLG_AIM_RIGHT;
            m_gpadCombinations[0][3] = INPUT_FLG_7 | INPUT_FLG_AIM_RIGHT;

            // Row 1: aim left, then aim left while FLG_7 is also held.
            m_gpadCombinations[1] = new int[2];
            m_gpadCombinations[1][0] = INPUT_FLG_AIM_LEFT;
            m_gpadCombinations[1][1] = INPUT_FLG_7 | INPUT_FLG_AIM_LEFT;

            // Row 2: the aim sweeps from left through down-left, down and down-right to right. At
            // five steps this is the longest row.
            m_gpadCombinations[2] = new int[5];
            m_gpadCombinations[2][0] = INPUT_FLG_AIM_LEFT;
            m_gpadCombinations[2][1] = INPUT_FLG_AIM_DOWN | INPUT_FLG_AIM_LEFT;
            m_gpadCombinations[2][2] = INPUT_FLG_AIM_DOWN;
            m_gpadCombinations[2][3] = INPUT_FLG_AIM_DOWN | INPUT_FLG_AIM_RIGHT;
            m_gpadCombinations[2][4] = INPUT_FLG_AIM_RIGHT;

            // Row 3: aim right, then left, down-left and down.
            m_gpadCombinations[3] = new int[4];
            m_gpadCombinations[3][0] = INPUT_FLG_AIM_RIGHT;
            m_gpadCombinations[3][1] = INPUT_FLG_AIM_LEFT;
            m_gpadCombinations[3][2] = INPUT_FLG_AIM_DOWN | INPUT_FLG_AIM_LEFT;
            m_gpadCombinations[3][3] = INPUT_FLG_AIM_DOWN;

            // Row 4: FLG_7, then Y, then X. It has no aim bits, so GetVirtualPadCombination
            // returns it unchanged for keyboard and mouse.
            m_gpadCombinations[4] = new int[3];
            m_gpadCombinations[4][0] = INPUT_FLG_7;
            m_gpadCombinations[4][1] = INPUT_FLG_Y;
            m_gpadCombinations[4][2] = INPUT_FLG_X;
        }

        /// <summary>
        /// Returns step j of row i, rewritten when keyboard and mouse (-1) were last used: each AIM
        /// bit is cleared and the matching move bit set, so FLG_7|AIM_DOWN becomes FLG_7|DOWN. With
        /// a pad last used, the stored pattern is returned as is. The device is checked on every
        /// comparison, so switching devices changes the patterns in the middle of a sequence.
        /// </summary>
        private int GetVirtualPadCombination(int i, int j)
        {
            int val = m_gpadCombinations[i][j];
            if(CLASS_GAMEPAD.GetLastUsedPad() == -1)//Souris
            {
                if((val & INPUT_FLG_AIM_UP) != 0)
                {
                    val &= ~INPUT_FLG_AIM_UP;
                    val |= INPUT_FLG_UP;
                }
                if((val & INPUT_FLG_AIM_DOWN) != 0)
                {
                    val &= ~INPUT_FLG_AIM_DOWN;
                    val |= INPUT_FLG_DOWN;
                }
                if((val & INPUT_FLG_AIM_LEFT) != 0)
                {
                    val &= ~INPUT_FLG_AIM_LEFT;
                    val |= INPUT_FLG_LEFT;
                }
                if((val & INPUT_FLG_AIM_RIGHT) != 0)
                {
                    val &= ~INPUT_FLG_AIM_RIGHT;
                    val |= INPUT_FLG_RIGHT;
                }
            }
            return val;
        }

        //===================================================================================================
        //
        //
        //===================================================================================================
        public override void Initialize()
        {
            // Starts every virtual button at UP with timer -1 and zero strength. The first-press
            // logic throughout Update tests for exactly UP, so a button needs this baseline to
            // report PRESSED.
            for (short button = 0; button < (int)GAMEPAD_BUTTONS_ENUM._GPAD_BUTTONS_NB_OF; button++)
            {
                m_gpadButtons[button] = GAMEPAD_STATE.UP;
                m_gpadButtonsPressedTimer[button] = -1;
                m_gpadButtonsAnalogValue[button] = 0f;
            }
            
            // Makes SelectPlayer wait for a new Start press or left click.
            m_gpadPlayerIndexSelected = false;
            
            for (int analogStick = 0; analogStick < (int)GAMEPAD_STICK_ENUM._GPAD_STICK_NB_OF; analogStick++)
            {
                m_gpadStickDirection[analogStick] = GAMEPAD_STICK_DIRECTION.NONE;
                m_gpadStickAngle[analogStick] = 0f;
            }

            base.Initialize();
        }

        // Régler manuellement cette limitation où l'on transforme le trigger ou le sticks en une sorte de bouton
        public void SetPadAnalogLimit(float _value)
        {
            // Takes effect on the next Update. Stick axes arrive in -1..1 after the circular dead
            // zone, and a lower limit lets smaller tilts count as held directions.
            m_gpadButtonsAnalogLimit = _value;
        }

        public void ResetPadAnalogLimit()
        {
            // Half of full tilt on one axis.
            m_gpadButtonsAnalogLimit = 0.5f;
        }

        // Sélection du joueur CONNECTÉ SUR LE PAD
        public bool SelectPlayer()
        {
            // Once latched, the result stays true without checking any input.
            if (m_gpadPlayerIndexSelected) // Joueur déjà sélectionné
            {
                return true;
            }

            // Start counts only on the frame its state carries the PRESSED bit, so a Start held
            // since an earlier frame does not select; a fresh left click also selects. Either way
            // the player becomes PlayerIndex.One.
            if (((m_gpad.m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_START] & GAMEPAD_STATE.PRESSED) != 0) || IsMouseLeftButtonPressed())
            {
                m_gpadPlayerIndexSelected = true;
                m_gpadPlayerIndex = PlayerIndex.One;
            }

            return m_gpadPlayerIndexSelected;
        }

        public void UnselectPlayer()
        {
        }

        // Lance une vibration sur la manette
        public void StartVibrate(float _left, float _right)
        {
            // Timer -1 asks for vibration with no time limit.
            StartVibrate(_left, _right, -1);
        }

        public void StartVibrate(float _left, float _right, int _timer)
        {
                // Vibration that does not overload the next one
                if (!IsGlobalPadVibraEnabled()) { return; }
                // While keyboard and mouse are the last used device, the request is dropped rather
                // than kept for later.
                if (GetLastUsedPad() == -1) { return; }

                if (m_vibraRequested)
                {
                    // A second request before the first ends keeps the stronger value per motor:
                    // (0.3, 1.0) followed by (0.6, 0.2) gives (0.6, 1.0), which the clamp below
                    // turns into (0.6, 0.8).
                    m_vibraLeftData = MathHelper.Max(m_vibraLeftData, _left);
                    m_vibraRightData = MathHelper.Max(m_vibraRightData, _right);
                }
                else
                {
                    m_vibraLeftData = _left;
                    m_vibraRightData = _right;
                    m_vibraRequested = true;
                }

                // Caps both motors at 0.8 after merging, so no request reaches full strength; a
                // negative value becomes 0.
                m_vibraLeftData = MathHelper.Clamp(m_vibraLeftData, 0.0f, 0.8f);
                m_vibraRightData = MathHelper.Clamp(m_vibraRightData, 0.0f, 0.8f);

                // The timer always takes the latest request's value, so a short request shortens a
                // longer one. A timer of 0 lets Update send at most once before it stops.
                m_vibraTimer = _timer;
        }

        public void StopVibrate()
        {
            // Returns early when vibration is disabled; in that state Update already zeroes the
            // pads and the request fields every frame.
            if (!IsGlobalPadVibraEnabled())
                return;

            // Clears only the request; the motors are set to zero by the next Update.
            m_vibraLeftData = m_vibraRightData = 0;
            m_vibraTimer = 0;
            m_vibraRequested = false;

        }

        public bool IsVibrating()
        {
            // True for timed requests still counting down and also for unlimited ones (-1).
            return m_vibraTimer != 0;
        }

        public bool IsVibratingInfinite()
        {
            return m_vibraTimer == -1;
        }


        //===================================================================================================
        //
        //
        //===================================================================================================
        private static bool m_fullscreenKeyPressed = false;
        /// <summary>
        /// Only gates IsFullscreenKeysPressed; EnableFullscreenKey changes it.
        /// </summary>
        private static bool m_fullscreenKeyEnabled = true;

        public override void Update(GameTime gameTime)
        {
            // Set by any key, pad button, wheel step, stick direction or active action this frame,
            // and drives ANYBUTTONPRESSED and the inactivity clock. Mouse aiming does not set it.
            bool anyButtonPressed = false;
            // Mask of INPUT_FLG_* bits built across the frame and handed to UpdateInputSequence at
            // the end.
            int currentInput = 0;

            // Update Vibrations
            if (!IsGlobalPadVibraEnabled()  || GetLastUsedPad() == -1)
            {
                // With vibration disabled, or keyboard and mouse in use, all four pads are
                // silenced every frame and any pending request is dropped.
                for (int i = 0; i < m_allPlayerIndexes.Length; i++)
                {
                    GamePad.SetVibration(m_allPlayerIndexes[i], 0.0f, 0.0f);
                }
                m_vibraLeftData = m_vibraRightData = 0;
                m_vibraTimer = 0;
                m_vibraRequested = false;
            }
            else
            {
                // GetLastUsedPad is in 0..3 on this branch, so it indexes the player table
                // directly; the vibrating pad follows whichever pad was used last.
                m_gpad.m_gpadPlayerIndex = m_allPlayerIndexes[GetLastUsedPad()];
                for (int i = 0; i < m_allPlayerIndexes.Length; i++)
                {
                    // Every other pad is silenced, so at most one pad vibrates at a time. The cast
                    // works because index i holds PlayerIndex i.
                    if (i == (int)m_gpad.m_gpadPlayerIndex) { continue; }
                    GamePad.SetVibration(m_allPlayerIndexes[i], 0.0f, 0.0f);
                }
                if (m_vibraRequested)
                {
                    if (!m_vibraAllowedFrame)
                    {
                        // SetVibration returns false when the command fails, and the request is
                        // then dropped.
                        if (!GamePad.SetVibration(m_gpad.m_gpadPlayerIndex, m_vibraLeftData, m_vibraRightData))
                        {
                            m_vibraRequested = false;
                            m_vibraTimer = 0;
                        }
                    }
                    // Only positive timers count down, so -1 never reaches 0 here. For example,
                    // timer 2 becomes 1 and then 0, and the motors stop on the second Update.
                    if (m_vibraTimer > 0)
                    {
                        m_vibraTimer--;
                    }
                    if (m_vibraTimer == 0)
                    {
                        GamePad.SetVibration(m_gpad.m_gpadPlayerIndex, 0.0f, 0.0f);
                        m_vibraRequested = false;
                        m_vibraTimer = 0;
                    }
                    // Flipped whether or not a send happened, and kept across requests, so sends
                    // fall on alternate frames.
                    m_vibraAllowedFrame = !m_vibraAllowedFrame;
                }
                else
                {
                    // With no request, the active pad's motors are held at zero every frame.
                    GamePad.SetVibration(m_gpad.m_gpadPlayerIndex, 0.0f, 0.0f);
                    m_vibraTimer = 0;
                }
            }


            // FULLSCREEN KEY !
            if (IsKeyDown(Keys.LeftAlt) && IsKeyPressed(Keys.Enter))
            {
                // Alt+Enter uses up the whole frame. No button, stick, timer, inactivity or
                // combination update runs, so every virtual button keeps last frame's state.
                m_fullscreenKeyPressed = true;
                // Copying the current keyboard state into the previous one makes IsKeyPressed
                // false for every key for the rest of this frame, so the Enter of Alt+Enter is not
                // also read as Start or A elsewhere.
                m_keyboardPreviousState = m_keyboardState;
                return;
            }
            // Cleared on every frame that gets this far, so IsFullscreenKeysPressed is true only
            // on the frame Enter goes down while Alt is held.
            m_fullscreenKeyPressed = false;

            //=========================================================================================
            //
            //
            //=========================================================================================

            bool keyLeftFlag = false;
            // Each local flag marks a virtual button already claimed this frame. Later sources
            // skip claimed buttons, and EndCheckGPadButton releases the ones left unclaimed. The
            // keyboard runs first, so it wins over the pads.
            bool keyRightFlag = false;
            bool keyUpFlag = false;
            bool keyDownFlag = false;

            bool keyStartFlag = false;

            bool keyAFlag = false;
            bool keyBFlag = false;
            bool keyXFlag = false;

            bool keyBumperLeftFlag = false;
            bool keyBumperRightFlag = false;

            bool keyPauseFlag = false;

            // Flags per stick direction. stickLeftFlag and stickRightFlag mean some pad already
            // supplied that stick, which keeps later pads from overriding it.
            bool stickLeftXNegativeFlag = false;
            bool stickLeftXPositiveFlag = false;
            bool stickLeftYPositiveFlag = false;
            bool stickLeftYNegativeFlag = false;
            bool stickLeftFlag = false;

            bool stickRightXNegativeFlag = false;
            bool stickRightXPositiveFlag = false;
            bool stickRightYPositiveFlag = false;
            bool stickRightYNegativeFlag = false;
            bool stickRightFlag = false;

            bool keyCustomControlAFlag = false;
            bool keyCustomControlBFlag = false;
            bool keyCustomControlXFlag = false;
            bool keyCustomControlYFlag = false;
            bool keyCustomControl5Flag = false;
            bool keyCustomControl6Flag = false;
            bool keyCustomControl7Flag = false;
            bool keyCustomControl8Flag = false;
            bool keyCustomControl9Flag = false;
            bool keyCustomControl10Flag = false;
            bool keyCustomControl11Flag = false;
            bool keyCustomControl12Flag = false;
            bool keyCustomControl13Flag = false;
            bool keyCustomControl14Flag = false;

            bool keyMouseLeftButtonFlag = false;
            bool keyMouseRightButtonFlag = false;
            bool keyMouseMiddleButtonFlag = false;
            bool keyMouseXButton1Flag = false;


            //=========================================================================================
            //
            // GESTION DU CLAVIER EN PRIORITE SUR LES AUTRES
            //
            //=========================================================================================

            CheckKeyDown((int)GAMEPAD_BUTTONS_ENUM.DPAD_LEFT, Keys.Left, ref keyLeftFlag, ref anyButtonPressed);
            CheckKeyDown((int)GAMEPAD_BUTTONS_ENUM.DPAD_RIGHT, Keys.Right, ref keyRightFlag, ref anyButtonPressed);
            CheckKeyDown((int)GAMEPAD_BUTTONS_ENUM.DPAD_UP, Keys.Up, ref keyUpFlag, ref anyButtonPressed);
            CheckKeyDown((int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN, Keys.Down, ref keyDownFlag, ref anyButtonPressed);

            // Enter feeds both Start and A, but only on its down edge. Holding Enter gives one
            // frame of PRESSED|DOWN, then UP unless a pad holds the button.
            CheckKeyPressed((int)GAMEPAD_BUTTONS_ENUM.XBOX360_START, Keys.Enter, ref keyStartFlag, ref anyButtonPressed);
            CheckKeyPressed((int)GAMEPAD_BUTTONS_ENUM.XBOX360_A, Keys.Enter, ref keyAFlag, ref anyButtonPressed);
            // Escape is read as held for both B and Pause, so one key drives two virtual buttons
            // at once.
            CheckKeyDown((int)GAMEPAD_BUTTONS_ENUM.XBOX360_B, Keys.Escape, ref keyBFlag, ref anyButtonPressed);

            CheckKeyDown((int)GAMEPAD_BUTTONS_ENUM.XBOX360_LSHOULDER, Keys.PageUp, ref keyBumperLeftFlag, ref anyButtonPressed);
            CheckKeyDown((int)GAMEPAD_BUTTONS_ENUM.XBOX360_RSHOULDER, Keys.PageDown, ref keyBumperRightFlag, ref anyButtonPressed);

            CheckKeyDown((int)GAMEPAD_BUTTONS_ENUM.XBOX360_PAUSE, Keys.Escape, ref keyPauseFlag, ref anyButtonPressed);

            //=========================================================================================
            //
            // GESTION DE LA MANETTE
            //
            //=========================================================================================

            // XBOX 360
            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_LEFT, Buttons.LeftThumbstickLeft, ref keyLeftFlag, ref anyButtonPressed);
            // The stick-as-button and the D-pad share one flag per direction. The first one found
            // held on any pad claims the direction, so pressing both together still advances the
            // timer only once.
            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_LEFT, Buttons.DPadLeft, ref keyLeftFlag, ref anyButtonPressed);

            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_RIGHT, Buttons.LeftThumbstickRight, ref keyRightFlag, ref anyButtonPressed);
            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_RIGHT, Buttons.DPadRight, ref keyRightFlag, ref anyButtonPressed);

            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_UP, Buttons.LeftThumbstickUp, ref keyUpFlag, ref anyButtonPressed);
            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_UP, Buttons.DPadUp, ref keyUpFlag, ref anyButtonPressed);

            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN, Buttons.LeftThumbstickDown, ref keyDownFlag, ref anyButtonPressed);
            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN, Buttons.DPadDown, ref keyDownFlag, ref anyButtonPressed);

            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_START, Buttons.Start, ref keyStartFlag, ref anyButtonPressed);

            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_A, Buttons.A, ref keyAFlag, ref anyButtonPressed);
            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_B, Buttons.B, ref keyBFlag, ref anyButtonPressed);

            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_LSHOULDER, Buttons.LeftShoulder, ref keyBumperLeftFlag, ref anyButtonPressed);
            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_RSHOULDER, Buttons.RightShoulder, ref keyBumperRightFlag, ref anyButtonPressed);

            // Start also drives Pause, matching Escape on the keyboard.
            CheckGpadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_PAUSE, Buttons.Start, ref keyPauseFlag, ref anyButtonPressed);

            //=========================================================================================
            //
            // GESTION DE LA MOLETTE (COMME LES GACHETTES HAUTES)
            //
            //=========================================================================================

            int mouseWheelDiff = GetMouseWheelDiff();
            // Wheel up acts as the left shoulder and wheel down as the right one, unless
            // PageUp/PageDown or a shoulder button already claimed it. The difference is non-zero
            // only on frames when the wheel moved, so a single notch gives one PRESSED frame.
            if (!keyBumperLeftFlag && mouseWheelDiff > 0)
            {
                if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_LSHOULDER] == GAMEPAD_STATE.UP)
                {
                    m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_LSHOULDER] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                }
                else
                {
                    m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_LSHOULDER] = GAMEPAD_STATE.DOWN;
                }
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_LSHOULDER]++;

                anyButtonPressed = true;
                keyBumperLeftFlag = true;
                // Wheel use marks keyboard and mouse as the last used device.
                SetLastUsedPad(-1);
            }

            if (!keyBumperRightFlag && mouseWheelDiff < 0)
            {
                if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_RSHOULDER] == GAMEPAD_STATE.UP)
                {
                    m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_RSHOULDER] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                }
                else
                {
                    m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_RSHOULDER] = GAMEPAD_STATE.DOWN;
                }
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_RSHOULDER]++;

                anyButtonPressed = true;
                keyBumperRightFlag = true;
                SetLastUsedPad(-1);
            }

            // Pour chaque gpad on tente de le mettre dans un des états possible:
            // 	UP = relaché
            // 	Down = enfoncé
            // 	Pressed = pressé
            // 	Negative X = -1 à -0.5
            // 	Negative Y = -1 à -0.5
            // 	Positive X = 1 à 0.5
            // 	Positive Y = 1 à 0.5

            foreach (PlayerIndex player in m_allPlayerIndexes)
            {
                // Once both sticks are supplied, the remaining pads are not read.
                if (stickLeftFlag && stickRightFlag)
                {
                    break;
                }

                // Pads are scanned in index order, so the lowest-index pad with a stick past the
                // limit supplies that stick. Stick movement does not change the last used pad.
                GamePadState gamePadState = m_gamepadState[(int)player];

                //
                // Get the gamepad values for the left analog stick (X and Y)
                //
                if (!stickLeftFlag)
                {
                    // Length of the whole (X, Y) vector, used below to decide whether the AS_ARROW
                    // pair takes the raw stick values.
                    float vectorLengthLeftAnalog = gamePadState.ThumbSticks.Left.Length();
                                        
                    // Strict comparison: with the default limit, X at -0.5 does not count and X at
                    // -0.51 does. Opposite directions on one axis cannot both pass, but one X and
                    // one Y direction can, which gives diagonals.
                    if (!stickLeftXNegativeFlag
                        && gamePadState.ThumbSticks.Left.X < -m_gpadButtonsAnalogLimit)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE] = GAMEPAD_STATE.DOWN;
                        }
                        // The flag stops later pads, so the held counter moves once per frame.
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE]++;
                        // Only the left stick adds move bits here; the right stick's aim bits come
                        // later from its eight-way sector.
                        currentInput |= INPUT_FLG_LEFT;
                        // Seulement si l'extremum n'est pas atteint
                        if (gamePadState.ThumbSticks.Left.X < -m_gpadButtonsAnalogLimit)
                        {
                            // Stores the tilt as a positive strength, e.g. X = -0.8 stores 0.8.
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE] = -gamePadState.ThumbSticks.Left.X;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE] = 1.0f;
                        }
                        anyButtonPressed = true;
                        stickLeftXNegativeFlag = true;
                        // Marks the left stick as supplied, so later pads leave it alone even if
                        // they are tilted further.
                        stickLeftFlag = true;
                    }

                    if (!stickLeftXPositiveFlag
                        && gamePadState.ThumbSticks.Left.X > m_gpadButtonsAnalogLimit)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE] = GAMEPAD_STATE.DOWN;
                        }
                        currentInput |= INPUT_FLG_RIGHT;
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE]++;
                        // Seulement si l'extremum n'est pas atteint
                        if (gamePadState.ThumbSticks.Left.X > m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE] = gamePadState.ThumbSticks.Left.X;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE] = 1.0f;
                        }
                        anyButtonPressed = true;
                        stickLeftXPositiveFlag = true;
                        stickLeftFlag = true;
                    }

                    if (!stickLeftYPositiveFlag
                        && gamePadState.ThumbSticks.Left.Y > m_gpadButtonsAnalogLimit)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE]++;
                        currentInput |= INPUT_FLG_UP;
                        // Seulement si l'extremum n'est pas atteint
                        if (gamePadState.ThumbSticks.Left.Y > m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE] = gamePadState.ThumbSticks.Left.Y;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE] = 1.0f;
                        }
                        anyButtonPressed = true;
                        stickLeftYPositiveFlag = true;
                        stickLeftFlag = true;
                    }

                    if (!stickLeftYNegativeFlag
                        && gamePadState.ThumbSticks.Left.Y < -m_gpadButtonsAnalogLimit)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE]++;
                        currentInput |= INPUT_FLG_DOWN;
                        // Seulement si l'extremum n'est pas atteint
                        if (gamePadState.ThumbSticks.Left.Y < -m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE] = -gamePadState.ThumbSticks.Left.Y;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE] = 1.0f;
                        }
                        anyButtonPressed = true;
                        stickLeftYNegativeFlag = true;
                        stickLeftFlag = true;
                    }

                    // AS_ARROW and AS_ARROW_1 take the signed X and Y of the stick that passed;
                    // the angle and eight-way direction are computed from them after the loop. For
                    // example, (0.6, 0.7) has a length of about 0.92, past 0.5, so both values are
                    // stored as they are.
                    if (stickLeftFlag)
                    {
                        if (vectorLengthLeftAnalog > m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW] = gamePadState.ThumbSticks.Left.X;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW] = 0.0f;
                        }

                        if (vectorLengthLeftAnalog > m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW_1] = gamePadState.ThumbSticks.Left.Y;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW_1] = 0.0f;
                        }
                    }
                }

                //RIGHT BUTTONS


                //
                // Get the gamepad values for the right analog stick (X and Y) 
                //
                if (!stickRightFlag)
                {
                    // Same scheme as the left stick, except that no INPUT_FLG bits are added here.
                    float vectorLengthRightAnalog = gamePadState.ThumbSticks.Right.Length();

                    if (!stickRightXNegativeFlag
                        && gamePadState.ThumbSticks.Right.X < -m_gpadButtonsAnalogLimit)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE]++;
                        if (gamePadState.ThumbSticks.Right.X < -m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE] = -gamePadState.ThumbSticks.Right.X;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE] = 1.0f;
                        }
                        anyButtonPressed = true;
                        stickRightXNegativeFlag = true;
                        stickRightFlag = true;
                    }

                    if (!stickRightXPositiveFlag
                        && gamePadState.ThumbSticks.Right.X > m_gpadButtonsAnalogLimit)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE]++;
                        if (gamePadState.ThumbSticks.Right.X > m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE] = gamePadState.ThumbSticks.Right.X;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE] = 1.0f;
                        }
                        anyButtonPressed = true;
                        stickRightXPositiveFlag = true;
                        stickRightFlag = true;
                    }

                    if (!stickRightYPositiveFlag
                        && gamePadState.ThumbSticks.Right.Y > m_gpadButtonsAnalogLimit)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE]++;
                        if (gamePadState.ThumbSticks.Right.Y > m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE] = gamePadState.ThumbSticks.Right.Y;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE] = 1.0f;
                        }
                        anyButtonPressed = true;
                        stickRightYPositiveFlag = true;
                        stickRightFlag = true;
                    }

                    if (!stickRightYNegativeFlag
                        && gamePadState.ThumbSticks.Right.Y < -m_gpadButtonsAnalogLimit)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE]++;
                        if (gamePadState.ThumbSticks.Right.Y < -m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE] = -gamePadState.ThumbSticks.Right.Y;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE] = 1.0f;
                        }
                        anyButtonPressed = true;
                        stickRightYNegativeFlag = true;
                        stickRightFlag = true;
                    }

                    if (stickRightFlag)
                    {
                        if (vectorLengthRightAnalog > m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW] = gamePadState.ThumbSticks.Right.X;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW] = 0.0f;
                        }

                        if (vectorLengthRightAnalog > m_gpadButtonsAnalogLimit)
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW_1] = gamePadState.ThumbSticks.Right.Y;
                        }
                        else
                        {
                            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW_1] = 0.0f;
                        }
                    }
                }
            }


            //=========================================================================================
            //
            // GESTION DES INPUTS PERSONNALISÉS
            //
            //=========================================================================================

            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_A, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_A, INPUT_FLG_A, ref keyCustomControlAFlag, ref anyButtonPressed, ref currentInput);
            // Remappable actions run after the physical devices. Each one claims its virtual
            // button only if nothing has claimed it yet, sets strength 1.0 and adds its bit to
            // currentInput.
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_B, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_B, INPUT_FLG_B, ref keyCustomControlBFlag, ref anyButtonPressed, ref currentInput);

            // The move and aim actions share flags with the sticks. A bound key can drive a stick
            // direction the stick left free, but it does not set stickLeftFlag or stickRightFlag,
            // so the AS_ARROW values then come from the fallback further down.
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_LEFT, INPUT_FLG_LEFT, ref stickLeftXNegativeFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_RIGHT, INPUT_FLG_RIGHT, ref stickLeftXPositiveFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_UP, INPUT_FLG_UP, ref stickLeftYPositiveFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_DOWN, INPUT_FLG_DOWN, ref stickLeftYNegativeFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_AIM_LEFT, INPUT_FLG_AIM_LEFT, ref stickRightXNegativeFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_AIM_RIGHT, INPUT_FLG_AIM_RIGHT, ref stickRightXPositiveFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_AIM_UP, INPUT_FLG_AIM_UP, ref stickRightYPositiveFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_AIM_DOWN, INPUT_FLG_AIM_DOWN, ref stickRightYNegativeFlag, ref anyButtonPressed, ref currentInput);
            // Mouse buttons reach the virtual table only through these actions; their flags are
            // not set anywhere else.
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.PC_MOUSE_LEFT_BUTTON, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_MOUSE_LEFT, INPUT_FLG_MOUSE_LEFT, ref keyMouseLeftButtonFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.PC_MOUSE_RIGHT_BUTTON, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_MOUSE_RIGHT, INPUT_FLG_MOUSE_RIGHT, ref keyMouseRightButtonFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.PC_MOUSE_MIDDLE_BUTTON, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_MOUSE_MIDDLE, INPUT_FLG_MOUSE_MIDDLE, ref keyMouseMiddleButtonFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.PC_MOUSE_XBUTTON1, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_MOUSE_XBUTTON1, INPUT_FLG_MOUSE_XBUTTON1, ref keyMouseXButton1Flag, ref anyButtonPressed, ref currentInput);
            
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_8, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_8, INPUT_FLG_8, ref keyCustomControl8Flag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_7, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_7, INPUT_FLG_7, ref keyCustomControl7Flag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_5, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_5, INPUT_FLG_5, ref keyCustomControl5Flag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_Y, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_Y, INPUT_FLG_Y, ref keyCustomControlYFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_6, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_6, INPUT_FLG_6, ref keyCustomControl6Flag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_X, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_X, INPUT_FLG_X, ref keyCustomControlXFlag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_9, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_9, INPUT_FLG_9, ref keyCustomControl9Flag, ref anyButtonPressed, ref currentInput);

            // INPUT_FLG_NONE keeps these actions out of the combination mask while still setting
            // state, timer and anyButtonPressed.
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_10, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_10, INPUT_FLG_NONE, ref keyCustomControl10Flag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_11, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_11, INPUT_FLG_NONE, ref keyCustomControl11Flag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_12, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_12, INPUT_FLG_NONE, ref keyCustomControl12Flag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_13, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_13, INPUT_FLG_NONE, ref keyCustomControl13Flag, ref anyButtonPressed, ref currentInput);
            CheckCustomControl((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_14, (int)CLASS_ACTION_CONTROLLER.DEFAULT_BUTTONS_ACTION.BUTTON_14, INPUT_FLG_NONE, ref keyCustomControl14Flag, ref anyButtonPressed, ref currentInput);
            
         
            // Mouse aim stands in for the right stick only while keyboard and mouse are the last
            // used device. The aim vector runs from the centre of the logical play area to the
            // logical cursor.
            if (CLASS_GAMEPAD.m_aimWithMouse && GetLastUsedPad() == -1)
            {
                Vector2 screenPos = new Vector2(PC_GFX_PARAMS.m_physGameWidth/2, PC_GFX_PARAMS.m_physGameHeight/2);
                Vector2 mousePos = new Vector2(GetLogicalMouseX(), GetLogicalMouseY());
                Vector2 moveVector = mousePos - screenPos;
                // A cursor exactly on the centre leaves the right stick untouched this frame, and
                // a zero vector is never normalised.
                if(moveVector.LengthSquared() != 0)
                {
                    moveVector.Normalize();

                    // Claims the right stick so the fallback below does not overwrite the AS_ARROW
                    // pair. None of these presses sets anyButtonPressed, so mouse aiming alone
                    // does not reset the inactivity clock.
                    stickRightFlag = true;
                    // Any horizontal offset, however small, presses a direction at full strength
                    // 1.0; unlike the pad sticks, there is no threshold here.
                    if(moveVector.X < 0)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE]++;
                        m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE] = 1.0f;
                        stickRightXNegativeFlag = true;
                    }
                    else if(moveVector.X > 0)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE]++;
                        m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE] = 1.0f;
                        stickRightXPositiveFlag = true;
                    }
                    // Screen Y grows downward, so a cursor above the centre (Y < 0) presses the
                    // positive-Y (up) direction.
                    if(moveVector.Y < 0)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE]++;
                        m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE] = 1.0f;
                        stickRightYPositiveFlag = true;
                    }
                    else if(moveVector.Y > 0)
                    {
                        if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE]++;
                        m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE] = 1.0f;
                        stickRightYNegativeFlag = true;
                    }
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW] = moveVector.X;
                    // Y is negated to match the stick convention of up positive. For example, a
                    // cursor 100 units right of and 100 above the centre gives (0.707, 0.707): 45
                    // degrees, UP_RIGHT.
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW_1] = -moveVector.Y;
                }
            }

            // When no pad stick passed the limit, the AS_ARROW pair is rebuilt from the direction
            // flags the actions set. For example, a LEFT binding held alone gives (-1, 0): angle
            // 180, LEFT. Nothing held gives (0, 0), which means NONE.
            if (!stickLeftFlag)
            {
                if (stickLeftXNegativeFlag)
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW] = -1.0f;
                }
                else if (stickLeftXPositiveFlag)
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW] = 1.0f;
                }
                else
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW] = 0.0f;
                }

                if (stickLeftYPositiveFlag)
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW_1] = 1.0f;
                }
                else if (stickLeftYNegativeFlag)
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW_1] = -1.0f;
                }
                else
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW_1] = 0.0f;
                }
            }

            // The same fallback for the right stick, skipped when a pad stick or mouse aim
            // supplied it.
            if (!stickRightFlag)
            {
                if (stickRightXNegativeFlag)
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW] = -1.0f;
                }
                else if (stickRightXPositiveFlag)
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW] = 1.0f;
                }
                else
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW] = 0.0f;
                }

                if (stickRightYPositiveFlag)
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW_1] = 1.0f;
                }
                else if (stickRightYNegativeFlag)
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW_1] = -1.0f;
                }
                else
                {
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW_1] = 0.0f;
                }
            }

            //=========================================================================================



            m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = MathHelper.ToDegrees((float)Math.Atan2(
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW_1],
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW]));

            // Atan2 returns -180..180 degrees; adding 360 to negative angles maps them into [0,
            // 360), so -90 becomes 270, which is DOWN.
            if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] < 0.0f)
            {
                m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] += 360.0f;
            }

            // The zero vector is tested first because Atan2(0, 0) is 0, which would otherwise read
            // as RIGHT.
            if (m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW] == 0.0f &&
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_AS_ARROW_1] == 0.0f)
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.NONE;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] < 22.5f) // R
            {
                // Eight 45-degree sectors centred on the axes and diagonals. For example, (-0.9,
                // -0.2) gives about 192.5 degrees, which is below 202.5, so LEFT.
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.RIGHT;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] < 67.5f) // R-U
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.UP_RIGHT;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] < 112.5f) // U
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.UP;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] < 157.5f) // U-L
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.UP_LEFT;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] < 202.5f) // L
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.LEFT;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] < 247.5f) // L-D
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.DOWN_LEFT;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] < 292.5f) // D
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.DOWN;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] < 337.5f) // D-R
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.DOWN_RIGHT;
            }
            else	// 337.5f <= 360.0f // R
            {
                // Angles from 337.5 up to 360 wrap back to RIGHT, closing the sector that starts
                // below 22.5.
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK] = GAMEPAD_STICK_DIRECTION.RIGHT;
            }

            // The right stick uses the same sectors, and each sector also adds its aim bits to
            // currentInput. A diagonal sets two bits: UP_RIGHT adds AIM_RIGHT and AIM_UP.
            m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = MathHelper.ToDegrees((float)Math.Atan2(
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW_1],
                    m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW]));

            if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] < 0.0f)
            {
                m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] += 360.0f;
            }

            if (m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW] == 0.0f &&
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_AS_ARROW_1] == 0.0f)
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.NONE;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] < 22.5f) // R
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.RIGHT;
                // Besides the bits the aim actions add directly, aim bits come from this sector.
                // They therefore follow whichever source filled the AS_ARROW pair: pad stick,
                // mouse aim or the action fallback.
                currentInput |= INPUT_FLG_AIM_RIGHT;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] < 67.5f) // R-U
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.UP_RIGHT;
                currentInput |= INPUT_FLG_AIM_RIGHT;
                currentInput |= INPUT_FLG_AIM_UP;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] < 112.5f) // U
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.UP;
                currentInput |= INPUT_FLG_AIM_UP;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] < 157.5f) // U-L
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.UP_LEFT;
                currentInput |= INPUT_FLG_AIM_LEFT;
                currentInput |= INPUT_FLG_AIM_UP;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] < 202.5f) // L
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.LEFT;
                currentInput |= INPUT_FLG_AIM_LEFT;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] < 247.5f) // L-D
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.DOWN_LEFT;
                currentInput |= INPUT_FLG_AIM_LEFT;
                currentInput |= INPUT_FLG_AIM_DOWN;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] < 292.5f) // D
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.DOWN;
                currentInput |= INPUT_FLG_AIM_DOWN;
            }
            else if (m_gpadStickAngle[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] < 337.5f) // D-R
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.DOWN_RIGHT;
                currentInput |= INPUT_FLG_AIM_RIGHT;
                currentInput |= INPUT_FLG_AIM_DOWN;
            }
            else	// 337.5f <= 360.0f // R
            {
                m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.RIGHT_STICK] = GAMEPAD_STICK_DIRECTION.RIGHT;
                currentInput |= INPUT_FLG_AIM_RIGHT;
            }


            //=========================================================================================
            //
            // TIMERS
            //
            //=========================================================================================

            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_LEFT, keyLeftFlag);
            // Runs only after every source has had its turn. Any virtual button whose flag stayed
            // false goes back to UP, with timer -1 and strength 0.
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_RIGHT, keyRightFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_UP, keyUpFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN, keyDownFlag);

            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_START, keyStartFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_A, keyAFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_B, keyBFlag);

            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_LSHOULDER, keyBumperLeftFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_RSHOULDER, keyBumperRightFlag);

            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.XBOX360_PAUSE, keyPauseFlag);

            //=========================================================================================
            //
            // CONTROLES DES BOUTONS
            //
            //=========================================================================================

            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_A, keyCustomControlAFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_B, keyCustomControlBFlag);

            // Stick directions claimed by a pad, an action or mouse aim survive this step; all
            // other directions are released here.
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE, stickLeftXNegativeFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE, stickLeftXPositiveFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE, stickLeftYPositiveFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE, stickLeftYNegativeFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_NEGATIVE, stickRightXNegativeFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_X_POSITIVE, stickRightXPositiveFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_POSITIVE, stickRightYPositiveFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.JOY_RIGHT_STICK_Y_NEGATIVE, stickRightYNegativeFlag);

            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.PC_MOUSE_LEFT_BUTTON, keyMouseLeftButtonFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.PC_MOUSE_RIGHT_BUTTON, keyMouseRightButtonFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.PC_MOUSE_MIDDLE_BUTTON, keyMouseMiddleButtonFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.PC_MOUSE_XBUTTON1, keyMouseXButton1Flag);

            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_8, keyCustomControl8Flag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_7, keyCustomControl7Flag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_5, keyCustomControl5Flag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_6, keyCustomControl6Flag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_Y, keyCustomControlYFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_X, keyCustomControlXFlag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_9, keyCustomControl9Flag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_10, keyCustomControl10Flag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_11, keyCustomControl11Flag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_12, keyCustomControl12Flag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_13, keyCustomControl13Flag);
            EndCheckGPadButton((int)GAMEPAD_BUTTONS_ENUM.CUSTOM_14, keyCustomControl14Flag);

            //=========================================================================================
            //
            // INPUT
            //
            //=========================================================================================

            // Duplicate Left stick values
            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.DIR_UP] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE];
            // The DIR_* entries copy the left-stick entries after the release step, so they read
            // the same state, timer and strength, including PRESSED on the first frame.
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DIR_UP] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.DIR_UP] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.DIR_DOWN] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DIR_DOWN] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.DIR_DOWN] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.DIR_LEFT] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DIR_LEFT] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.DIR_LEFT] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.DIR_RIGHT] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DIR_RIGHT] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.DIR_RIGHT] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE];

            // Duplicate custom controls values
            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ACTION_A] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_A];
            // The ACTION_* entries mirror the remappable CUSTOM_* entries in the same way.
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ACTION_A] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_A];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.ACTION_A] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_A];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ACTION_B] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_B];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ACTION_B] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_B];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.ACTION_B] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_B];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ACTION_X] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_X];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ACTION_X] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_X];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.ACTION_X] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_X];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ACTION_Y] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_Y];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ACTION_Y] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_Y];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.ACTION_Y] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_Y];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ACTION_5] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_5];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ACTION_5] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_5];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.ACTION_5] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_5];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ACTION_6] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_6];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ACTION_6] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_6];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.ACTION_6] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_6];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ACTION_7] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_7];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ACTION_7] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_7];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.ACTION_7] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_7];

            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ACTION_8] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_8];
            m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ACTION_8] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_8];
            m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.ACTION_8] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_8];

            // Les boutons non pressés reprennent les valeurs des contrôles personnalisés
            if (!keyLeftFlag)
            {
                // When no arrow key and no pad D-pad or thumbstick button claimed DPAD_LEFT, it
                // takes the left-stick entry, which may have been set by a bound action.
                // EndCheckGPadButton already reset it, so this copy is its final value for the
                // frame.
                m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.DPAD_LEFT] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE];
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DPAD_LEFT] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE];
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.DPAD_LEFT] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_NEGATIVE];
            }

            if (!keyRightFlag)
            {
                m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.DPAD_RIGHT] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE];
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DPAD_RIGHT] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE];
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.DPAD_RIGHT] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_X_POSITIVE];
            }

            if (!keyUpFlag)
            {
                m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.DPAD_UP] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE];
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DPAD_UP] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE];
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.DPAD_UP] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_POSITIVE];
            }

            if (!keyDownFlag)
            {
                m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE];
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE];
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE];
            }

            if (!keyAFlag)
            {
                // A and B fall back to the remappable CUSTOM_A and CUSTOM_B entries in the same
                // way, and X to CUSTOM_X.
                m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_A] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_A];
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_A] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_A];
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_A] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_A];
            }

            if (!keyBFlag)
            {
                m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_B] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_B];
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_B] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_B];
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_B] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_B];
            }

            if (!keyXFlag)
            {
                m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_X] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_X];
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_X] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_X];
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.XBOX360_X] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_X];
            }

            if (GetLastUsedPad() != -1)
            {
                // With a pad last used, CUSTOM_10 mirrors CUSTOM_8 and replaces whatever its own
                // action produced; with keyboard and mouse it keeps its own binding.
                m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_10] = m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_8];
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_10] = m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_8];
                m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_10] = m_gpadButtonsAnalogValue[(int)GAMEPAD_BUTTONS_ENUM.CUSTOM_8];
            }

            //=========================================================================================
            //
            // N'IMPORTE QUEL BOUTON
            //
            //=========================================================================================

            if (anyButtonPressed)
            {
                // ANYBUTTONPRESSED follows the same pattern as real buttons: PRESSED|DOWN on the
                // first frame, DOWN after that.
                if (m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ANYBUTTONPRESSED] == GAMEPAD_STATE.UP)
                {
                    m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ANYBUTTONPRESSED] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                }
                else
                {
                    m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ANYBUTTONPRESSED] = GAMEPAD_STATE.DOWN;
                }
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ANYBUTTONPRESSED]++;
                m_gpadInactivityTime = TimeSpan.Zero;
            }
            else
            {
                m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.ANYBUTTONPRESSED] = GAMEPAD_STATE.UP;
                m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.ANYBUTTONPRESSED] = -1;
                // Elapsed time adds up across idle Updates; frames that return early on Alt+Enter
                // add nothing.
                m_gpadInactivityTime += gameTime.ElapsedGameTime;
            }
            
            // Must stay before UpdateInputSequence. Swapping the two would clear a match in the
            // same frame it is found.
            ResetTricksStates();
            UpdateInputSequence(currentInput);

            base.Update(gameTime);
        }
        private void ResetTricksStates()
        {
            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION1] = GAMEPAD_STATE.UP;
            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION2] = GAMEPAD_STATE.UP;
            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION3] = GAMEPAD_STATE.UP;
            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION4] = GAMEPAD_STATE.UP;
            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION5] = GAMEPAD_STATE.UP;
        }


        //=========================================================================================
        //
        // INPUT SEQUENCE CONTROLLER
        //
        //=========================================================================================

        private void UpdateInputSequence(int _currentInput)
        {
            // A non-zero mask is a candidate step; zero means nothing relevant is held and only
            // advances the clear counter.
            if(_currentInput != 0)
            {
                // With steps already stored, a mask equal to the last stored step is treated as
                // the same step still held, not a new one; only a change is appended.
                if(m_gpadIdxStartArray != m_gpadIdxEndArray)
                {
                    // On verifie que l'input d'avant avait le même flag que l'actuel
                    int previousInputIdx = m_gpadIdxEndArray - 1;
                    // Wraps the previous-slot index, so an end index of 0 refers to slot 15.
                    if(previousInputIdx < 0)
                    {
                        previousInputIdx = NB_INPUT_STORED-1;
                    }

                    if(m_gpadInputArray[previousInputIdx] != _currentInput)
                    {
                        // Appends first, then checks. If no combination starts with the whole
                        // buffer, the buffer is emptied and the new step is lost with it. For
                        // example, with AIM_LEFT stored, an input of Y alone matches no row that
                        // starts AIM_LEFT then Y, so both are dropped.
                        m_gpadInputArray[m_gpadIdxEndArray] = _currentInput;
                        m_gpadIdxEndArray = (m_gpadIdxEndArray+1)%NB_INPUT_STORED;
                        if(!IsSequenceLegal())
                        {
                            //si la séquence est pas légale, on vide la séquence
                            m_gpadIdxEndArray = m_gpadIdxStartArray;
                        }
                    }
                    else
                    {
                        //Si l'input est la même... on incremente le timer d'attente avant de l'effacer
                        m_gpadTimerBeforeClearInput++;
                        // Holding the same mask until the counter reaches 60 empties the buffer,
                        // so a step must change before the counter runs out.
                        if(m_gpadTimerBeforeClearInput >= TIMER_BEFORE_CLEAR_INPUT)
                        {
                            m_gpadIdxEndArray = m_gpadIdxStartArray;
                            m_gpadTimerBeforeClearInput = 0;
                        }
                    }
                }
                else //Sinon on ajoute
                {
                    // The first step is stored without a legality check; it is tested only when a
                    // second, different step arrives.
                    m_gpadInputArray[m_gpadIdxEndArray] = _currentInput;
                    m_gpadIdxEndArray = (m_gpadIdxEndArray+1)%NB_INPUT_STORED;
                }
            }
            else
            {
                // Aucun input -> on vide la séquence d'input si temps dépassé
                m_gpadTimerBeforeClearInput++;
                // Idle frames use the same counter as held frames. For example, 40 idle frames
                // after one step plus 20 held frames after the next step still reach 60 and clear
                // the buffer.
                if(m_gpadTimerBeforeClearInput >= TIMER_BEFORE_CLEAR_INPUT)
                {
                    m_gpadIdxEndArray = m_gpadIdxStartArray;
                    m_gpadTimerBeforeClearInput = 0;
                }
            }
        }

        private bool IsSequenceLegal()
        {
            // Set when at least one row has the whole buffer as its beginning. A full match
            // returns true at once and skips the remaining rows.
            bool found = false;

            // Rows are tried in table order, so if two rows complete on the same step, the lower
            // index wins.
            for(int i=0;i<m_gpadCombinations.Length;++i)
            {
                for(int cmbExplored = 0; cmbExplored < m_gpadCombinations[i].Length; ++cmbExplored)
                {
                    // Step k of a row is compared with the k-th stored entry counted from the
                    // start index, wrapping at NB_INPUT_STORED.
                    int sequenceIdx = (m_gpadIdxStartArray + cmbExplored)%NB_INPUT_STORED;
                    // A stored entry matches when it holds every bit of the pattern; extra bits
                    // are allowed. For example, a stored FLG_7|AIM_DOWN|LEFT matches the pattern
                    // FLG_7|AIM_DOWN.
                    if(((m_gpadInputArray[sequenceIdx] & GetVirtualPadCombination(i, cmbExplored)) != GetVirtualPadCombination(i, cmbExplored)))
                    {//Pas le bon input on passe en revue les combinaisons
                        // A mismatch ends this row, and its combination state stays UP.
                        m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION1 + i] = GAMEPAD_STATE.UP;
                        break;
                    }
                    else if(cmbExplored == m_gpadCombinations[i].Length-1)
                    {//Parfait on arrive à la fin de l'index, tout est bon
                        // A completed row lights INPUTSEQUENCECONTROLLER_COMBINATION1 + i, so
                        // those enum entries must be consecutive and at least NB_GPAD_COMBINATION
                        // in number. ResetTricksStates puts them back to UP before this runs on
                        // every Update. A combination therefore reads DOWN, never PRESSED, and
                        // only on the frame its last step is stored. The buffer is then emptied,
                        // so the next step starts a new sequence.
                        if(m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION1 + i] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION1 + i] = GAMEPAD_STATE.DOWN;
                        }
                        m_gpadIdxEndArray = m_gpadIdxStartArray;

                        return true;
                    }
                    else if(sequenceIdx == m_gpadIdxEndArray-1)
                    {//La séquence saisie est le début de la combinaison
                        // Leaving this row UP and setting found keeps the buffer. Later rows are
                        // still tried, and one of them may still complete and return.
                        m_gpadButtons[(int)GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION1 + i] = GAMEPAD_STATE.UP;
                        found = true;
                        break;
                    }
                    
                }
            }
            // False means no row starts with the buffer, and UpdateInputSequence then empties it.
            return found;
        }

        public static void InitializeInputGraphics()
        {
        }
        
        public static bool IsGlobalPadVibraEnabled()
        {
            // Read by StartVibrate, StopVibrate and, on every frame, by Update.
            return m_globalPadVibra;
        }

        public static void EnableGlobalPadVibra(bool enabled)
        {
            // Disabling also makes the next Update zero every pad and drop any pending request.
            // The call below goes through m_gpad, so Ark_GpadInit must have run.
            m_globalPadVibra = enabled;
            if (!enabled)
            {
                m_gpad.StopAllVibrations();
            }
        }

        public static void EnableFullscreenKey(bool enabled)
        {
            // With the shortcut disabled, Update still gives up its frame to Alt+Enter; only
            // IsFullscreenKeysPressed reports false.
            m_fullscreenKeyEnabled = enabled;
        }

        public void StopAllVibrations()
        {
        }

        //===================================================================================================
        // SECTION PC 
        //===================================================================================================

        public static bool m_aimWithMouse = false;
        private static bool m_globalPadVibra = true;
        /// <summary>
        /// Read by InternalUpdateMousePos on every update. It scales the per-frame delta in both
        /// modes, but it moves the cursor itself only in relative mode.
        /// </summary>
        public static int m_mouseSensitivity = 5;
        public static bool m_showCursorPC = false;
        public static bool m_cursorArrow = true;
        /// <summary>
        /// Relative mode keeps the OS cursor pinned at the buffer centre and moves the logical
        /// cursor by the offset each frame. It applies only while the window is active.
        /// </summary>
        private static bool m_forceRelativeMouse = false;
        /// <summary>
        /// Copied from the argument of UpdateControlsPC; while the window is inactive, cursor
        /// mapping falls back to absolute mode.
        /// </summary>
        private static bool m_windowIsActive = false;

        #region CLAVIER

        public static bool IsKeyDown(Keys key)
        {
            return m_keyboardState.IsKeyDown(key);
        }

        public static bool IsKeyPressed(Keys key)
        {
            // Down edge: true only on the first snapshot where the key is down, using the pair
            // UpdateControlsPC shifted.
            return (m_keyboardPreviousState.IsKeyDown(key) == false) && (m_keyboardState.IsKeyDown(key));
        }

        #endregion

        #region SOURIS

        public static void InitControlsPC()
        {
            // Must run before the first Update or UpdateControlsPC, since both loop over
            // m_allPlayerIndexes and index the snapshot arrays built here.
            m_allControlsPC = new ARKControlActions();

            // Index i holds PlayerIndex i, so pad number and PlayerIndex value agree; Update
            // relies on this when it casts m_gpadPlayerIndex to int.
            m_allPlayerIndexes = new PlayerIndex[NB_GAMEPAD];
            m_allPlayerIndexes[0] = PlayerIndex.One;
            m_allPlayerIndexes[1] = PlayerIndex.Two;
            m_allPlayerIndexes[2] = PlayerIndex.Three;
            m_allPlayerIndexes[3] = PlayerIndex.Four;

            // Until the first UpdateControlsPC, these default snapshots report pads as
            // disconnected with no buttons held.
            m_gamepadState = new GamePadState[m_allPlayerIndexes.Length];
            m_gamepadPreviousState = new GamePadState[m_allPlayerIndexes.Length];
        }

        // Il faut appeler cette méthode une fois par frame pour avoir l'état des touches !
        public static void UpdateControlsPC(bool isWindowActive)
        {
            m_windowIsActive = isWindowActive;

            // INPUT CLAVIER
            m_keyboardPreviousState = m_keyboardState;
            // The previous state is shifted before the new read, so IsKeyPressed compares this
            // call with the last one.
            m_keyboardState = Keyboard.GetState();

            // INPUT SOURIS
            InternalUpdateMousePos();
            // Mouse movement hands control to keyboard and mouse (-1); while a pad is in charge,
            // HasMouseMoved requires a 5-unit move.
            if (HasMouseMoved() && m_skipMouseChangePC == false)
            {
                SetLastUsedPad(-1);
            }
            // The skip flag lasts for exactly one call and is then cleared, so setting it ignores
            // one frame's movement.
            m_skipMouseChangePC = false;

            // Double-click window: the timer counts down by ARKTimerPC.m_deltaTime on each call,
            // and when it runs out the click count resets to 0.
            if (m_inputMouseLastClickTimer > 0)
            {
                
                if (m_inputMouseLastClickTimer > ARKTimerPC.m_deltaTime)
                {
                    m_inputMouseLastClickTimer -= ARKTimerPC.m_deltaTime;
                }
                else
                {
                    m_inputMouseLastClickTimer = 0;
                    m_inputMouseClickTimes = 0;
                }
            }

            // A new left press shifts the stored press positions and restarts the window at 15,
            // and a press while the window is still open adds to the click count. For example, two
            // clicks at one spot inside the window give count 1, and
            // IsMouseLeftButtonDoublePressed is true on the second.
            if (IsMouseLeftButtonPressed())
            {
                m_previousPressedCursorPCX = m_pressedCursorPCX;
                m_previousPressedCursorPCY = m_pressedCursorPCY;
                m_pressedCursorPCX = m_cursorPCX;
                m_pressedCursorPCY = m_cursorPCY;

                if (m_inputMouseLastClickTimer > 0)
                {
                    m_inputMouseClickTimes++;
                }

                m_inputMouseLastClickTimer = 15;
            }

            // INPUT MANETTE
            for (int i = 0; i < m_allPlayerIndexes.Length; i++)
            {
                m_gamepadPreviousState[i] = m_gamepadState[i];
                // The previous pad snapshot is shifted before polling, as for keyboard and mouse;
                // the circular dead zone is applied to the stick values that Update later compares
                // with the limit.
                m_gamepadState[i] = GamePad.GetState(m_allPlayerIndexes[i], GamePadDeadZone.Circular);
            }

            // m_inputMouseTimerFlag flips each time the accumulated ARKTimerPC.m_lastTicks reach
            // 5000000. The counter then restarts at zero, dropping any overshoot.
            m_inputMouseTimer += ARKTimerPC.m_lastTicks;
            if (m_inputMouseTimer >= 5000000)
            {
                m_inputMouseTimer = 0;
                m_inputMouseTimerFlag = !m_inputMouseTimerFlag;
            }
        }

        public static bool IsMouseLeftButtonDown()
        {
            return m_mouseState.LeftButton == ButtonState.Pressed;
        }

        public static bool IsMouseLeftButtonPressed()
        {
            // Down edge of the left button, from the two snapshots InternalUpdateMousePos shifted.
            return (m_mousePreviousState.LeftButton != ButtonState.Pressed) && (m_mouseState.LeftButton == ButtonState.Pressed);
        }

        public static bool IsMouseLeftButtonDoublePressed()
        {
            // Needs a fresh press at exactly the same logical position as the press before, with
            // the window still open and at least one earlier click counted. A drift of one logical
            // unit between the clicks breaks it.
            return (IsMouseLeftButtonPressed()) && (m_previousPressedCursorPCX == m_pressedCursorPCX) && (m_previousPressedCursorPCY == m_pressedCursorPCY) && (m_inputMouseLastClickTimer > 0) && (m_inputMouseClickTimes > 0);
        }

        public static bool IsMouseRightButtonDown()
        {
            return m_mouseState.RightButton == ButtonState.Pressed;
        }

        public static bool IsMouseRightButtonPressed()
        {
            return (m_mousePreviousState.RightButton != ButtonState.Pressed) && (m_mouseState.RightButton == ButtonState.Pressed);
        }

        public static bool IsMouseMiddleButtonDown()
        {
            return m_mouseState.MiddleButton == ButtonState.Pressed;
        }

        public static bool IsMouseMiddleButtonPressed()
        {
            return (m_mousePreviousState.MiddleButton != ButtonState.Pressed) && (m_mouseState.MiddleButton == ButtonState.Pressed);
        }

        public static bool IsMouseXButton1Down()
        {
            return m_mouseState.XButton1 == ButtonState.Pressed;
        }

        public static bool IsMouseXButton1Pressed()
        {
            return (m_mousePreviousState.XButton1 != ButtonState.Pressed) && (m_mouseState.XButton1 == ButtonState.Pressed);
        }

        public static bool IsMouseXButton2Down()
        {
            return m_mouseState.XButton2 == ButtonState.Pressed;
        }

        public static bool IsMouseXButton2Pressed()
        {
            return (m_mousePreviousState.XButton2 != ButtonState.Pressed) && (m_mouseState.XButton2 == ButtonState.Pressed);
        }

        public static int GetMouseWheelDiff()
        {
            // Difference of the cumulative wheel values between the two snapshots: positive for
            // wheel up, negative for wheel down, 0 when still. Update maps the sign onto the
            // shoulder buttons.
            return m_mouseState.ScrollWheelValue - m_mousePreviousState.ScrollWheelValue;
        }

        #endregion

        #region MANETTES

        public static bool IsPadConnected(int padIndex)
        {
            // padIndex must be 0..3; it reads the snapshot from the last UpdateControlsPC rather
            // than polling the pad again.
            return (m_gamepadState[padIndex].IsConnected);
        }

        public static bool IsPadButtonDown(int padIndex, Buttons button)
        {
            return (m_gamepadState[padIndex].IsButtonDown(button));
        }

        public static bool IsPadButtonPressed(int padIndex, Buttons button)
        {
            // Down edge of a pad button between the last two snapshots.
            return (m_gamepadPreviousState[padIndex].IsButtonDown(button) == false) && (m_gamepadState[padIndex].IsButtonDown(button));
        }


        #endregion

        //************************************ INPUT HIDE/SHOW ********************

        public static void DisplayReplacedButtonPC(CLASS_SPRITE_BUTTON_PC newButton, CLASS_SPR oldButton)
        {
            // With keyboard and mouse last used, the original sprite is hidden and the replacement
            // draws the custom-control version; with a pad, the original is shown again. It is
            // re-evaluated on every call, so it follows device switches.
            if (GetLastUsedPad() == -1)
            {
                oldButton.m_sprFlg &= ~FLG_GPH.VISIBLE;
                newButton.DisplayScriptCustomControl(oldButton);
            }
            else
            {
                oldButton.m_sprFlg |= FLG_GPH.VISIBLE;
            }
        }

        //======================================

        public static bool m_inputMouseTimerFlag = false;
        /// <summary>
        /// Double-click window counter, set to 15 on each left press and decreased in
        /// UpdateControlsPC.
        /// </summary>
        private static long m_inputMouseLastClickTimer = 0;
        private static int m_inputMouseClickTimes = 0;

        /// <summary>
        /// -1 stands for keyboard and mouse, 0..3 for a pad. It starts at -1 and only
        /// CheckGpadButton sets a pad index, so vibration stays off until a pad button is used.
        /// </summary>
        private static int m_lastUsedPad = -1;
        private static int m_lastPreviousUsedPad = -1;

        public static void SetLastUsedPad(int iPad)
        {
            // Keeps the value from before the change even when the same device is set again, so
            // after repeated calls GetLastPreviousUsedPad equals the current value.
            m_lastPreviousUsedPad = m_lastUsedPad;
            m_lastUsedPad = iPad;
        }

        public static int GetLastUsedPad()
        {
            return m_lastUsedPad;
        }

        public static int GetLastPreviousUsedPad()
        {
            return m_lastPreviousUsedPad;
        }


        public static void ShowCursorPC(bool show)
        {
            m_showCursorPC = show;
        }

        public static void SetCursorArrowPC(bool arrow)
        {
            m_cursorArrow = arrow;
        }

        public static bool IsMouseInWindow()
        {
            // Tests the raw window coordinates of the mouse against the screen buffer size,
            // independently of the logical mapping.
            return (m_mouseState.X >= 0 && m_mouseState.X < PC_GFX_PARAMS.m_screenBufferWidth &&
                    m_mouseState.Y >= 0 && m_mouseState.Y < PC_GFX_PARAMS.m_screenBufferHeight);
        }

        public static void ForceMouseLogicalPosition(int x, int y)
        {
            // Current and previous positions are set alike and the deltas zeroed, so the jump does
            // not read as movement this frame.
            m_previousCursorPCX = m_cursorPCX = x;
            m_previousCursorPCY = m_cursorPCY = y;
            m_cursorPCDeltaX = 0;
            m_cursorPCDeltaY = 0;

            // Inverse of the absolute mapping in InternalUpdateMousePos: x scales by screen buffer
            // width over physical game width, y by game buffer height plus the vertical offset.
            // For example, with a physical width of 1280 and a buffer 1920 wide, x = 640 becomes
            // 960.
            x = PC_GFX_PARAMS.m_screenBufferWidth * x / PC_GFX_PARAMS.m_physGameWidth;
            y = PC_GFX_PARAMS.m_screenBufferY + PC_GFX_PARAMS.m_gameBufferHeight * y / PC_GFX_PARAMS.m_physGameHeight;

            Mouse.SetPosition(x, y);
        }

        public static void ForceRelativeMouseMode(bool enabled)
        {
            // On leaving relative mode, the OS cursor is moved to the logical position, so
            // absolute mapping on the next frame starts from where the logical cursor was rather
            // than from the buffer centre.
            if (enabled == false && m_forceRelativeMouse != enabled)
            {
                ForceMouseLogicalPosition(m_cursorPCX, m_cursorPCY);
            }
            m_forceRelativeMouse = enabled;
        }

        // Position logique de la souris en 1280x720 (mode absolu ou relatif)
        private static void InternalUpdateMousePos()
        {
            // The mouse snapshot is shifted here rather than in UpdateControlsPC; the mouse button
            // edge helpers rely on this pair.
            m_mousePreviousState = m_mouseState;
            m_mouseState = Mouse.GetState();

            // The previous position and zero deltas are set before either mode runs, so a frame
            // with no movement reports 0.
            m_previousCursorPCX = m_cursorPCX;
            m_previousCursorPCY = m_cursorPCY;
            m_cursorPCDeltaX = 0;
            m_cursorPCDeltaY = 0;

            // Sensitivity is 1 + (m_mouseSensitivity - 5) / 10, so 5 gives 1.0, 10 gives 1.5 and 0
            // gives 0.5.
            float sensitivity = 1.0f + (m_mouseSensitivity - 5) / 10.0f;

            // Absolute mode maps the OS cursor directly to logical coordinates. It is always used
            // while the window is inactive, so the OS cursor is never re-centred then.
            if (!m_forceRelativeMouse || !m_windowIsActive)
            {
                // Scales by physical game size over buffer size with integer division, which
                // truncates. The Y term removes the buffer's vertical offset, so a cursor above
                // the game area gives a negative Y.
                m_cursorPCX = PC_GFX_PARAMS.m_physGameWidth * m_mouseState.X / PC_GFX_PARAMS.m_screenBufferWidth;
                m_cursorPCY = PC_GFX_PARAMS.m_physGameHeight * (m_mouseState.Y - PC_GFX_PARAMS.m_screenBufferY) / PC_GFX_PARAMS.m_gameBufferHeight;
                // Only the delta is scaled by sensitivity; the position stays the true mapped
                // cursor. The cast truncates toward zero, so a 7-unit move at sensitivity 0.8
                // gives 5.
                m_cursorPCDeltaX = (int)((m_cursorPCX - m_previousCursorPCX) * sensitivity);
                m_cursorPCDeltaY = (int)((m_cursorPCY - m_previousCursorPCY) * sensitivity);
            }
            else
            {
                // Relative mode: the cursor's offset from the buffer centre, in logical units, is
                // the movement since the last re-centre.
                int bufferWidth = PC_GFX_PARAMS.m_gameBufferWidth;
                int bufferHeight = PC_GFX_PARAMS.m_gameBufferHeight;
                // The centre is converted with the same integer scaling as the mouse position, so
                // the two cancel out when the cursor has not moved since the re-centre below.
                int centerX = PC_GFX_PARAMS.m_physGameWidth * (bufferWidth / 2) / PC_GFX_PARAMS.m_screenBufferWidth;
                int centerY = PC_GFX_PARAMS.m_physGameHeight * (bufferHeight / 2) / PC_GFX_PARAMS.m_gameBufferHeight;
                int mouseX = PC_GFX_PARAMS.m_physGameWidth * m_mouseState.X / PC_GFX_PARAMS.m_screenBufferWidth;
                int mouseY = PC_GFX_PARAMS.m_physGameHeight * (m_mouseState.Y - PC_GFX_PARAMS.m_screenBufferY) / PC_GFX_PARAMS.m_gameBufferHeight;

                m_cursorPCDeltaX = (int)((mouseX - centerX) * sensitivity);
                m_cursorPCDeltaY = (int)((mouseY - centerY) * sensitivity);
                // The position accumulates the scaled deltas, so in this mode sensitivity changes
                // cursor speed; it is then clamped to 0..1279 and 0..719.
                m_cursorPCX += m_cursorPCDeltaX;
                m_cursorPCY += m_cursorPCDeltaY;

                if (m_cursorPCX < 0)
                {
                    m_cursorPCX = 0;
                }
                if (m_cursorPCX >= 1280)
                {
                    m_cursorPCX = 1279;
                }
                if (m_cursorPCY < 0)
                {
                    m_cursorPCY = 0;
                }
                if (m_cursorPCY >= 720)
                {
                    m_cursorPCY = 719;
                }

                // Re-centres the OS cursor on every active frame, so each frame's offset is fresh
                // movement. This is the point the centre values above assume.
                Mouse.SetPosition(bufferWidth / 2, PC_GFX_PARAMS.m_screenBufferY + bufferHeight / 2);
            }
        }

        // Position logique en 1280x720
        public static int GetLogicalMouseX()
        {
            return m_cursorPCX;
        }

        // Position logique en 1280x720
        public static int GetLogicalMouseY()
        {
            return m_cursorPCY;
        }

        public static int GetLogicalPreviousMouseX()
        {
            return m_previousCursorPCX;
        }

        public static int GetLogicalPreviousMouseY()
        {
            return m_previousCursorPCY;
        }

        /// <summary>
        /// Per-frame movement, already scaled by sensitivity; it is 0 after
        /// ForceMouseLogicalPosition.
        /// </summary>
        public static int GetLogicalDeltaMoveX()
        {
            return m_cursorPCDeltaX;
        }

        public static int GetLogicalDeltaMoveY()
        {
            return m_cursorPCDeltaY;
        }

        // Avec patch pixel parfait, la souris n'a plus de mouvements flottants
        public static bool HasMouseMoved()
        {
            // While keyboard and mouse are in charge, any one-unit change counts. While a pad is
            // in charge, a change needs 5 logical units on one axis, so small drift does not take
            // control away from the pad.
            if (GetLastUsedPad() == -1)
            {
                return (GetLogicalMouseX() != GetLogicalPreviousMouseX() || GetLogicalMouseY() != GetLogicalPreviousMouseY());
            }
            else
            {
                return (Math.Abs(GetLogicalMouseX() - GetLogicalPreviousMouseX()) >= 5 || Math.Abs(GetLogicalMouseY() - GetLogicalPreviousMouseY()) >= 5);
            }
        }

        public static bool IsFullscreenKeysPressed()
        {
            // True only on the Alt+Enter frame, and only while the shortcut is enabled.
            return m_fullscreenKeyEnabled && m_fullscreenKeyPressed;
        }

        //=================== MANETTE ====================
        private void CheckKeyDown(int gpadButtonsIndex, Keys keyCode, ref bool keyFlag, ref bool anyButton)
        {
            // Held key: claims the button on every frame the key is down, advancing the timer, and
            // marks keyboard and mouse as the last used device.
            if (!keyFlag && IsKeyDown(keyCode))
            {
                if (m_gpadButtons[gpadButtonsIndex] == GAMEPAD_STATE.UP)
                {
                    m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                }
                else
                {
                    m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.DOWN;
                }
                m_gpadButtonsPressedTimer[gpadButtonsIndex]++;
                anyButton = true;
                keyFlag = true;
                SetLastUsedPad(-1);
            }
        }

        private void CheckKeyPressed(int gpadButtonsIndex, Keys keyCode, ref bool keyFlag, ref bool anyButton)
        {
            // Edge-triggered: only the first frame of a key press claims the button, so on the
            // next frame the button is released unless another source holds it.
            if (!keyFlag && IsKeyPressed(keyCode))
            {
                if (m_gpadButtons[gpadButtonsIndex] == GAMEPAD_STATE.UP)
                {
                    m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                }
                else
                {
                    m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.DOWN;
                }
                m_gpadButtonsPressedTimer[gpadButtonsIndex]++;
                anyButton = true;
                keyFlag = true;
                SetLastUsedPad(-1);
            }
        }

        private void CheckGpadButton(int gpadButtonsIndex, Buttons gpadCode, ref bool gpadFlag, ref bool anyButton)
        {
            // Every pad holding the button is made the last used pad in turn, so with several pads
            // the highest index holding it wins. The button's state and timer move once a frame,
            // on the first pad holding it.
            if(gpadFlag)
            {
                return;
            }
            // Ok, that's quite different from the other device. The idea is to collect the inputs of each controller on PC,
            // We set the player 1 as the reference player on logic (see last used pad), yet we can't forbid another player to act on the game...
            for (int i = 0; i < m_gamepadState.Length; i++)
            {
                if (m_gamepadState[i].IsButtonDown(gpadCode))
                {
                    if (!gpadFlag)
                    {
                        if (m_gpadButtons[gpadButtonsIndex] == GAMEPAD_STATE.UP)
                        {
                            m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                        }
                        else
                        {
                            m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.DOWN;
                        }

                        m_gpadButtonsPressedTimer[gpadButtonsIndex]++;
                    }
                    anyButton = true;
                    gpadFlag = true;
                    SetLastUsedPad(i);
                }
            }
        }

        private void CheckCustomControl(int gpadButtonsIndex, int actionId, int gpadFlgValue, ref bool customFlag, ref bool anyButton, ref int currentInput)
        {
            // What counts as active is decided by m_allControlsPC. The bit is OR-ed in even for
            // INPUT_FLG_NONE, where it adds nothing.
            if (!customFlag && m_allControlsPC.IsActionPressed(actionId))
            {
                currentInput |= gpadFlgValue;
                if (m_gpadButtons[gpadButtonsIndex] == GAMEPAD_STATE.UP)
                {
                    m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
                }
                else
                {
                    m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.DOWN;
                }
                m_gpadButtonsPressedTimer[gpadButtonsIndex]++;
                // Actions are digital, so the strength is always 1.0; the last used device is left
                // unchanged.
                m_gpadButtonsAnalogValue[gpadButtonsIndex] = 1.0f;
                anyButton = true;
                customFlag = true;
            }
        }

        private void EndCheckGPadButton(int gpadButtonsIndex, bool keyFlag)
        {
            if (!keyFlag)
            {
                // Release: state, timer and strength go back to the baseline Initialize sets.
                m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.UP;
                m_gpadButtonsPressedTimer[gpadButtonsIndex] = -1;
                m_gpadButtonsAnalogValue[gpadButtonsIndex] = 0.0f;
            }
        }

        public void SimulateButtonPress(int gpadButtonsIndex)
        {
            // Gives the same PRESSED|DOWN then DOWN progression as a real press, but sets no claim
            // flag and leaves strength and anyButtonPressed untouched. The next Update rewrites
            // any button it manages that no device holds, so for those buttons the effect lasts
            // only until then.
            if (m_gpadButtons[gpadButtonsIndex] == GAMEPAD_STATE.UP)
            {
                m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
            }
            else
            {
                m_gpadButtons[gpadButtonsIndex] = GAMEPAD_STATE.DOWN;
            }
            m_gpadButtonsPressedTimer[gpadButtonsIndex]++;
        }

        public static bool HasPadConnected()
        {
            for (int i = 0; i < m_allPlayerIndexes.Length; i++)
            {
                // Polls each pad afresh with GetState instead of reading the stored snapshots, so
                // it works before UpdateControlsPC; it still needs InitControlsPC for the index
                // table.
                if (GamePad.GetState(m_allPlayerIndexes[i]).IsConnected)
                {
                    return true;
                }
            }
            return false;
        }

        // Skip the mouse change event
        public static bool m_skipMouseChangePC = false;
    }
}
