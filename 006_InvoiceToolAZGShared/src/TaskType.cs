/*
 * Five named choices, numbered 0 to 4; an unset value reads as Rename.
 */
namespace PrisaRel;

public enum TaskType
{
    Rename,
    Move,
    Copy,
    SendEmail,
    NetDirectory
}
