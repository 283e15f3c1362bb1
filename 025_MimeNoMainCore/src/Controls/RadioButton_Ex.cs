/*
 * Extends the WPF radio button with three dependency properties: a caption string and one bitmap
 * each for the checked and unchecked states. The class only stores these values and has no logic
 * that picks between the images.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MimeNo.MainCore.Controls
{
    public class RadioButton_Ex : RadioButton
    {
        /// <summary>
        /// The default is an empty string, so an unset Text reads as empty, not null.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string)
                , typeof(RadioButton_Ex), new PropertyMetadata(""));

        /// <summary>
        /// The image properties default to null until assigned.
        /// </summary>
        public static readonly DependencyProperty CheckedImageProperty =
            DependencyProperty.Register("CheckedImage", typeof(BitmapSource)
                , typeof(RadioButton_Ex), new PropertyMetadata(null));

        public static readonly DependencyProperty UnCheckedImageProperty =
            DependencyProperty.Register("UnCheckedImage", typeof(BitmapSource)
                , typeof(RadioButton_Ex), new PropertyMetadata(null));

        /// <summary>
        /// Bindings and styles set the dependency property directly and skip this wrapper, so logic
        /// added to the setter would not run for them.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public BitmapSource CheckedImage
        {
            get => (BitmapSource)GetValue(CheckedImageProperty);
            set => SetValue(CheckedImageProperty, value);
        }

        public BitmapSource UnCheckedImage
        {
            get => (BitmapSource)GetValue(UnCheckedImageProperty);
            set => SetValue(UnCheckedImageProperty, value);
        }
    }
}
