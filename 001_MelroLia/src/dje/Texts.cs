namespace MelroLia
{
    /// <summary>
    /// Texts the processing asks for by number: the same string table as
    /// <see cref="dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd"/>, with the caller's text for a number it does not hold.
    /// </summary>
    public sealed class Texts
    {
        public static Texts Instance { get; } = new Texts();

        public string I18n(int id, string defaultText = null)
        {
            try
            {
                return dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(id);
            }
            catch (System.Collections.Generic.KeyNotFoundException) when (defaultText != null)
            {
                return defaultText;
            }
        }
    }
}
