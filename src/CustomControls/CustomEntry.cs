/*
 * Provides an Entry subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace Elmezo.CustomControls
{
    public class CustomEntry : Entry
    {
    }
}
