/*
 * Code-behind for the teaching view that hosts FeaturePresentRegion and a whiteboard overlay. The
 * constructor loads shape settings for the whiteboard and caches the region as a bitmap. Two
 * command bindings show and hide the whiteboard through IsShowingWhiteboard. KeepAlive = true
 * keeps the view in its Prism region when navigation moves away, so the same instance is kept.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;
using Prism.Regions;
using Unity;
using Whiteboard2.Stroke.Geo;

namespace MimeNo.MainCore.View
{
    [RegionMemberLifetime(KeepAlive = true)]
    // ReSharper disable once UnusedMember.Global
    // ReSharper disable once CheckNamespace
    public partial class TeachTypeView
    {
        public static readonly DependencyProperty IsShowingWhiteboardProperty =
            DependencyProperty.Register("IsShowingWhiteboard", typeof(bool), typeof(TeachTypeView), new PropertyMetadata(false));

        [InjectionConstructor]
        public TeachTypeView()
        {
            InitializeComponent();
            try
            {
                // Read from the working directory, not the program folder; if reading fails the
                // exception is dropped and WhiteboardBase.ShapesCfg keeps its earlier value.
                var shapesCfg = ShapesCfg.FromXml(Path.Combine(Directory.GetCurrentDirectory(), "ShapeCfg.xml"));
                WhiteboardBase.ShapesCfg = shapesCfg;
            }
            catch
            {
            }
            FeaturePresentRegion.CacheMode = new BitmapCache();
        }

        public bool IsShowingWhiteboard
        {
            get => (bool)GetValue(IsShowingWhiteboardProperty);
            set => SetValue(IsShowingWhiteboardProperty, value);
        }

        private void CommandBinding_ShowWhiteBoardCommandOnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Each show starts from a cleared page, creating one first if none is selected; the
            // background alpha of 1 out of 255 makes it nearly invisible.
            if (WhiteboardBase.SelectedPage is null) WhiteboardBase.CreateAndGotoNewPage();
            WhiteboardBase.SelectedPage.Clear();
            WhiteboardBase.SelectedPage.PageBackground.BackGroundType =
                Whiteboard2.Core.BackGroundTypes.PureColor;
            WhiteboardBase.SelectedPage.PageBackground.SetPureColorBackground(System.Windows.Media.Color.FromArgb(0x01, 0x00,
                0x00, 0x00));
            IsShowingWhiteboard = true;
        }

        private void CommandBinding_CloseWhiteBoardCommandOnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IsShowingWhiteboard = false;
        }
        // ReSharper disable once UnusedParameter.Local
        private void Bd_OnMouseMove([CanBeNull] object sender, MouseEventArgs e)
        {
        }
    }
}
