using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Music.MusicXml.Configure;
using Music.MusicXml.GdiRender.Rendering;
using Music.MusicXml.Model;
using Music.Staff.Common;

namespace Music.Staff;

/// <summary>
/// Shows the staffs of Tracks as the staff renderer draws them, scrolls them, chooses the note
/// or rest that is clicked, and raises UpdateBarRhythmic with the bar that is clicked.
/// </summary>
public class MusicScore : ScrollViewer, IDisposable
{
    public static readonly DependencyProperty TracksProperty = DependencyProperty.Register(
        nameof(Tracks), typeof(IEnumerable<Track>), typeof(MusicScore),
        new PropertyMetadata(null, (d, e) => ((MusicScore)d).InvalidateTracks(true)));

    private readonly ScoreRenderer _renderer = new ScoreRenderer();

    private readonly Image _image = new Image
    {
        Stretch = Stretch.None,
        HorizontalAlignment = HorizontalAlignment.Left,
        VerticalAlignment = VerticalAlignment.Top,
    };

    /// <summary>
    /// Raised with the bar under a left click.
    /// </summary>
    public event UpdateBarRhythmicEventHandler UpdateBarRhythmic;

    public MusicScore()
    {
        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        Content = _image;
        _image.MouseLeftButtonUp += Image_MouseLeftButtonUp;
    }

    /// <summary>
    /// The tracks whose staffs are shown.
    /// </summary>
    public IEnumerable<Track> Tracks
    {
        get => (IEnumerable<Track>)GetValue(TracksProperty);
        set => SetValue(TracksProperty, value);
    }

    /// <summary>
    /// Zoom of the staff drawing; it is the renderer's Defaults.Scale, so drag previews match.
    /// </summary>
    public float Scale
    {
        get => Defaults.Scale;
        set
        {
            Defaults.Scale = value;
            InvalidateTracks(true);
        }
    }

    /// <summary>
    /// Redraws the staffs; with relayout the bars are laid out again from the tracks first, as
    /// after bars or beats were replaced.
    /// </summary>
    public void InvalidateTracks(bool relayout = false)
    {
        if (relayout || _renderer.BarRenders.Count == 0 || _renderer.Scale != Scale)
        {
            _renderer.Layout(Tracks, Scale);
        }

        _image.Source = _renderer.BarRenders.Count == 0 ? null : GdiImageSource.Create(_renderer.Render());
    }

    private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var point = e.GetPosition(_image);
        var bar = _renderer.HitTest((float)point.X, (float)point.Y);
        if (bar != null)
        {
            Choose(bar.HitTestBeat((float)point.X, (float)point.Y));
            UpdateBarRhythmic?.Invoke(this, bar);
        }
    }

    /// <summary>
    /// Clears the choice in every shown bar, marks the beat's first note, or the beat itself when
    /// it is a rest, as chosen, and redraws.
    /// </summary>
    private void Choose(Beat beat)
    {
        foreach (var b in _renderer.BarRenders.SelectMany(r => r.Bar.Voices).SelectMany(v => v.Beats))
        {
            b.IsResChosen = false;
            b.Notes.ForEach(n => n.IsChoosed = false);
        }

        if (beat?.IsRest == true)
        {
            beat.IsResChosen = true;
        }
        else if (beat?.Notes.Count > 0)
        {
            beat.Notes[0].IsChoosed = true;
        }

        InvalidateTracks();
    }

    public void Dispose()
    {
        _image.Source = null;
        _renderer.BarRenders.Clear();
    }
}
