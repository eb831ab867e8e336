/*
 * Stores export settings as plain properties and derives a configured flag from the consultant and
 * client numbers.
 */
namespace MelroLia
{
    public class OptionsDatev
    {
        private bool _lock;
        private string _consultantNumber = string.Empty;
        private string _clientNumber = string.Empty;
        /// <summary>
        /// A month number that defaults to 1; the setter does no range check.
        /// </summary>
        private int _fiscalYearStartMonth = 1;
        private int _accountLength = 4;

        public OptionsDatev()
        {
        }

        public string ConsultantNumber
        {
            get => _consultantNumber;
            set => _consultantNumber = value;
        }

        public string ClientNumber
        {
            get => _clientNumber;
            set => _clientNumber = value;
        }

        public int FiscalYearStartMonth
        {
            get => _fiscalYearStartMonth;
            set => _fiscalYearStartMonth = value;
        }

        public int AccountLength
        {
            get => _accountLength;
            set => _accountLength = value;
        }

        public bool Lock
        {
            get => _lock;
            set => _lock = value;
        }

        /// <summary>
        /// True only when both numbers contain a non-whitespace character. For example, a
        /// consultant number of "  " gives false whatever the client number is, and Lock plays no
        /// part.
        /// </summary>
        public bool GetIsConfigured() =>
            !string.IsNullOrWhiteSpace(ConsultantNumber) && !string.IsNullOrWhiteSpace(ClientNumber);
    }
}
