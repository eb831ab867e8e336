/*
 * Declares six scenario variants, implicitly numbered 0 to 5; Generic (0) is the default.
 */
namespace MelroLia
{
    public enum KositScenarioVariant
    {
        Generic,
        Standard,
        Extension,
        Cvd,
        ReverseCharge,
        SmallSeller
    }
}
