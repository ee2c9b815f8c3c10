using System;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Content manager made per screen by CLASS_GAMECOMPONENT, so that Unload frees only that
	/// screen's assets.
	/// </summary>
	public class CLASS_CONTENTMANAGER : ContentManager
	{
		public CLASS_CONTENTMANAGER(IServiceProvider _serviceProvider, string _rootDirectory)
			: base(_serviceProvider, _rootDirectory)
		{
		}
	}
}
