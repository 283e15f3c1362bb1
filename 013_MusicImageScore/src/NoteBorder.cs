/*
 * Shows a note as a WPF Border whose background is either one brush from ImageBrushes, picked by
 * JianPuNumber, or plain black. Changing ImageBrushes, IsNoteShape or JianPuNumber re-runs
 * UpdateBackground. CrownImageSource and CenterPoint only store the value and raise
 * PropertyChanged for bindings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Music.ImageScore
{
    public partial class NoteBorder : Border, INotifyPropertyChanged
    {
        public NoteBorder()
        {
            InitializeComponent();
        }

        #region Property
        public IReadOnlyList<ImageBrush> ImageBrushes
        {
            get => _imageBrushes;
            set
            {
                // Equals compares list references here, so assigning a new list holding the same
                // brushes still refreshes the background.
                if (Equals(ImageBrushes, value))
                    return;
                _imageBrushes = value;
                UpdateBackground();
                OnPropertyChanged();
            }
        }
        ImageSource crownImageSource;
        public ImageSource CrownImageSource
        {
            get => crownImageSource;
            set
            {
                if (Equals(crownImageSource, value))
                    return;
                crownImageSource = value;
                OnPropertyChanged();
            }
        }

        Point centerPoint;

        public Point CenterPoint
        {
            get => centerPoint;
            set
            {
                if (Point.Equals(centerPoint, value))
                    return;
                centerPoint = value;
                OnPropertyChanged();
            }
        }

        public bool IsNoteShape
        {
            get => _isNoteShape;
            set
            {
                if (_isNoteShape == value)
                    return;
                _isNoteShape = value;
                OnPropertyChanged();
                // IsNoteShape can be set before ImageBrushes, so setting it to true while
                // ImageBrushes is still null makes UpdateBackground throw.
                UpdateBackground();
            }
        }
        private bool _isNoteShape;
        public int JianPuNumber
        {
            get => _jianPuNumber;
            set
            {
                if (_jianPuNumber == value)
                    return;
                _jianPuNumber = value;
                OnPropertyChanged();
                UpdateBackground();
            }
        }
        private int _jianPuNumber;

        IReadOnlyList<ImageBrush> _imageBrushes;
        #endregion
        private void UpdateBackground()
        {
            // When IsNoteShape is true, JianPuNumber must be a valid index into ImageBrushes; for
            // example, a JianPuNumber of 3 makes the background ImageBrushes[3]. Otherwise the
            // background is black whatever the number is.
            Background = IsNoteShape
                ? ImageBrushes[_jianPuNumber]
                : Brushes.Black;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the name of the calling property, and nothing is raised
            // when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
