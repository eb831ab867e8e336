using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace AutomaticZugferdGenerator.Controls;

/// <summary>A box on the page, in PDF points from the top left corner of the page.</summary>
public sealed record OverlayRect(string Key, string Label, double X, double Y, double Width, double Height,
    Color Color, bool IsEditable, bool IsUserDefined);

/// <summary>A box drawn or moved by the user, in PDF points.</summary>
public sealed record OverlayEdit(string Key, double X, double Y, double Width, double Height);

/// <summary>
/// Shows a rendered PDF page with the boxes of the found fields. A click on a box
/// raises <see cref="OverlayClicked"/>; with <see cref="DrawKey"/> set a box is drawn
/// by dragging, an editable box is moved by dragging it; both raise <see cref="OverlayEdited"/>.
/// </summary>
public class PdfPageView : Control
{
    public static readonly StyledProperty<Bitmap?> SourceProperty =
        AvaloniaProperty.Register<PdfPageView, Bitmap?>(nameof(Source));
    /// <summary>Device-independent pixels per PDF point.</summary>
    public static readonly StyledProperty<double> ScaleProperty =
        AvaloniaProperty.Register<PdfPageView, double>(nameof(Scale), 1.0);
    /// <summary>Bitmap pixels per device-independent pixel (the render scaling the page was rendered for).</summary>
    public static readonly StyledProperty<double> BitmapScaleProperty =
        AvaloniaProperty.Register<PdfPageView, double>(nameof(BitmapScale), 1.0);
    public static readonly StyledProperty<IReadOnlyList<OverlayRect>?> OverlaysProperty =
        AvaloniaProperty.Register<PdfPageView, IReadOnlyList<OverlayRect>?>(nameof(Overlays));
    public static readonly StyledProperty<string?> HighlightKeyProperty =
        AvaloniaProperty.Register<PdfPageView, string?>(nameof(HighlightKey));
    public static readonly StyledProperty<string?> DrawKeyProperty =
        AvaloniaProperty.Register<PdfPageView, string?>(nameof(DrawKey));

    static PdfPageView()
    {
        AffectsRender<PdfPageView>(SourceProperty, ScaleProperty, BitmapScaleProperty, OverlaysProperty, HighlightKeyProperty, DrawKeyProperty);
        AffectsMeasure<PdfPageView>(SourceProperty, BitmapScaleProperty);
    }

    public Bitmap? Source { get => GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public double Scale { get => GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
    public double BitmapScale { get => GetValue(BitmapScaleProperty); set => SetValue(BitmapScaleProperty, value); }
    public IReadOnlyList<OverlayRect>? Overlays { get => GetValue(OverlaysProperty); set => SetValue(OverlaysProperty, value); }
    public string? HighlightKey { get => GetValue(HighlightKeyProperty); set => SetValue(HighlightKeyProperty, value); }
    public string? DrawKey { get => GetValue(DrawKeyProperty); set => SetValue(DrawKeyProperty, value); }

    public event EventHandler<string>? OverlayClicked;
    public event EventHandler<OverlayEdit>? OverlayEdited;

    private Point? _dragStart;
    private Point _dragNow;
    private OverlayRect? _moving;

    private double Factor => Scale <= 0 ? 1 : Scale;

    protected override Size MeasureOverride(Size availableSize)
    {
        if (Source is not { } bmp) return default;
        var s = BitmapScale <= 0 ? 1 : BitmapScale;
        return new Size(bmp.PixelSize.Width / s, bmp.PixelSize.Height / s);
    }

    private Rect ToView(OverlayRect o) => new(o.X * Factor, o.Y * Factor, o.Width * Factor, o.Height * Factor);

    public override void Render(DrawingContext context)
    {
        if (Source is { } bmp)
            context.DrawImage(bmp, new Rect(Bounds.Size));
        foreach (var o in Overlays ?? Array.Empty<OverlayRect>())
        {
            var rect = ToView(_moving?.Key == o.Key && _dragStart is { } start ? Moved(o, start) : o);
            var highlighted = o.Key == HighlightKey;
            context.FillRectangle(new SolidColorBrush(o.Color, highlighted ? 0.28 : 0.12), rect);
            var pen = new Pen(new SolidColorBrush(o.Color), highlighted ? 2 : 1,
                o.IsUserDefined ? new DashStyle(new double[] { 4, 2 }, 0) : null);
            context.DrawRectangle(pen, rect);
        }
        if (DrawKey != null && _dragStart is { } from && _moving == null)
            context.DrawRectangle(new SolidColorBrush(Colors.DodgerBlue, 0.15), new Pen(Brushes.DodgerBlue, 1.5), new Rect(from, _dragNow).Normalize());
    }

    private OverlayRect Moved(OverlayRect o, Point start)
        => o with { X = o.X + (_dragNow.X - start.X) / Factor, Y = o.Y + (_dragNow.Y - start.Y) / Factor };

    private OverlayRect? HitTest(Point p)
        => (Overlays ?? Array.Empty<OverlayRect>()).Where(o => ToView(o).Contains(p))
            .OrderBy(o => o.Width * o.Height).FirstOrDefault();

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var p = e.GetPosition(this);
        var hit = HitTest(p);
        if (DrawKey == null && hit != null)
        {
            OverlayClicked?.Invoke(this, hit.Key);
            if (!hit.IsEditable) return;
            _moving = hit;
        }
        else if (DrawKey == null)
            return;
        _dragStart = p;
        _dragNow = p;
        e.Pointer.Capture(this);
        e.Handled = true;
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_dragStart == null) return;
        _dragNow = e.GetPosition(this);
        InvalidateVisual();
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        if (_dragStart is not { } start) return;
        _dragNow = e.GetPosition(this);
        e.Pointer.Capture(null);
        OverlayEdit? edit = null;
        if (_moving != null)
        {
            if (_dragNow != start)
            {
                var m = Moved(_moving, start);
                edit = new OverlayEdit(m.Key, m.X, m.Y, m.Width, m.Height);
            }
        }
        else if (DrawKey is { } key)
        {
            var r = new Rect(start, _dragNow).Normalize();
            if (r.Width >= 3 && r.Height >= 3)
                edit = new OverlayEdit(key, r.X / Factor, r.Y / Factor, r.Width / Factor, r.Height / Factor);
        }
        _dragStart = null;
        _moving = null;
        InvalidateVisual();
        if (edit != null) OverlayEdited?.Invoke(this, edit);
    }
}
