namespace AutomaticZugferdGenerator;

/// <summary>
/// Stand-in for the string table of the rules editor layout built in code (RulesEditorWindow.BuildLayout), asked by
/// number. The build's hidden texts are not in the repository and are not decoded: every id gives the same fixed
/// placeholder.
/// </summary>
internal static class ProtectedStrings
{
    public static string Get(int id) => "hidden_text";
}
