/*
 * Declares two config states; Ok is zero, so a default value reads as Ok.
 */
namespace PrisaRel;

public enum ServiceConfigState
{
    Ok,
    WrongExecutable
}
