using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLibrary.LowLevel;
using HELLYEAH_4_0.GUI;
using HELLYEAH_4_0.PCONLY;
using Xunit;

namespace GameLibrary.Tests
{
	/// <summary>
	/// Input (CLASS_GAMEPAD, ARKControlActions) and the menu widgets. The library has no seam to
	/// feed the keyboard: a test key goes into the keyboard state that UpdateControlsPC cached,
	/// exactly where Keyboard.GetState() would have put it. The mouse is moved for real
	/// (Mouse.SetPosition); pads are left out and their buttons set in the table.
	/// </summary>
	public class InputGuiTests
	{
		static readonly GameTime s_frame = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166667));

		static void Setup(TestGame game)
		{
			PC_GFX_PARAMS.m_screenBufferWidth = 1280;
			PC_GFX_PARAMS.m_screenBufferHeight = 720;
			PC_GFX_PARAMS.m_gameBufferWidth = 1280;
			PC_GFX_PARAMS.m_gameBufferHeight = 720;
			PC_GFX_PARAMS.m_screenBufferY = 0;
			ARKGUIComponent.Init(game.Content, game.m_spriteBatch);
			CLASS_ZSORT.Ark_ZSortInit();
			CLASS_GAMEPAD.InitControlsPC();
			CLASS_GAMEPAD.Ark_GpadInit(game);
			CLASS_GAMEPAD.m_gpad.Initialize();
			Frame();
		}

		static void SetKeyboard(string field, KeyboardState state)
		{
			typeof(CLASS_GAMEPAD).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, state);
		}

		/// <summary>
		/// One input frame as a game runs it, with these keys held.
		/// </summary>
		static void Frame(params Keys[] keys)
		{
			ARKTimerPC.Ark_TimerUpdate(s_frame);
			CLASS_GAMEPAD.UpdateControlsPC(true);
			SetKeyboard("m_keyboardState", new KeyboardState(keys));
			CLASS_GAMEPAD.m_gpad.Update(s_frame);
		}

		static GAMEPAD_STATE Btn(GAMEPAD_BUTTONS_ENUM b)
		{
			return CLASS_GAMEPAD.m_gpad.m_gpadButtons[(int)b];
		}

		static void Press(GAMEPAD_BUTTONS_ENUM b)
		{
			CLASS_GAMEPAD.m_gpad.m_gpadButtons[(int)b] = GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN;
		}

		static void Release()
		{
			for (int i = 0; i < CLASS_GAMEPAD.m_gpad.m_gpadButtons.Length; i++)
				CLASS_GAMEPAD.m_gpad.m_gpadButtons[i] = GAMEPAD_STATE.UP;
		}

		/// <summary>
		/// The GUI draws in the last z-sort list, on the back buffer: read it back.
		/// </summary>
		static Color[] Render(TestGame game)
		{
			CLASS_ZSORT.Ark_ZSortDisplay(s_frame, game.GraphicsDevice, null);
			Color[] data = new Color[1280 * 720];
			game.GraphicsDevice.GetBackBufferData(data);
			return data;
		}

		/// <summary>
		/// Puts the real pointer on a window pixel, then runs one input frame. SDL reads the
		/// pointer globally less the window position it knows, which under Xvfb can lag: one
		/// correction makes up for it.
		/// </summary>
		static void MoveMouse(int x, int y)
		{
			Mouse.SetPosition(x, y);
			MouseState read = Mouse.GetState();
			if (read.X != x || read.Y != y)
				Mouse.SetPosition(2 * x - read.X, 2 * y - read.Y);
			Frame();
		}

		// ---------------------------------------------------------------- job 1

		[Fact]
		public void GamepadTurnsKeysAndMouseIntoButtonStates()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				CLASS_GAMEPAD.SetLastUsedPad(0);

				// An arrow: PRESSED|DOWN, then DOWN, then UP, with its press timer.
				Frame(Keys.Down);
				Assert.Equal(GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.DPAD_DOWN));
				Assert.Equal(0, CLASS_GAMEPAD.m_gpad.m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN]);
				Assert.Equal(GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.ANYBUTTONPRESSED));
				Assert.Equal(-1, CLASS_GAMEPAD.GetLastUsedPad());
				Frame(Keys.Down);
				Assert.Equal(GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.DPAD_DOWN));
				Assert.Equal(1, CLASS_GAMEPAD.m_gpad.m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN]);
				Frame();
				Assert.Equal(GAMEPAD_STATE.UP, Btn(GAMEPAD_BUTTONS_ENUM.DPAD_DOWN));
				Assert.Equal(-1, CLASS_GAMEPAD.m_gpad.m_gpadButtonsPressedTimer[(int)GAMEPAD_BUTTONS_ENUM.DPAD_DOWN]);

				// The bound key S (MOVE_DOWN) drives the left stick, DIR_DOWN and the D-pad.
				Frame(Keys.S);
				Assert.Equal(GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.JOY_LEFT_STICK_Y_NEGATIVE));
				Assert.Equal(GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.DIR_DOWN));
				Assert.Equal(GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.DPAD_DOWN));
				Assert.Equal(GAMEPAD_STICK_DIRECTION.DOWN, CLASS_GAMEPAD.m_gpad.m_gpadStickDirection[(int)GAMEPAD_STICK_ENUM.LEFT_STICK]);
				Frame();

				// The mouse moved: the logical cursor follows in 1280x720 and keyboard/mouse
				// becomes the last used device.
				PC_GFX_PARAMS.m_screenBufferWidth = 640;
				PC_GFX_PARAMS.m_gameBufferHeight = 360;
				CLASS_GAMEPAD.SetLastUsedPad(0);
				MoveMouse(100, 50);
				Assert.Equal(200, CLASS_GAMEPAD.GetLogicalMouseX());
				Assert.Equal(100, CLASS_GAMEPAD.GetLogicalMouseY());
				Assert.Equal(-1, CLASS_GAMEPAD.GetLastUsedPad());
				PC_GFX_PARAMS.m_screenBufferWidth = 1280;
				PC_GFX_PARAMS.m_gameBufferHeight = 720;

				// Vibration goes to the last used pad; the unplugged pad refuses it.
				CLASS_GAMEPAD.m_gpad.StartVibrate(0.5f, 0.5f, 10);
				Assert.False(CLASS_GAMEPAD.m_gpad.IsVibrating());
				CLASS_GAMEPAD.SetLastUsedPad(0);
				CLASS_GAMEPAD.m_gpad.StartVibrate(0.5f, 0.5f, 10);
				Assert.True(CLASS_GAMEPAD.m_gpad.IsVibrating());
				CLASS_GAMEPAD.m_gpad.Update(s_frame);
				Assert.False(CLASS_GAMEPAD.m_gpad.IsVibrating());
			}
		}

		[Fact]
		public void GamepadEdgeKeysAndCombinations()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);

				// Enter is an edge: A lasts one frame while held. Escape is held: B and PAUSE.
				Frame(Keys.Enter);
				Assert.Equal(GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.XBOX360_A));
				Assert.Equal(GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.XBOX360_START));
				Frame(Keys.Enter, Keys.Escape);
				Assert.Equal(GAMEPAD_STATE.UP, Btn(GAMEPAD_BUTTONS_ENUM.XBOX360_A));
				Assert.Equal(GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.XBOX360_B));
				Assert.Equal(GAMEPAD_STATE.PRESSED | GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.XBOX360_PAUSE));
				Frame();

				// Combination 5 is BUTTON_7, then Y, then X (DASH, OBJECTIVE, ACTION: LShift, F, E).
				// A wrong step empties the sequence.
				Frame(Keys.LeftShift);
				Frame(Keys.E);
				Frame(Keys.F);
				Frame(Keys.E);
				Assert.Equal(GAMEPAD_STATE.UP, Btn(GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION5));
				Frame(Keys.LeftShift);
				Frame(Keys.F);
				Assert.Equal(GAMEPAD_STATE.UP, Btn(GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION5));
				Frame(Keys.E);
				Assert.Equal(GAMEPAD_STATE.DOWN, Btn(GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION5));
				Frame();
				Assert.Equal(GAMEPAD_STATE.UP, Btn(GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION5));
				// Done, the sequence starts over: one more step does not complete it again.
				Frame(Keys.F);
				Assert.Equal(GAMEPAD_STATE.UP, Btn(GAMEPAD_BUTTONS_ENUM.INPUTSEQUENCECONTROLLER_COMBINATION5));
			}
		}

		// ---------------------------------------------------------------- job 2

		[Fact]
		public void ControlBindings()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				ARKControlActions controls = CLASS_GAMEPAD.m_allControlsPC;

				// Defaults, and the labels and picto of a binding.
				ARKActionInput jump = controls.m_actionInputs[ARKControlActions.JUMP];
				Assert.Equal("SPACE", jump.GetKeyboardMouseInputString());
				Assert.Equal("SPC", jump.GetKeyboardMouseInputShortString());
				Assert.Equal("A", jump.GetGamepadInputString(0));
				Assert.Equal("GAME/FONTS/PICTO/PICTO_A", jump.GetGamepadInputPath(0));
				Assert.Equal("W", controls.m_actionInputs[ARKControlActions.MOVE_UP].GetKeyboardMouseInputString());
				Assert.Equal("LMB", controls.m_actionInputs[ARKControlActions.SHOOT].GetKeyboardMouseInputString());
				Assert.Equal("", controls.m_actionInputs[ARKControlActions.AIM_UP].GetKeyboardMouseInputString());
				Assert.Equal("ESC", ARKActionInput.GetKeyboardInputShortStringFromCode((int)Keys.Escape));

				// WaitForInput captures the key that went down this frame.
				CLASS_GAMEPAD.UpdateControlsPC(true);
				SetKeyboard("m_keyboardPreviousState", new KeyboardState());
				SetKeyboard("m_keyboardState", new KeyboardState(Keys.W));
				ARKActionInput input = controls.WaitForInput();
				Assert.Equal(ARKActionInput.TYPE_CODE_KEYBOARD, input.m_type);
				Assert.Equal((int)Keys.W, input.m_code);
				Assert.Equal(-1, input.m_gamepadIndex);

				// W is MOVE_UP's: a conflict for JUMP, not for MOVE_UP itself.
				Assert.True(controls.IsActionInputUsed(ARKControlActions.JUMP, input));
				Assert.False(controls.IsActionInputUsed(ARKControlActions.MOVE_UP, input));

				controls.SetKeyCode(ARKControlActions.JUMP, (int)Keys.Q);
				Assert.True(controls.IsActionPressed(ARKControlActions.JUMP) == false);
				SetKeyboard("m_keyboardState", new KeyboardState(Keys.Q));
				CLASS_GAMEPAD.SetLastUsedPad(2);
				Assert.True(controls.IsActionPressed(ARKControlActions.JUMP));
				Assert.Equal(-1, CLASS_GAMEPAD.GetLastUsedPad());
				Assert.Equal("Q", controls.m_actionInputs[ARKControlActions.JUMP].GetKeyboardMouseInputString());

				controls.SetMouseCode(ARKControlActions.JUMP, ARKControlActions.CODE_MOUSE_RBUTTON);
				Assert.False(controls.IsActionPressed(ARKControlActions.JUMP));
				Assert.Equal("RMB", controls.m_actionInputs[ARKControlActions.JUMP].GetKeyboardMouseInputString());

				controls.SetGamepadCode(ARKControlActions.JUMP, (int)Buttons.Y, 1);
				Assert.Equal("Y", controls.m_actionInputs[ARKControlActions.JUMP].GetGamepadInputString(1));
				Assert.Equal("GAME/FONTS/PICTO/PICTO_Y", controls.m_actionInputs[ARKControlActions.JUMP].GetGamepadInputPath(1));
				ARKActionInput padY = new ARKActionInput { m_type = ARKActionInput.TYPE_CODE_NONE, m_gamepadIndex = 1, m_gamepadCode = (int)Buttons.Y };
				Assert.True(controls.IsActionInputUsed(ARKControlActions.ZOOM, padY));
				padY.m_gamepadIndex = 2;
				Assert.False(controls.IsActionInputUsed(ARKControlActions.ZOOM, padY));

				controls.ResetDefault();
				Assert.Equal("SPACE", controls.m_actionInputs[ARKControlActions.JUMP].GetKeyboardMouseInputString());
			}
		}

		// ---------------------------------------------------------------- job 3

		static ARKGUIMenu NewMenu(int countPerPage)
		{
			ARKGUIMenu menu = new ARKGUIMenu(new Rectangle(340, 100, 600, 500), true, countPerPage);
			menu.AddLabel("Play", ARKGUIComponent.s_resFont, ARKGUIComponent.DEFAULT_CHAR_SPACING, 1f, 1f);
			menu.AddCarousel("Mode", new string[] { "Easy", "Hard", "Insane" }, ARKGUIComponent.s_resFont, ARKGUIComponent.DEFAULT_CHAR_SPACING, 1f, 1f);
			menu.AddGauge("Volume", ARKGUIComponent.s_resFont, ARKGUIComponent.DEFAULT_CHAR_SPACING, 1f, 1f, 200, 16, 10);
			menu.AddInput("Jump", null, "SPACE", null, "A", null, 560, ARKGUIComponent.s_resFont, ARKGUIComponent.DEFAULT_CHAR_SPACING, 1f, 1f);
			menu.SetZ(10);
			return menu;
		}

		[Fact]
		public void MenuMovesSelectionChangesValuesAndAnswersTheChosenIndex()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				ARKGUIMenu menu = NewMenu(0);
				CLASS_GAMEPAD.SetLastUsedPad(0);

				// Down selects the carousel, which turns red.
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_DOWN);
				Assert.Equal(-1, menu.ManageInputs());
				Assert.Equal(ARKGUIComponent.EVENT_SELECTION_CHANGED, menu.GetLastUserEvent());
				ARKGUICarousel carousel = (ARKGUICarousel)menu.m_listComponents[1];
				Assert.Equal(ARKGUIComponent.s_colorFontSelection, carousel.m_fnt.m_fntRGBA);
				Assert.Equal(ARKGUIComponent.s_colorFont, ((ARKGUILabel)menu.m_listComponents[0]).m_fnt.m_fntRGBA);
				menu.ResetLastUserEvent();
				Release();

				// Left wraps the carousel round to its last choice.
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_LEFT);
				Assert.Equal(-1, menu.ManageInputs());
				Assert.Equal(ARKGUIComponent.EVENT_VALUE_CHANGED, menu.GetLastUserEvent());
				Assert.Equal(2, carousel.GetMenuChoice());
				Release();

				// The gauge is clamped at its top step.
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_DOWN);
				menu.ManageInputs();
				Release();
				ARKGUIGauge gauge = (ARKGUIGauge)menu.m_listComponents[2];
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_RIGHT);
				menu.ManageInputs();
				Assert.Equal(10, gauge.GetMenuChoice());
				Release();
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_LEFT);
				menu.ManageInputs();
				Assert.Equal(9, gauge.GetMenuChoice());
				Release();

				// Up from the first row wraps to the last; A answers the selected index.
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_UP);
				menu.ManageInputs();
				Release();
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_UP);
				menu.ManageInputs();
				Release();
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_UP);
				menu.ManageInputs();
				Release();
				Press(GAMEPAD_BUTTONS_ENUM.XBOX360_A);
				Assert.Equal(3, menu.ManageInputs());
				Release();

				// The mouse over the first row selects it; the selected row is drawn red.
				Frame();
				ARKGUILabel play = (ARKGUILabel)menu.m_listComponents[0];
				MoveMouse(play.m_boundingBox.Center.X, play.m_boundingBox.Center.Y);
				Assert.Equal(-1, CLASS_GAMEPAD.GetLastUsedPad());
				Assert.Equal(-1, menu.ManageInputs());
				Assert.Equal(ARKGUIComponent.s_colorFontSelection, play.m_fnt.m_fntRGBA);

				menu.Update(s_frame);
				menu.Draw();
				Color[] pixels = Render(game);
				Rectangle box = play.m_boundingBox;
				bool red = false;
				for (int y = box.Top; y < box.Bottom && !red; y++)
					for (int x = box.Left; x < box.Right && !red; x++)
					{
						Color c = pixels[y * 1280 + x];
						red = c.R > 200 && c.G < 60 && c.B < 60;
					}
				Assert.True(red);
			}
		}

		[Fact]
		public void MenuPagesWhenCountPerPageIsSet()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				ARKGUIMenu menu = new ARKGUIMenu(new Rectangle(340, 100, 600, 300), false, 2);
				for (int i = 0; i < 4; i++)
					menu.AddLabel("Item " + i, ARKGUIComponent.s_resFont, ARKGUIComponent.DEFAULT_CHAR_SPACING, 1f, 1f);
				CLASS_GAMEPAD.SetLastUsedPad(0);

				int firstRowY = menu.m_listComponents[0].m_boundingBox.Y;
				for (int i = 0; i < 2; i++)
				{
					Press(GAMEPAD_BUTTONS_ENUM.DPAD_DOWN);
					menu.ManageInputs();
					Release();
				}
				// Item 2 scrolled into the second row; item 0 left the page.
				Assert.True(menu.m_listComponents[2].m_isSelected);
				Assert.Equal(firstRowY, menu.m_listComponents[1].m_boundingBox.Y);
				Press(GAMEPAD_BUTTONS_ENUM.XBOX360_A);
				Assert.Equal(2, menu.ManageInputs());
				Release();

				// Down past the last page wraps to the top.
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_DOWN);
				menu.ManageInputs();
				Release();
				Press(GAMEPAD_BUTTONS_ENUM.DPAD_DOWN);
				menu.ManageInputs();
				Release();
				Assert.True(menu.m_listComponents[0].m_isSelected);
				Assert.Equal(firstRowY, menu.m_listComponents[0].m_boundingBox.Y);
			}
		}

		[Fact]
		public void GaugeBarIsDrawnAtTheAskedHeight()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				// 20 px is not a multiple of the bar's 16-px texture.
				ARKGUIGauge gauge = new ARKGUIGauge("Volume", ARKGUIComponent.s_resFont, 0, 1f, 1f, 200, 20, 10);
				gauge.SetZ(10);
				gauge.SetPositionCenterX(640, 300);
				gauge.Draw();
				Color[] pixels = Render(game);
				int top = (int)gauge.m_sprGauge.m_sprY, white = 0;
				for (int y = top - 10; y < top + 40; y++)
					if (pixels[y * 1280 + 560].R > 200)
						white++;
				Assert.Equal(20, white);
			}
		}

		// ---------------------------------------------------------------- job 4

		[Fact]
		public void SoftkeysAnswerButtons49To51()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				ARKGUISoftkeys keys = new ARKGUISoftkeys(340, 600);
				keys.InitOkCancelApply("OK", null, "Cancel", null, "Apply", null, "TITLE/FONTS/Menu_(arial)");
				keys.SetCenterY(600);
				CLASS_GAMEPAD.SetLastUsedPad(0);

				Assert.Equal(ARKGUISoftkeys.BUTTON_NONE, keys.ManageInputs());
				Press(GAMEPAD_BUTTONS_ENUM.XBOX360_A);
				Assert.Equal(ARKGUISoftkeys.BUTTON_OK, keys.ManageInputs());
				Release();
				Press(GAMEPAD_BUTTONS_ENUM.XBOX360_B);
				Assert.Equal(ARKGUISoftkeys.BUTTON_CANCEL, keys.ManageInputs());
				Release();
				Press(GAMEPAD_BUTTONS_ENUM.XBOX360_X);
				Assert.Equal(ARKGUISoftkeys.BUTTON_APPLY, keys.ManageInputs());
				Release();

				// Cancel at the left, OK at the right, Apply between; the hovered one turns red.
				Assert.True(keys.m_buttonCancel.m_boundingBox.Right <= keys.m_buttonApply.m_boundingBox.Left);
				Assert.True(keys.m_buttonApply.m_boundingBox.Right <= keys.m_buttonOk.m_boundingBox.Left);
				Frame();
				MoveMouse(keys.m_buttonApply.m_boundingBox.Center.X, keys.m_buttonApply.m_boundingBox.Center.Y);
				Assert.Equal(ARKGUISoftkeys.BUTTON_NONE, keys.ManageInputs());
				Assert.Equal(1, keys.GetLastUserEvent());
				Assert.Equal(ARKGUIComponent.s_colorFontSelection, keys.m_buttonApply.m_fnt.m_fntRGBA);
			}
		}

		[Fact]
		public void PopupDimsTheScreenAndCallsBackWithItsResult()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				CLASS_ZSORT.ClearColor = Color.White;
				ARKGUIPopup popup = new ARKGUIPopup();
				popup.SetZ(4);
				popup.SetTitle("Quit");
				int result = -1;
				popup.Open("Do you really want to quit the game?", 400, "Yes", "No", null, 0, r => result = r);
				Assert.True(popup.IsVisible);
				Assert.True(popup.WaitForResult);

				// Input is ignored while the dim fades in.
				CLASS_GAMEPAD.SetLastUsedPad(0);
				Press(GAMEPAD_BUTTONS_ENUM.XBOX360_B);
				int frames = 0;
				while (!popup.Update(s_frame) && frames < 60)
				{
					popup.Draw();
					Color[] pixels = Render(game);
					frames++;
					if (result != -1)
						break;
					Press(GAMEPAD_BUTTONS_ENUM.XBOX360_B);
					if (frames == 15)
					{
						// The corner, outside the box, is dimmed.
						Assert.True(pixels[5 * 1280 + 5].R < 200);
					}
				}
				Assert.True(frames > 20);
				Assert.Equal(1, result);
				Assert.Equal(1, popup.Result);
				Assert.False(popup.IsVisible);

				// A popup with no buttons is closed by its caller, and the dim fades out after it.
				popup.Open(new string[] { "Loading..." }, null, null, null, 0);
				for (frames = 0; frames < 50; frames++)
				{
					if (frames == 25)
						popup.Close(0);
					popup.Update(s_frame);
					popup.Draw();
					CLASS_ZSORT.Ark_ZSortDisplay(s_frame, game.GraphicsDevice, null);
				}
				popup.Draw();
				Assert.Equal(Color.White, Render(game)[5 * 1280 + 5]);
				CLASS_ZSORT.ClearColor = Color.Black;
			}
		}

		[Fact]
		public void PopupCountdownClosesWithCancel()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				ARKGUIPopup popup = new ARKGUIPopup();
				int result = -1;
				popup.Open(new string[] { "Saving..." }, null, null, null, 2, r => result = r);
				Assert.False(popup.WaitForResult);
				// The countdown starts once the dim has faded in, then counts whole seconds.
				GameTime second = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(999));
				int frames = 0;
				while (popup.IsVisible)
				{
					popup.Update(s_frame);
					popup.Draw();
					CLASS_ZSORT.Ark_ZSortDisplay(s_frame, game.GraphicsDevice, null);
					if (++frames == 25)
						break;
				}
				popup.Update(second);
				Assert.True(popup.IsVisible);
				Assert.Equal(-1, result);
				popup.Update(second);
				popup.Update(second);
				Assert.False(popup.IsVisible);
				Assert.Equal(1, result);
			}
		}

		[Fact]
		public void PopupCallbackCanOpenTheNextPopup()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				ARKGUIPopup popup = new ARKGUIPopup();
				int first = -1, second = -1;
				popup.Open("Save?", 400, "Yes", "No", null, 0,
					r => { first = r; popup.Open("Really?", 400, "Yes", "No", null, 0, r2 => second = r2); });
				CLASS_GAMEPAD.SetLastUsedPad(0);
				CLASS_ZSORT.ClearColor = Color.White;
				// B answers the first popup, whose callback opens the second, which dims the screen
				// again; B answers it too.
				for (int frames = 0; frames < 120 && second == -1; frames++)
				{
					if (first == -1 || frames > 60)
						Press(GAMEPAD_BUTTONS_ENUM.XBOX360_B);
					popup.Update(s_frame);
					popup.Draw();
					if (frames == 60)
						Assert.True(Render(game)[5 * 1280 + 5].R < 200);
					else
						CLASS_ZSORT.Ark_ZSortDisplay(s_frame, game.GraphicsDevice, null);
					Release();
				}
				CLASS_ZSORT.ClearColor = Color.Black;
				Assert.Equal(1, first);
				Assert.Equal(1, second);
				Assert.False(popup.IsVisible);
			}
		}

		[Fact]
		public void FakeButtonsLayoutHighlightsTheHoveredArea()
		{
			using (TestGame game = TestGame.Begin())
			{
				Setup(game);
				ARKGUIFakeButtonsLayout layout = new ARKGUIFakeButtonsLayout();
				CLASS_FNT font = ARKGUIComponent.NewFontPC(ARKGUIComponent.DEFAULT_COLOR_ENUM, ARKGUIComponent.s_resFont, 0);
				font.Ark_FntSetText("Back");
				font.m_fntX = 200;
				font.m_fntY = 600;
				layout.AddRectangle(7, new Rectangle(0, 0, 100, 100));
				layout.AddFont(8, font);
				layout.EnableLayout(true);
				layout.SetManualCursorXY(true);
				CLASS_GAMEPAD.SetLastUsedPad(-1);

				layout.m_cursorPosX = 200;
				layout.m_cursorPosY = 600;
				layout.Update(s_frame);
				Assert.Equal(1, layout.GetLastUserEvent());
				Assert.Equal(new Color(255, 0, 0, 255), font.m_fntRGBA);
				Assert.Equal(-1, layout.GetClickedButtonCode());

				layout.m_cursorPosX = 50;
				layout.m_cursorPosY = 50;
				layout.Update(s_frame);
				Assert.Equal(ARKGUIComponent.s_colorFont, font.m_fntRGBA);
			}
		}
	}
}
