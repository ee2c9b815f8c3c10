namespace HY_GameLibrary.TEXTS {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis relancez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SUBTITLES {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SUBTITLES() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HY_GameLibrary.TEXTS.SUBTITLES", typeof(SUBTITLES).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string CREDITS_01 {
            get {
                return ResourceManager.GetString("CREDITS_01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dans le ciel radieux d&apos;un Japon futuré, un groupe de lycéens vient d&apos;atterrir par parachute sur un mystérieux îlot en plein Pacifique, noyé sous un feuillage luxuriant..
        /// </summary>
        public static string INTRO_01 {
            get {
                return ResourceManager.GetString("INTRO_01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [Pourquoi est-ce que je me retrouve sur cette île avec une bande d&apos;inconnus...?! Ils doivent être là pour la même raison que moi...&quot;]
        ///
        ///Kenji se met à la recherche de quelqu&apos;un...âÖÖ.
        /// </summary>
        public static string INTRO_02 {
            get {
                return ResourceManager.GetString("INTRO_02", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [Ayumi..? Où est-ce que tu es..? De toute façon..., je dois la retrouver dès que possible...]
        ///Ayumi....âÖÖ](…A&apos;isô&apos;ku&quot;)
        ///
        ///[Bon sang...!?]
        /// </summary>
        public static string INTRO_03 {
            get {
                return ResourceManager.GetString("INTRO_03", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [N&apos;abandonne pas mon amour..., je suis là...Kenshiü- &amp;](…A&apos;isô&apos;ku&quot;)
        ///Ayumi...&quot;
        ///
        ///[Qu&apos;est-ce que le gazouillement d&apos;oiseaux dérange sur cette île...!? Je VOIS un gorille...]
        /// </summary>
        public static string INTRO_04 {
            get {
                return ResourceManager.GetString("INTRO_04", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [Reste pas sur mes genoux mon amour..., je ne peux pas...(â¡]
        ///Le gorille&quot;
        /// </summary>
        public static string INTRO_05 {
            get {
                return ResourceManager.GetString("INTRO_05", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [Pourquoi est-ce que je suis entouré d&apos;inconnus..!? Où est-ce que tu es mon amour..!?]
        ///[Eh...mon pote, t&apos;es pas blessé au moins...?]
        ///[T&apos;as vu mon réâ ? r&apos;est de la deuxième génération ce truc, je crois bien que...]
        ///…A&apos;isô&apos;ku&quot;
        ///
        ///Qu&apos;est-ce qu&apos;il se passe...!? C&apos;est qui ces gens...!?]
        /// </summary>
        public static string INTRO_06 {
            get {
                return ResourceManager.GetString("INTRO_06", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [T&apos;as vu M&amp;#â&apos;*39;ga ? Je ne le vois pas, il avait l&apos;air désorienté le pauvre....]
        ///[Un gorille se pointe...,]
        ///[Il a un de ses vers ?!]
        ///[ÿ, j&apos;ai ses vers...].
        /// </summary>
        public static string INTRO_07 {
            get {
                return ResourceManager.GetString("INTRO_07", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [Grr, pauvre plante myâ&apos;* smise...]
        ///[À moi ! Il est tombé du côté de ma case !]
        ///[C&apos;est génial, un vrai gorille des montagnes !]
        ///Assez cogité..., il faut que je rattrape l&apos;étudiant inconnu avant lui..., il est où ?]
        /// </summary>
        public static string INTRO_08 {
            get {
                return ResourceManager.GetString("INTRO_08", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [HÃ© !!! Attends-moi ! Je reviens de l&apos;autre côté, j&apos;ai une idée !]
        ///[Hamadaâ&apos;°hm...âÖ&apos;°]
        /// </summary>
        public static string INTRO_09 {
            get {
                return ResourceManager.GetString("INTRO_09", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [Tu as vu mon sac à dos?] Ils avaient du café instantané dedans(!).
        /// </summary>
        public static string INTRO_10 {
            get {
                return ResourceManager.GetString("INTRO_10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [HÃ© les aminches ! Pas d&apos;bisou et d&apos;chamailleries qui puent !]
        ///[HÃ©, c&apos;était l&apos;hurlement du gorille ?!]
        ///[Bâtards, depuis quand on est détrôné ?!]
        ///[En tout cas, il a l&apos;air d&apos;en vouloir...]
        ///[Je ne suis pas sûre que l&apos;on soit vêtus d&apos;une façon à avoir...]   .
        /// </summary>
        public static string INTRO_11 {
            get {
                return ResourceManager.GetString("INTRO_11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Plus tard dans la nuit, l&apos;île attend encore à ce que Kenji découvre les informations dont il a besoin pour s&apos;échapper enfin des griffes qui le retiennent sur l&apos;île. A quelques heures de l&apos;aube, les deux amants commencent à être réunis: tout semble mener à cette libération..... .
        /// </summary>
        public static string ISLAND_01 {
            get {
                return ResourceManager.GetString("ISLAND_01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ----------.
        /// </summary>
        public static string NONE {
            get {
                return ResourceManager.GetString("NONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ainsi, après avoir découvert la vérité, Kenji peut à présent s&apos;évader de cette île infernale. Il n&apos;en reste pas moins que cette compétition sauvage n&apos;est pas qu&apos;un jeu..., mais plutôt un test ardu pour découvrir si les vainqueurs sont assez forts pour survivre dans le monde devenu.
        /// </summary>
        public static string OUTRO_01 {
            get {
                return ResourceManager.GetString("OUTRO_01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vraiment..., un monde de DOUTES.....
        ///
        ///[FIN].
        /// </summary>
        public static string OUTRO_02 {
            get {
                return ResourceManager.GetString("OUTRO_02", resourceCulture);
            }
        }
    }
}
