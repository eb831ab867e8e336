/*
 * Sending stages in declared order: sign-in check, connect, authenticate, send.
 */
namespace MelroLia
{
    public enum SendStep { CheckingSignIn, Connecting, Authenticating, Sending }
}
