/*
 * Recognizes multi-finger pan and zoom from raw touch events and reports them as events, plus a
 * bindable state, image and label. The owner feeds OnTouchDown, OnTouchMove and OnTouchUp for each
 * touch. Every touch down regroups all tracked points into clusters, each with one main point and
 * the points attached to it within 250 units, chained. One cluster with at least two attached
 * points is a pan; two clusters with at least one attached point between them is a zoom. Moves of
 * main points then raise Pan with incremental offsets, or ZoomIn/ZoomOut in 4-unit steps of the
 * main-point distance. Lifting fingers out of both gestures returns to Standby and raises
 * Completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WpfFrame;

namespace Whiteboard2.WritingTools
{
    public class SimpleTouchGesture : NotificationObject
    {
        #region properties

        private bool _isEnable = true;

        public bool Enable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable == value)
                {
                    return;
                }
                _isEnable = value;
                OnPropertyChanged(nameof(Enable));
            }
        }

        private ImageSource _gestureImg;
        public ImageSource GestureImage
        {
            get { return _gestureImg; }
            set
            {
                if (Equals(_gestureImg, value))
                {
                    return;
                }
                _gestureImg = value;
                OnPropertyChanged(nameof(GestureImage));
            }
        }

        private string _gestureTxt = string.Empty;
        public string Text
        {
            get { return _gestureTxt; }
            set
            {
                if (string.Equals(_gestureTxt, value, StringComparison.Ordinal))
                {
                    return;
                }
                _gestureTxt = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// True while a pan or zoom is active; the GestureState setter raises its change notice
        /// because this property has no setter of its own.
        /// </summary>
        public bool IsShowGestureIcon => GestureState != GestureStates.Standby;
        #endregion

        #region Events

        public event EventHandler Activated;
        public event EventHandler Completed;
        public event EventHandler StateChanged;
        public event EventHandler<CommonEvents.PanEventArgs> Pan;
        public event EventHandler ZoomIn;
        public event EventHandler ZoomOut;

        protected virtual void OnActivated()
        {
            Activated?.Invoke(this, EventArgs.Empty);
        }
        
        protected virtual void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// All tracked touches in the order they were added. The first point of each regrouping
        /// round becomes a main point, so this order decides which finger leads a cluster.
        /// </summary>
        private readonly List<TouchPoint> _touchPointList = new List<TouchPoint>();

        public enum GestureStates
        {
            Standby,
            Pan,
            Zoom,
        }

        private GestureStates _gestureState = GestureStates.Standby;

        public GestureStates GestureState
        {
            get { return _gestureState; }
            set
            {
                if (_gestureState == value)
                {
                    return;
                }
                _gestureState = value;
                // Both notices go out before the image and label change, and StateChanged fires
                // last, after image and label are set.
                OnPropertyChanged(nameof(IsShowGestureIcon));
                OnPropertyChanged(nameof(GestureState));
                switch (_gestureState)
                {
                    case GestureStates.Pan:
                        // The image is loaded from a pack URI into this assembly's resources, and
                        // a new bitmap is built each time the state enters Pan or Zoom.
                        GestureImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Whiteboard2;component/Res/Imgs/gesture_drag.png", UriKind.RelativeOrAbsolute));
                        Text = "拖拽";
                        break;
                    case GestureStates.Zoom:
                        GestureImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Whiteboard2;component/Res/Imgs/gesture_zoom.png", UriKind.RelativeOrAbsolute));
                        Text = "缩放";
                        break;
                    case GestureStates.Standby:
                        GestureImage = null;
                        Text = "无";
                        break;
                }
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool TryFindTouchPointByDeviceId(int id, out TouchPoint touchPoint)
        {
            // OnTouchDown keeps one entry per device id, so the first match is the only one.
            touchPoint = _touchPointList.FirstOrDefault(d => d.Id == id);
            return touchPoint != null;
        }

        /// <summary>
        /// 当前主触控点的点数
        /// </summary>
        /// <returns></returns>
        private int GetCountOfMainPoint()
        {
            return _touchPointList.Count(v=>v.IsMainPoint);
        }

        /// <summary>
        /// 当前附属触控点的点数
        /// </summary>
        /// <returns></returns>
        private int GetCountOfAttachedPoint()
        {
            return _touchPointList.Count(v => v.IsMainPoint==false);
        }

        /// <summary>
        /// 获取两个触控点之间的距离
        /// </summary>
        /// <returns></returns>
        private int GetDistance()
        {
            // Only main points count, so with clusters in list order this is the distance between
            // the leaders of the first two clusters. Fewer than two main points gives 0, and the
            // length is truncated to an int.
            var pts = _touchPointList.Where(v=>v.IsMainPoint).ToList();
            if (pts.Count<2)
            {
                return 0;
            }
            var fpt = pts[0];
            var lpt = pts[1];
            var v = fpt.LastPoint - lpt.LastPoint;
            return (int)v.Length;
        }

        public void OnTouchDown(TouchEventArgs e, System.Windows.Input.TouchPoint touchDownPoint)
        {
            // Points whose last update is more than 5 seconds old are dropped first, so lost
            // touches do not keep a gesture alive.
            RemoveUselessTouchPoints();
            // A device id seen again replaces its old entry and moves to the end of the list.
            if (TryFindTouchPointByDeviceId(e.TouchDevice.Id,out var oldTouchPoint))
            {
                _touchPointList.Remove(oldTouchPoint);
            }
            var touchPt = new TouchPoint(e.TouchDevice.Id, touchDownPoint.Position);

            AddNewTouchPoint(touchPt);

            // Pan is tested before zoom, but they cannot both hold because they need one and two
            // main points. If neither holds, the state is left as it was.
            if (IsPanning())
            {
                GestureState = GestureStates.Pan;
                // Pan offsets are measured from the first main point, which is the only main point
                // during a pan.
                _panStartPoint = _touchPointList.First(v => v.IsMainPoint).LastPoint;
                OnActivated();
            }
            else if (IsZooming())
            {
                GestureState = GestureStates.Zoom;
                // Zoom steps are measured against the distance at the moment the zoom starts.
                _zoomStartValue = GetDistance();
                OnActivated();
            }
        }

        private void AddNewTouchPoint(TouchPoint newTouchPoint)
        {
            _touchPointList.Add(newTouchPoint);
            // A lone point is not regrouped, so its flags stay as TouchPoint's constructor set
            // them. Both gestures need at least three points anyway.
            if (_touchPointList.Count == 1)
            {
                return;
            }
            // Each round groups the first remaining point with its attached points and returns
            // what is left, so the loop ends once every point belongs to a cluster. Example:
            // fingers at (0,0), (50,0) and (600,0) give main (0,0) with (50,0) attached, then main
            // (600,0) alone. That is two main points and one attached point, which is a zoom.
            var list = new List<TouchPoint>(_touchPointList);
            while (list.Any())
            {
                list = ReorganizePoints(list);
            }
        }

        /// <summary>
        /// Makes source[0] a main point with no owner and marks every point reachable from it as
        /// attached to it. The source list must not be empty.
        /// </summary>
        private static List<TouchPoint> ReorganizePoints(List<TouchPoint> source)
        {
            var fpt = source[0];
            fpt.IsMainPoint = true;
            fpt.MainPoint = null;
            var theOtherTps = source.Where(v => v != fpt).ToList();
            var attachedPoints = FindAttachedPoints(theOtherTps, fpt);
            attachedPoints.ForEach(v =>
            {
                v.IsMainPoint = false;
                v.MainPoint = fpt;
            });
            // Except also drops points that FindAttachedPoints listed more than once.
            return theOtherTps.Except(attachedPoints).ToList();
        }

        private const double SameDistance = 250;

        /// <summary>
        /// Returns the points of source reachable from touchPoint through hops each shorter than
        /// SameDistance.
        /// </summary>
        private static List<TouchPoint> FindAttachedPoints(List<TouchPoint> source, TouchPoint touchPoint)
        {
            var s1 = source.Where(v => (v.LastPoint - touchPoint.LastPoint).Length < SameDistance).ToList();
            if (s1.Any())
            {
                var ns = source.Except(s1).ToList();
                if (ns.Any())
                {
                    // Each found point searches only the points not found at this level, so the
                    // search chains across fingers. For example, (0,0), (200,0) and (400,0) form
                    // one cluster even though the ends are 400 apart. A point near two found
                    // points may be listed twice.
                    s1.AddRange(s1.SelectMany(v => FindAttachedPoints(ns, v)).ToList());
                }
            }

            return s1;
        }

        private Point _panStartPoint;
        private int _zoomStartValue;
        /// <summary>
        /// Zoom events fire in steps of this many units of distance change.
        /// </summary>
        private const int DistanceChangeThreshold = 4;

        public void OnTouchMove(TouchEventArgs e, System.Windows.Input.TouchPoint movingPoint)
        {
            RemoveUselessTouchPoints();
            // Moves of unknown devices are ignored, including devices just dropped as stale.
            if (!TryFindTouchPointByDeviceId(e.TouchDevice.Id, out var touchPoint))
            {
                return;
            }

            touchPoint.Update(movingPoint.Position);
            // Only main points drive events; moves of attached fingers only update their
            // positions.
            if (touchPoint.IsMainPoint)
            {
                if (GestureState == GestureStates.Pan)
                {
                    Pan?.Invoke(this, new CommonEvents.PanEventArgs(touchPoint.LastPoint - _panStartPoint));
                    // The start moves to the current position, so each Pan event carries the
                    // offset since the previous move, not since touch down.
                    _panStartPoint = touchPoint.LastPoint;
                }
                else if (GestureState == GestureStates.Zoom)
                {
                    var distance = this.GetDistance();
                    // The baseline moves one step per event rather than jumping to the current
                    // distance, so a large change is paid out over later moves. Baseline 100 and
                    // distance 110 give ZoomIn and a baseline of 104. Another move at 110 gives
                    // ZoomIn and 108. A third move at 110 gives nothing.
                    if (distance > _zoomStartValue + DistanceChangeThreshold)
                    {
                        _zoomStartValue += DistanceChangeThreshold;
                        ZoomIn?.Invoke(this, EventArgs.Empty);
                    }
                    else if (distance < _zoomStartValue - DistanceChangeThreshold)
                    {
                        _zoomStartValue -= DistanceChangeThreshold;
                        ZoomOut?.Invoke(this, EventArgs.Empty);
                    }
                }
            }

        }

        private void RemoveUselessTouchPoints()
        {
            for (var i = _touchPointList.Count - 1; i >= 0; i--)
            {
                // Walking backwards keeps RemoveAt from skipping the entry after a removed one.
                // The remaining points are not regrouped here.
                if ((DateTime.Now - _touchPointList[i].LastUpdateAt).TotalMilliseconds > 5000)
                {
                    _touchPointList.RemoveAt(i);
                }
            }
        }

        public void OnTouchUp(TouchEventArgs e)
        {
            if (!TryFindTouchPointByDeviceId(e.TouchDevice.Id, out var touchPoint))
            {
                return;
            }
            // The remaining points are not regrouped, so the checks below count the flags set at
            // the last touch down.
            _touchPointList.Remove(touchPoint);

            // Completed fires only when the points form neither gesture. A lifted finger that
            // leaves a valid zoom keeps the current zoom baseline.
            if (!IsPanning() && !IsZooming())
            {
                GestureState = GestureStates.Standby;
                OnCompleted();
            }
            else if (IsPanning() && GestureState != GestureStates.Pan)
            {
                // Reached when the remaining points form a pan while the state is not Pan, for
                // example after a zoom loses a cluster. The offset restarts from the remaining
                // main point, and Activated is not raised.
                GestureState = GestureStates.Pan;
                _panStartPoint = _touchPointList.First(v => v.IsMainPoint).LastPoint;
            }
        }

        private bool IsPanning()
        {
            // Three fingers close together (one main point and two attached) form the smallest
            // pan.
            return GetCountOfMainPoint() == 1 && GetCountOfAttachedPoint() >= 2;
        }

        private bool IsZooming()
        {
            return GetCountOfMainPoint() == 2 && GetCountOfAttachedPoint() >= 1;
        }
        #endregion

    }
}
