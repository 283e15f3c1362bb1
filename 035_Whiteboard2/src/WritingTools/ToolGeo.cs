/*
 * Shape drawing tool: a press starts a GeoStroke of the selected shape at the pointer, moves
 * stretch its end point, and the release fixes it. The InkCanvas editing mode is None, so the
 * canvas draws no ink itself. DeviceId tracks the one input that is drawing: -1 means idle, 0 a
 * real mouse, and any other value the touch device id. A second pointer is ignored until the first
 * is released. ReleaseAction discards a shape in progress and blocks new touch shapes until
 * ResetTool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Whiteboard2.Core;
using Whiteboard2.Stroke;
using Whiteboard2.Stroke.Geo;

namespace Whiteboard2.WritingTools
{
    /// <summary>
    /// 图形工具
    /// </summary>
    public class ToolGeo : WritingToolBase
    {
        private readonly ShapesCfg _shapesCfg;

        /// <summary>
        /// The shape being drawn; null when idle.
        /// </summary>
        private GeoStroke _writingGeo = null;
        private int DeviceId { get; set; } = -1;

        public ToolGeo(ShapesCfg shapesCfg)
        {
            _shapesCfg = shapesCfg;
        }

        /// <summary>
        /// Static, so it applies to every ToolGeo at once. When true, shapes are kept square.
        /// </summary>
        public static bool Uniform { get; set; }

        public override InkCanvasEditingMode GetInkCanvasMode => InkCanvasEditingMode.None;

        public override List<string> ParamHelpersName => LstParamHelpersName ??
                                                         (LstParamHelpersName = new List<string>()
                                                             { "GeoTemplate" });

        public override void InitTool(InkCanvasExt host, DrawingAttributesExt drawingAttributes)
        {
            HostInkCanvas = host;
            base.InitTool(host, drawingAttributes);
            // Fixed pen settings for shapes, overriding those passed in.
            DrawingAttributes.StylusTip = StylusTip.Ellipse;
            DrawingAttributes.StylusTipTransform = System.Windows.Media.Matrix.Identity;
            DrawingAttributes.FitToCurve = true;
            DrawingAttributes.StrokeSizeZoom = 1;
            DrawingAttributes.IsHighlighter = false;
        }


        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.RightButton != MouseButtonState.Pressed && e.LeftButton == MouseButtonState.Pressed)
            {
                if (_shapesCfg == null)
                {
                    return;
                }

                // Only a real left press starts a shape. Mouse events promoted from touch carry a
                // StylusDevice and are handled by the touch methods instead.
                if (DeviceId == -1 && e.MouseDevice.LeftButton == MouseButtonState.Pressed && e.StylusDevice == null)
                {
                    DeviceId = 0;
                    // Capture keeps moves and the release arriving while the pointer is outside
                    // the canvas.
                    HostInkCanvas.CaptureMouse();
                    var pt = e.GetPosition(HostInkCanvas);
                    _writingGeo = CreateGeoByPoint(pt);
                    HostInkCanvas.Page.AddStroke(_writingGeo, true);
                }
            }
            base.OnMouseDown(e);
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            // Moves are marked handled even when no shape is being drawn.
            e.Handled = true;
            if (DeviceId == 0 && _writingGeo != null)
            {
                var pt = e.GetPosition(HostInkCanvas);
                UpdateGeo(pt);
            }
            base.OnMouseMove(e);
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (DeviceId == 0)
            {
                var pt = e.GetPosition(HostInkCanvas);
                UpdateGeo(pt);
                // Returning to -1 and clearing the shape lets the next press start a new one.
                DeviceId = -1;
                _writingGeo = null;
                HostInkCanvas.ReleaseMouseCapture();
            }
            base.OnMouseUp(e);
        }

        public override void OnTouchDown(TouchEventArgs e)
        {
            // Enable is cleared by ReleaseAction and set again by ResetTool.
            if (!Enable)
            {
                return;
            }

            if (DeviceId == -1)
            {
                DeviceId = e.TouchDevice.Id;
                HostInkCanvas.CaptureTouch(e.TouchDevice);
                var pt = e.GetTouchPoint(HostInkCanvas).Position;
                _writingGeo = CreateGeoByPoint(pt);
                HostInkCanvas.Page.AddStroke(_writingGeo, false);
            }
        }

        public override void OnTouchMove(TouchEventArgs e)
        {
            e.Handled = true;
            // Only the touch that started the shape moves it.
            if (DeviceId == e.TouchDevice.Id)
            {
                var pt = e.GetTouchPoint(HostInkCanvas).Position;
                UpdateGeo(pt);
            }
        }

        public override void OnTouchUp(TouchEventArgs e)
        {
            if (DeviceId == e.TouchDevice.Id)
            {
                var pt = e.GetTouchPoint(HostInkCanvas).Position;
                UpdateGeo(pt);
                // The finished shape is recorded with the page before the drawing state is reset.
                HostInkCanvas.Page.RecordAddStroke(_writingGeo);
                DeviceId = -1;
                _writingGeo = null;
                HostInkCanvas.ReleaseTouchCapture(e.TouchDevice);
            }
        }

        public override void ReleaseAction()
        {
            // Removes the unfinished shape, if any, from the page.
            HostInkCanvas.Page.DeleteStroke(_writingGeo, false);
            Enable = false;
            DeviceId = -1;
            _writingGeo = null;
        }

        public override void ResetTool()
        {
            Enable = true;
            HostInkCanvas.EditingMode = GetInkCanvasMode;
            base.ResetTool();
        }

        /// <summary>
        /// 使用鼠标当前位置，来创建一个Geo
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private GeoStroke CreateGeoByPoint(System.Windows.Point pt)
        {
            // Start and end begin at the same point, so the shape starts with zero size. UpdateGeo
            // measures from StylusPoints[0] as the anchor.
            StylusPointCollection points = new StylusPointCollection();
            points.Add(new StylusPoint(pt.X, pt.Y));
            points.Add(new StylusPoint(pt.X, pt.Y));
            // The attributes are cloned so later changes to the tool's attributes do not restyle
            // this shape.
            var geo = new GeoStroke(points, DrawingAttributes.Clone())
            {
                ShapeTemplate = _shapesCfg.SelectedShape
            };
            //如果 ShapeTemplate 为 null 则设置为 ShapeList的第一个元素
            if (geo.ShapeTemplate == null && _shapesCfg.ShapeList != null && _shapesCfg.ShapeList.Count > 0)
                geo.ShapeTemplate = _shapesCfg.ShapeList[0];

            return geo;
        }

        private void UpdateGeo(Point pt)
        {
            if (Uniform)
            {
                // Uniform mode moves the same distance on both axes, using the smaller of the two,
                // in the pointer's direction. Anchor (10,10) with pointer (50,30) gives d 20 and
                // end (30,30). Pointer (0,40) gives d 10 and end (0,20).
                double dxSign = pt.X > _writingGeo.StylusPoints[0].X ? +1 : -1;
                double dySign = pt.Y > _writingGeo.StylusPoints[0].Y ? +1 : -1;
                double d = Math.Min(Math.Abs(pt.X - _writingGeo.StylusPoints[0].X),
                    Math.Abs(pt.Y - _writingGeo.StylusPoints[0].Y));
                var stylusPoint = new StylusPoint(_writingGeo.StylusPoints[0].X + dxSign * d,
                    _writingGeo.StylusPoints[0].Y + dySign * d);
                _writingGeo.SetEndPoint(stylusPoint);
            }
            else
            {
                var stylusPoint = new StylusPoint(pt.X, pt.Y);
                _writingGeo.SetEndPoint(stylusPoint);
            }
        }
    }
}
