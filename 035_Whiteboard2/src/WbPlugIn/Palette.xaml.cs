/*
 * Implements a user control that offers color swatches and reports the color chosen. Running
 * ChangeHueCommand with a color stores it in SelectedColor and raises
 * SelectedColorPickedByMouseClick. ColorSelector listens to that event to close its popup, while
 * the color itself reaches ColorSelector through a two-way binding on SelectedColor.
 */
using System.Collections;
using Whiteboard2.WbPlugIn.Model.Colors;

namespace Whiteboard2.WbPlugIn
{
    using System;

    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;

    using System.Windows;
    using System.Windows.Controls;

    using WpfFrame.Commands;

    public class Palette : System.Windows.Controls.UserControl
    {
        #region Constructors for Palette

        public Palette()
        {
            // Setting DefaultStyleKey makes WPF look up a theme style keyed by the Palette type
            // rather than plain UserControl styling.
            DefaultStyleKey = typeof(Palette);

            // Because DataContext is the control itself, bindings in its content resolve against
            // this control's own properties and commands.
            DataContext = this;
            ChangeHueCommand = new DelegateCommand<Color>(ChangeHue);
        }

        public event EventHandler? SelectedColorPickedByMouseClick;

        public DelegateCommand<Color> ChangeHueCommand { get; }
        #endregion

        /// <summary>
        /// The event is raised even when hue equals the current SelectedColor, so a listener still
        /// reacts when the same color is picked again.
        /// </summary>
        private void ChangeHue(Color hue)
        {
            SelectedColor = hue;
            SelectedColorPickedByMouseClick?.Invoke(this, EventArgs.Empty);
        }

        #region Properties for Palette
        /// <summary>
        /// Static initializers run in textual order, so this array exists before
        /// SelectedColorProperty below reads Swatches.First() for its default. Moving that
        /// registration above this property would make it read null.
        /// </summary>
        public static IEnumerable<ISwatch> Swatches { get; } = new ISwatch[]
        {
            new RedSwatch(),
            new PinkSwatch(),
            new PurpleSwatch(),
            new DeepPurpleSwatch(),
            new IndigoSwatch(),
            new BlueSwatch(),
            new LightBlueSwatch(),
            new CyanSwatch(),
            new TealSwatch(),
            new GreenSwatch(),
            new LightGreenSwatch(),
            new LimeSwatch(),
            new YellowSwatch(),
            new AmberSwatch(),
            new OrangeSwatch(),
            new DeepOrangeSwatch(),
            new BrownSwatch(),
            new GreySwatch(),
            new BlueGreySwatch()
        };

        public static Color TransparentColor { get; } = Colors.Transparent;

        #endregion

        #region 依赖属性
        public static readonly DependencyProperty IsShowTransparentColorProperty =
            DependencyProperty.Register("IsShowTransparentColor", typeof(bool), typeof(Palette), new PropertyMetadata(false));
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(Palette), new PropertyMetadata(Swatches.First().Hues.Last()));
        #endregion

        #region Exposed Properties

        public bool IsShowTransparentColor
        {
            get => (bool)GetValue(IsShowTransparentColorProperty);
            set => SetValue(IsShowTransparentColorProperty, value);
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        #endregion
    }
}
