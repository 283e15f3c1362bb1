/*
 * Shows a row of numbered beat cells and marks how many of them have been counted. MaxValue
 * decides how many CountItemViewModel cells exist, CurrentValue decides how many of them, from the
 * first, are marked counted, and IsLastLoop switches the current brushes between the normal set
 * and the end set. Changing MaxValue rebuilds the cells, changing CurrentValue only re-marks them,
 * and a change to IsLastLoop or to any of the four colour brushes recomputes both current brushes.
 * The constructor creates the collection before the first rebuild, because rebuilding and marking
 * both read it.
 */
namespace Music.Audio2.Controls;

using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfFrame;

/// <summary>
/// Counter.xaml 的交互逻辑
/// </summary>
public partial class Counter : UserControl
{
    /// <summary>
    /// Defaults to 4 cells, and any change rebuilds the whole cell list. A value of zero or less
    /// leaves the list empty.
    /// </summary>
    public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
        nameof(MaxValue), typeof(int), typeof(Counter),
        new PropertyMetadata(4, BeatCountPropertyChanged));

    public int MaxValue
    {
        get => (int)GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    private static void BeatCountPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is Counter counter)
        {
            counter.ReLoadCountItems();
        }
    }

    public static readonly DependencyProperty CurrentValueProperty =
        DependencyProperty.Register(nameof(CurrentValue), typeof(int), typeof(Counter),
            new PropertyMetadata(0, CurrentCountingPropertyChanged));

    public int CurrentValue
    {
        get => (int)GetValue(CurrentValueProperty);
        set => SetValue(CurrentValueProperty, value);
    }

    /// <summary>
    /// Keeps MaxValue at least as large as CurrentValue. With MaxValue 4, a CurrentValue of 2 marks
    /// cells 1 and 2. A CurrentValue of 6 raises MaxValue to 6, and MaxValue's own callback then
    /// rebuilds six cells and marks all of them, which is why the else branch does the update only
    /// when no rebuild happens.
    /// </summary>
    private static void CurrentCountingPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is Counter counter)
        {
            if (e.NewValue is int value)
            {
                if (value > counter.MaxValue)
                {
                    // SetCurrentValue changes the effective value without replacing a binding or a
                    // local value set on MaxValue.
                    counter.SetCurrentValue(MaxValueProperty, value);
                }
                else
                {
                    counter.UpdateCountItems();
                }
            }
        }
    }

    /// <summary>
    /// This private dependency property, like the two current brushes, holds computed state in
    /// bindable form. Only the control itself sets it.
    /// </summary>
    private static readonly DependencyProperty CountItemsProperty =
        DependencyProperty.Register(nameof(CountItems), typeof(ObservableCollection<CountItemViewModel>),
            typeof(Counter),
            new PropertyMetadata(null));

    private ObservableCollection<CountItemViewModel> CountItems
    {
        get => (ObservableCollection<CountItemViewModel>)GetValue(CountItemsProperty);
        set => SetValue(CountItemsProperty, value);
    }

    public static readonly DependencyProperty IsLastLoopProperty =
        DependencyProperty.Register(nameof(IsLastLoop), typeof(bool), typeof(Counter),
            new PropertyMetadata(false, IsEndCountingPropertyChanged));

    public bool IsLastLoop
    {
        get => (bool)GetValue(IsLastLoopProperty);
        set => SetValue(IsLastLoopProperty, value);
    }

    private static void IsEndCountingPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is Counter counter)
        {
            counter.UpdateCurrentBackgroundBrush();
        }
    }

    /// <summary>
    /// The default end background is semi-transparent red (alpha 80). The end foreground below uses
    /// the same red, fully opaque.
    /// </summary>
    public static readonly DependencyProperty EndCountingBackgroundBrushProperty =
        DependencyProperty.Register(nameof(EndCountingBackgroundBrush), typeof(Brush),
            typeof(Counter),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(80, 255, 0, 0)),
                EndCountingBackgroundBrushPropertyChanged));

    public Brush EndCountingBackgroundBrush
    {
        get => (Brush)GetValue(EndCountingBackgroundBrushProperty);
        set => SetValue(EndCountingBackgroundBrushProperty, value);
    }

    private static void EndCountingBackgroundBrushPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is Counter counter)
        {
            counter.UpdateCurrentBackgroundBrush();
        }
    }

    /// <summary>
    /// The default normal background is a semi-transparent green (alpha 80), matching the opaque
    /// normal foreground.
    /// </summary>
    public static readonly DependencyProperty NormalCountingBackgroundBrushProperty =
        DependencyProperty.Register(nameof(NormalCountingBackgroundBrush), typeof(Brush),
            typeof(Counter),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(80, 99, 154, 49)),
                NormalCountingBackgroundBrushPropertyChanged));

    public Brush NormalCountingBackgroundBrush
    {
        get => (Brush)GetValue(NormalCountingBackgroundBrushProperty);
        set => SetValue(NormalCountingBackgroundBrushProperty, value);
    }

    private static void NormalCountingBackgroundBrushPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is Counter counter)
        {
            counter.UpdateCurrentBackgroundBrush();
        }
    }

    private static readonly DependencyProperty CurrentBackgroundBrushProperty =
        DependencyProperty.Register(nameof(CurrentBackgroundBrush), typeof(Brush), typeof(Counter),
            new PropertyMetadata(null));

    private Brush CurrentBackgroundBrush
    {
        get => (Brush)GetValue(CurrentBackgroundBrushProperty);
        set => SetValue(CurrentBackgroundBrushProperty, value);
    }


    public static readonly DependencyProperty EndCountingForegroundBrushProperty =
        DependencyProperty.Register(nameof(EndCountingForegroundBrush), typeof(Brush),
            typeof(Counter),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 255, 0, 0)),
                EndCountingForegroundBrushPropertyChanged));

    public Brush EndCountingForegroundBrush
    {
        get => (Brush)GetValue(EndCountingForegroundBrushProperty);
        set => SetValue(EndCountingForegroundBrushProperty, value);
    }

    /// <summary>
    /// Foreground brush changes also go through UpdateCurrentBackgroundBrush, which sets both
    /// current brushes.
    /// </summary>
    private static void EndCountingForegroundBrushPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is Counter counter)
        {
            counter.UpdateCurrentBackgroundBrush();
        }
    }

    public static readonly DependencyProperty NormalCountingForegroundBrushProperty =
        DependencyProperty.Register(nameof(NormalCountingForegroundBrush), typeof(Brush),
            typeof(Counter),
            new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 99, 154, 49)),
                NormalCountingForegroundBrushPropertyChanged));

    public Brush NormalCountingForegroundBrush
    {
        get => (Brush)GetValue(NormalCountingForegroundBrushProperty);
        set => SetValue(NormalCountingForegroundBrushProperty, value);
    }

    private static void NormalCountingForegroundBrushPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is Counter counter)
        {
            counter.UpdateCurrentBackgroundBrush();
        }
    }

    private static readonly DependencyProperty CurrentForegroundBrushProperty =
        DependencyProperty.Register(nameof(CurrentForegroundBrush), typeof(Brush), typeof(Counter),
            new PropertyMetadata(null, CurrentForegroundBrushPropertyChanged));

    private Brush CurrentForegroundBrush
    {
        get => (Brush)GetValue(CurrentForegroundBrushProperty);
        set => SetValue(CurrentForegroundBrushProperty, value);
    }

    /// <summary>
    /// Calls back into the brush update. That update assigns the same value again, and WPF raises
    /// no change callback for an unchanged value, so the calls do not repeat.
    /// </summary>
    private static void CurrentForegroundBrushPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is Counter counter)
        {
            counter.UpdateCurrentBackgroundBrush();
        }
    }

    /// <summary>
    /// The collection is created before ReLoadCountItems, because the rebuild clears and fills it.
    /// The brush update then sets the current brushes from the defaults, since default values raise
    /// no change callback.
    /// </summary>
    public Counter()
    {
        InitializeComponent();
        CountItems = new ObservableCollection<CountItemViewModel>();
        ReLoadCountItems();
        UpdateCurrentBackgroundBrush();
    }

    /// <summary>
    /// Rebuilds from scratch: a MaxValue of 3 gives the titles "1", "2" and "3". Marking is then
    /// reapplied so the new cells reflect CurrentValue.
    /// </summary>
    private void ReLoadCountItems()
    {
        CountItems.Clear();
        for (var i = 0; i < MaxValue; i++)
        {
            var item = new CountItemViewModel
            {
                Title = (i + 1).ToString()
            };
            CountItems.Add(item);
        }

        UpdateCountItems();
    }

    /// <summary>
    /// Cell i is counted when i &lt; CurrentValue. With a CurrentValue of 0, or any negative value,
    /// no cell is marked.
    /// </summary>
    private void UpdateCountItems()
    {
        for (var i = 0; i < CountItems.Count; i++)
        {
            CountItems[i].IsCounted = i < CurrentValue;
        }
    }

    /// <summary>
    /// Both current brushes come from IsLastLoop: true picks the end brushes and false picks the
    /// normal ones.
    /// </summary>
    private void UpdateCurrentBackgroundBrush()
    {
        CurrentBackgroundBrush =
            IsLastLoop ? EndCountingBackgroundBrush : NormalCountingBackgroundBrush;
        CurrentForegroundBrush =
            IsLastLoop ? EndCountingForegroundBrush : NormalCountingForegroundBrush;
    }
}
