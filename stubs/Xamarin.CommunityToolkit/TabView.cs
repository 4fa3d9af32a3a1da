// Stand-in for Xamarin.CommunityToolkit's TabView and TabViewItem: tabs, selection and strip settings as state; nothing is drawn.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum TabStripPlacement { Top, Bottom }

    [ContentProperty(nameof(TabItems))]
    public class TabView : Layout<TabViewItem>
    {
        static BindableProperty Create<T>(string name, T defaultValue = default, BindingMode mode = BindingMode.OneWay, BindableProperty.BindingPropertyChangedDelegate changed = null) =>
            BindableProperty.Create(name, typeof(T), typeof(TabView), defaultValue, mode, propertyChanged: changed);

        public static readonly BindableProperty SelectedIndexProperty =
            Create(nameof(SelectedIndex), 0, BindingMode.TwoWay, (b, o, n) => ((TabView)b).UpdateSelection());
        public static readonly BindableProperty IsSwipeEnabledProperty = Create(nameof(IsSwipeEnabled), true);
        public static readonly BindableProperty TabIndicatorColorProperty = Create(nameof(TabIndicatorColor), Color.Default);
        public static readonly BindableProperty TabStripBackgroundColorProperty = Create(nameof(TabStripBackgroundColor), Color.Default);
        public static readonly BindableProperty TabStripHeightProperty = Create(nameof(TabStripHeight), 48d);
        public static readonly BindableProperty TabStripPlacementProperty = Create(nameof(TabStripPlacement), TabStripPlacement.Top);

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        public Color TabIndicatorColor { get => (Color)GetValue(TabIndicatorColorProperty); set => SetValue(TabIndicatorColorProperty, value); }
        public Color TabStripBackgroundColor { get => (Color)GetValue(TabStripBackgroundColorProperty); set => SetValue(TabStripBackgroundColorProperty, value); }
        public double TabStripHeight { get => (double)GetValue(TabStripHeightProperty); set => SetValue(TabStripHeightProperty, value); }
        public TabStripPlacement TabStripPlacement { get => (TabStripPlacement)GetValue(TabStripPlacementProperty); set => SetValue(TabStripPlacementProperty, value); }

        public IList<TabViewItem> TabItems => Children;

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            UpdateSelection();
        }

        /// <summary>
        /// Empty here, so no child is ever measured or placed, whereas the toolkit's TabView lays
        /// out the tab strip and the selected tab's content.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height) { }

        internal void Select(TabViewItem item) => SelectedIndex = TabItems.IndexOf(item);

        void UpdateSelection()
        {
            for (var i = 0; i < TabItems.Count; i++)
                TabItems[i].IsSelected = i == SelectedIndex;
        }
    }

    public class TabViewItem : ContentView
    {
        static BindableProperty Create<T>(string name, T defaultValue = default, BindableProperty.BindingPropertyChangedDelegate changed = null) =>
            BindableProperty.Create(name, typeof(T), typeof(TabViewItem), defaultValue, propertyChanged: changed);

        public static readonly BindableProperty IsSelectedProperty =
            Create(nameof(IsSelected), false, (b, o, n) => { if ((bool)n && ((Element)b).Parent is TabView tabView) tabView.Select((TabViewItem)b); });
        public static readonly BindableProperty TextProperty = Create<string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), Color.Default);
        public static readonly BindableProperty TextColorSelectedProperty = Create(nameof(TextColorSelected), Color.Default);
        public static readonly BindableProperty FontFamilyProperty = Create<string>(nameof(FontFamily));
        public static readonly BindableProperty FontSizeProperty = Create(nameof(FontSize), 14d);
        public static readonly BindableProperty FontSizeSelectedProperty = Create(nameof(FontSizeSelected), 14d);

        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color TextColorSelected { get => (Color)GetValue(TextColorSelectedProperty); set => SetValue(TextColorSelectedProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public double FontSizeSelected { get => (double)GetValue(FontSizeSelectedProperty); set => SetValue(FontSizeSelectedProperty, value); }
    }
}
