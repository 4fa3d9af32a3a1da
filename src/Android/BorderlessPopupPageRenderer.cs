/*
 * Registers an Android renderer for BorderlessPopupPage through the assembly-level ExportRenderer
 * attribute.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using Elmezo.Views;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(BorderlessPopupPage),typeof(Elmezo.Android.BorderlessPopupPageRenderer))]
namespace Elmezo.Android
{
    /// <summary>
    /// Adds no overrides, so these pages render exactly as the base PageRenderer renders them.
    /// </summary>
    public class BorderlessPopupPageRenderer : PageRenderer
    {
    }
}
