/*
 * Declares three usage levels; None is zero and the default value.
 */
namespace PrisaRel;

public enum TestCorpusUse
{
    None,
    Limited,
    Unlimited
}
