/*
 * Holds one log option, a safekeeping period that defaults to 90.
 */
namespace MelroLia
{
    public class OptionsLog
    {
        private int safekeepingPeriod = 90;

        public int SafekeepingPeriod { get => safekeepingPeriod; set => safekeepingPeriod = value; }
    }
}
