/*
 * Keyboard, mouse and gamepad bindings for the game's actions on PC. ARKActionInput holds one
 * keyboard-or-mouse binding plus one gamepad binding, and turns them into display text or asset
 * paths through lookup tables paired by index. ARKControlActions keeps one ARKActionInput per
 * action id and fills them with defaults through ResetDefault. It answers IsActionPressed by
 * polling CLASS_GAMEPAD, and on each hit records the device through SetLastUsedPad. For remapping,
 * WaitForInput reports the first new press on any device, and IsActionInputUsed tells whether that
 * press is already bound to another action.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Input;
using GameLibrary;
using GameLibrary.LowLevel;

namespace HELLYEAH_4_0.PCONLY
{
	/// <summary>
	/// An m_gamepadIndex of -1 means no gamepad binding; a default-constructed struct holds 0
	/// there, so WaitForInput and ResetDefault set -1 explicitly.
	/// </summary>
	public struct ARKActionInput // un Keyboard / Mouse + 1 Gamepad pour chaque action
	{
		public const string STR_NONE = "";
		public const string STR_UNKNOWN_CODE = "???";

		public const int TYPE_CODE_NONE = 0;
		public const int TYPE_CODE_KEYBOARD = 1;
		public const int TYPE_CODE_MOUSE = 2;

		/// <summary>
		/// The string methods treat any value other than TYPE_CODE_NONE or TYPE_CODE_KEYBOARD as
		/// mouse.
		/// </summary>
		public int m_type; // none, keyb or mouse
		/// <summary>
		/// A key code for keyboard bindings, or one of the CODE_MOUSE_* values of ARKControlActions
		/// for mouse bindings.
		/// </summary>
		public int m_code;
		public int m_gamepadIndex;
		public int m_gamepadCode;

		/// <summary>
		/// Paired by index with STR_KEYBOARD and STR_SHORT_KEYBOARD, so all three must keep the
		/// same length and order; codes missing here fall back to GetPrintableChar or
		/// STR_UNKNOWN_CODE.
		/// </summary>
		static int[] CODE_KEYBOARD = { 160, 161, 164, 165, 162, 163, 
									   91, 92, 13, 96, 97, 98,
									   99, 100, 101, 102, 103, 104,
									   105, 27, 32, 33, 34, 45, 46,
									   35, 9, 20, 37, 39, 38,
									   40, 8, 112, 113, 114, 115,
									 116, 117, 118, 119, 120, 121,
									 122, 123, 19, 36, 44, 106,
									 107, 108, 109, 110, 111, 124,
									 125, 126, 127, 128, 129, 130,
									 131, 132, 133, 134, 135, 144,
									 145, 186, 187, 188, 189, 190,
									 191, 192, 219, 220, 221, 222,
									 226, 242, 243, 244, 254, 223 };
		static string[] STR_KEYBOARD = { "LSHFT", "RSHFT", "LALT", "RALT", "LCTRL", "RCTRL", // LeftShift, RightShift, LeftAlt, RightAlt, LeftControl, RightControl
										   "LWIN", "RWIN", "ENTER", "NPAD0", "NPAD1", "NPAD2", // LeftWindows, RightWindows, Enter, NumPad0, NumPad1, NumPad2, 
										   "NPAD3", "NPAD4", "NPAD5", "NPAD6", "NPAD7", "NPAD8", // NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8,
										   "NPAD9", "ESC", "SPACE", "PG.UP", "PG.DN", "INS", "DEL", // NumPad9, Escape, Space, PageUp, PageDown, Insert, Delete, 
										   "END", "TAB", "CAPS", "LEFT", "RIGHT", "UP", // End, Tab, CapsLock, Left, Right, Up,
										   "DOWN", "BACK", "F1", "F2", "F3", "F4", // Down, Back, F1, F2, F3, F4,
										 "F5", "F6", "F7", "F8", "F9", "F10", // F5, F6, F7, F8, F9, F10,
										 "F11", "F12", "PAUSE", "HOME", "PSCR", "*", // F11, F12, Pause, Home, PrintScreen, Multiply,
										 "+", ".", "-", ".", "/", "F13", // Add, Separator, Subtract, Decimal, Divide, F13,
										 "F14", "F15", "F16", "F17", "F18", "F19", // F14, F15, F16, F17, F18, F19,
										 "F20", "F21", "F22", "F23", "F24", "NLOCK", // F20, F21, F22, F23, F24, NumLock,
										 "SCROLL", ";", "+", ",", "-", ".", // Scroll, Semicolon, Equals, Comma, Minus, Period,
										 "?", "~", "???", "|", "???", "'", // Slash, OemTilde, OemOpenBrackets, OemPipe, OemCloseBrackets, OemQuotes,
										 "???", "COPY", "AUTO", "ENLW", "CLEAR", "OEM8"  // OemBackslash, OemCopy, OemAuto, OemEnlW, OemClear, Oem8,
		};
		/// <summary>
		/// Variants of STR_KEYBOARD of at most four characters, in the same order.
		/// </summary>
		static string[] STR_SHORT_KEYBOARD = { "LSHF", "RSHF", "LALT", "RALT", "LCTL", "RCTL", // LeftShift, RightShift, LeftAlt, RightAlt, LeftControl, RightControl
										   "LWIN", "RWIN", "ENTR", "NUM0", "NUM1", "NUM2", // LeftWindows, RightWindows, Enter, NumPad0, NumPad1, NumPad2, 
										   "NUM3", "NUM4", "NUM5", "NUM6", "NUM7", "NUM8", // NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8,
										   "NUM9", "ESC", "SPC", "PGUP", "PGDN", "INS", "DEL", // NumPad9, Escape, Space, PageUp, PageDown, Insert, Delete, 
										   "END", "TAB", "CAPS", "LEFT", "RGHT", "UP", // End, Tab, CapsLock, Left, Right, Up,
										   "DOWN", "BACK", "F1", "F2", "F3", "F4", // Down, Back, F1, F2, F3, F4,
										 "F5", "F6", "F7", "F8", "F9", "F10", // F5, F6, F7, F8, F9, F10,
										 "F11", "F12", "PAUS", "HOME", "PSCR", "*", // F11, F12, Pause, Home, PrintScreen, Multiply,
										 "+", ".", "-", ".", "/", "F13", // Add, Separator, Subtract, Decimal, Divide, F13,
										 "F14", "F15", "F16", "F17", "F18", "F19", // F14, F15, F16, F17, F18, F19,
										 "F20", "F21", "F22", "F23", "F24", "LOCK", // F20, F21, F22, F23, F24, NumLock,
										 "SCRL", ";", "+", ",", "-", ".", // Scroll, Semicolon, Equals, Comma, Minus, Period,
										 "?", "~", "???", "|", "???", "'", // Slash, OemTilde, OemOpenBrackets, OemPipe, OemCloseBrackets, OemQuotes,
										 "???", "COPY", "AUTO", "ENLW", "CLR", "OEM8"  // OemBackslash, OemCopy, OemAuto, OemEnlW, OemClear, Oem8,
		};

		/// <summary>
		/// Paired by index with STR_MOUSE; the values match the CODE_MOUSE_* constants of
		/// ARKControlActions.
		/// </summary>
		static int[] CODE_MOUSE = { 1, 2, 3, 4, 6, 7, 8 };
		static string[] STR_MOUSE = { "LMB", "MB3", "RMB", "MW.UP", "MW.DN", "MB4", "MB5" };

		/// <summary>
		/// Paired by index with STR_GPAD_PATH (asset paths) and STR_GPAD (text labels); all three
		/// must stay aligned.
		/// </summary>
		static int[] CODE_GPAD = {4096, 8192, 32, 2048,
								  2, 4, 8, 1,
								  256, 64, 536870912, 2097152,
								  1073741824, 268435456, 8388608, 512,
								  128, 33554432, 134217728, 67108864,
								  16777216, 4194304, 16, 16384, 
								  32768};
		static string[] STR_GPAD_PATH = {"GAME/FONTS/PICTO/PICTO_A", "GAME/FONTS/PICTO/PICTO_B", "GAME/FONTS/PICTO/PICTO_BK", "GAME/FONTS/PICTO/PICTO_GRR",
										 "PCONLY/MENUS/PICTOPADDOWN", "PCONLY/MENUS/PICTOPADLEFT", "PCONLY/MENUS/PICTOPADRIGHT", "PCONLY/MENUS/PICTOPADUP",
										 "GAME/FONTS/PICTO/PICTO_LB", "GAME/FONTS/PICTO/PICTO_LS", "PCONLY/MENUS/PICTOLSDOWN", "PCONLY/MENUS/PICTOLSLEFT",
										 "PCONLY/MENUS/PICTOLSRIGHT", "PCONLY/MENUS/PICTOLSUP", "GAME/FONTS/PICTO/PICTO_LT", "GAME/FONTS/PICTO/PICTO_RB",
										 "GAME/FONTS/PICTO/PICTO_RS", "PCONLY/MENUS/PICTORSDOWN", "PCONLY/MENUS/PICTORSLEFT", "PCONLY/MENUS/PICTORSRIGHT",
										 "PCONLY/MENUS/PICTORSUP", "GAME/FONTS/PICTO/PICTO_RT", "GAME/FONTS/PICTO/PICTO_ST", "GAME/FONTS/PICTO/PICTO_X",
										 "GAME/FONTS/PICTO/PICTO_Y"};
		static string[] STR_GPAD = { "A", "B", "BACK", "BIG",
									 "D.DN", "D.LT", "D.RT", "D.UP",
									 "LB", "LS", "LS.DN", "LS.LT",
									 "LS.RT", "LS.UP", "LT", "RB",
									 "RS", "RS.DN", "RS.LT", "RS.RT",
									 "RS.UP", "RT", "START", "X",
									 "Y"};

		/// <summary>
		/// Unlike GetKeyboardMouseInputShortString, a code missing from the table gives
		/// STR_UNKNOWN_CODE rather than a hex fallback.
		/// </summary>
		static public string GetKeyboardInputShortStringFromCode(int keyCode)
		{
			for (int i = 0; i < CODE_KEYBOARD.Length; i++)
			{
				if (keyCode == CODE_KEYBOARD[i])
					return STR_SHORT_KEYBOARD[i];
			}
			return STR_UNKNOWN_CODE;
		}

		/// <summary>
		/// Codes 65-90 and 48-57 are cast straight to their characters, so 65 gives "A" and 50
		/// gives "2". Any other code is written as two-digit uppercase hex, e.g. 200 gives "0xC8",
		/// or "C8" when shortStr is true.
		/// </summary>
		public string GetPrintableChar(int code, bool shortStr)
		{
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if ((code >= 65) && (code <= 65+90-65)) // lettres
				sb.Append((char)(code + 65 - 65));
			else if ((code >= 48) && (code <= 48+57-48)) // chiffres
				sb.Append((char)(code + 48 - 48));
			else
			{
				if (!shortStr)
					sb.Append("0x");
				sb.ConcatFormat("{0:X2}", code);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Named keys come from STR_SHORT_KEYBOARD and other keys from GetPrintableChar, so an
		/// unknown key never yields STR_UNKNOWN_CODE. A mouse code that is not in CODE_MOUSE does
		/// yield it.
		/// </summary>
		public string GetKeyboardMouseInputShortString()
		{
			if (m_type == TYPE_CODE_NONE)
				return STR_NONE;
			else if (m_type == TYPE_CODE_KEYBOARD)
			{
				for (int i = 0; i < CODE_KEYBOARD.Length; i++)
				{
					if (m_code == CODE_KEYBOARD[i])
						return STR_SHORT_KEYBOARD[i];
				}
				return GetPrintableChar(m_code, true);
			}
			else
			{
				for (int i = 0; i < CODE_MOUSE.Length; i++)
				{
					if (m_code == CODE_MOUSE[i])
						return STR_MOUSE[i];
				}
			}
			return STR_UNKNOWN_CODE;
		}

		/// <summary>
		/// Same lookup as GetKeyboardMouseInputShortString, but with the long names and the "0x"
		/// prefix on hex codes.
		/// </summary>
		public string GetKeyboardMouseInputString()
		{
			if (m_type == TYPE_CODE_NONE)
				return STR_NONE;
			else if (m_type == TYPE_CODE_KEYBOARD)
			{
				for (int i = 0; i < CODE_KEYBOARD.Length; i++)
				{
					if (m_code == CODE_KEYBOARD[i])
						return STR_KEYBOARD[i];
				}
				return GetPrintableChar(m_code, false);
			}
			else
			{
				for (int i = 0; i < CODE_MOUSE.Length; i++)
				{
					if (m_code == CODE_MOUSE[i])
						return STR_MOUSE[i];
				}
			}
			return STR_UNKNOWN_CODE;
		}

		/// <summary>
		/// Looks up only m_gamepadCode, without testing m_gamepadIndex, and returns null for a code
		/// not in CODE_GPAD, so callers must handle null.
		/// </summary>
		public string GetGamepadInputPath(int index)
		{
			for (int i = 0; i < CODE_GPAD.Length; i++)
			{
				if (m_gamepadCode == CODE_GPAD[i])
					return STR_GPAD_PATH[i];
			}
			return null;
		}

		/// <summary>
		/// Returns STR_NONE when no pad is bound and STR_UNKNOWN_CODE for a code not in CODE_GPAD.
		/// </summary>
		public string GetGamepadInputString(int index)
		{
			if (m_gamepadIndex < 0)
				return STR_NONE;

			for (int i = 0; i < CODE_GPAD.Length; i++)
			{
				if (m_gamepadCode == CODE_GPAD[i])
					return STR_GPAD[i];
			}
			return STR_UNKNOWN_CODE;
		}
	}

	public class ARKControlActions
	{
		//---------------------------------------------------------------------

		public const int CODE_MOUSE_LBUTTON = 1; // left mouse button 
		public const int CODE_MOUSE_MBUTTON = 2; // Middle mouse button 
		public const int CODE_MOUSE_RBUTTON = 3; // right mouse button 
		public const int CODE_MOUSE_WHEEL_UP = 4; // Mouse wheel up 
		public const int CODE_MOUSE_WHEEL_DOWN = 6; // Mouse wheel down 
		public const int CODE_MOUSE_XBUTTON1 = 7; // Side Button for the mouse 
		public const int CODE_MOUSE_XBUTTON2 = 8; // Second Side Button for the mouse 

		//---------------------------------------------------------------------

		public const int JUMP = 0;
		public const int CANCEL = 1;
		public const int MOVE_UP = 2;
		public const int MOVE_DOWN = 3;
		public const int MOVE_LEFT = 4;
		public const int MOVE_RIGHT = 5;
		public const int SHOOT = 6;
		public const int AIM_UP = 7;
		public const int AIM_DOWN = 8;
		public const int AIM_LEFT = 9;
		public const int AIM_RIGHT = 10;
		public const int WEAPON_UP = 11;
		public const int WEAPON_DOWN = 12;
		public const int WEAPON_LEFT = 13;
		public const int WEAPON_RIGHT = 14;
		public const int DRILL = 15;
		public const int DASH = 16;
		public const int PREV_WEAPON = 17;
		public const int NEXT_WEAPON = 18;
		public const int ZOOM = 19;
		public const int OBJECTIVE = 20;
		public const int ACTION = 21;
		public const int MENU = 22;
		public const int WEAPON_1 = 23;
		public const int WEAPON_2 = 24;
		public const int WEAPON_3 = 25;
		public const int MAX_ACTIONS = 26;

		public string[] ACTION_NAME;
		/// <summary>
		/// Indexed by the action id constants above, so its order must follow them.
		/// </summary>
		public string[] INI_ACTION_NAME = { "JUMP", "CANCEL", "MOVEUP", "MOVEDOWN", "MOVELEFT", "MOVERIGHT", "SHOOT", 
												"AIMUP", "AIMDOWN", "AIMLEFT", "AIMRIGHT", "WEAPONUP", "WEAPONDOWN", "WEAPONLEFT",
												"WEAPONRIGHT", "DRILL", "DASH", "PREVIOUSWEAPON", "NEXTWEAPON", "ZOOM", "OBJECTIVE", 
			                                    "ACTION", "MENU", "WEAPON1", "WEAPON2", "WEAPON3" };
		/// <summary>
		/// One binding per action, MAX_ACTIONS long and indexed by the action id constants.
		/// </summary>
		public ARKActionInput[] m_actionInputs;

		public static int m_regionalKeyboard = -1;

		public ARKControlActions()
		{
			// The array must exist before ResetDefault, which writes into it.
			m_actionInputs = new ARKActionInput[MAX_ACTIONS];
			ResetDefault(); 
		}

		/// <summary>
		/// Compares the candidate against every action except actionId, so rebinding an action to
		/// its current input is not a clash. The keyboard/mouse part clashes only with a bound slot
		/// of the same type and code. The gamepad part clashes only with a bound slot on the same
		/// pad index and button. An unbound part (type none or index -1) therefore never clashes.
		/// </summary>
		public bool IsActionInputUsed(int actionId, ARKActionInput actionInput)
		{
			for (int i = 0; i < m_actionInputs.Length; i++ )
			{
				if (i != actionId)
				{
					if (m_actionInputs[i].m_type != ARKActionInput.TYPE_CODE_NONE)
					{
						if (actionInput.m_type == m_actionInputs[i].m_type && actionInput.m_code == m_actionInputs[i].m_code)
							return true;
					}
					if (m_actionInputs[i].m_gamepadIndex >= 0)
					{
						if (actionInput.m_gamepadIndex == m_actionInputs[i].m_gamepadIndex && actionInput.m_gamepadCode == m_actionInputs[i].m_gamepadCode)
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Keyboard and mouse share m_type and m_code, so this replaces any mouse binding of the
		/// action; the gamepad binding is kept.
		/// </summary>
		public void SetKeyCode(int actionId, int keyCode)
		{
			m_actionInputs[actionId].m_type = ARKActionInput.TYPE_CODE_KEYBOARD;
			m_actionInputs[actionId].m_code = keyCode;
		}

		public void SetMouseCode(int actionId, int mouseCode)
		{
			m_actionInputs[actionId].m_type = ARKActionInput.TYPE_CODE_MOUSE;
			m_actionInputs[actionId].m_code = mouseCode;
		}

		/// <summary>
		/// An index of -1 removes the gamepad binding.
		/// </summary>
		public void SetGamepadCode(int actionId, int gamepadCode, int gamepadIndex)
		{
			m_actionInputs[actionId].m_gamepadIndex = gamepadIndex;
			m_actionInputs[actionId].m_gamepadCode = gamepadCode;
		}

		public static bool IsLockedGamepadActionId(int actionId)
		{
			return true; // always can reset pad
		}

		/// <summary>
		/// Only the four aim actions report locked for keyboard; ResetDefault also leaves them
		/// without a keyboard binding.
		/// </summary>
		public static bool IsLockedKeyboardActionId(int actionId)
		{
			if (actionId == AIM_LEFT || actionId == AIM_RIGHT || actionId == AIM_UP || actionId == AIM_DOWN)
				return true;
			return false;
		}

		/// <summary>
		/// The gamepad binding is tested first, on every pad in m_allPlayerIndexes rather than only
		/// the bound index, and a hit records that loop position as the last used pad. Otherwise
		/// the keyboard or mouse binding is tested, and a hit records -1 for keyboard/mouse.
		/// </summary>
		public bool IsActionPressed(int actionId)
		{
			if (m_actionInputs[actionId].m_gamepadIndex >= 0)
			{
				for (int i = 0; i < CLASS_GAMEPAD.m_allPlayerIndexes.Length; i++)
				{
					if (CLASS_GAMEPAD.IsPadButtonDown((int)CLASS_GAMEPAD.m_allPlayerIndexes[i], (Microsoft.Xna.Framework.Input.Buttons)m_actionInputs[actionId].m_gamepadCode))
					{
						CLASS_GAMEPAD.SetLastUsedPad(i);
						return true;
					}
				}
			}
			if (m_actionInputs[actionId].m_type == ARKActionInput.TYPE_CODE_KEYBOARD)
			{
				if (CLASS_GAMEPAD.IsKeyDown((Keys)m_actionInputs[actionId].m_code))
				{
					CLASS_GAMEPAD.SetLastUsedPad(-1);
					return true;
				}
			}
			else if (m_actionInputs[actionId].m_type == ARKActionInput.TYPE_CODE_MOUSE)
			{
				// Read once before the switch; wheel bindings count as pressed while the reported
				// difference is positive (up) or negative (down).
				int wheelDiff = CLASS_GAMEPAD.GetMouseWheelDiff();

				switch(m_actionInputs[actionId].m_code)
				{
					case (CODE_MOUSE_LBUTTON) :
						if (CLASS_GAMEPAD.IsMouseLeftButtonDown())
						{
							CLASS_GAMEPAD.SetLastUsedPad(-1);
							return true;
						}
						break;
					case (CODE_MOUSE_MBUTTON) :
						if (CLASS_GAMEPAD.IsMouseMiddleButtonDown())
						{
							CLASS_GAMEPAD.SetLastUsedPad(-1);
							return true;
						}
						break;
					case (CODE_MOUSE_RBUTTON) :
						if (CLASS_GAMEPAD.IsMouseRightButtonDown())
						{
							CLASS_GAMEPAD.SetLastUsedPad(-1);
							return true;
						}
						break;
					case (CODE_MOUSE_WHEEL_UP) :
						if (wheelDiff > 0)
						{
							CLASS_GAMEPAD.SetLastUsedPad(-1);
							return true;
						}
						break;
					case (CODE_MOUSE_WHEEL_DOWN) :
						if (wheelDiff < 0)
						{
							CLASS_GAMEPAD.SetLastUsedPad(-1);
							return true;
						}
						break;
					case (CODE_MOUSE_XBUTTON1) :
						if (CLASS_GAMEPAD.IsMouseXButton1Down())
						{
							CLASS_GAMEPAD.SetLastUsedPad(-1);
							return true;
						}
						break;
					case (CODE_MOUSE_XBUTTON2) :
						if (CLASS_GAMEPAD.IsMouseXButton2Down())
						{
							CLASS_GAMEPAD.SetLastUsedPad(-1);
							return true;
						}
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// Buttons WaitForInput accepts from a pad; thumbstick directions, Start and the other
		/// buttons are not offered, though ResetDefault binds thumbstick directions.
		/// </summary>
		static int[] validGamepadButtons = { (int)Buttons.A, (int)Buttons.B, (int)Buttons.Back, (int)Buttons.DPadDown,
									(int)Buttons.DPadLeft, (int)Buttons.DPadRight, (int)Buttons.DPadUp, (int)Buttons.LeftShoulder,
									(int)Buttons.LeftStick, (int)Buttons.LeftTrigger, (int)Buttons.RightShoulder, (int)Buttons.RightStick, 
									(int)Buttons.RightTrigger, (int)Buttons.X, (int)Buttons.Y };

		/// <summary>
		/// Polls once per call and returns the first new press found, in the order keyboard, mouse
		/// buttons, wheel, then pads, so only one of the two parts is filled. With nothing pressed,
		/// the result keeps type none and pad index -1.
		/// </summary>
		public ARKActionInput WaitForInput()
		{
			ARKActionInput input = new ARKActionInput();
			input.m_type = ARKActionInput.TYPE_CODE_NONE;
			input.m_gamepadIndex = -1;

			// Escape is checked first so it wins over any other key pressed in the same frame.
			if (CLASS_GAMEPAD.IsKeyPressed(Keys.Escape))
			{
				input.m_type = ARKActionInput.TYPE_CODE_KEYBOARD;
				input.m_code = (int)Keys.Escape;
				return input;
			}
			// Scans every possible key value and takes the lowest pressed one.
			for (int i = 0; i <= 65535; i++)
			{
				if (CLASS_GAMEPAD.IsKeyPressed((Keys)i))
				{
					input.m_type = ARKActionInput.TYPE_CODE_KEYBOARD;
					input.m_code = i;
					return input;
				}
			}
			if (CLASS_GAMEPAD.IsMouseLeftButtonPressed())
			{
				input.m_type = ARKActionInput.TYPE_CODE_MOUSE;
				input.m_code = CODE_MOUSE_LBUTTON;
				return input;
			}
			if (CLASS_GAMEPAD.IsMouseMiddleButtonPressed())
			{
				input.m_type = ARKActionInput.TYPE_CODE_MOUSE;
				input.m_code = CODE_MOUSE_MBUTTON;
				return input;
			}
			if (CLASS_GAMEPAD.IsMouseRightButtonPressed())
			{
				input.m_type = ARKActionInput.TYPE_CODE_MOUSE;
				input.m_code = CODE_MOUSE_RBUTTON;
				return input;
			}
			int wheelDiff = CLASS_GAMEPAD.GetMouseWheelDiff();
			if (wheelDiff > 0)
			{
				input.m_type = ARKActionInput.TYPE_CODE_MOUSE;
				input.m_code = CODE_MOUSE_WHEEL_UP;
				return input;
			}
			if (wheelDiff < 0)
			{
				input.m_type = ARKActionInput.TYPE_CODE_MOUSE;
				input.m_code = CODE_MOUSE_WHEEL_DOWN;
				return input;
			}
			if (CLASS_GAMEPAD.IsMouseXButton1Pressed())
			{
				input.m_type = ARKActionInput.TYPE_CODE_MOUSE;
				input.m_code = CODE_MOUSE_XBUTTON1;
				return input;
			}
			if (CLASS_GAMEPAD.IsMouseXButton2Pressed())
			{
				input.m_type = ARKActionInput.TYPE_CODE_MOUSE;
				input.m_code = CODE_MOUSE_XBUTTON2;
				return input;
			}

			// Only connected pads are tested, and the pad's loop position is stored as
			// m_gamepadIndex.
			for (int i = 0; i < CLASS_GAMEPAD.m_allPlayerIndexes.Length; i++)
			{
				if (CLASS_GAMEPAD.IsPadConnected(i))
				{
					for (int b = 0; b < validGamepadButtons.Length; b++)
					{
						if (CLASS_GAMEPAD.IsPadButtonPressed(i, (Buttons)validGamepadButtons[b]))
						{
							input.m_gamepadIndex = i;
							input.m_gamepadCode = validGamepadButtons[b];
							return input;
						}
					}
				}
			}
	
			return input;
		}

		/// <summary>
		/// Clears every binding first, so actions not listed below end up unbound; on
		/// keyboard/mouse these include the aim and weapon direction actions.
		/// </summary>
		public void ResetDefault()
		{
			for (int i = 0; i < MAX_ACTIONS; i++)
			{
				m_actionInputs[i].m_type = ARKActionInput.TYPE_CODE_NONE;
				m_actionInputs[i].m_gamepadIndex = -1;
			}

			SetKeyCode(JUMP, (int)Keys.Space);
			SetKeyCode(MOVE_UP, (int)Keys.W);
			SetKeyCode(MOVE_DOWN, (int)Keys.S);
			SetKeyCode(MOVE_LEFT, (int)Keys.A);
			SetKeyCode(MOVE_RIGHT, (int)Keys.D);
			SetKeyCode(ZOOM, (int)Keys.C);
			SetKeyCode(OBJECTIVE, (int)Keys.F);
			SetKeyCode(ACTION, (int)Keys.E);
			SetKeyCode(CANCEL, (int)Keys.X);
			SetKeyCode(MENU, (int)Keys.Tab);
			SetKeyCode(WEAPON_1, (int)Keys.D1);
			SetKeyCode(WEAPON_2, (int)Keys.D2);
			SetKeyCode(WEAPON_3, (int)Keys.D3);
			SetKeyCode(DASH, (int)Keys.LeftShift);
			SetMouseCode(DRILL, CODE_MOUSE_RBUTTON);
			SetMouseCode(SHOOT, CODE_MOUSE_LBUTTON);
			SetMouseCode(PREV_WEAPON, CODE_MOUSE_WHEEL_UP);
			SetMouseCode(NEXT_WEAPON, CODE_MOUSE_WHEEL_DOWN);

			// Pad defaults go to the last used pad; -1, which IsActionPressed stores for
			// keyboard/mouse, falls back to pad 0.
			int lastUsedPad = CLASS_GAMEPAD.GetLastUsedPad();
			if (lastUsedPad == -1)
				lastUsedPad = 0;

			// PREV_WEAPON and WEAPON_1 to WEAPON_3 get no pad binding and keep index -1.
			SetGamepadCode(JUMP, (int)Buttons.A, lastUsedPad);
			SetGamepadCode(CANCEL, (int)Buttons.B, lastUsedPad);
			SetGamepadCode(MOVE_UP, (int)Buttons.LeftThumbstickUp, lastUsedPad);
			SetGamepadCode(MOVE_DOWN, (int)Buttons.LeftThumbstickDown, lastUsedPad);
			SetGamepadCode(MOVE_LEFT, (int)Buttons.LeftThumbstickLeft, lastUsedPad);
			SetGamepadCode(MOVE_RIGHT, (int)Buttons.LeftThumbstickRight, lastUsedPad);
			SetGamepadCode(AIM_UP, (int)Buttons.RightThumbstickUp, lastUsedPad);
			SetGamepadCode(AIM_DOWN, (int)Buttons.RightThumbstickDown, lastUsedPad);
			SetGamepadCode(AIM_LEFT, (int)Buttons.RightThumbstickLeft, lastUsedPad);
			SetGamepadCode(AIM_RIGHT, (int)Buttons.RightThumbstickRight, lastUsedPad);
			SetGamepadCode(WEAPON_UP, (int)Buttons.DPadUp, lastUsedPad); //DPAD
			SetGamepadCode(WEAPON_DOWN, (int)Buttons.DPadDown, lastUsedPad);
			SetGamepadCode(WEAPON_LEFT, (int)Buttons.DPadLeft, lastUsedPad);
			SetGamepadCode(WEAPON_RIGHT, (int)Buttons.DPadRight, lastUsedPad);
			SetGamepadCode(ZOOM, (int)Buttons.RightShoulder, lastUsedPad);
			SetGamepadCode(OBJECTIVE, (int)Buttons.Y, lastUsedPad);
			SetGamepadCode(ACTION, (int)Buttons.X, lastUsedPad);
			SetGamepadCode(MENU, (int)Buttons.Back, lastUsedPad);
			SetGamepadCode(DRILL, (int)Buttons.RightTrigger, lastUsedPad);
			SetGamepadCode(DASH, (int)Buttons.LeftTrigger, lastUsedPad);
			SetGamepadCode(NEXT_WEAPON, (int)Buttons.LeftShoulder, lastUsedPad);
			SetGamepadCode(SHOOT, (int)Buttons.RightTrigger, lastUsedPad);
		}
	}
}
