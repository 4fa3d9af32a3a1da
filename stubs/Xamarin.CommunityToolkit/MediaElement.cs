// Stand-in for Xamarin.CommunityToolkit's MediaElement and MediaSource: playback state only, no sound.
using System;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Core
{
    public class MediaSource
    {
        public MediaSource(Uri uri) => Uri = uri;
        public Uri Uri { get; }
        public override string ToString() => Uri.OriginalString;
        /// <summary>
        /// Every string becomes a relative or absolute Uri here, while the toolkit turns a string
        /// into either a file source or a URI source.
        /// </summary>
        public static implicit operator MediaSource(string source) => new MediaSource(new Uri(source, UriKind.RelativeOrAbsolute));
        public static implicit operator MediaSource(Uri uri) => new MediaSource(uri);
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// This enum has only three states, while the toolkit's also has states such as Opening,
    /// Buffering and Paused.
    /// </summary>
    public enum MediaElementState { Closed, Playing, Stopped }

    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement));
        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);
        public static readonly BindableProperty ShowsPlaybackControlsProperty =
            BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);
        static readonly BindablePropertyKey CurrentStatePropertyKey =
            BindableProperty.CreateReadOnly(nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.Closed);
        public static readonly BindableProperty CurrentStateProperty = CurrentStatePropertyKey.BindableProperty;

        public MediaSource Source { get => (MediaSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool AutoPlay { get => (bool)GetValue(AutoPlayProperty); set => SetValue(AutoPlayProperty, value); }
        public bool ShowsPlaybackControls { get => (bool)GetValue(ShowsPlaybackControlsProperty); set => SetValue(ShowsPlaybackControlsProperty, value); }
        public MediaElementState CurrentState => (MediaElementState)GetValue(CurrentStateProperty);

        /// <summary>Plays a sound of no length: Playing now, Stopped at its end, on the next turn of the main loop.</summary>
        public void Play()
        {
            SetValue(CurrentStatePropertyKey, MediaElementState.Playing);
            Device.BeginInvokeOnMainThread(() => SetValue(CurrentStatePropertyKey, MediaElementState.Stopped));
        }
    }
}
