/// <summary>
/// Carries one boolean that object initializers must set and cannot change later.
/// </summary>
internal sealed class RequiredFlagHolder : Paragraph
{
    private readonly bool isRequired;
    public required bool IsRequired
    {
        get => isRequired;
        init => isRequired = value;
    }
}
