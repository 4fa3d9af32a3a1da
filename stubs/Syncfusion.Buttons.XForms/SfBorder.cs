// Stand-in for Syncfusion's border (Syncfusion.XForms.Border): the app imports the namespace but uses nothing from it.
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    public class SfBorder : ContentView { }
}
