namespace PelmeLor_
{
    /// <summary>
    /// Stand-in for the string table of the rules editor and the registration (obfuscated build), asked by number.
    /// The build's hidden texts are not in the repository and are not decoded: every id gives the same fixed
    /// placeholder.
    /// </summary>
    public static class dje_zLLAJE49MRS9T59YNTQT7TGK3NX3Y4H423A_ejd
    {
        public static string dje_zB3AFXAQL_ejd(int id) => "hidden_text";
    }
}
