using Xamarin.Forms;

namespace Elmezo.CustomControls
{
    /// <summary>
    /// Plain Entry subclass that platform renderers can target separately from stock entries.
    /// </summary>
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}
