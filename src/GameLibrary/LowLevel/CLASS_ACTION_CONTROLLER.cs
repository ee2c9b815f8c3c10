namespace GameLibrary.LowLevel
{
	public class CLASS_ACTION_CONTROLLER
	{
		/// <summary>
		/// The action of ARKControlActions (0..MAX_ACTIONS-1) that drives each CUSTOM_ / stick /
		/// mouse entry of the button table. Pris des liaisons par défaut : A saute, B annule, X et Y
		/// sont ACTION et OBJECTIVE, la souris gauche/droite tire/creuse. BUTTON_8 et BUTTON_10 sont
		/// SHOOT et DRILL, qui partagent la gâchette droite sur la manette (CUSTOM_10 = CUSTOM_8).
		/// Le reste est supposé.
		/// </summary>
		public enum DEFAULT_BUTTONS_ACTION
		{
			BUTTON_A = 0,	// ARKControlActions.JUMP
			BUTTON_B = 1,	// ARKControlActions.CANCEL
			BUTTON_X = 21,	// ARKControlActions.ACTION
			BUTTON_Y = 20,	// ARKControlActions.OBJECTIVE

			BUTTON_UP = 2,	// ARKControlActions.MOVE_UP
			BUTTON_DOWN = 3,	// ARKControlActions.MOVE_DOWN
			BUTTON_LEFT = 4,	// ARKControlActions.MOVE_LEFT
			BUTTON_RIGHT = 5,	// ARKControlActions.MOVE_RIGHT

			BUTTON_AIM_UP = 7,	// ARKControlActions.AIM_UP
			BUTTON_AIM_DOWN = 8,	// ARKControlActions.AIM_DOWN
			BUTTON_AIM_LEFT = 9,	// ARKControlActions.AIM_LEFT
			BUTTON_AIM_RIGHT = 10,	// ARKControlActions.AIM_RIGHT

			BUTTON_MOUSE_LEFT = 6,	// ARKControlActions.SHOOT
			BUTTON_MOUSE_RIGHT = 15,	// ARKControlActions.DRILL
			BUTTON_MOUSE_MIDDLE = 11,	// ARKControlActions.WEAPON_UP
			BUTTON_MOUSE_XBUTTON1 = 12,	// ARKControlActions.WEAPON_DOWN

			BUTTON_5 = 17,	// ARKControlActions.PREV_WEAPON
			BUTTON_6 = 18,	// ARKControlActions.NEXT_WEAPON
			BUTTON_7 = 16,	// ARKControlActions.DASH
			BUTTON_8 = 6,	// ARKControlActions.SHOOT
			BUTTON_9 = 19,	// ARKControlActions.ZOOM
			BUTTON_10 = 15,	// ARKControlActions.DRILL
			BUTTON_11 = 22,	// ARKControlActions.MENU
			BUTTON_12 = 23,	// ARKControlActions.WEAPON_1
			BUTTON_13 = 24,	// ARKControlActions.WEAPON_2
			BUTTON_14 = 25,	// ARKControlActions.WEAPON_3
		}
	}
}
