/*
 * Hosts a selection frame over an owner element and turns mouse, touch, copy-thumb and
 * rotate-thumb input into move, copy and rotate notifications. Handlers keep two rectangles:
 * _originRect, the frame when a gesture began, and _currentRect, the frame as it is dragged.
 * EndMove raises Moved with both and then makes the current one the new origin. ArrangeOverride
 * places the chrome, the copy ghost and the snap-point drawing from this state on each layout
 * pass. SelectService is read during pointer moves and while arranging a moving frame, and
 * StartMove throws if called again before EndMove or Hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Whiteboard2.Core.Selection
{
	public class SelectionAdorner : Adorner
	{
		/// <summary>
		/// Visual child 0, bound to this adorner through its DataContext and arranged to the
		/// current or origin rectangle.
		/// </summary>
		private readonly SelectionAdornerChrome _chrome;
		public SelectService SelectService { get; set; }
		/// <summary>
		/// Copy ghost fills swapped by CanCopy: blue once the drag has passed the copy threshold,
		/// red while releasing would cancel.
		/// </summary>
		private Brush FillOk { get; } = new SolidColorBrush(Color.FromArgb(100, 50, 50, 220));
		private Brush FillCancel { get; } = new SolidColorBrush(Color.FromArgb(150, 220, 50, 50));
		/// <summary>
		/// Ghost rectangle shown while copying, placed at the frame position minus _dx/_dy.
		/// </summary>
		private readonly Rectangle _copyRect;
		/// <summary>
		/// Uses the origin rectangle, not the dragged one, so the rotation pivot stays fixed during
		/// a gesture; (0,0) when nothing is shown. Example: origin (10,20,100,40) gives (60,40).
		/// </summary>
		public Point RectCenterPoint
		{
			get
			{
				if (_originRect != Rect.Empty)
					return new Point(_originRect.X + _originRect.Width / 2d, _originRect.Y + _originRect.Height / 2d);
				return new Point(0, 0);
			}
		}
		/// <summary>
		/// Prefers the dragged rectangle and falls back to the origin; both are Empty after Hide.
		/// </summary>
		public Rect Rect
		{
			get
			{
				if (_currentRect != Rect.Empty)
				{
					return _currentRect;
				}
				return _originRect;
			}
		}
		public bool IsShowing { get; private set; }
		public bool IsMoving { get; private set; }
		public bool IsCopying { get; set; }

		/// <summary>
		/// Ghost offset, set by CopyMoveTo to the negated thumb drag; ArrangeOverride subtracts it,
		/// so the ghost follows the thumb.
		/// </summary>
		double _dx;
		double _dy;

		public Brush CopyRectFill
		{
			get => _copyRect.Fill;
			set => _copyRect.Fill = value;
		}

		/// <summary>
		/// Finger spacing at the last applied pinch step; -1 means there is no pinch baseline.
		/// </summary>
		private double _lastDistance;

		/// <summary>
		/// Active pointers; entry 0 drives translation. The mouse uses Id 0, touches use their
		/// TouchDevice.Id.
		/// </summary>
		private readonly IList<DeviceInfo> _lstDeviceInfo = new List<DeviceInfo>();
		private Rect _currentRect = Rect.Empty;
		private Rect _originRect = Rect.Empty;
		/// <summary>
		/// Radius of drawn snap points; snapping triggers within twice this, 30 units.
		/// </summary>
		private readonly double _adsorbRadius = 15;

		private readonly DrawingVisual _dv;
		private readonly Brush _targetPointsBrush;
		private readonly Brush _selectedPointBrush;

		/// <summary>
		/// While locked, the frame sits on _adsorbLockPoint and pointer motion is ignored until the
		/// pointer leaves _adsorbDevicePoint, where the snap happened, by more than 33 units.
		/// </summary>
		private bool _adsorbLocking;
		private Point _adsorbLockPoint;
		private Point _adsorbDevicePoint;

		/// <summary>
		/// A copy drag must exceed 80 units on at least one axis before release creates a copy.
		/// </summary>
		private const double OffsetThreshold = 80;

		/// <summary>
		/// Thumb and rotate handlers are added on this element, so drags from thumbs inside the
		/// chrome bubble up here. The AddVisualChild order must match the indices in
		/// GetVisualChild.
		/// </summary>
		public SelectionAdorner(UIElement owner) : base(owner)
		{
			Owner = owner;
			IsShowing = false;
			IsMoving = false;
			IsCopying = false;
			_chrome = new SelectionAdornerChrome
			{
				DataContext = this
			};
#pragma warning disable CA1416 // 验证平台兼容性
			AddHandler(Thumb.DragStartedEvent, new RoutedEventHandler(ThumbDragStarted));
			AddHandler(Thumb.DragDeltaEvent, new RoutedEventHandler(ThumbDragDelta));
			AddHandler(Thumb.DragCompletedEvent, new RoutedEventHandler(ThumbDragCompleted));
			AddHandler(RotateThumb.RotateStartEvent, new RotateThumb.RotateStartEventHandler(RotateThumb_RotateStart));
			AddHandler(RotateThumb.RotatingEvent, new RotateThumb.RotatingEventHandler(RotateThumb_Rotating));
			AddHandler(RotateThumb.RotateEndEvent, new RotateThumb.RotateEndEventHandler(RotateThumb_RotateEnd));
#pragma warning restore CA1416 // 验证平台兼容性
			AddVisualChild(_chrome);
			_copyRect = new Rectangle();
			AddVisualChild(_copyRect);
			var tmpTargetColor = new Color
			{
				A = 175,
				R = 255,
				G = 0,
				B = 0
			};
			_targetPointsBrush = new SolidColorBrush(tmpTargetColor);

			var tmpSelectedColor = new Color
			{
				A = 175,
				R = 255,
				G = 255,
				B = 255
			};
			_selectedPointBrush = new SolidColorBrush(tmpSelectedColor);

			_dv = new DrawingVisual();
			AddVisualChild(_dv);
			// Raw touch events feed the overrides below without WPF manipulation processing.
			IsManipulationEnabled = false;
			StylusPlugIns.Clear();
		}

		private bool _canCopy;
		/// <summary>
		/// The setter repaints the ghost only when the value actually changes.
		/// </summary>
		private bool CanCopy
		{
			get
			{
				return _canCopy;
			}
			set
			{
				if (_canCopy != value)
				{
					_canCopy = value;
					CopyRectFill = value ? FillOk : FillCancel;
				}
			}
		}

        #region 拷贝/移动

		/// <summary>
		/// Only copy-thumb drags start copying. The ghost starts on the frame with the red fill
		/// until the threshold is crossed.
		/// </summary>
		private void ThumbDragStarted(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is CopyThumb thumb)
				if (!IsMoving)
				{
					StartMove();
					IsCopying = true;
					CanCopy = false;
					CopyMoveTo(0, 0);
				}
		}

		private void ThumbDragDelta(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is CopyThumb thumb)
				if (e is DragDeltaEventArgs arg)
					if (IsCopying)
					{
						// Example: a drag of (90,10) enables copying; (50,60) does not, since
						// neither axis exceeds 80.
						if (Math.Abs(arg.HorizontalChange) > OffsetThreshold || Math.Abs(arg.VerticalChange) > OffsetThreshold)
							CanCopy = true;
						else
							CanCopy = false;
						CopyMoveTo(-arg.HorizontalChange, -arg.VerticalChange);
					}
		}

		/// <summary>
		/// On a valid copy only CopyData is raised, with the total drag offset, and the adorner
		/// stays in the moving state; EndMove runs only on the cancel path.
		/// </summary>
		private void ThumbDragCompleted(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource is CopyThumb thumb)
				if (e is DragCompletedEventArgs arg)
					if (IsCopying)
					{
						IsCopying = false;
						if (CanCopy)
						{
							var value = new CopyDataEventArgs(arg.HorizontalChange, arg.VerticalChange);
							CopyData?.Invoke(this, value);
						}
						else
						{
							EndMove();
							InvalidateArrange();
						}

					}
		}
		/// <summary>
		/// Raised once for each completed copy drag whose offset passed the threshold.
		/// </summary>
		public event EventHandler<CopyDataEventArgs> CopyData;
		public class CopyDataEventArgs : EventArgs
		{
			public CopyDataEventArgs(double xOffset, double yOffset)
			{
				XOffset = xOffset;
				YOffset = yOffset;
			}

			public double XOffset { get; }

			public double YOffset { get; }
		}
		#endregion

		#region 旋转

		/// <summary>
		/// Rotation of the current gesture in degrees, reset to 0 by EndMove; snap points are drawn
		/// only while it is near zero.
		/// </summary>
		public double AngleExt
		{
			get => (double)GetValue(AngleExtProperty);
			set => SetValue(AngleExtProperty, value);
		}

		public static readonly DependencyProperty AngleExtProperty =
			DependencyProperty.Register("AngleExt", typeof(double), typeof(SelectionAdorner), new PropertyMetadata(0.0));

		/// <summary>
		/// Angle already reported, so each Rotating event carries only the increment.
		/// </summary>
		private double _rotateAngle = 0;

		private Point _rotateStartPoint;

		/// <summary>
		/// Lower bound on width and height when pinch scaling.
		/// </summary>
		public static Size MinSize { get; } = new Size(200, 35);

		public event EventHandler<RotatingEventArgs> Rotating;

		public event EventHandler RotateEnd;

		/// <summary>
		/// Records the pointer in adorner coordinates as the zero-angle reference. It is ignored
		/// when there is no frame or a move is already running, which also keeps StartMove from
		/// throwing.
		/// </summary>
		private void RotateThumb_RotateStart(object sender, RotateThumb.RotateEventArgs e)
		{
			#pragma warning disable CA1416 // 验证平台兼容性
			var nPoint = ((RotateThumb)e.OriginalSource).TranslatePoint(e.Point, this);
			#pragma warning restore CA1416 // 验证平台兼容性
			if (Rect == Rect.Empty)
				return;
			if (IsMoving)
				return;
			_rotateAngle = 0;
			_rotateStartPoint = nPoint;
			StartMove();
		}

		private void RotateThumb_Rotating(object sender, RotateThumb.RotateEventArgs e)
		{
#pragma warning disable CA1416 // 验证平台兼容性
			var nPoint = Point.Subtract(((RotateThumb)e.OriginalSource).TranslatePoint(e.Point, this), RectCenterPoint);
#pragma warning restore CA1416 // 验证平台兼容性
			// AngleBetween gives the signed angle in degrees from the start vector to the current
			// one, both taken about the origin center. The matrix rotates only by the change since
			// the last event: angles of 10 then 25 emit rotations of 10 and 15.
			var n = Vector.AngleBetween(Point.Subtract(_rotateStartPoint, RectCenterPoint), nPoint);
			var matrix = new Matrix();
#pragma warning disable CA1416 // 验证平台兼容性
			matrix.RotateAt(n - _rotateAngle, RectCenterPoint.X, RectCenterPoint.Y);
#pragma warning restore CA1416 // 验证平台兼容性
			Rotating?.Invoke(this, new RotatingEventArgs(matrix));
			_rotateAngle = n;
            AngleExt = _rotateAngle;
            Update();
        }

		/// <summary>
		/// EndMove raises Moved before RotateEnd is raised.
		/// </summary>
		private void RotateThumb_RotateEnd(object sender, RotateThumb.RotateEventArgs e)
		{
			EndMove();
			RotateEnd?.Invoke(this, EventArgs.Empty);
		}

		public class RotatingEventArgs : EventArgs
		{
			public RotatingEventArgs(Matrix rotatingMatrix)
			{
				RotatingMatrix = rotatingMatrix;
			}

			public Matrix RotatingMatrix { get; set; }
		}

		#endregion

		#region 路由事件
		/// <summary>
		/// Both routed events bubble from the adorner and carry the origin and new rectangles.
		/// </summary>
		public static readonly RoutedEvent MovedEvent =
			EventManager.RegisterRoutedEvent("Moved", RoutingStrategy.Bubble, typeof(MovedEventHandler), typeof(SelectionAdorner));

		public static readonly RoutedEvent MovingEvent =
			EventManager.RegisterRoutedEvent("Moving", RoutingStrategy.Bubble, typeof(MovingEventHandler), typeof(SelectionAdorner));

		public event MovedEventHandler Moved
		{
			add => AddHandler(MovedEvent, value);
			remove => RemoveHandler(MovedEvent, value);
		}

		public event MovingEventHandler Moving
		{
			add => AddHandler(MovingEvent, value);
			remove => RemoveHandler(MovingEvent, value);
		}

		/// <summary>
		/// NewRect is the dragged frame, OriginRect the frame at gesture start.
		/// </summary>
		public class MoveEventArgs : RoutedEventArgs
		{
			public MoveEventArgs(Rect rect, Rect originRect)
			{
				NewRect = rect;
				OriginRect = originRect;
			}

			public MoveEventArgs(Rect rect, RoutedEvent routedEvent, Rect originRect) : base(routedEvent)
			{
				NewRect = rect;
				OriginRect = originRect;
			}

			public MoveEventArgs(Rect rect, RoutedEvent routedEvent, object source, Rect originRect) : base(routedEvent, source)
			{
				NewRect = rect;
				OriginRect = originRect;
			}

			public Rect OriginRect { get; }

			public Rect NewRect { get; }
		}
		public delegate void MovedEventHandler(object sender, MoveEventArgs e);

		public delegate void MovingEventHandler(object sender, MoveEventArgs e);
		#endregion

		/// <summary>
		/// 变换区域
		/// </summary>
		/// <param name="rect"></param>
		public void SetRect(Rect rect)
		{
			// Ignored while moving, so outside updates cannot overwrite a gesture in progress.
			if (!IsMoving)
			{
				_originRect = rect;
				_currentRect = rect;
				Update();
			}
		}

		public void Update()
		{
			InvalidateArrange();
		}

		/// <summary>
		/// 开始显示
		/// </summary>
		public event EventHandler<ShowEventArgs> Shown;

		public class ShowEventArgs : EventArgs
		{
			public ShowEventArgs(Rect rect)
			{
				Rect = rect;
			}

			private Rect Rect { get; }
		}

		public void ShowAt(Rect rect)
		{
			// Empty rectangles are ignored; unlike SetRect, no layout pass is requested here.
			if (rect == Rect.Empty)
				return;
			_originRect = rect;
			_currentRect = rect;
			IsShowing = true;
			Shown?.Invoke(this, new ShowEventArgs(rect));
		}

		/// <summary>
		/// 隐藏
		/// </summary>
		public event EventHandler Hidden;

		/// <summary>
		/// Clears the rectangles, snapping, pointer list and captures and leaves the moving state
		/// without raising Moved.
		/// </summary>
		public void Hide()
		{
			_originRect = Rect.Empty;
			_currentRect = Rect.Empty;
			_adsorbLocking = false;
			IsShowing = false;
			if (_lstDeviceInfo.Count != 0)
				_lstDeviceInfo.Clear();
			if (IsMouseCaptured)
				ReleaseMouseCapture();
			ReleaseAllTouchCaptures();
			IsMoving = false;
			Hidden?.Invoke(this, EventArgs.Empty);
		}

		#region 移动

		/// <summary>
		/// 开始移动
		/// </summary>
		public void StartMove()
		{
			// Callers check IsMoving first; the touch and mouse paths only start when no move is
			// running.
			if (IsMoving)
				throw (new Exception("当前正处于移动状态中,无法重复进入移动状态"));
			IsMoving = true;
			Update();
		}

		/// <summary>
		/// 开始移动至指定点
		/// </summary>
		/// <param name="nRect">指定点</param>
		public void MoveTo(Rect nRect)
		{
			_currentRect = nRect;
			Move();
		}

		/// <summary>
		/// Raises Moving with the current and origin rectangles, then re-arranges.
		/// </summary>
		public void Move()
		{
			var arg = new MoveEventArgs(_currentRect, MovingEvent, this, _originRect);
			RaiseEvent(arg);
			InvalidateArrange();
		}

		/// <summary>
		/// Only repositions the ghost; no event is raised.
		/// </summary>
		public void CopyMoveTo(double dx, double dy)
		{
			_dx = dx;
			_dy = dy;
			InvalidateArrange();
		}

		/// <summary>
		/// 结束移动
		/// </summary>
		public void EndMove()
		{
			IsMoving = false;
			_adsorbLocking = false;
			// Moved is raised before _originRect is replaced, so handlers see both the start and
			// end frames.
			RaiseEvent(new MoveEventArgs(_currentRect, MovedEvent, this, _originRect));
			_originRect = _currentRect;
			AngleExt = 0.0;
		}

		#endregion

		#region 触屏处理

		#region 封装数据

		private class DeviceInfo
		{
			public int Id { get; set; }
			public Point FirstPosition { get; set; }
			public Point LastPosition { get; set; }
		}

		#endregion

		/// <summary>
		/// True when the first pointer is a touch; mouse entries have Id 0, so extra fingers join
		/// only a touch-driven gesture.
		/// </summary>
		private bool IsTouchOperating()
		{
			if (_lstDeviceInfo.Count > 0 && _lstDeviceInfo[0].Id != 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Compares each selected special point with each target point and snaps to the first pair
		/// closer than 30 units, shifting the frame by their difference and raising Moving. The
		/// axis checks reject far pairs before the squared distance is tested. Example: point
		/// (100,100) and target (110,120) give dx 10, dy 20, 500 &lt; 900, so the frame shifts by
		/// (10,20).
		/// </summary>
		private bool TryToAdsorb()
		{
			var l1 = _adsorbRadius + _adsorbRadius;
			foreach (var point in SelectService.SelectedSpecialPoints)
			{
				foreach (var target in SelectService.TargetPoints)
				{
					var dx = Math.Abs(point.X - target.X);
					var dy = Math.Abs(point.Y - target.Y);
					if (dx < l1 && dy < l1 && dx * dx + dy * dy < l1 * l1)
					{
						_adsorbLockPoint = target;
						_currentRect.X += target.X - point.X;
						_currentRect.Y += target.Y - point.Y;
						Move();
						return true;
					}
				}
			}
			return false;
		}

		private bool TryToReleaseAdsorb(Point pt)
		{
			// Releases once the pointer is more than 33 units from the snap spot, shifting the
			// frame by the pointer's travel since then. Example: lock at (200,200), pointer at
			// (230,220): 900+400=1300 > 1089, so the frame moves by (30,20).
			var dx = _adsorbDevicePoint.X - pt.X;
			var dy = _adsorbDevicePoint.Y - pt.Y;
			var l2 = _adsorbRadius + _adsorbRadius + 3;
			if (dx * dx + dy * dy > l2 * l2)
			{
				_currentRect.X -= dx;
				_currentRect.Y -= dy;
				return true;
			}
			return false;
		}
		#endregion

		#region 可视化子元素与布局

		/// <summary>
		/// Indices follow the AddVisualChild order, and the count is fixed at 3.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			switch (index)
			{
				case 0:
					return _chrome;
				case 1:
					return _copyRect;
				case 2:
					return _dv;
			}
			return null;
		}

		protected override int VisualChildrenCount => 3;

		/// <summary>
		/// The chrome follows _currentRect while moving and _originRect otherwise. When the adorner
		/// is hidden, nothing is arranged or redrawn.
		/// </summary>
		protected override Size ArrangeOverride(Size size)
		{
			if (IsShowing)
			{
				if (IsMoving && _currentRect != Rect.Empty)
				{
					_chrome.Arrange(_currentRect);
					if (IsCopying)
					{
						_copyRect.Visibility = Visibility.Visible;
						_copyRect.Arrange(new Rect(_currentRect.X - _dx, _currentRect.Y - _dy, _currentRect.Width, _currentRect.Height));
					}
					else
						_copyRect.Visibility = Visibility.Collapsed;

				}
				else if (!IsMoving && _currentRect != Rect.Empty)
				{
					_chrome.Arrange(_originRect);
					if (IsCopying)
					{
						_copyRect.Visibility = Visibility.Visible;
						_copyRect.Arrange(new Rect(_originRect.X - _dx, _originRect.Y - _dy, _originRect.Width, _originRect.Height));
					}
					else
						_copyRect.Visibility = Visibility.Collapsed;
				}
				#region draw target/selected adsorb points

				// RenderOpen replaces the old drawing, so snap points vanish on any pass where the
				// conditions below fail.
				using (var dc = _dv.RenderOpen())
				{
					if (Math.Abs(AngleExt) < 0.0001 && IsMoving && SelectService.IsAdsorbable)
					{
						// While locked only the lock point is drawn; otherwise targets are drawn
						// in red and selected points in white.
						if (_adsorbLocking)
							dc.DrawEllipse(_targetPointsBrush, null, _adsorbLockPoint, _adsorbRadius, _adsorbRadius);
						else
						{
							foreach (var targetPoint in SelectService.TargetPoints)
								dc.DrawEllipse(_targetPointsBrush, null, targetPoint, _adsorbRadius, _adsorbRadius);

							foreach (var selectedPoints in SelectService.SelectedSpecialPoints)
								dc.DrawEllipse(_selectedPointBrush, null, selectedPoints, _adsorbRadius, _adsorbRadius);
						}
					}
				}
				#endregion
			}
			return base.ArrangeOverride(size);
		}

		protected override void OnTouchDown(TouchEventArgs e)
		{
			// Touches landing on children such as the thumbs are left to them.
			if (!Equals(e.Source, this))
				return;
			e.Handled = true;
			if (!IsMoving && _lstDeviceInfo.Count == 0)
			{
				var tmp = new DeviceInfo()
				{
					Id = e.TouchDevice.Id,
					FirstPosition = e.GetTouchPoint(Owner).Position,
					LastPosition = e.GetTouchPoint(Owner).Position
				};
				_lstDeviceInfo.Add(tmp);
				CaptureTouch(e.TouchDevice);
				StartMove();
			}
			else if (IsTouchOperating())
			{
				var tmp = new DeviceInfo()
				{
					Id = e.TouchDevice.Id,
					FirstPosition = e.GetTouchPoint(Owner).Position,
					LastPosition = e.GetTouchPoint(Owner).Position
				};

				_lstDeviceInfo.Add(tmp);
				CaptureTouch(e.TouchDevice);
				// A second finger sets the pinch baseline; any other count sets -1, which disables
				// pinching for the rest of the gesture.
				if (_lstDeviceInfo.Count == 2)
					_lastDistance = (_lstDeviceInfo[0].LastPosition - _lstDeviceInfo[1].LastPosition).Length;
				else
					_lastDistance = -1;
			}
		}

		protected override void OnTouchMove(TouchEventArgs e)
		{
			e.Handled = true;
			var pDeviceInfo = FindDevice(e.TouchDevice.Id);
			if (pDeviceInfo == null)
				return;
			var pt = e.GetTouchPoint(Owner).Position;
			bool isChange = false;
			if (!_adsorbLocking)//non adsorbing
			{
				// Only the first device translates the rect. The others only feed the pinch
				// distance, through their last position.
				if (e.TouchDevice.Id == _lstDeviceInfo[0].Id)//handle move
				{
					var dx = pt.X - pDeviceInfo.LastPosition.X;
					var dy = pt.Y - pDeviceInfo.LastPosition.Y;
					// Motion under 2.5 units on both axes is not applied and LastPosition is kept,
					// so small jitter accumulates until it crosses the threshold.
					if (Math.Abs(dx) > 2.5 || Math.Abs(dy) > 2.5)
					{
						_currentRect.X += pt.X - pDeviceInfo.LastPosition.X;
						_currentRect.Y += pt.Y - pDeviceInfo.LastPosition.Y;
						pDeviceInfo.LastPosition = pt;
						isChange = true;
					}
				}
				else
				{
					pDeviceInfo.LastPosition = pt;
				}
				// Spacing growth of s moves X and Y back by s and widens both sides by 2s, keeping
				// the center unless MinSize clamps. Example: spacing 100 to 110 turns
				// (0,0,300,100) into (-10,-10,320,120).
				if (_lstDeviceInfo.Count == 2 && Math.Abs(_lastDistance +1)>0.0001) //handle scale
				{
					var distance = (_lstDeviceInfo[0].LastPosition - _lstDeviceInfo[1].LastPosition).Length;
					var scaleFactor = distance - _lastDistance;
					if (Math.Abs(scaleFactor) >= 3.1)
					{
						var newWidth = Math.Max(_currentRect.Width + 2 * scaleFactor, MinSize.Width);
						var newHeight = Math.Max(_currentRect.Height + 2 * scaleFactor, MinSize.Height);
						_currentRect.X -= scaleFactor;
						_currentRect.Y -= scaleFactor;
						_currentRect.Width = newWidth;
						_currentRect.Height = newHeight;
						_lastDistance = distance;
						isChange = true;
					}
				}
				// A snap raises Moving itself, so the lock takes effect at once.
				if (TryToAdsorb())//try to adsorb
				{
					_adsorbLocking = true;
					_adsorbDevicePoint = pt;
				}
			}
			else if (e.TouchDevice.Id == _lstDeviceInfo[0].Id && TryToReleaseAdsorb(pt))//try to release adsorb
			{
				// While locked, only the first finger can release the snap; LastPosition resets so
				// later moves start from here.
				isChange = true;
				_adsorbLocking = false;
				pDeviceInfo.LastPosition = pt;
			}
			// One MoveTo reports all changes made by this event.
			if (isChange)
				MoveTo(_currentRect);
		}

		/// <summary>
		/// Moved is raised only when the last finger lifts; after a removal, the next finger in the
		/// list becomes the one that translates.
		/// </summary>
		protected override void OnTouchUp(TouchEventArgs e)
		{
			e.Handled = true;
			var pDeviceInfo = FindDevice(e.TouchDevice.Id);
			if (pDeviceInfo == null)
				return;
			_lstDeviceInfo.Remove(pDeviceInfo);
			ReleaseTouchCapture(e.TouchDevice);
			if (_lstDeviceInfo.Count == 0)
			{
				EndMove();
				Update();
			}
		}
		#endregion

		#region 鼠标事件

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			e.Handled = true;
			// Mouse events promoted from stylus or touch input are skipped. A mouse gesture starts
			// only when no pointer is active.
			if (e.StylusDevice != null)
				return;
			if (IsMoving)
				return;
			if (_lstDeviceInfo.Count == 0)
			{
				var tmp = new DeviceInfo()
				{
					Id = 0,
					FirstPosition = e.GetPosition(Owner),
					LastPosition = e.GetPosition(Owner)
				};
				_lstDeviceInfo.Add(tmp);
				CaptureMouse();
				StartMove();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			e.Handled = true;
			if (e.StylusDevice != null)
				return;
			var pDeviceInfo = FindDevice(0);
			if (pDeviceInfo == null)
				return;
			// A move with the left button up ends the gesture the same way a mouse up does.
			if (e.LeftButton != MouseButtonState.Pressed)
			{
				EndMove();
				Update();
				_lstDeviceInfo.Remove(pDeviceInfo);
				ReleaseMouseCapture();
				return;
			}
			var pt = e.GetPosition(Owner);
			// Unlike touch, every mouse move is applied at once, with no jitter threshold.
			if (!_adsorbLocking)
			{
				_currentRect.X += pt.X - pDeviceInfo.LastPosition.X;
				_currentRect.Y += pt.Y - pDeviceInfo.LastPosition.Y;
				MoveTo(_currentRect);
				pDeviceInfo.LastPosition = pt;
				if (TryToAdsorb())
				{
					_adsorbLocking = true;
					_adsorbDevicePoint = pt;
				}
			}
			else
			{
				if (TryToReleaseAdsorb(pt))
				{
					_adsorbLocking = false;
					pDeviceInfo.LastPosition = pt;
					Move();
				}
			}
		}

		/// <summary>
		/// Any button release ends a mouse gesture.
		/// </summary>
		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			e.Handled = true;
			if (e.StylusDevice != null)
				return;
			var pDeviceInfo = FindDevice(0);
			if (pDeviceInfo == null)
				return;
			EndMove();
			Update();
			_lstDeviceInfo.Remove(pDeviceInfo);
			ReleaseMouseCapture();
		}
		#endregion

		#region 杂项

		/// <summary>
		/// Returns the first entry with this id, or null when none matches.
		/// </summary>
		private DeviceInfo FindDevice(int id)
		{
			return _lstDeviceInfo?.FirstOrDefault(d => d.Id == id);
		}

		/// <summary>
		/// Touch and mouse positions are read relative to this element.
		/// </summary>
		private UIElement Owner { get; }

		#endregion
	}
}
