/*
 * Six named choices, numbered 0 to 5 in the order listed.
 */
namespace PrisaRel;

public enum AdviceAction
{
    RulesEditor,
    ProfilePage,
    Reprocess,
    Report,
    Help,
    Request
}
