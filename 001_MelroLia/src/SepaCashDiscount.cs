namespace MelroLia
{
    /// <summary>
    /// A cash discount term of an invoice: Percent off when paid within Days, on BasisAmount (or the amount due).
    /// </summary>
    public class SepaCashDiscount
    {
        public int Days { get; set; }
        public decimal Percent { get; set; }
        public decimal? BasisAmount { get; set; }
    }
}
