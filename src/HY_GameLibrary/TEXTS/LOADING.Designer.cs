namespace HY_GameLibrary.TEXTS
{
	/// <summary>
	/// Classe de ressource des textes de chargement (LOADING.resx). Elle ne contient encore aucune chaîne :
	/// seule sa culture est réglée, par ARKLocalization.
	/// </summary>
	public class LOADING
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal LOADING()
		{
		}

		public static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
					resourceMan = new global::System.Resources.ResourceManager("HY_GameLibrary.TEXTS.LOADING", typeof(LOADING).Assembly);
				return resourceMan;
			}
		}

		public static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}
	}
}
