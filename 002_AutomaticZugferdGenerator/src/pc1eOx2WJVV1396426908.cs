/// <summary>
/// Holds one private method with an empty body, callable only from inside this class.
/// </summary>
internal static class PlaceholderHelper
{
    private static void DoNothing() { }
}
