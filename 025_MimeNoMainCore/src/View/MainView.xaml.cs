/*
 * Code-behind for the main view, which magnifies the teach type image nearest the user's focus in
 * a horizontally scrolling list. Each mouse move over TeachTypesListBox picks mouse or touch
 * input. In mouse mode it also scrolls the list by the pointer's relative position. It then
 * computes a reference X and animates the closest image up while shrinking the one magnified
 * before. _currentMagnifiedImage is the only state carried from one move to the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using MahApps.Metro.Controls;
using MoreLinq;
using MimeNo.MainCore.Events;
using MimeNo.MainCore.Log.Singletons;
using MimeNo.MainCore.ViewModel;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Unity;
using WpfFrame;
using Duration = System.Windows.Duration;

namespace MimeNo.MainCore.View
{
    [RegionMemberLifetime(KeepAlive = false)]
    // ReSharper disable once UnusedMember.Global
    public partial class MainView
    {
        /// <summary>
        /// Defaults to Touch; UIElement_OnMouseMove rewrites it on every mouse move.
        /// </summary>
        public static readonly DependencyProperty InputModeProperty =
            DependencyProperty.Register("InputMode", typeof(InputModes), typeof(MainView), new PropertyMetadata(InputModes.Touch));

        public InputModes InputMode
        {
            get => (InputModes)GetValue(InputModeProperty);
            set => SetValue(InputModeProperty, value);
        }

        private Image _currentMagnifiedImage;

        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking boundary feedback handled stops WPF from moving the window when a touch pan runs
        /// past its limit.
        /// </summary>
        private void Main_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private void UIElement_OnMouseMove([NotNull] object sender, [NotNull] MouseEventArgs e)
        {
            // 如果鼠标移动事件无来源触摸设备则判断输入模式为鼠标模式
            if (e.StylusDevice == null && sender is ListBox listBox)
            {
                InputMode = InputModes.Mouse;

                var sv = TreeHelper.FindChild<ScrollViewer>(TeachTypesListBox, "ListScrollViewer");

                if (sv.ScrollableWidth > 0 && listBox.ActualWidth > 0)
                {
                    // 根据鼠标位置比例设置当前的横向偏移量
                    var tempPer = e.GetPosition(listBox).X / listBox.ActualWidth;

                    // Example: pointer at X 300 on a 1200-wide list gives 0.25, and with 2000
                    // scrollable pixels the offset becomes 500.
                    var s = tempPer * sv.ScrollableWidth;

                    sv.ScrollToHorizontalOffset(s);
                }
            }
            else
            {
                InputMode = InputModes.Touch;
            }

            var viewer = TeachTypesListBox.FindVisualChild<ScrollViewer>().FirstOrDefault();

            if (viewer == null) return;
            var baseX = 0D;

            if (InputMode == InputModes.Touch)
            {
                // In touch mode the reference slides across the viewport with scroll progress.
                // With viewport 1200 and offset 500 of 2000 scrollable, it is 300. It sits at the
                // left edge at the start and at the right edge at the end.
                baseX = (viewer.ViewportWidth) * (viewer.HorizontalOffset / viewer.ScrollableWidth);
            }
            else if (InputMode == InputModes.Mouse)
            {
                // In mouse mode the reference is simply the pointer's X inside the viewer.
                baseX = Mouse.GetPosition(viewer).X;
            }

            var teachTypeImages = TeachTypesListBox.FindVisualChild(delegate(DependencyObject o)
                {
                    return o is Image { Name: "TeachTypeImage" };
                }).OfType<Image>()
                .ToList();

            var imageNearMeasurersList = new List<(Image Image, double RelativeRenderStartX, double Width)>();

            foreach (var image in teachTypeImages)
            {
                // Left edge of each image in the viewer's coordinates, so it can be compared with
                // baseX; an image at 200 that is 456 wide has its centre at 428.
                var offset = image.TranslatePoint(new Point(0, 0), viewer).X;
                imageNearMeasurersList.Add((image, offset, image.ActualWidth));
            }

            if (!imageNearMeasurersList.Any()) return;
            // Picks the image whose centre is nearest baseX. Minima returns all ties and First
            // takes the earliest.
            var targetImage = imageNearMeasurersList.Minima(x =>
                Math.Abs((x.RelativeRenderStartX + x.Width / 2) - baseX)).First().Image;

            // Returning here keeps each move from restarting animations on the image already
            // magnified.
            if (targetImage == _currentMagnifiedImage) return;

            if (_currentMagnifiedImage != null)
            {
                // The old image shrinks back to 456 by 624 over 0.3 s, starting from its current
                // size so a half-finished grow reverses smoothly.
                var toNormalAnimation = new DoubleAnimation
                {
                    From = _currentMagnifiedImage.ActualHeight,
                    To = 624,
                    Duration = new Duration(TimeSpan.FromSeconds(0.3))
                };
                var toNormalWidthAnimation = new DoubleAnimation
                {
                    From = _currentMagnifiedImage.ActualWidth,
                    To = 456,
                    Duration = new Duration(TimeSpan.FromSeconds(0.3))
                };

                // A new BeginAnimation on the same property replaces the running one, so an
                // unfinished magnify is cut off.
                _currentMagnifiedImage.BeginAnimation(HeightProperty, toNormalAnimation);
                _currentMagnifiedImage.BeginAnimation(WidthProperty, toNormalWidthAnimation);
            }

            _currentMagnifiedImage = targetImage;

            // Grows the new image to 513 x 703. Height and width both hold their end values
            // after 0.3 s.
            var magnifyAnimation = new DoubleAnimation
            {
                From = _currentMagnifiedImage.ActualHeight,
                To = 703,
                FillBehavior = FillBehavior.HoldEnd,
                Duration = new Duration(TimeSpan.FromSeconds(0.3))
            };
            var magnifyWidthAnimation = new DoubleAnimation
            {
                From = _currentMagnifiedImage.ActualWidth,
                To = 513,
                Duration = new Duration(TimeSpan.FromSeconds(0.3))
            };

            _currentMagnifiedImage.BeginAnimation(HeightProperty, magnifyAnimation);
            _currentMagnifiedImage.BeginAnimation(WidthProperty, magnifyWidthAnimation);
        }
    }
}
