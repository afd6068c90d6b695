/*
 * Selectable currency row: title, text, symbol and short text, a selected flag, and the text and
 * background colours used to show it.
 */
namespace SollaRia.Models.Local
{
    public class ValInventoryCurrencyModel
    {
        public string CurrencyTitle { get; set; }
        public string CurrencyText { get; set; }
        public string CurrencySymbol { get; set; }
        public string CurrencyShortTxt { get; set; }
        public bool isSelectedItem { get; set; }
        public string TextColor { get; set; }
        public string BackgroundColor { get; set; }
    }
}
