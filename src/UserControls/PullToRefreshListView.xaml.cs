/*
 * Wraps a ListView in an outer ScrollViewer whose top padding area holds a pull-to-refresh
 * indicator made of an arrow, a progress ring and a text. The constructor loads the XAML, resolves
 * the named parts and wires events, and the dependency property callbacks forward most settings to
 * the inner ListView. While the list's own ScrollViewer sits at its top, the outer viewer can
 * scroll and the user can pull the padding area into view. While the inner one scrolls, outer
 * scrolling is disabled and the inner movement is turned into outer offset. When an outer drag
 * ends close to offset zero, Refresh is raised unless loading; otherwise SnapToTop scrolls the
 * outer viewer back to the padding height, which hides the indicator.
 */
using System;
using System.Collections;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using System.Collections.ObjectModel;
using Windows.UI.Xaml.Markup;
using Calsania.WinRT.Helpers;

namespace Calsania.WinRT.UserControls
{
    public partial class PullToRefreshListView : UserControl
    {
        #region Private

        /// <summary>
        /// Scale factor: ScrollViewerOnViewChanged multiplies an inner offset of at most 1 by this
        /// to get how far to move the outer viewer.
        /// </summary>
        private const double EstimatedContentHeight = 100;
        /// <summary>
        /// Single projection reused to rotate RefreshArrow, assigned once in the constructor.
        /// </summary>
        private readonly PlaneProjection _projection;
        /// <summary>
        /// Copy of the loading state kept by SetIsLoading; PullToRefresh raises Refresh only while
        /// it is false.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Outer offset built up in ScrollViewerOnViewChanged and then applied to
        /// OuterScrollViewer; reset to 0 when an intermediate outer view change lands exactly at
        /// offset 0.
        /// </summary>
        private double _outerOffset;
        /// <summary>
        /// True from this control's Loaded until an Unloaded of either the control or the inner
        /// list; ScrollToVerticalOffset does nothing while it is false.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Cache for the ListView's first descendant ScrollViewer, filled lazily by
        /// PTRScrollViewer.
        /// </summary>
        private ScrollViewer _scrollViewer;
        public ObservableCollection<object> ListItemSource;
        /// <summary>
        /// Inner list, found by name in the constructor; the property callbacks and event handlers
        /// below all act on it.
        /// </summary>
        public ListView TheListView;
        private Grid PullToRefreshGrid;
        private Image RefreshArrow;
        private ProgressRing ProgressRing;
        private TextBlock RefreshText;
        private ScrollViewer OuterScrollViewer;
        /// <summary>
        /// Its Height is the outer offset at which the list rests; any outer offset below it
        /// reveals part of the refresh indicator.
        /// </summary>
        private Grid TopPaddingGrid;
        /// <summary>
        /// Kept equal to the control's ActualHeight by OnSizeChanged.
        /// </summary>
        private Grid ContentGrid;

        /// <summary>
        /// Delegates to the inner list, so callers get the container for one of its items.
        /// </summary>
        public DependencyObject ContainerFromItem(object obj)
        {
            return TheListView.ContainerFromItem(obj);
        }
        #endregion

        public PullToRefreshListView()
        {
            // Loads the markup into this instance; the FindName lookups below find nothing unless
            // it has run first.
            Application.LoadComponent(this, new Uri("ms-appx:///UserControls/PullToRefreshListView.xaml"));
            TheListView = (ListView)FindName("TheListView");
            PullToRefreshGrid = (Grid)FindName("PullToRefreshGrid");
            RefreshArrow = (Image)FindName("RefreshArrow");
            ProgressRing = (ProgressRing)FindName("ProgressRing");
            RefreshText = (TextBlock)FindName("RefreshText");
            OuterScrollViewer = (ScrollViewer)FindName("OuterScrollViewer");
            TopPaddingGrid = (Grid)FindName("TopPaddingGrid");
            ContentGrid = (Grid)FindName("ContentGrid");
            Loaded += PullToRefreshListView_OnLoaded;
            Unloaded += PullToRefreshListView_OnUnloaded;
            // The outer viewer's handler is attached here, but the inner viewer's handler waits
            // for TheListView's Loaded, since PTRScrollViewer finds that viewer by searching the
            // list's descendants.
            OuterScrollViewer.ViewChanged += OuterScrollViewer_OnViewChanged;
            TheListView.ItemClick += ListView_OnItemClick;
            TheListView.SelectionChanged += TheListView_OnSelectionChanged;
            TheListView.Loaded += TheListView_OnLoaded;
            TheListView.Unloaded += TheListView_OnUnloaded;
            SizeChanged += OnSizeChanged;
            _projection = new PlaneProjection();
        }

        #region Static Update

        public ListViewSelectionMode SelectionMode
        {
            get { return (ListViewSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public bool IsItemClickEnabled
        {
            get { return (bool)GetValue(IsItemClickEnabledProperty); }
            set { SetValue(IsItemClickEnabledProperty, value); }
        }

        public bool IsSwipeEnabled
        {
            get { return (bool)GetValue(IsSwipeEnabledProperty); }
            set { SetValue(IsSwipeEnabledProperty, value); }
        }

        /// <summary>
        /// Setting it runs IsLoadingChangedCallback, which passes the new value to SetIsLoading.
        /// </summary>
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        /// <summary>
        /// Has no change callback; UpdateItemContainers copies it to the list on each size change,
        /// and only while ItemContainerStyleSelector is null.
        /// </summary>
        public Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// Typed as object, but the callback passes the value on only when it is an IList; any
        /// other value reaches the list as null.
        /// </summary>
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Has no change callback; UpdateItemContainers copies it to the list on each size change,
        /// and only while ItemTemplateSelector is null.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Used as the list's padding and, with 20 added to Top, as PullToRefreshGrid's margin.
        /// </summary>
        public Thickness ListViewPadding
        {
            get { return (Thickness)GetValue(ListViewPaddingProperty); }
            set { SetValue(ListViewPaddingProperty, value); }
        }

        public Style ListViewStyle
        {
            get { return (Style)GetValue(ListViewStyleProperty); }
            set { SetValue(ListViewStyleProperty, value); }
        }

        public StyleSelector ItemContainerStyleSelector
        {
            get { return (StyleSelector)GetValue(ItemContainerStyleSelectorProperty); }
            set { SetValue(ItemContainerStyleSelectorProperty, value); }
        }

        #endregion

        /// <summary>
        /// Re-raised from the inner list's ItemClick, passing the list's sender and args through
        /// unchanged.
        /// </summary>
        public event ItemClickEventHandler ItemClick;

        /// <summary>
        /// Raised by PullToRefresh with null args when a drag ends at the top and no load is
        /// running.
        /// </summary>
        public event EventHandler<EventArgs> Refresh;

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Detaches before attaching, so repeated calls, such as the list loading more than once,
        /// leave one subscription.
        /// </summary>
        public void AddScrollViewerEventHandlers()
        {
            RemoveScrollViewerEventHandlers();
            var pullToRefreshScrollViewer = PTRScrollViewer();
            if (pullToRefreshScrollViewer != null)
                pullToRefreshScrollViewer.ViewChanged += ScrollViewerOnViewChanged;
        }

        private void ListView_OnItemClick(object sender, ItemClickEventArgs e)
        {
            var handler = ItemClick;
            if (handler != null)
                handler(sender, e);
        }

        private void TheListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            AddScrollViewerEventHandlers();
        }

        private void TheListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var handler = SelectionChanged;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// The cached _scrollViewer is kept, so a later load of the list reattaches to the same
        /// instance.
        /// </summary>
        private void TheListView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            _loaded = false;
            RemoveScrollViewerEventHandlers();
        }

        private static void HeaderTemplatePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                var value = (DataTemplate)dependencyPropertyChangedEventArgs.NewValue;
                // A Binding with no path or source binds the header to the list's DataContext,
                // which HeaderTemplate then renders.
                listView.TheListView.SetBinding(ListViewBase.HeaderProperty, new Binding());
                listView.TheListView.HeaderTemplate = value;
            }
        }

        private static void IsSwipeEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                var value = (bool)dependencyPropertyChangedEventArgs.NewValue;
                listView.TheListView.IsSwipeEnabled = value;
            }
        }

        private static void SelectionModePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                var value = (ListViewSelectionMode)dependencyPropertyChangedEventArgs.NewValue;
                listView.TheListView.SelectionMode = value;
            }
        }

        private static void IsItemClickEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                var value = (bool)dependencyPropertyChangedEventArgs.NewValue;
                listView.TheListView.IsItemClickEnabled = value;
            }
        }

        private static void IsLoadingChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                listView.SetIsLoading((bool)dependencyPropertyChangedEventArgs.NewValue);
            }
        }

        /// <summary>
        /// Null values are ignored, so clearing the property leaves the last selector in place on
        /// the list.
        /// </summary>
        private static void ItemContainerStyleSelectorPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                var value = dependencyPropertyChangedEventArgs.NewValue as StyleSelector;
                if (value != null && listView.TheListView != null)
                {
                    listView.TheListView.ItemContainerStyleSelector = value;
                }
            }
        }

        private static void ItemsSourcePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                var value = dependencyPropertyChangedEventArgs.NewValue as IList;
                listView.TheListView.ItemsSource = value;
            }
        }

        private static void ItemTemplateSelectorChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                var value = dependencyPropertyChangedEventArgs.NewValue as DataTemplateSelector;
                if (value != null && listView.TheListView != null)
                {
                    listView.TheListView.ItemTemplateSelector = value;
                }
            }
        }

        private static void ListViewPaddingPropertyChanged(DependencyObject dependencyObject,
                    DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                // Example: a padding of 0,10,0,0 gives the list padding 0,10,0,0 and
                // PullToRefreshGrid a margin of 0,30,0,0; Thickness is a struct, so raising Top
                // afterwards leaves the list's padding unchanged.
                var value = dependencyPropertyChangedEventArgs.NewValue is Thickness
                    ? (Thickness)dependencyPropertyChangedEventArgs.NewValue
                    : new Thickness();
                listView.TheListView.Padding = value;
                value.Top += 20;
                listView.PullToRefreshGrid.Margin = value;
            }
        }

        private static void ListViewStylePropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listView = dependencyObject as PullToRefreshListView;
            if (listView != null)
            {
                var value = dependencyPropertyChangedEventArgs.NewValue as Style;
                listView.TheListView.Style = value;
            }
        }

        /// <summary>
        /// Re-copies item template and style, and keeps ContentGrid as tall as the control.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            UpdateItemContainers();
            ContentGrid.Height = ActualHeight;
        }

        private void OuterScrollViewer_OnViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            // Fraction of the padding area showing: 0 at rest, offset equal to Height, and 1 at
            // offset 0. Example: Height 100 and offset 40 give 0.6 and an arrow turned 108
            // degrees. A refresh is due when it exceeds 0.99, which for Height 100 means an offset
            // below 1, and the list has items.
            var projectionValue = (TopPaddingGrid.Height - OuterScrollViewer.VerticalOffset) / TopPaddingGrid.Height;
            var shouldRefresh = !(1 - projectionValue >= 0.01) && TheListView.Items.Any();
            var pullToRefreshScrollViewer = PTRScrollViewer();
            // Intermediate changes, during a drag or inertia, only update the text and arrow; the
            // final change decides between refreshing and snapping back.
            if (e.IsIntermediate)
            {
                RefreshText.Text = shouldRefresh
                    ? "Release to refresh"
                    : "Pull down to refresh";
                var projectionAngle = 180 * projectionValue;
                if (_projection != null)
                {
                    _projection.RotationZ = projectionAngle;
                    RefreshArrow.Projection = _projection;
                }
                // Starts the inner-driven accumulation from zero once the outer viewer has reached
                // its top.
                if (OuterScrollViewer.VerticalOffset == 0)
                    _outerOffset = 0;
            }
            else // final view change
            {
                // Returns early, so the outer viewer stays at the top showing the indicator until
                // a later SnapToTop, such as the one in SetIsLoading(false).
                if (shouldRefresh)
                {
                    PullToRefresh();
                    pullToRefreshScrollViewer.IsEnabled = true;
                    return;
                }
                SnapToTop();
            }
            // The indicator is shown only while the outer offset is below the padding height.
            PullToRefreshGrid.Visibility = OuterScrollViewer.VerticalOffset < TopPaddingGrid.Height
                ? Visibility.Visible
                : Visibility.Collapsed;
            // The inner viewer stays disabled while the indicator shows; SnapToTop and the refresh
            // branch enable it again.
            if (pullToRefreshScrollViewer != null && OuterScrollViewer.VerticalOffset < TopPaddingGrid.Height)
                pullToRefreshScrollViewer.IsEnabled = false;
        }

        private ScrollViewer PTRScrollViewer()
        {
            // If the search returns null, nothing is cached and the next call searches again.
            return _scrollViewer = _scrollViewer ?? TheListView.GetFirstDescendantOfType<ScrollViewer>();
        }

        private double InnerOffset()
        {
            var listViewScrollViewer = PTRScrollViewer();
            // Subtracts 2 and clamps at 0, so inner offsets up to 2 count as the top. Example: 1.5
            // gives 0 and 3.5 gives 1.5.
            return listViewScrollViewer != null
                ? Math.Max(0, listViewScrollViewer.VerticalOffset - 2)
                : 0;
        }

        private void PullToRefresh()
        {
            // Skipped while loading, so pulls made during a refresh raise nothing.
            if (!_isLoading && Refresh != null)
                Refresh(this, null);
        }

        private void PullToRefreshListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            _loaded = true;
            // Scrolls the outer viewer to the padding height, so the control first shows with the
            // indicator hidden.
            SnapToTop();
        }

        private void PullToRefreshListView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            _loaded = false;
        }

        private void RemoveScrollViewerEventHandlers()
        {
            var scrollViewer = PTRScrollViewer();
            if (scrollViewer != null)
                scrollViewer.ViewChanged -= ScrollViewerOnViewChanged;
        }

        /// <summary>
        /// Ignores calls before load and offsets of zero or less; otherwise scrolls the inner
        /// list's viewer.
        /// </summary>
        public void ScrollToVerticalOffset(double offset)
        {
            if (_loaded && offset > 0)
            {
                var scrollViewer = PTRScrollViewer();
                if (scrollViewer != null)
                    scrollViewer.ChangeView(null, offset, null);
            }
        }

        /// <summary>
        /// Hands scrolling between the two viewers based on the inner offset from InnerOffset.
        /// </summary>
        private void ScrollViewerOnViewChanged(object sender, ScrollViewerViewChangedEventArgs scrollViewerViewChangedEventArgs)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                var nestedScrollableViewerOffset = InnerOffset();
                // With the inner list at its top, the outer viewer may scroll, which lets the user
                // pull the indicator down.
                if (nestedScrollableViewerOffset <= 0)
                    OuterScrollViewer.VerticalScrollMode = ScrollMode.Auto;
                else
                {
                    // The outer viewer stops taking gestures while the inner list has moved off
                    // its top.
                    OuterScrollViewer.VerticalScrollMode = ScrollMode.Disabled;
                    // Only acts while part of the indicator is still visible.
                    if (OuterScrollViewer.VerticalOffset < TopPaddingGrid.Height)
                    {
                        // Example: inner offset 2.5 gives InnerOffset 0.5, so _outerOffset grows
                        // by 50 and the inner viewer is put back to 0, turning the inner scroll
                        // into outer movement.
                        if (nestedScrollableViewerOffset <= 1)
                        {
                            // CurrentScrollView is going down, but we haven't reached our trigger position
                            _outerOffset += nestedScrollableViewerOffset * EstimatedContentHeight;
                            scrollViewer.ChangeView(null, 0, null);
                        }
                        else
                        {
                            // The current ScrollView reached its bounds
                            _outerOffset = TopPaddingGrid.Height;
                        }
                        // Applies the accumulated or snapped offset to the outer viewer.
                        OuterScrollViewer.ChangeView(null, _outerOffset, null);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps arrow and ring, sets the text, and snaps back when loading ends, which closes the
        /// indicator left open by a refresh.
        /// </summary>
        public void SetIsLoading(bool isLoading)
        {
            _isLoading = isLoading;
            // Toggle spinner and refresh arrow
            RefreshArrow.Visibility = isLoading ? Visibility.Collapsed : Visibility.Visible;
            ProgressRing.Visibility = isLoading ? Visibility.Visible : Visibility.Collapsed;
            RefreshText.Text = isLoading
                    ? "Refreshing..."
                    : "Pull down to refresh";
            if (!isLoading)
            {
                SnapToTop();
            }
        }

        /// <summary>
        /// Acts only when the outer offset is at or above the top of the padding height, unless
        /// forced; it resets the arrow, re-enables the inner viewer and scrolls the list back to
        /// its first item.
        /// </summary>
        public void SnapToTop(bool forceSnap = false)
        {
            if (OuterScrollViewer.VerticalOffset <= TopPaddingGrid.Height || forceSnap)
            {
                // Reset scrollviewers
                OuterScrollViewer.ChangeView(null, TopPaddingGrid.Height, null);
                if (_projection != null)
                {
                    _projection.RotationZ = 0;
                    RefreshArrow.Projection = _projection;
                }
                var scrollViewer = PTRScrollViewer();
                if (scrollViewer != null)
                {
                    scrollViewer.IsEnabled = true;
                    scrollViewer.ChangeView(null, 0, null);
                }
            }
        }

        /// <summary>
        /// Public entry that performs an unforced SnapToTop.
        /// </summary>
        public void Update()
        {
            SnapToTop();
        }

        /// <summary>
        /// Copies the plain style and template only when no selector is set, so a selector, once
        /// set, takes precedence.
        /// </summary>
        private void UpdateItemContainers()
        {
            if (ItemContainerStyleSelector == null)
                TheListView.ItemContainerStyle = ItemContainerStyle;
            if (ItemTemplateSelector == null)
                TheListView.ItemTemplate = ItemTemplate;
        }

        /// <summary>
        /// Each registration ties a property to the callback that forwards it to the list;
        /// ItemTemplate and ItemContainerStyle have none and reach the list only through
        /// UpdateItemContainers.
        /// </summary>
        public static readonly DependencyProperty IsItemClickEnabledProperty =
            DependencyProperty.Register("IsItemClickEnabled", typeof(bool), typeof(PullToRefreshListView),
                new PropertyMetadata(null, IsItemClickEnabledPropertyChanged));

        public static readonly DependencyProperty IsSwipeEnabledProperty =
            DependencyProperty.Register("IsSwipeEnabled", typeof(bool), typeof(PullToRefreshListView),
                new PropertyMetadata(null, IsSwipeEnabledPropertyChanged));

        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(ListViewSelectionMode), typeof(PullToRefreshListView),
                new PropertyMetadata(null, SelectionModePropertyChanged));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(PullToRefreshListView),
                new PropertyMetadata(null, ItemsSourcePropertyChanged));

        /// <summary>
        /// Its callback runs SetIsLoading, which both updates the indicator and, on false, snaps
        /// the list back.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(PullToRefreshListView),
                new PropertyMetadata(null, IsLoadingChangedCallback));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(PullToRefreshListView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(PullToRefreshListView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ListViewStyleProperty =
            DependencyProperty.Register("ListViewStyle", typeof(Style), typeof(PullToRefreshListView),
                new PropertyMetadata(null, ListViewStylePropertyChanged));

        public static readonly DependencyProperty ItemContainerStyleSelectorProperty =
            DependencyProperty.Register("ItemContainerStyleSelector", typeof(StyleSelector), typeof(PullToRefreshListView),
                new PropertyMetadata(null, ItemContainerStyleSelectorPropertyChanged));

        public static readonly DependencyProperty ItemTemplateSelectorProperty =
            DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(PullToRefreshListView),
                new PropertyMetadata(null, ItemTemplateSelectorChanged));

        /// <summary>
        /// Its callback sets both the list padding and the indicator grid's margin.
        /// </summary>
        public static readonly DependencyProperty ListViewPaddingProperty =
            DependencyProperty.Register("ListViewPadding", typeof(Thickness), typeof(PullToRefreshListView),
                new PropertyMetadata(null, ListViewPaddingPropertyChanged));

        /// <summary>
        /// Its callback also binds the list's Header, so the template has content to render.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(PullToRefreshListView),
                new PropertyMetadata(null, HeaderTemplatePropertyChanged));
	}
}
