using System.Globalization;
using System.Resources;

namespace MelroLia {
    /// <summary>
    ///   Ressourcen-Backend der Textklasse SharedGlobalStrings (Texte in SharedGlobalStrings.resx, Deutsch):
    ///   ein ResourceManager und eine Kultur, unter allen Namen, mit denen die Teilstücke und Aufrufer sie ansprechen.
    /// </summary>
    public partial class SharedGlobalStrings {

        private static ResourceManager resourceMan;

        // null = Sprache der Texte (Deutsch, neutrale Ressourcen)
        private static CultureInfo resourceCulture;

        private static readonly CultureInfo NeutralCulture = CultureInfo.GetCultureInfo("de");

        public static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("MelroLia.SharedGlobalStrings", typeof(SharedGlobalStrings).Assembly);

        public static CultureInfo Culture {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static CultureInfo dje_zVXSZNXNT7YBFN3A_ejd => resourceCulture;

        internal static ResourceManager dje_zNC8FXDPG8SMQFDZ_ejd() => ResourceManager;
        public static ResourceManager GetResourceManager() => ResourceManager;
        public static ResourceManager GetInstance() => ResourceManager;
        public static ResourceManager GetStaticInstance() => ResourceManager;

        public static CultureInfo GetCulture() => resourceCulture ?? NeutralCulture;
        public static CultureInfo MessagesLanguage() => GetCulture();
        public static CultureInfo CurrentLanguage() => GetCulture();
        public static CultureInfo CurrentCulture() => GetCulture();
        public static CultureInfo sZielsprache_shared_Global() => GetCulture();
    }
}
