using System;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// State of one entry of CLASS_GAMEPAD.m_gpadButtons: UP when released, PRESSED|DOWN on the
	/// first held frame, then DOWN while held.
	/// </summary>
	[Flags]
	public enum GAMEPAD_STATE
	{
		UP = 0,
		DOWN = 1,
		PRESSED = 2,
	}

	/// <summary>
	/// Indexes of the merged button table (keyboard, mouse and the four pads). The soft keys read
	/// 49, 50 and 51 as OK, Cancel and Apply: XBOX360_A, XBOX360_B and XBOX360_X must stay there.
	/// The combinations must stay consecutive.
	/// </summary>
	public enum GAMEPAD_BUTTONS_ENUM
	{
		DPAD_UP = 0,
		DPAD_DOWN,
		DPAD_LEFT,
		DPAD_RIGHT,

		JOY_LEFT_STICK_X_NEGATIVE,
		JOY_LEFT_STICK_X_POSITIVE,
		JOY_LEFT_STICK_Y_POSITIVE,
		JOY_LEFT_STICK_Y_NEGATIVE,
		JOY_LEFT_STICK_AS_ARROW,	// X analogique -1..1
		JOY_LEFT_STICK_AS_ARROW_1,	// Y analogique -1..1

		JOY_RIGHT_STICK_X_NEGATIVE,
		JOY_RIGHT_STICK_X_POSITIVE,
		JOY_RIGHT_STICK_Y_POSITIVE,
		JOY_RIGHT_STICK_Y_NEGATIVE,
		JOY_RIGHT_STICK_AS_ARROW,
		JOY_RIGHT_STICK_AS_ARROW_1,

		PC_MOUSE_LEFT_BUTTON,
		PC_MOUSE_RIGHT_BUTTON,
		PC_MOUSE_MIDDLE_BUTTON,
		PC_MOUSE_XBUTTON1,

		CUSTOM_A,
		CUSTOM_B,
		CUSTOM_X,
		CUSTOM_Y,
		CUSTOM_5,
		CUSTOM_6,
		CUSTOM_7,
		CUSTOM_8,
		CUSTOM_9,
		CUSTOM_10,
		CUSTOM_11,
		CUSTOM_12,
		CUSTOM_13,
		CUSTOM_14,

		DIR_UP,
		DIR_DOWN,
		DIR_LEFT,
		DIR_RIGHT,

		ACTION_A,
		ACTION_B,
		ACTION_X,
		ACTION_Y,
		ACTION_5,
		ACTION_6,
		ACTION_7,
		ACTION_8,

		ANYBUTTONPRESSED,

		XBOX360_START,
		XBOX360_PAUSE,
		XBOX360_A = 49,		// OK des softkeys
		XBOX360_B = 50,		// Cancel des softkeys
		XBOX360_X = 51,		// Apply des softkeys
		XBOX360_LSHOULDER,
		XBOX360_RSHOULDER,

		INPUTSEQUENCECONTROLLER_COMBINATION1,
		INPUTSEQUENCECONTROLLER_COMBINATION2,
		INPUTSEQUENCECONTROLLER_COMBINATION3,
		INPUTSEQUENCECONTROLLER_COMBINATION4,
		INPUTSEQUENCECONTROLLER_COMBINATION5,

		_GPAD_BUTTONS_NB_OF
	}

	/// <summary>
	/// The same indexes as int constants, for the menus.
	/// </summary>
	public static class GAMEPAD_KEYS
	{
		public const int GAMEPAD_UP_BYTEINDEX = (int)GAMEPAD_BUTTONS_ENUM.DPAD_UP;
		public const int GAMEPAD_DOWN_BYTEINDEX = (int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN;
		public const int GAMEPAD_LEFT_BYTEINDEX = (int)GAMEPAD_BUTTONS_ENUM.DPAD_LEFT;
		public const int GAMEPAD_RIGHT_BYTEINDEX = (int)GAMEPAD_BUTTONS_ENUM.DPAD_RIGHT;
		public const int GAMEPAD_AA_BYTEINDEX = (int)GAMEPAD_BUTTONS_ENUM.XBOX360_A;
	}

	public enum GAMEPAD_STICK_ENUM
	{
		LEFT_STICK = 0,
		RIGHT_STICK,
		_GPAD_STICK_NB_OF
	}

	/// <summary>
	/// Eight 45-degree sectors, counter-clockwise from RIGHT.
	/// </summary>
	public enum GAMEPAD_STICK_DIRECTION
	{
		NONE = 0,
		RIGHT,
		UP_RIGHT,
		UP,
		UP_LEFT,
		LEFT,
		DOWN_LEFT,
		DOWN,
		DOWN_RIGHT
	}
}
