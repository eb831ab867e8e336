/*
 * Holds three integer constants, which are compiled into each caller as literal values.
 */
namespace PrisaRel;

public static class ProfilePages
{
    public const int Filter = 3;
    public const int MasterData = 4;
    public const int Output = 6;
}
