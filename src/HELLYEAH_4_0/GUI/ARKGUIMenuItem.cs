/*
 * Base for rows placed in ARKGUIMenu. Its defaults describe an item with no choices: HasMenuChoice
 * is false, choice changes do nothing, GetMenuChoice returns -1, and mouse value changes follow
 * HasMenuChoice.
 */
using Microsoft.Xna.Framework;

using GameLibrary.LowLevel;

namespace HELLYEAH_4_0.GUI
{
	public abstract class ARKGUIMenuItem : ARKGUIComponent
	{
		public abstract void SetPositionCenterX(int centerX, int y); //sets the menu item in the menu (used in ARKGUIMenu)

		public virtual bool HasMenuChoice()
		{
			return false;
		}

		public virtual void IncMenuChoice()
		{
		}

		public virtual void DecMenuChoice()
		{
		}

		public virtual void SetMenuChoice(int choice)
		{
		}

		public virtual void UpdateMenuChoice()
		{
		}

		public virtual int GetMenuChoice()
		{
			return -1;
		}

		public virtual bool SupportsMouseButtonIncDecMenuChoice()
		{
			return HasMenuChoice();
		}

		public virtual bool OnLButtonPressed(int mouseX, int mouseY)
		{
			return false;
		}

		/// <summary>
		/// Tests Y only, counting both edges; the menu checks X separately against its widest
		/// visible row.
		/// </summary>
		public virtual bool IsMouseYInside(int mouseY)
		{
			return (mouseY >= m_boundingBox.Top && mouseY <= m_boundingBox.Bottom);
		}
	}
}
