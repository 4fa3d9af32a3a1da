/*
 * An Entry subclass that adds no behavior; its constructor is empty.
 */
using Xamarin.Forms;

namespace Elmezo.CustomControls
{
    public class AutoFitLabel : Entry
    {
        public AutoFitLabel()
        {
        }
    }
}
