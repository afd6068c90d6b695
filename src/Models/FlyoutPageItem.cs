/*
 * One flyout menu entry: display text and icon, the page Type to open, a date, an amount, on/off
 * and status flags, and colour strings for its background, border and text.
 */
using System;

namespace SollaRia.Models
{
    public class FlyoutPageItem
    {
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
        public DateTime Dt { get; set; }
        public double Amount { get; set; }
        public bool IsOn { get; set; }
        public bool IsOff { get; set; }
        public string Status { get; set; }
        public string BgColor { get; set; }
        public string BorderColor { get; set; }
        public string TextColor { get; set; }
    }
}
