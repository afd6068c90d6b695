/*
 * Two Entry subclasses: CustomEntry adds nothing of its own, and NumericEntry switches to the
 * numeric keyboard when it is constructed.
 */
using Xamarin.Forms;

namespace SollaRia.CustomRenderers
{

    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }

    public class NumericEntry : Entry
    {
        public NumericEntry()
        {
            Keyboard = Keyboard.Numeric;
        }
    }
}
