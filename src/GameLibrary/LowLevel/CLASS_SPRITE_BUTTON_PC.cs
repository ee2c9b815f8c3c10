/*
 * Draws small on-screen pictograms for PC controls: from a game code it chooses a key cap with the
 * bound key's text, a mouse picture, or a fixed stick or direction picture, then draws it. Sixteen
 * sprites and one font are loaded once in Initialize and shared by every draw call, so each call
 * overwrites their position, scale and colour before drawing. DisplayScriptCustomControl takes its
 * placement from a reference sprite, adjusted by the values stored through SetScriptCCParameters,
 * and queues the result for z-sorted drawing. DisplayCustomControl instead places the icon just
 * left of a text position and draws it immediately, sized through GetInputSpriteWidthPC. Flags set
 * by SetScriptId, SetObjectiveId and m_useMouseWheel change which action or picture a code
 * resolves to.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using HELLYEAH_4_0.PCONLY;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Owns its sprites and font, so Dispose must be called to release them; drawing after Dispose
	/// fails because the fields are null.
	/// </summary>
	public class CLASS_SPRITE_BUTTON_PC : IDisposable
	{
		/// <summary>
		/// Multiplier applied on top of the key sprite's smaller scale to get the label font scale;
		/// a key sprite at scale 0.8 gives a font scale of 0.8 * 1.15 = 0.92.
		/// </summary>
		private const float PICTO_FNT_SCALE = 1.15f;

		/// <summary>
		/// Key cap backdrop; the key's text is drawn over it with m_inputKeyFontPC at the same
		/// centre.
		/// </summary>
		private CLASS_SPR m_inputKeySpritePC;
		private CLASS_FNT m_inputKeyFontPC;
		private CLASS_SPR m_inputMouseCenterPC;
		private CLASS_SPR m_inputMouseDefaultPC;
		private CLASS_SPR m_inputMouseDirsPC;
		private CLASS_SPR m_inputMouseLeftBtPC;
		private CLASS_SPR m_inputMouseRightBtPC;
		private CLASS_SPR m_inputMouseWheelUpPC;
		private CLASS_SPR m_inputMouseWheelDownPC;
		private CLASS_SPR m_inputLSSpritePC;
		private CLASS_SPR m_inputLS1SpritePC;
		private CLASS_SPR m_inputLS2SpritePC;
		private CLASS_SPR m_inputLS360SpritePC;
		private CLASS_SPR m_inputRS1SpritePC;
		private CLASS_SPR m_inputRS2SpritePC;
		private CLASS_SPR m_inputRS3SpritePC;
		private CLASS_SPR m_inputRS4SpritePC;

		/// <summary>
		/// Read only by the script drawing path through ApplyAlignmentX; NONE leaves X unchanged.
		/// </summary>
		private SPRB_ALIGNMENT m_alignment = SPRB_ALIGNMENT.NONE;
		/// <summary>
		/// Added to the texture width before halving in ApplyAlignmentX, so it widens the alignment
		/// shift.
		/// </summary>
		private int m_additionalSpacingWidth = 0;
		private int m_offsetX = 0;
		private int m_offsetY = 0;
		/// <summary>
		/// Multiplies the icon scale in the script path after alignment, so the alignment shift
		/// uses the unmultiplied scale.
		/// </summary>
		private float m_mulScale = 1.0f;
		/// <summary>
		/// Code used by the one-argument DisplayScriptCustomControl; with the default -1 no action
		/// is found and a key cap showing "?" is drawn.
		/// </summary>
		public int m_gameCode = -1;

		/// <summary>
		/// Turns game code 0 from SHOOT into DRILL; it is only ever set to true here, never
		/// cleared.
		/// </summary>
		public bool m_useDrillInstead = false;
		/// <summary>
		/// Makes game code 3 draw and measure like code 2 (the mouse direction picture).
		/// </summary>
		public bool m_useMouseDirsInstead = false;
		/// <summary>
		/// When set, NEXT_WEAPON and ZOOM show wheel up and wheel down pictures whatever their
		/// actual binding is.
		/// </summary>
		public bool m_useMouseWheel = false;


		/// <summary>
		/// Leaves m_gameCode at -1, so callers pass a code to the two-argument methods or use the
		/// other constructor.
		/// </summary>
		public CLASS_SPRITE_BUTTON_PC()
		{
			this.Initialize();
		}
		public CLASS_SPRITE_BUTTON_PC(int gameCode)
		{
			this.m_gameCode = gameCode;
			this.Initialize();
		}

		#region Functions

		/// <summary>
		/// Loads every sprite and the font through the shared content manager and sprite batch of
		/// ARKGUIComponent, so those statics must be ready before any instance is built.
		/// </summary>
		private void Initialize()
		{
			m_inputKeySpritePC = new CLASS_SPR("PCONLY/MENUS/PCKEY", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputMouseCenterPC = new CLASS_SPR("PCONLY/MENUS/MOUSECENTER", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputMouseDefaultPC = new CLASS_SPR("PCONLY/MENUS/MOUSEDEFAULT", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputMouseDirsPC = new CLASS_SPR("PCONLY/MENUS/MOUSEDIRECTIONS", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputMouseLeftBtPC = new CLASS_SPR("PCONLY/MENUS/MOUSELEFTBT", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputMouseRightBtPC = new CLASS_SPR("PCONLY/MENUS/MOUSERIGHTBT", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputMouseWheelUpPC = new CLASS_SPR("PCONLY/MENUS/MOUSEWHEELUP", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputMouseWheelDownPC = new CLASS_SPR("PCONLY/MENUS/MOUSEWHEELDOWN", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputLSSpritePC = new CLASS_SPR("PCONLY/MENUS/LS", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputLS1SpritePC = new CLASS_SPR("PCONLY/MENUS/LS1", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputLS2SpritePC = new CLASS_SPR("PCONLY/MENUS/LS2", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputLS360SpritePC = new CLASS_SPR("PCONLY/MENUS/LS360", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputRS1SpritePC = new CLASS_SPR("PCONLY/MENUS/RS1", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputRS2SpritePC = new CLASS_SPR("PCONLY/MENUS/RS2", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputRS3SpritePC = new CLASS_SPR("PCONLY/MENUS/RS3", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);
			m_inputRS4SpritePC = new CLASS_SPR("PCONLY/MENUS/RS4", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);

			m_inputKeyFontPC = new CLASS_FNT("GAME/FONTS/INT_Radar_(good_girl)", HELLYEAH_4_0.GUI.ARKGUIComponent.s_contentManager, HELLYEAH_4_0.GUI.ARKGUIComponent.s_spriteBatch);

			// Initial font scale and tighter character spacing; the draw methods overwrite the
			// scale on each call, but the spacing stays.
			m_inputKeyFontPC.m_fntScaleX = PICTO_FNT_SCALE;
			m_inputKeyFontPC.m_fntScaleY = m_inputKeyFontPC.m_fntScaleX;
			m_inputKeyFontPC.Ark_FntSetCharSpace(-3);
		}

		/// <summary>
		/// Each field is nulled after disposal so a second Dispose call does nothing.
		/// </summary>
		public void Dispose()
		{
			// DISPOSE THE SPR OR FNT (do not forget to put it to null)
			if (m_inputKeySpritePC != null) { m_inputKeySpritePC.Dispose(); m_inputKeySpritePC = null; }
			if (m_inputMouseCenterPC != null) { m_inputMouseCenterPC.Dispose(); m_inputMouseCenterPC = null; }
			if (m_inputMouseDefaultPC != null) { m_inputMouseDefaultPC.Dispose(); m_inputMouseDefaultPC = null; }
			if (m_inputMouseDirsPC != null) { m_inputMouseDirsPC.Dispose(); m_inputMouseDirsPC = null; }
			if (m_inputMouseLeftBtPC != null) { m_inputMouseLeftBtPC.Dispose(); m_inputMouseLeftBtPC = null; }
			if (m_inputMouseRightBtPC != null) { m_inputMouseRightBtPC.Dispose(); m_inputMouseRightBtPC = null; }
			if (m_inputMouseWheelUpPC != null) { m_inputMouseWheelUpPC.Dispose(); m_inputMouseWheelUpPC = null; }
			if (m_inputMouseWheelDownPC != null) { m_inputMouseWheelDownPC.Dispose(); m_inputMouseWheelDownPC = null; }
			if (m_inputLSSpritePC != null) { m_inputLSSpritePC.Dispose(); m_inputLSSpritePC = null; }
			if (m_inputLS1SpritePC != null) { m_inputLS1SpritePC.Dispose(); m_inputLS1SpritePC = null; }
			if (m_inputLS2SpritePC != null) { m_inputLS2SpritePC.Dispose(); m_inputLS2SpritePC = null; }
			if (m_inputLS360SpritePC != null) { m_inputLS360SpritePC.Dispose(); m_inputLS360SpritePC = null; }
			if (m_inputRS1SpritePC != null) { m_inputRS1SpritePC.Dispose(); m_inputRS1SpritePC = null; }
			if (m_inputRS2SpritePC != null) { m_inputRS2SpritePC.Dispose(); m_inputRS2SpritePC = null; }
			if (m_inputRS3SpritePC != null) { m_inputRS3SpritePC.Dispose(); m_inputRS3SpritePC = null; }
			if (m_inputRS4SpritePC != null) { m_inputRS4SpritePC.Dispose(); m_inputRS4SpritePC = null; }
			if (m_inputKeyFontPC != null) { m_inputKeyFontPC.Dispose(); m_inputKeyFontPC = null; }
		}

		/// <summary>
		/// Only ids 3 and 40 have an effect, and each only sets a flag to true; any other id leaves
		/// the flags as they are.
		/// </summary>
		public void SetScriptId(int scriptId)
		{
			if (scriptId == 3)
			{
				this.m_useDrillInstead = true;
			}
			if (scriptId == 40)
			{
				this.m_useMouseDirsInstead = true;
			}
		}

		/// <summary>
		/// Objectives 6 and 14 switch code 0 to the DRILL action; other ids change nothing.
		/// </summary>
		public void SetObjectiveId(int objectiveId)
		{
			if (objectiveId == 14 || objectiveId == 6)
			{
				this.m_useDrillInstead = true;
			}
		}

		/// <summary>
		/// Codes listed here skip the binding lookup entirely and draw a fixed stick or direction
		/// picture chosen by code.
		/// </summary>
		public static bool IsSpecialGameCode(int gameCode)
		{
			switch (gameCode)
			{
				case 2:
				case 3:
				case 22:
				case 23:
				case 8:
				case 14:
				case 15:
				case 16:
				case 17:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Maps a game code to an index into CLASS_GAMEPAD.m_allControlsPC.m_actionInputs; codes
		/// without a case, including the special ones and 5, return -1, which the draw methods
		/// treat as "draw a key cap with ?".
		/// </summary>
		public int GetActionFromGameCode(int gameCode)
		{
			switch (gameCode)
			{
				case 0:
					{
						if (this.m_useDrillInstead == false)
						{
							return ARKControlActions.SHOOT;
						}
						else
						{
							return ARKControlActions.DRILL;
						}
					}
				case 1:
					return ARKControlActions.DASH;
				case 4:
					return ARKControlActions.MENU;
				case 6:
					return ARKControlActions.NEXT_WEAPON;
				case 7:
					return ARKControlActions.ZOOM;
				case 9:
					return ARKControlActions.JUMP;
				case 10:
					return ARKControlActions.CANCEL;
				case 11:
					return ARKControlActions.ACTION;
				case 12:
					return ARKControlActions.OBJECTIVE;
				case 13:
					return ARKControlActions.MOVE_LEFT;
			}

			return -1;
		}

		/// <summary>
		/// Text form of a code for use in strings. Bound codes read the current PC binding's short
		/// string; code 0 always reads SHOOT because this static method cannot see
		/// m_useDrillInstead. Direction and stick codes return fixed literals, 5 returns the Enter
		/// key's text, and unknown codes return "?".
		/// </summary>
		public static string GetActionStringFromGameCode(int gameCode)
		{
			switch (gameCode)
			{
				case 0:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.SHOOT].GetKeyboardMouseInputShortString();
				case 1:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.DASH].GetKeyboardMouseInputShortString();
				case 2:
					return "4568";
				case 3:
					return "QSDZ";
				case 4:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.MENU].GetKeyboardMouseInputShortString();
				case 5:
					return ARKActionInput.GetKeyboardInputShortStringFromCode((int)Microsoft.Xna.Framework.Input.Keys.Enter);
				case 6:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.NEXT_WEAPON].GetKeyboardMouseInputShortString();
				case 7:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.ZOOM].GetKeyboardMouseInputShortString();
				case 8:
					return "QD";
				case 9:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.JUMP].GetKeyboardMouseInputShortString();
				case 10:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.CANCEL].GetKeyboardMouseInputShortString();
				case 11:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.ACTION].GetKeyboardMouseInputShortString();
				case 12:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.OBJECTIVE].GetKeyboardMouseInputShortString();
				case 13:
					return CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[ARKControlActions.MOVE_LEFT].GetKeyboardMouseInputShortString();
				case 14:
					return "1/2";
				case 15:
					return "LS";
				case 16:
					return "1/4";
				case 17:
					return "360";
			}

			return "?";
		}

		/// <summary>
		/// Copies placement, scale, colour, shader and camera flags from the reference sprite into
		/// both the spr and gph fields of the icon, so later adjustments to the gph fields start
		/// from the reference's placement. Must run before ApplyAlignmentX, which reads the copied
		/// gph scale.
		/// </summary>
		public static void CopySpriteFlagsControl(CLASS_SPR originalSpr, CLASS_SPR controlSpr)
		{
			controlSpr.m_gphCameraOn = controlSpr.m_sprCameraOn = originalSpr.m_sprCameraOn;
			controlSpr.m_gphShaderType = controlSpr.m_sprShaderType = originalSpr.m_sprShaderType;
			controlSpr.m_gphX = controlSpr.m_sprX = originalSpr.m_sprX;
			controlSpr.m_gphY = controlSpr.m_sprY = originalSpr.m_sprY;
			controlSpr.m_gphZ = controlSpr.m_sprZ = originalSpr.m_sprZ;
			controlSpr.m_gphScaleX = controlSpr.m_sprScaleX = originalSpr.m_sprScaleX;
			controlSpr.m_gphScaleY = controlSpr.m_sprScaleY = originalSpr.m_sprScaleY;
			controlSpr.m_sprRGBAHexa = originalSpr.m_sprRGBAHexa;

			controlSpr.m_gphDecX = originalSpr.m_gphDecX;
			controlSpr.m_gphDecY = originalSpr.m_gphDecY;
			controlSpr.m_gphDecScaleX = originalSpr.m_gphDecScaleX;
			controlSpr.m_gphDecScaleY = originalSpr.m_gphDecScaleY;
		}

		/// <summary>
		/// Font variant: the reference sprite's spr values go into the font's fnt fields, while
		/// camera and shader go into its gph fields.
		/// </summary>
		public static void CopySpriteFlagsControl(CLASS_SPR originalSpr, CLASS_FNT controlFnt)
		{
			controlFnt.m_gphCameraOn = originalSpr.m_sprCameraOn;
			controlFnt.m_gphShaderType = originalSpr.m_sprShaderType;
			controlFnt.m_fntX = originalSpr.m_sprX;
			controlFnt.m_fntY = originalSpr.m_sprY;
			controlFnt.m_fntZ = originalSpr.m_sprZ;
			controlFnt.m_fntScaleX = originalSpr.m_sprScaleX;
			controlFnt.m_fntScaleY = originalSpr.m_sprScaleY;
			controlFnt.m_fntRGBAHexa = originalSpr.m_sprRGBAHexa;

			controlFnt.m_gphDecX = originalSpr.m_gphDecX;
			controlFnt.m_gphDecY = originalSpr.m_gphDecY;
			controlFnt.m_gphDecScaleX = originalSpr.m_gphDecScaleX;
			controlFnt.m_gphDecScaleY = originalSpr.m_gphDecScaleY;
		}

		/// <summary>
		/// Stored values apply to every later script draw on this instance until set again.
		/// </summary>
		public void SetScriptCCParameters(SPRB_ALIGNMENT alignment, int additionalSpacingWidth, int offsetX, int offsetY, float mulScale)
		{
			m_alignment = alignment;
			m_additionalSpacingWidth = additionalSpacingWidth;
			m_offsetX = offsetX;
			m_offsetY = offsetY;
			m_mulScale = mulScale;
		}

		/// <summary>
		/// Uses the code stored at construction.
		/// </summary>
		public void DisplayScriptCustomControl(CLASS_SPR originalSpr)
		{
			this.DisplayScriptCustomControl(this.m_gameCode, originalSpr);
		}

		/// <summary>
		/// Shifts X by half of (texture width + extra spacing) times the effective scale (gph scale
		/// plus decal scale). Example: texture width 40, spacing 8, scale 1, decal scale 0 gives a
		/// shift of 24 to the left for LEFT or 24 to the right for RIGHT.
		/// </summary>
		protected void ApplyAlignmentX(CLASS_SPR spr)
		{
			if (m_alignment == SPRB_ALIGNMENT.LEFT)
			{
				spr.m_gphX -= ((float)(spr.m_texWidth + m_additionalSpacingWidth) * (spr.m_gphScaleX + spr.m_gphDecScaleX) / 2.0f);
			}
			else if (m_alignment == SPRB_ALIGNMENT.RIGHT)
			{
				spr.m_gphX += ((float)(spr.m_texWidth + m_additionalSpacingWidth) * (spr.m_gphScaleX + spr.m_gphDecScaleX) / 2.0f);
			}
		}

		/// <summary>
		/// Resolves the code in three steps: special codes draw a fixed picture and return; codes
		/// with an action draw a mouse picture or a key cap depending on the binding; anything else
		/// falls through to a key cap showing "?". Every result is queued with the ...ToZSort calls
		/// rather than drawn immediately.
		/// </summary>
		public void DisplayScriptCustomControl(int gameCode, CLASS_SPR originalSpr)
		{
			bool isMouseKey = false;
			int mouseKeyCode = -1;
			string keyboardKeyString = "?";
			// Worked out before the special check because the mouse branch below indexes the
			// bindings with it.
			int actionFromGameCode = this.GetActionFromGameCode(gameCode);

			if (IsSpecialGameCode(gameCode))
			{
				CLASS_SPR iconSpr;

				// Remaps before the switch so code 3 lands in the mouse direction case.
				if (this.m_useMouseDirsInstead == true && gameCode == 3)
				{
					gameCode = 2;
				}

				// Default for special codes that have no case of their own, such as 3 and 8.
				iconSpr = m_inputLSSpritePC;
				switch (gameCode)
				{
					case 22:
						{
							iconSpr = m_inputLS1SpritePC;
							break;
						}
					case 23:
						{
							iconSpr = m_inputLS2SpritePC;
							break;
						}
					case 2:
						{
							CLASS_SPR currentArrow = m_inputMouseDirsPC;
							// While the mouse timer flag is set the plain mouse picture replaces
							// the direction arrows.
							if (CLASS_GAMEPAD.m_inputMouseTimerFlag)
							{
								currentArrow = m_inputMouseDefaultPC;
							}
							CopySpriteFlagsControl(originalSpr, currentArrow);

							// Order matters: align from the copied scale, then add offsets, then
							// apply mulScale.
							ApplyAlignmentX(currentArrow);
							currentArrow.m_gphX += (float)this.m_offsetX;
							currentArrow.m_gphY += (float)this.m_offsetY;
							currentArrow.m_gphScaleX *= this.m_mulScale;
							currentArrow.m_gphScaleY *= this.m_mulScale;

							currentArrow.Ark_SprDisplayToZSort();

							return;
						}
					case 13:
						{
							iconSpr = m_inputRS1SpritePC;
							break;
						}
					case 14:
						{
							iconSpr = m_inputRS2SpritePC;
							break;
						}
					case 15:
						{
							iconSpr = m_inputRS3SpritePC;
							break;
						}
					case 16:
						{
							iconSpr = m_inputRS4SpritePC;
							break;
						}
					case 17:
						{
							iconSpr = m_inputLS360SpritePC;
							break;
						}
					case 18:
						break;
					case 19:
						break;
					case 20:
						break;
					case 21:
						break;
				}

				CopySpriteFlagsControl(originalSpr, iconSpr);

				ApplyAlignmentX(iconSpr);
				iconSpr.m_gphX += (float)this.m_offsetX;
				iconSpr.m_gphY += (float)this.m_offsetY;
				iconSpr.m_gphScaleX *= this.m_mulScale;
				iconSpr.m_gphScaleY *= this.m_mulScale;

				iconSpr.Ark_SprDisplayToZSort();
				return;
			}
			else if (actionFromGameCode != -1)
			{
				// The wheel override is checked first; when it applies, the binding's own type is
				// not consulted.
				if (this.m_useMouseWheel == true)
				{
					switch (actionFromGameCode)
					{
						case ARKControlActions.NEXT_WEAPON:
							{
								mouseKeyCode = ARKControlActions.CODE_MOUSE_WHEEL_UP;
								isMouseKey = true;
								break;
							}
						case ARKControlActions.ZOOM:
							{
								mouseKeyCode = ARKControlActions.CODE_MOUSE_WHEEL_DOWN;
								isMouseKey = true;
								break;
							}
					}
				}

				if (isMouseKey == false)
				{
					// A mouse binding supplies its code for the picture choice; otherwise the
					// binding's short text is used as the key label.
					if (CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].m_type == ARKActionInput.TYPE_CODE_MOUSE)
					{
						isMouseKey = true;
						mouseKeyCode = CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].m_code;
					}
					else
					{
						keyboardKeyString = CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].GetKeyboardMouseInputShortString();
					}
				}
			}

			if (isMouseKey == true) // It's a mouse pictogram
			{
				// With the timer flag set, the picture follows the mouse code and unknown codes
				// keep the default picture. Without it, the default is used unless the binding
				// itself is a wheel, which shows the centre picture; that branch reads the
				// binding's code, not mouseKeyCode.
				CLASS_SPR currentMouseIcon = m_inputMouseDefaultPC;
				if (CLASS_GAMEPAD.m_inputMouseTimerFlag)
				{
					switch (mouseKeyCode)
					{
						case ARKControlActions.CODE_MOUSE_LBUTTON: { currentMouseIcon = m_inputMouseLeftBtPC; break; }
						case ARKControlActions.CODE_MOUSE_RBUTTON: { currentMouseIcon = m_inputMouseRightBtPC; break; }
						case ARKControlActions.CODE_MOUSE_MBUTTON: { currentMouseIcon = m_inputMouseCenterPC; break; }
						case ARKControlActions.CODE_MOUSE_WHEEL_UP: { currentMouseIcon = m_inputMouseWheelUpPC; break; }
						case ARKControlActions.CODE_MOUSE_WHEEL_DOWN: { currentMouseIcon = m_inputMouseWheelDownPC; break; }
					}
				}
				else
				{
					switch (CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].m_code)
					{
						case ARKControlActions.CODE_MOUSE_WHEEL_UP: { currentMouseIcon = m_inputMouseCenterPC; break; }
						case ARKControlActions.CODE_MOUSE_WHEEL_DOWN: { currentMouseIcon = m_inputMouseCenterPC; break; }
					}
				}

				CopySpriteFlagsControl(originalSpr, currentMouseIcon);

				ApplyAlignmentX(currentMouseIcon);
				currentMouseIcon.m_gphX += (float)this.m_offsetX;
				currentMouseIcon.m_gphY += (float)this.m_offsetY;
				currentMouseIcon.m_gphScaleX *= this.m_mulScale;
				currentMouseIcon.m_gphScaleY *= this.m_mulScale;

				currentMouseIcon.Ark_SprDisplayToZSort();
			}
			else // It's a keyboard pictogram
			{
				// The font takes the same reference values as the key sprite, but only the sprite
				// is aligned; the font's X and Y are then copied from the aligned sprite so the
				// label sits on the cap's centre.
				CopySpriteFlagsControl(originalSpr, m_inputKeySpritePC);
				CopySpriteFlagsControl(originalSpr, m_inputKeyFontPC);

				ApplyAlignmentX(m_inputKeySpritePC);
				m_inputKeyFontPC.m_fntX = m_inputKeySpritePC.m_gphX;
				m_inputKeyFontPC.m_fntCameraOn = m_inputKeySpritePC.m_sprCameraOn;

				m_inputKeyFontPC.m_fntX = m_inputKeySpritePC.m_gphX;
				m_inputKeyFontPC.m_fntY = m_inputKeySpritePC.m_gphY;
				// Labels are upper-cased before display.
				m_inputKeyFontPC.Ark_FntSetText(keyboardKeyString.ToUpper());
				// The font's low byte is cleared and the sprite's colour value is ORed in.
				m_inputKeyFontPC.m_fntRGBAHexa &= 0xFFFFFF00U;
				m_inputKeyFontPC.m_fntRGBAHexa |= m_inputKeySpritePC.m_sprRGBAHexa;
				m_inputKeyFontPC.m_fntShaderType = m_inputKeySpritePC.m_sprShaderType;
				m_inputKeyFontPC.m_fntCameraOn = m_inputKeySpritePC.m_sprCameraOn;
				// Offsets go on both the font and the sprite, but mulScale only on the sprite; the
				// font scale is then derived from it.
				m_inputKeyFontPC.m_gphX += (float)this.m_offsetX;
				m_inputKeyFontPC.m_gphY += (float)this.m_offsetY;
				m_inputKeySpritePC.m_gphX += (float)this.m_offsetX;
				m_inputKeySpritePC.m_gphY += (float)this.m_offsetY;
				m_inputKeySpritePC.m_gphScaleX *= this.m_mulScale;
				m_inputKeySpritePC.m_gphScaleY *= this.m_mulScale;
				// Uses the smaller of the two sprite scales so the label fits the cap; scales 0.9
				// and 0.8 give 0.8 * 1.15 = 0.92 for both font axes.
				float fntScale = (m_inputKeySpritePC.m_gphScaleY < m_inputKeySpritePC.m_gphScaleX) ? m_inputKeySpritePC.m_gphScaleY : m_inputKeySpritePC.m_gphScaleX;
				m_inputKeyFontPC.m_fntScaleX = fntScale * PICTO_FNT_SCALE;
				m_inputKeyFontPC.m_fntScaleY = m_inputKeyFontPC.m_fntScaleX;

				// The font is queued before the sprite; their relative order in the z sort is left
				// to the queue.
				m_inputKeyFontPC.Ark_FntDisplayToZSort();
				m_inputKeySpritePC.Ark_SprDisplayToZSort();
			}
		}

		/// <summary>
		/// Mirrors the decision made by the draw methods: false for special codes, for
		/// wheel-overridden actions and for mouse bindings, true otherwise, including unknown codes
		/// that would draw "?".
		/// </summary>
		public bool IsCustomControlKeyboard(int gameCode)
		{
			int actionFromGameCode = this.GetActionFromGameCode(gameCode);

			if (IsSpecialGameCode(gameCode))
			{
				return false;
			}
			else if (actionFromGameCode != -1)
			{
				if (this.m_useMouseWheel == true)
				{
					if (actionFromGameCode == ARKControlActions.NEXT_WEAPON ||
						actionFromGameCode == ARKControlActions.ZOOM)
					{
						return false;
					}
				}

				if (CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].m_type == ARKActionInput.TYPE_CODE_MOUSE)
				{
					return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Places the icon so its right edge sits fntCharSpace * scale.X left of the text's scaled
		/// left edge, vertically centred on the text box. Example: position.X 100, origin.X 0,
		/// scale.X 1, width 48, char space 2 gives a centre X of 100 - (24 + 2) = 74, so the icon
		/// ends at 98. The icon is drawn immediately with Ark_SprDisplay rather than queued.
		/// </summary>
		public void DisplayCustomControl(GameTime _gameTime, int gameCode, bool fntCameraOn, Vector2 position, Vector2 origin, Vector2 scale, Vector2 taille, float fntCharSpace, uint fntRGBAHexa)
		{
			bool isMouseKey = false;
			int mouseKeyCode = -1;
			string keyboardKeyString = "?";
			int actionFromGameCode = this.GetActionFromGameCode(gameCode);
			// Width is the unscaled width from GetInputSpriteWidthPC multiplied by scale.X.
			// Example: scale.X 0.5 gives scaleMul 1.5, so the result is 0.75 times the largest
			// width, which stops icons shrinking below that size for small text.
			float currentSprWidth = this.GetInputSpriteWidthPC(gameCode, scale.X) * scale.X;

			if (IsSpecialGameCode(gameCode))
			{
				CLASS_SPR iconSpr;

				// Same remap as in the script path, so code 3 draws the mouse direction picture.
				if (this.m_useMouseDirsInstead == true && gameCode == 3)
				{
					gameCode = 2;
				}

				iconSpr = m_inputLSSpritePC;
				switch (gameCode)
				{
					case 22:
						{
							iconSpr = m_inputLS1SpritePC;
							break;
						}
					case 23:
						{
							iconSpr = m_inputLS2SpritePC;
							break;
						}
					case 2:
						{
							CLASS_SPR currentArrow = m_inputMouseDirsPC;
							if (CLASS_GAMEPAD.m_inputMouseTimerFlag)
							{
								currentArrow = m_inputMouseDefaultPC;
							}
							// Scale is derived from the shared width so every icon comes out
							// equally wide whatever its texture width; the Y scale copies X to
							// keep the aspect ratio.
							currentArrow.m_gphScaleX = currentSprWidth / currentArrow.m_texWidth;
							currentArrow.m_gphScaleY = currentArrow.m_gphScaleX;
							currentArrow.m_sprCameraOn = fntCameraOn;
							currentArrow.m_gphX = position.X - (origin.X * scale.X) - ((currentSprWidth / 2f) + (fntCharSpace * scale.X));
							currentArrow.m_gphY = position.Y - (origin.Y * scale.Y) + (taille.Y * scale.Y / 2f);
							// The low byte is cleared and the text colour is ORed in, so the icon
							// follows the text's colour value.
							currentArrow.m_sprRGBAHexa &= 0xFFFFFF00U;
							currentArrow.m_sprRGBAHexa |= fntRGBAHexa;
							currentArrow.m_sprShaderGlobalOn = true;

							currentArrow.Ark_SprDisplay(_gameTime);

							return;
						}
					case 13:
						{
							iconSpr = m_inputRS1SpritePC;
							break;
						}
					case 14:
						{
							iconSpr = m_inputRS2SpritePC;
							break;
						}
					case 15:
						{
							iconSpr = m_inputRS3SpritePC;
							break;
						}
					case 16:
						{
							iconSpr = m_inputRS4SpritePC;
							break;
						}
					case 17:
						{
							iconSpr = m_inputLS360SpritePC;
							break;
						}
					case 18:
						break;
					case 19:
						break;
					case 20:
						break;
					case 21:
						break;
				}

				// Same placement rule as the mouse direction case, applied to the chosen stick
				// picture.
				iconSpr.m_gphScaleX = currentSprWidth / iconSpr.m_texWidth;
				iconSpr.m_gphScaleY = iconSpr.m_gphScaleX;
				iconSpr.m_sprCameraOn = fntCameraOn;
				iconSpr.m_gphX = position.X - (origin.X * scale.X) - ((currentSprWidth/2f) + (fntCharSpace * scale.X));
				iconSpr.m_gphY = position.Y - (origin.Y * scale.Y) + (taille.Y * scale.Y / 2f);
				iconSpr.m_sprRGBAHexa &= 0xFFFFFF00U;
				iconSpr.m_sprRGBAHexa |= fntRGBAHexa;
				iconSpr.m_sprShaderGlobalOn = true;

				iconSpr.Ark_SprDisplay(_gameTime);
				return;
			}
			else if (actionFromGameCode != -1)
			{
				// Same binding resolution as the script path: the wheel override first, then the
				// binding's own type.
				if (this.m_useMouseWheel == true)
				{
					switch (actionFromGameCode)
					{
						case ARKControlActions.NEXT_WEAPON:
							{
								isMouseKey = true;
								mouseKeyCode = ARKControlActions.CODE_MOUSE_WHEEL_UP;
								break;
							}
						case ARKControlActions.ZOOM:
							{
								isMouseKey = true;
								mouseKeyCode = ARKControlActions.CODE_MOUSE_WHEEL_DOWN;
								break;
							}
					}
				}

				if (isMouseKey == false)
				{
					if (CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].m_type == ARKActionInput.TYPE_CODE_MOUSE)
					{
						isMouseKey = true;
						mouseKeyCode = CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].m_code;
					}
					else
					{
						keyboardKeyString = CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].GetKeyboardMouseInputShortString();
					}
				}
			}

			if (isMouseKey) // It's a mouse pictogram
			{
				// Same picture choice as the script path, including the centre picture for wheel
				// bindings when the timer flag is off.
				CLASS_SPR currentMouseIcon = m_inputMouseDefaultPC;
				if (CLASS_GAMEPAD.m_inputMouseTimerFlag)
				{
					switch (mouseKeyCode)
					{
						case ARKControlActions.CODE_MOUSE_LBUTTON: { currentMouseIcon = m_inputMouseLeftBtPC; break; }
						case ARKControlActions.CODE_MOUSE_RBUTTON: { currentMouseIcon = m_inputMouseRightBtPC; break; }
						case ARKControlActions.CODE_MOUSE_MBUTTON: { currentMouseIcon = m_inputMouseCenterPC; break; }
						case ARKControlActions.CODE_MOUSE_WHEEL_UP: { currentMouseIcon = m_inputMouseWheelUpPC; break; }
						case ARKControlActions.CODE_MOUSE_WHEEL_DOWN: { currentMouseIcon = m_inputMouseWheelDownPC; break; }
					}
				}
				else
				{
					switch (CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].m_code)
					{
						case ARKControlActions.CODE_MOUSE_WHEEL_UP: { currentMouseIcon = m_inputMouseCenterPC; break; }
						case ARKControlActions.CODE_MOUSE_WHEEL_DOWN: { currentMouseIcon = m_inputMouseCenterPC; break; }
					}
				}

				currentMouseIcon.m_gphScaleX = currentSprWidth / currentMouseIcon.m_texWidth;
				currentMouseIcon.m_gphScaleY = currentMouseIcon.m_gphScaleX;
				currentMouseIcon.m_sprCameraOn = fntCameraOn;
				currentMouseIcon.m_gphX = position.X - (origin.X * scale.X) - ((currentSprWidth / 2) + (fntCharSpace * scale.X));
				currentMouseIcon.m_gphY = position.Y - (origin.Y * scale.Y) + (taille.Y * scale.Y / 2f);
				currentMouseIcon.m_sprRGBAHexa &= 0xFFFFFF00U;
				currentMouseIcon.m_sprRGBAHexa |= fntRGBAHexa;
				currentMouseIcon.m_sprShaderGlobalOn = true;

				currentMouseIcon.Ark_SprDisplay(_gameTime);
			}
			else // It's a keyboard pictogram
			{
				// The key cap is drawn first so the label drawn after it appears on top.
				m_inputKeySpritePC.m_gphScaleX = currentSprWidth / m_inputKeySpritePC.m_texWidth;
				m_inputKeySpritePC.m_gphScaleY = m_inputKeySpritePC.m_gphScaleX;
				m_inputKeySpritePC.m_sprCameraOn = fntCameraOn;
				m_inputKeySpritePC.m_gphX = position.X - (origin.X * scale.X) - ((currentSprWidth / 2f) + (fntCharSpace * scale.X));
				m_inputKeySpritePC.m_gphY = position.Y - (origin.Y * scale.Y) + (taille.Y * scale.Y / 2f);
				m_inputKeySpritePC.m_sprRGBAHexa &= 0xFFFFFF00U;
				m_inputKeySpritePC.m_sprRGBAHexa |= fntRGBAHexa;
				m_inputKeySpritePC.m_sprShaderGlobalOn = true;

				m_inputKeySpritePC.Ark_SprDisplay(_gameTime);

				// The font scale follows the cap's smaller scale times 1.15, and the label takes
				// the cap's centre and the text colour.
				float fntScale = (m_inputKeySpritePC.m_gphScaleY < m_inputKeySpritePC.m_gphScaleX) ? m_inputKeySpritePC.m_gphScaleY : m_inputKeySpritePC.m_gphScaleX;
				m_inputKeyFontPC.m_fntScaleX = fntScale * PICTO_FNT_SCALE;
				m_inputKeyFontPC.m_fntScaleY = m_inputKeyFontPC.m_fntScaleX;
				m_inputKeyFontPC.m_fntCameraOn = fntCameraOn;
				m_inputKeyFontPC.m_fntX = m_inputKeySpritePC.m_gphX;
				m_inputKeyFontPC.m_fntY = m_inputKeySpritePC.m_gphY;
				m_inputKeyFontPC.Ark_FntSetText(keyboardKeyString.ToUpper());
				m_inputKeyFontPC.m_fntRGBAHexa &= 0xFFFFFF00U;
				m_inputKeyFontPC.m_fntRGBAHexa |= fntRGBAHexa;
				m_inputKeyFontPC.m_fntShaderGlobalOn = true;

				m_inputKeyFontPC.Ark_FntDisplay(_gameTime);
			}
		}

		/// <summary>
		/// Returns one of three fixed largest widths from CLASS_GAMEPAD (mouse, stick or direction,
		/// key), chosen the same way the draw methods choose the picture. The result does not
		/// include the text scale; the caller multiplies by it.
		/// </summary>
		public float GetInputSpriteWidthPC(int gameCode, float originalFontScaleX)
		{
			int actionFromGameCode = this.GetActionFromGameCode(gameCode);
			float scaleMul = 1.0f;

			// Raises small scales so that width * scale never drops below 0.75 of the base; zero,
			// negative and 0.75-or-larger scales leave the multiplier at 1.
			if(originalFontScaleX > 0.0f && originalFontScaleX < 0.75f)
			{
				scaleMul = 0.75f / originalFontScaleX;
			}

			if (IsSpecialGameCode(gameCode))
			{
				// Code 3 remapped to mouse directions and code 2 both get the mouse width; every
				// other special code gets the stick or direction width.
				if (this.m_useMouseDirsInstead == true && gameCode == 3)
				{
					return scaleMul * CLASS_GAMEPAD.LARGEST_MOUSE_SPR_WIDTH;
				}
				else if(gameCode == 2)
				{
					return scaleMul * CLASS_GAMEPAD.LARGEST_MOUSE_SPR_WIDTH;
				}
				else
				{
					return scaleMul * CLASS_GAMEPAD.LARGEST_WASD_SPR_WIDTH;
				}
			}
			else if (actionFromGameCode != -1)
			{
				if (this.m_useMouseWheel == true)
				{
					if (actionFromGameCode == ARKControlActions.NEXT_WEAPON ||
						actionFromGameCode == ARKControlActions.ZOOM)
					{
						return scaleMul * CLASS_GAMEPAD.LARGEST_MOUSE_SPR_WIDTH;
					}
				}

				if (CLASS_GAMEPAD.m_allControlsPC.m_actionInputs[actionFromGameCode].m_type == ARKActionInput.TYPE_CODE_MOUSE)
				{
					return scaleMul * CLASS_GAMEPAD.LARGEST_MOUSE_SPR_WIDTH;
				}
			}

			// Keyboard bindings and unknown codes get the key cap width.
			return scaleMul * CLASS_GAMEPAD.LARGEST_KEY_SPR_WIDTH;
		}
		#endregion

		/// <summary>
		/// Horizontal alignment used by ApplyAlignmentX: LEFT shifts by half the icon width to the
		/// left, RIGHT by the same amount to the right.
		/// </summary>
		public enum SPRB_ALIGNMENT
		{
			NONE = 0,
			LEFT,
			RIGHT
		}
	}
}
