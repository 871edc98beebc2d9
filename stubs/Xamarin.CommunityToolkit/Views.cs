// Stands in for Xamarin.CommunityToolkit's views TabView and Expander, laid out as plain Forms layouts.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum TabStripPlacement { Top, Bottom }

    public class TabViewItem : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewItem));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewItem), Color.Default);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(TabViewItem));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TabViewItem), 14d);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    }

    // Its items stack in one cell; only the selected one is visible.
    [ContentProperty(nameof(TabItems))]
    public class TabView : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TabView)b).Select());
        /// <summary>
        /// The tab strip properties are only stored: this stub draws no strip of tabs, so a
        /// TabViewItem's Text, TextColor and font are never shown and the user cannot tap to
        /// switch. Xamarin.CommunityToolkit's TabView shows such a strip and changes SelectedIndex
        /// on a tap.
        /// </summary>
        public static readonly BindableProperty TabStripPlacementProperty = BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top);
        public static readonly BindableProperty TabStripBackgroundProperty = BindableProperty.Create(nameof(TabStripBackground), typeof(Color), typeof(TabView), Color.Default);
        public static readonly BindableProperty TabStripHeightProperty = BindableProperty.Create(nameof(TabStripHeight), typeof(double), typeof(TabView), 48d);

        public TabView()
        {
            var items = new ObservableCollection<TabViewItem>();
            items.CollectionChanged += OnTabItemsChanged;
            TabItems = items;
        }

        public ObservableCollection<TabViewItem> TabItems { get; }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public TabStripPlacement TabStripPlacement { get => (TabStripPlacement)GetValue(TabStripPlacementProperty); set => SetValue(TabStripPlacementProperty, value); }
        public Color TabStripBackground { get => (Color)GetValue(TabStripBackgroundProperty); set => SetValue(TabStripBackgroundProperty, value); }
        public double TabStripHeight { get => (double)GetValue(TabStripHeightProperty); set => SetValue(TabStripHeightProperty, value); }

        void OnTabItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Children.Clear();
            foreach (var item in TabItems)
                Children.Add(item);
            Select();
        }

        void Select()
        {
            for (var i = 0; i < TabItems.Count; i++)
                TabItems[i].IsVisible = i == SelectedIndex;
        }
    }

    // Shows Header; a tap on it opens or closes the content (Content, or one made from ContentTemplate on first opening).
    [ContentProperty(nameof(Content))]
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).SetHeader((View)o, (View)n));
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).Update());
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander));
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).Update());

        readonly TapGestureRecognizer tap = new TapGestureRecognizer();

        public Expander()
        {
            Spacing = 0;
            tap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

        void SetHeader(View oldHeader, View header)
        {
            if (oldHeader != null)
            {
                oldHeader.GestureRecognizers.Remove(tap);
                Children.Remove(oldHeader);
            }
            if (header != null)
            {
                header.GestureRecognizers.Add(tap);
                Children.Insert(0, header);
            }
        }

        /// <summary>
        /// The content shows or hides at once by its IsVisible. Xamarin.CommunityToolkit's Expander
        /// animates the change of the content's height instead.
        /// </summary>
        void Update()
        {
            if (IsExpanded && Content == null && ContentTemplate != null)
            {
                Content = (View)ContentTemplate.CreateContent();
                return;
            }
            foreach (var child in Children.Where(c => c != Header).ToList())
                Children.Remove(child);
            if (Content != null)
            {
                Content.IsVisible = IsExpanded;
                Children.Add(Content);
            }
        }
    }
}
