/*
 * Builds the whole rules editor window in code. A toolbar picks sample files and confirms or
 * derives rules, hint and message lines sit below it, and a footer holds the OK, Apply and Cancel
 * buttons, a help hint and a status line. The main grid holds a field list, a PDF page view with a
 * pager, and a tabbed details pane. Controls are wired almost entirely through data-context
 * bindings, dynamic resources and localized values; the paths, resource keys and localization keys
 * are fetched by numeric id through ProtectedStrings.Get. A few controls are registered in a
 * NameScope that is attached to the window and completed only after the tree is built, and click,
 * pointer, focus and text handlers such as OnConfirmClick are hooked up along the way.
 */
using AutomaticZugferdGenerator.Controls;
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.ViewModels;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Styling;
using System;

namespace AutomaticZugferdGenerator.Views;

public partial class RulesEditorWindow : Window
{
    /// <summary>
    /// Base URI for resolving the window icon asset and the font family names; the avares scheme
    /// addresses resources embedded in the application's assembly.
    /// </summary>
    private static readonly Uri LayoutBaseUri = new Uri( "avares://AutomaticZugferdGenerator/" );

    /// <summary>
    /// Each call creates a fresh name scope and replaces Content with a new tree, but it also
    /// appends another toolbar button style to Styles.
    /// </summary>
    private void BuildLayout()
    {
        // Collects the controls passed to Register; it is attached to the window and sealed only
        // at the end of this method.
        var nameScope = new NameScope();
        // The same class is put on both the top toolbar border and the pager border, so the button
        // style below frames the buttons in both rows.
        string toolbarClass = Str( 308856698 );

        // The icon URI may be relative, in which case AssetLoader resolves it against
        // LayoutBaseUri.
        Icon = new WindowIcon( AssetLoader.Open( new Uri( Str( 308838430 ), UriKind.RelativeOrAbsolute ), LayoutBaseUri ) );
        // Bound through the DataContext, so the title stays empty until a data context is set.
        BindPath( this, TitleProperty, 308863591 );
        Width = 1280;
        Height = 820;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // The fixed columns take 300 + 4 + 4 + 380 = 688 px, so at the minimum width of 900 the
        // star page column still gets roughly 212 px, less the window chrome.
        MinWidth = 900;
        MinHeight = 560;
        // Passing the base URI lets the looked-up font name point at a font embedded in the
        // application.
        FontFamily = new FontFamily( LayoutBaseUri, Str( 308855422 ) );
        FontSize = 12;

        // Buttons inside toolbar borders get a visible frame
        var toolbarButtonStyle = new Style( x => x.OfType<Border>().Class( toolbarClass ).Descendant().OfType<Button>() );
        // The selector matches any Button at any depth under a Border with the toolbar class. The
        // brush is a dynamic resource, so the frame colour follows resource or theme changes.
        toolbarButtonStyle.Setters.Add( new Setter( TemplatedControl.BorderBrushProperty, new DynamicResourceExtension( Str( 308854968 ) ) ) );
        toolbarButtonStyle.Setters.Add( new Setter( TemplatedControl.BorderThicknessProperty, new Thickness( 1 ) ) );
        Styles.Add( toolbarButtonStyle );

        // DockPanel lays children out in the order they are added, and the last child fills the
        // remainder. That is why the toolbar, hint, message and footer are added before mainGrid;
        // adding the grid earlier would stop it from filling the centre.
        var root = new DockPanel();
        Content = root;

        // Toolbar
        var toolbar = new Border { Padding = new Thickness( 6, 4, 6, 4 ) };
        DockPanel.SetDock( toolbar, Dock.Top );
        toolbar.Classes.Add( toolbarClass );
        // The same background key is used for the footer and the pager, so all three bars share
        // one colour.
        BindResource( toolbar, Border.BackgroundProperty, 308855144 );
        root.Children.Add( toolbar );

        var toolbarRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        toolbar.Child = toolbarRow;

        var sampleLabel = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Opacity = 0.7 };
        BindLocalized( sampleLabel, TextBlock.TextProperty, 308811002 );
        toolbarRow.Children.Add( sampleLabel );

        // The arrow-like content is a plain looked-up string, not a localized one, and the pager's
        // first button reuses it.
        var previousSampleButton = new Button { Content = Str( 308833937 ) };
        BindPath( previousSampleButton, Button.CommandProperty, 308810959 );
        toolbarRow.Children.Add( previousSampleButton );

        // FuncDataTemplate ignores both the item and the name-scope arguments and builds a new
        // control per item. Each SampleFile reaches its control through DataContext.
        var sampleBox = new ComboBox
        {
            Width = 320,
            ItemTemplate = new FuncDataTemplate<SampleFile>( ( _, _ ) => BuildSampleFileItem() )
        };
        BindPath( sampleBox, ItemsControl.ItemsSourceProperty, 308810965 );
        // SelectedItem binds two-way by default in Avalonia, so choosing a sample in the box
        // writes the choice back to the data context.
        BindPath( sampleBox, SelectingItemsControl.SelectedItemProperty, 308810785 );
        toolbarRow.Children.Add( sampleBox );

        var nextSampleButton = new Button { Content = Str( 308830103 ) };
        BindPath( nextSampleButton, Button.CommandProperty, 308810804 );
        toolbarRow.Children.Add( nextSampleButton );

        // Clicks go to OnConfirmClick, while the enabled state, icon geometry, icon colour and
        // caption all come from data-context paths, so the button's look follows state.
        var confirmButton = new Button { Padding = new Thickness( 6, 4, 6, 4 ), Margin = new Thickness( 4, 0, 0, 0 ) };
        confirmButton.Click += OnConfirmClick;
        BindPath( confirmButton, IsEnabledProperty, 308810778 );
        BindLocalized( confirmButton, ToolTip.TipProperty, 308810853 );
        var confirmContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        confirmButton.Content = confirmContent;
        var confirmIcon = new PathIcon { Width = 12, Height = 12 };
        BindPath( confirmIcon, PathIcon.DataProperty, 308810817 );
        BindPath( confirmIcon, TemplatedControl.ForegroundProperty, 308810835 );
        confirmContent.Children.Add( confirmIcon );
        var confirmText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        BindPath( confirmText, TextBlock.TextProperty, 308811706 );
        confirmContent.Children.Add( confirmText );
        toolbarRow.Children.Add( confirmButton );

        toolbarRow.Children.Add( CreateSeparator() );

        // Clicks go to OnDeriveClick; unlike the confirm button, only its enabled state comes from
        // a path, and its caption is a localized key.
        var deriveButton = new Button { Padding = new Thickness( 6, 4, 6, 4 ) };
        deriveButton.Click += OnDeriveClick;
        BindPath( deriveButton, IsEnabledProperty, 308811661 );
        BindLocalized( deriveButton, ToolTip.TipProperty, 308811677 );
        var deriveContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        deriveButton.Content = deriveContent;
        // The geometry is looked up once, at build time, rather than bound dynamically. A missing
        // or non-Geometry resource leaves Data null and the icon blank, and a later resource
        // change is not picked up.
        var deriveIcon = new PathIcon
        {
            Width = 12,
            Height = 12,
            Data = this.FindResource( Str( 308847648 ) ) as Geometry,
            Foreground = new ImmutableSolidColorBrush( 0xFF94896B )
        };
        deriveContent.Children.Add( deriveIcon );
        var deriveText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        BindLocalized( deriveText, TextBlock.TextProperty, 308811744 );
        deriveContent.Children.Add( deriveText );
        toolbarRow.Children.Add( deriveButton );

        // Hint and message lines
        var hintText = new TextBlock { TextWrapping = TextWrapping.Wrap, Opacity = 0.7, Margin = new Thickness( 12, 6, 12, 4 ) };
        // Docked top after the toolbar, so it renders directly beneath it.
        DockPanel.SetDock( hintText, Dock.Top );
        BindLocalized( hintText, TextBlock.TextProperty, 308811760 );
        root.Children.Add( hintText );

        var messageText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness( 12, 0, 12, 4 ) };
        DockPanel.SetDock( messageText, Dock.Top );
        BindPath( messageText, TextBlock.TextProperty, 308811726 );
        // Uses the same path as the text, with IsNotNullOrEmpty, so a null or "" message hides the
        // line and it takes no vertical space.
        messageText.Bind( IsVisibleProperty, new Binding( Str( 308811726 ) ) { Converter = StringConverters.IsNotNullOrEmpty } );
        // The message colour comes from a dynamic resource rather than from the data context.
        BindResource( messageText, TextBlock.ForegroundProperty, 308855019 );
        root.Children.Add( messageText );

        // Footer
        var footer = new Border { Padding = new Thickness( 12, 8, 12, 8 ), BorderThickness = new Thickness( 0, 1, 0, 0 ) };
        // Docked bottom before mainGrid is added, so the grid fills the space between the top
        // lines and the footer.
        DockPanel.SetDock( footer, Dock.Bottom );
        BindResource( footer, Border.BackgroundProperty, 308855144 );
        BindResource( footer, Border.BorderBrushProperty, 308855135 );
        root.Children.Add( footer );

        var footerPanel = new DockPanel();
        footer.Child = footerPanel;

        // Docked right and added first, so the dialog buttons keep their width and the status text
        // takes what is left.
        var dialogButtons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        DockPanel.SetDock( dialogButtons, Dock.Right );
        // Order on screen is OK, Apply, Cancel; each gets a fresh button with the shared dialog
        // class.
        dialogButtons.Children.Add( CreateDialogButton( 308838470, OnOkClick ) );
        dialogButtons.Children.Add( CreateDialogButton( 308828148, OnApplyClick ) );
        dialogButtons.Children.Add( CreateDialogButton( 308840969, OnCancelClick ) );
        footerPanel.Children.Add( dialogButtons );

        // The fully transparent background makes the whole panel hit-testable, including the gap
        // between icon and text. Without a background, PointerPressed would fire only over the
        // icon or the text.
        var helpHint = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness( 0, 0, 16, 0 ),
            Opacity = 0.55,
            Cursor = new Cursor( StandardCursorType.Hand ),
            Background = new ImmutableSolidColorBrush( 0x00FFFFFF )
        };
        DockPanel.SetDock( helpHint, Dock.Left );
        helpHint.PointerPressed += OnHelpHintPressed;
        BindLocalized( helpHint, ToolTip.TipProperty, 308828103 );
        // Like the derive icon, this geometry is resolved once and stays null if the resource is
        // missing.
        helpHint.Children.Add( new PathIcon { Width = 12, Height = 12, Data = this.FindResource( Str( 308850375 ) ) as Geometry } );
        var helpText = new TextBlock { FontSize = 11, VerticalAlignment = VerticalAlignment.Center };
        BindLocalized( helpText, TextBlock.TextProperty, 308827949 );
        helpHint.Children.Add( helpText );
        footerPanel.Children.Add( helpHint );

        // Last child of the footer panel, so it fills the remaining width, and the ellipsis trims
        // long status messages instead of pushing the buttons.
        var statusText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };
        BindPath( statusText, TextBlock.TextProperty, 308860648 );
        // BindClass adds the class while the bound value is true and removes it when false. Two
        // separate paths drive the two status classes independently.
        statusText.BindClass( Str( 308856482 ), new Binding( Str( 308811730 ) ), null );
        statusText.BindClass( Str( 308856648 ), new Binding( Str( 308811578 ) ), null );
        footerPanel.Children.Add( statusText );

        // Main area: fields | splitter | page | splitter | details
        var mainGrid = new Grid { ColumnDefinitions = new ColumnDefinitions( "300,4,*,4,380" ) };
        // Columns are: 300 px fields, 4 px splitter, star page, 4 px splitter, 380 px details; the
        // splitters sit in columns 1 and 3.
        root.Children.Add( mainGrid );

        var fieldsPanel = new DockPanel();
        Grid.SetColumn( fieldsPanel, 0 );
        mainGrid.Children.Add( fieldsPanel );

        var fieldsHeader = new TextBlock { FontWeight = FontWeight.SemiBold, Margin = new Thickness( 8, 6, 8, 6 ) };
        DockPanel.SetDock( fieldsHeader, Dock.Top );
        BindLocalized( fieldsHeader, TextBlock.TextProperty, 308811535 );
        fieldsPanel.Children.Add( fieldsHeader );

        // One control is built per FieldItem; the item arrives through DataContext.
        var fieldList = new ListBox { ItemTemplate = new FuncDataTemplate<FieldItem>( ( _, _ ) => BuildFieldItem() ) };
        BindPath( fieldList, ItemsControl.ItemsSourceProperty, 308811550 );
        // The same selected-field path later becomes the DataContext of the details panel, so
        // selecting here drives the whole details tab.
        BindPath( fieldList, SelectingItemsControl.SelectedItemProperty, 308811627 );
        BindResource( fieldList, TemplatedControl.BackgroundProperty, 308855075 );
        fieldsPanel.Children.Add( fieldList );

        mainGrid.Children.Add( CreateSplitter( 1 ) );

        var pagePanel = new DockPanel();
        Grid.SetColumn( pagePanel, 2 );
        mainGrid.Children.Add( pagePanel );

        var pageBanner = new Border { Padding = new Thickness( 8, 4, 8, 4 ) };
        DockPanel.SetDock( pageBanner, Dock.Top );
        BindResource( pageBanner, Border.BackgroundProperty, 308854914 );
        // The banner's visibility comes from the data context; its button reuses the footer Cancel
        // caption key but runs a bound command instead of OnCancelClick.
        BindPath( pageBanner, IsVisibleProperty, 308811647 );
        pagePanel.Children.Add( pageBanner );

        var pageBannerPanel = new DockPanel();
        pageBanner.Child = pageBannerPanel;
        var pageBannerButton = new Button();
        DockPanel.SetDock( pageBannerButton, Dock.Right );
        BindLocalized( pageBannerButton, ContentControl.ContentProperty, 308840969 );
        BindPath( pageBannerButton, Button.CommandProperty, 308811599 );
        pageBannerPanel.Children.Add( pageBannerButton );
        var pageBannerText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        BindPath( pageBannerText, TextBlock.TextProperty, 308811607 );
        pageBannerPanel.Children.Add( pageBannerText );

        var pager = new Border { Padding = new Thickness( 6, 2, 6, 2 ) };
        // Docked bottom before the scroller is added, so the scroller fills the rest of the page
        // column.
        DockPanel.SetDock( pager, Dock.Bottom );
        // Reuses the toolbar class so pager buttons get the same framed style.
        pager.Classes.Add( toolbarClass );
        BindResource( pager, Border.BackgroundProperty, 308855144 );
        pagePanel.Children.Add( pager );

        var pagerRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, HorizontalAlignment = HorizontalAlignment.Center };
        pager.Child = pagerRow;
        // The first and third buttons reuse the sample toolbar arrows. The minimum widths of 90
        // and 48 keep the row from shifting as the bound counter texts change length.
        pagerRow.Children.Add( CreatePagerButton( 308833937, 308811430 ) );
        pagerRow.Children.Add( CreatePagerText( 308811404, 90 ) );
        pagerRow.Children.Add( CreatePagerButton( 308830103, 308811420 ) );
        pagerRow.Children.Add( CreateSeparator() );
        pagerRow.Children.Add( CreatePagerButton( 308811490, 308811515 ) );
        pagerRow.Children.Add( CreatePagerText( 308811456, 48 ) );
        pagerRow.Children.Add( CreatePagerButton( 308811472, 308811304 ) );

        var pageScroller = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Background = new ImmutableSolidColorBrush( 0xFF7A7A7A )
        };
        // Registered by name so the scroller can be looked up from the window's name scope.
        Register( nameScope, pageScroller, 308810890 );
        pagePanel.Children.Add( pageScroller );

        // Left/top alignment with a 16 px margin pins the page to the scroller's top-left corner
        // instead of centring it. Source, scale, bitmap scale, overlays and the highlight and draw
        // keys all come from the data context.
        var pageView = new PdfPageView
        {
            Margin = new Thickness( 16 ),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top
        };
        Register( nameScope, pageView, 308810907 );
        BindPath( pageView, PdfPageView.SourceProperty, 308811324 );
        BindPath( pageView, PdfPageView.ScaleProperty, 308811276 );
        BindPath( pageView, PdfPageView.BitmapScaleProperty, 308811281 );
        BindPath( pageView, PdfPageView.OverlaysProperty, 308855310 );
        BindPath( pageView, PdfPageView.HighlightKeyProperty, 308855325 );
        BindPath( pageView, PdfPageView.DrawKeyProperty, 308855392 );
        pageScroller.Content = pageView;

        mainGrid.Children.Add( CreateSplitter( 3 ) );

        var tabs = new TabControl { Margin = new Thickness( 4, 2, 4, 4 ) };
        Grid.SetColumn( tabs, 4 );
        // Adds a looked-up class to the tab control for styling.
        tabs.Classes.Add( Str( 308856379 ) );
        mainGrid.Children.Add( tabs );

        // Field details tab
        var fieldTab = new TabItem();
        BindLocalized( fieldTab, HeaderedContentControl.HeaderProperty, 308811367 );
        tabs.Items.Add( fieldTab );

        var fieldTabPanel = new DockPanel();
        fieldTab.Content = fieldTabPanel;

        var fieldActions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, Margin = new Thickness( 8, 6, 8, 6 ) };
        DockPanel.SetDock( fieldActions, Dock.Bottom );
        // Uses the same path as detailsBorder's visibility, so the action buttons appear exactly
        // when the details do.
        BindPath( fieldActions, IsVisibleProperty, 308811329 );
        fieldTabPanel.Children.Add( fieldActions );

        var firstActionButton = new Button();
        BindLocalized( firstActionButton, ContentControl.ContentProperty, 308811348 );
        BindPath( firstActionButton, Button.CommandProperty, 308810150 );
        BindLocalized( firstActionButton, ToolTip.TipProperty, 308810115 );
        fieldActions.Children.Add( firstActionButton );

        var secondActionButton = new Button();
        BindLocalized( secondActionButton, ContentControl.ContentProperty, 308810216 );
        BindPath( secondActionButton, Button.CommandProperty, 308810236 );
        // Only the second action has a separate enabled path; the first relies on its command
        // alone.
        BindPath( secondActionButton, IsEnabledProperty, 308810182 );
        BindLocalized( secondActionButton, ToolTip.TipProperty, 308810028 );
        fieldActions.Children.Add( secondActionButton );

        // A plain Panel stacks its children in one cell, so the "no field" text and the details
        // border overlap. Their bound visibilities decide which one shows.
        var fieldContent = new Panel();
        fieldTabPanel.Children.Add( fieldContent );

        var noFieldText = new TextBlock { Opacity = 0.6, Margin = new Thickness( 8 ), TextWrapping = TextWrapping.Wrap };
        BindLocalized( noFieldText, TextBlock.TextProperty, 308810035 );
        BindPath( noFieldText, IsVisibleProperty, 308810008 );
        fieldContent.Children.Add( noFieldText );

        var detailsBorder = new Border();
        BindPath( detailsBorder, IsVisibleProperty, 308811329 );
        fieldContent.Children.Add( detailsBorder );

        // Disabling horizontal scrolling constrains width, so the wrapping texts wrap instead of
        // stretching the panel.
        var detailsScroller = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled };
        detailsBorder.Child = detailsScroller;

        var details = new StackPanel { Spacing = 6, Margin = new Thickness( 8 ) };
        // Rebinds the data context to the selected field, so every path under details resolves
        // against that item, not the window's data context.
        BindPath( details, DataContextProperty, 308811627 );
        detailsScroller.Content = details;

        details.Children.Add( CreateSectionHeader( 308810092, new Thickness( 0 ) ) );
        details.Children.Add( CreateBoundText( 308805647, false ) );
        details.Children.Add( CreateSectionHeader( 308810107, new Thickness( 0, 6, 0, 0 ) ) );
        details.Children.Add( CreateBoundText( 308810059, true ) );

        var labelsSection = new StackPanel { Spacing = 4, Margin = new Thickness( 0, 6, 0, 0 ) };
        // Shown or hidden by a path on the selected field, along with its header, box and note.
        BindPath( labelsSection, IsVisibleProperty, 308810076 );
        details.Children.Add( labelsSection );
        labelsSection.Children.Add( CreateSectionHeader( 308809888, new Thickness( 0 ) ) );

        // A multi-line box with a fixed 72 px height that scrolls vertically when needed. Its text
        // binds two-way by Avalonia's default for TextBox.Text, and it is registered by name.
        // Focus loss and every edit are routed to OnLabelsLostFocus and OnLabelsTextChanged.
        var labelsBox = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 72 };
        BindPath( labelsBox, TextBox.TextProperty, 308809904 );
        ScrollViewer.SetVerticalScrollBarVisibility( labelsBox, ScrollBarVisibility.Auto );
        BindLocalized( labelsBox, TextBox.WatermarkProperty, 308809857 );
        Register( nameScope, labelsBox, 308810986 );
        labelsBox.LostFocus += OnLabelsLostFocus;
        labelsBox.TextChanged += OnLabelsTextChanged;
        labelsSection.Children.Add( labelsBox );

        var labelsNote = new TextBlock { TextWrapping = TextWrapping.Wrap, Opacity = 0.6, FontSize = 11 };
        BindLocalized( labelsNote, TextBlock.TextProperty, 308809877 );
        labelsSection.Children.Add( labelsNote );

        var columnsSection = new StackPanel { Spacing = 4, Margin = new Thickness( 0, 6, 0, 0 ) };
        BindPath( columnsSection, IsVisibleProperty, 308809977 );
        details.Children.Add( columnsSection );
        columnsSection.Children.Add( CreateSectionHeader( 308809931, new Thickness( 0 ) ) );

        var columnsNote = new TextBlock { TextWrapping = TextWrapping.Wrap, Opacity = 0.6, FontSize = 11 };
        BindPath( columnsNote, TextBlock.TextProperty, 308809948 );
        columnsSection.Children.Add( columnsNote );

        // A plain ItemsControl with no selection; each ColumnItem gets its own control from
        // BuildColumnItem.
        var columnList = new ItemsControl { ItemTemplate = new FuncDataTemplate<ColumnItem>( ( _, _ ) => BuildColumnItem() ) };
        BindPath( columnList, ItemsControl.ItemsSourceProperty, 308809774 );
        columnsSection.Children.Add( columnList );

        // Each remaining section pairs a localized header with text bound to the selected field;
        // the true flag makes the last one wrap.
        details.Children.Add( CreateSectionHeader( 308809788, new Thickness( 0, 6, 0, 0 ) ) );
        details.Children.Add( CreateBoundText( 308811019, false ) );
        details.Children.Add( CreateSectionHeader( 308809738, new Thickness( 0, 6, 0, 0 ) ) );
        details.Children.Add( CreateBoundText( 308809752, false ) );
        details.Children.Add( CreateSectionHeader( 308809751, new Thickness( 0, 6, 0, 0 ) ) );
        details.Children.Add( CreateBoundText( 308833818, true ) );

        // Read-only output tabs
        tabs.Items.Add( CreateReadOnlyTab( 308809830, 308809800 ) );
        // Each read-only tab shows bound text in a monospaced-style text box built by
        // CreateReadOnlyTab.
        tabs.Items.Add( CreateReadOnlyTab( 308810673, 308810625 ) );

        // Attaching the scope lets name lookups from the window find the registered controls.
        // Complete seals it, so it must follow every Register call above.
        NameScope.SetNameScope( this, nameScope );
        nameScope.Complete();
    }

    /// <summary>
    /// Every key, path, class name and caption passed to the helpers is fetched through this lookup
    /// by numeric id.
    /// </summary>
    private static string Str( int id ) => ProtectedStrings.Get( id );

    /// <summary>
    /// The binding is relative to the target's DataContext and uses the property's default binding
    /// mode.
    /// </summary>
    private static void BindPath( AvaloniaObject target, AvaloniaProperty property, int pathId )
        => target.Bind( property, new Binding( Str( pathId ) ) );

    /// <summary>
    /// A dynamic resource reference, so the value updates when the resource under that key changes.
    /// </summary>
    private static void BindResource( AvaloniaObject target, AvaloniaProperty property, int keyId )
        => target.Bind( property, new DynamicResourceExtension( Str( keyId ) ) );

    /// <summary>
    /// Loc can yield either a binding, which is attached so the value can update, or a plain value,
    /// which is set once. The service provider passed is null, so this holds only while
    /// Loc.ProvideValue never uses it.
    /// </summary>
    private static void BindLocalized( AvaloniaObject target, AvaloniaProperty property, int keyId )
    {
        object value = new Loc( Str( keyId ) ).ProvideValue( null! );
        if ( value is IBinding binding )
            target.Bind( property, binding );
        else
            target.SetValue( property, value );
    }

    /// <summary>
    /// The name is set on the control first, and the same string is then the registration key, so
    /// control.Name and the scope entry always match.
    /// </summary>
    private static void Register( NameScope nameScope, Control control, int nameId )
    {
        control.Name = Str( nameId );
        nameScope.Register( control.Name, control );
    }

    /// <summary>
    /// A 1 px vertical rule with a fixed grey rather than a theme resource. In a horizontal
    /// StackPanel it stretches to the row's height.
    /// </summary>
    private static Border CreateSeparator()
    {
        return new Border
        {
            Width = 1,
            Background = new ImmutableSolidColorBrush( 0xFFB0B0B0 ),
            Margin = new Thickness( 6, 2, 6, 2 )
        };
    }

    /// <summary>
    /// Adds the shared dialog-button class, sets a localized caption and attaches the given click
    /// handler to a new button.
    /// </summary>
    private static Button CreateDialogButton( int contentKeyId, EventHandler<RoutedEventArgs> onClick )
    {
        var button = new Button();
        button.Classes.Add( Str( 308856772 ) );
        BindLocalized( button, ContentControl.ContentProperty, contentKeyId );
        button.Click += onClick;
        return button;
    }

    /// <summary>
    /// Column resizing makes dragging resize the neighbouring columns; the splitter colour uses the
    /// same resource as the footer's top border.
    /// </summary>
    private static GridSplitter CreateSplitter( int column )
    {
        var splitter = new GridSplitter { ResizeDirection = GridResizeDirection.Columns };
        Grid.SetColumn( splitter, column );
        BindResource( splitter, TemplatedControl.BackgroundProperty, 308855135 );
        return splitter;
    }

    /// <summary>
    /// Content is a literal looked-up string rather than a localized one, and behaviour comes
    /// entirely from the bound command.
    /// </summary>
    private static Button CreatePagerButton( int contentId, int commandPathId )
    {
        var button = new Button { Content = Str( contentId ), Padding = new Thickness( 6, 2, 6, 2 ) };
        BindPath( button, Button.CommandProperty, commandPathId );
        return button;
    }

    /// <summary>
    /// Centred text with a minimum width, so short and long values occupy the same slot.
    /// </summary>
    private static TextBlock CreatePagerText( int textPathId, double minWidth )
    {
        var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, MinWidth = minWidth, TextAlignment = TextAlignment.Center };
        BindPath( text, TextBlock.TextProperty, textPathId );
        return text;
    }

    private static TextBlock CreateSectionHeader( int keyId, Thickness margin )
    {
        var header = new TextBlock { FontWeight = FontWeight.SemiBold, Opacity = 0.7, Margin = margin };
        BindLocalized( header, TextBlock.TextProperty, keyId );
        return header;
    }

    /// <summary>
    /// Wrapping is opt-in; unwrapped text simply extends past the panel, which the disabled
    /// horizontal scroll clips.
    /// </summary>
    private static TextBlock CreateBoundText( int textPathId, bool wrap )
    {
        var text = new TextBlock();
        BindPath( text, TextBlock.TextProperty, textPathId );
        if ( wrap )
            text.TextWrapping = TextWrapping.Wrap;
        return text;
    }

    /// <summary>
    /// Builds a tab whose whole content is one read-only, wrapping, multi-line text box bound to a
    /// data-context path.
    /// </summary>
    private static TabItem CreateReadOnlyTab( int headerKeyId, int textPathId )
    {
        var tab = new TabItem();
        BindLocalized( tab, HeaderedContentControl.HeaderProperty, headerKeyId );

        // The font is resolved against LayoutBaseUri like the window font, so an embedded font
        // name works here too.
        var textBox = new TextBox
        {
            IsReadOnly = true,
            AcceptsReturn = true,
            TextWrapping = TextWrapping.Wrap,
            FontFamily = new FontFamily( LayoutBaseUri, Str( 308809816 ) ),
            FontSize = 11
        };
        BindPath( textBox, TextBox.TextProperty, textPathId );
        tab.Content = textBox;
        return tab;
    }
}
