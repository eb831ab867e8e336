/*
 * Start modes of the processor service, plus an Unknown member.
 */
namespace MelroLia
{
    public enum ProcessorServiceStartMode
    {
        Automatic,
        Manual,
        Disabled,
        Unknown,
    }
}
