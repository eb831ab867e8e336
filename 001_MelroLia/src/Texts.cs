namespace MelroLia
{
    /// <summary>
    /// Texts the processing asks for by number. Stand-in: the build's hidden texts are not in the repository and are
    /// not decoded; every id gives the placeholder of <see cref="dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd"/>,
    /// or the caller's own text where it passes one.
    /// </summary>
    public sealed class Texts
    {
        public static Texts Instance { get; } = new Texts();

        public string I18n(int id, string defaultText = null)
            => defaultText ?? dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(id);
    }
}
