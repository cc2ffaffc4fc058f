// Stand-ins for three Forms view libraries: XFShapeView (ShapeView), SkiaSharp.Views.Forms (SKCanvasView,
// painted onto a real SKSurface of the view's size) and FormsControls (namespace only).
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace XFShapeView
{
	public enum ShapeType { Box, Circle }

	public class ShapeView : ContentView
	{
		public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ShapeView), Color.Default);
		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ShapeView), Color.Default);
		public static readonly BindableProperty ShapeTypeProperty = BindableProperty.Create(nameof(ShapeType), typeof(ShapeType), typeof(ShapeView), ShapeType.Box);

		public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
		public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
		public ShapeType ShapeType { get => (ShapeType)GetValue(ShapeTypeProperty); set => SetValue(ShapeTypeProperty, value); }
	}
}

namespace XFShapeView.Core.CornerModels
{
	public class CornerRadius { }
}

namespace FormsControls
{
	public class AnimationPage : ContentPage { }
}

namespace SkiaSharp.Views
{
	public enum SKTouchAction { Pressed, Released }
}

namespace SkiaSharp.Views.Forms
{
	using SkiaSharp.Views;

	public class SKPaintSurfaceEventArgs : EventArgs
	{
		public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) { Surface = surface; Info = info; }
		public SKSurface Surface { get; }
		public SKImageInfo Info { get; }
	}

	public class SKTouchEventArgs : EventArgs
	{
		public SKTouchEventArgs(SKTouchAction actionType, SKPoint location) { ActionType = actionType; Location = location; }
		public SKTouchAction ActionType { get; }
		public SKPoint Location { get; }
		public bool Handled { get; set; }
	}

	public class SKCanvasView : View
	{
		public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

		public bool EnableTouchEvents { get => (bool)GetValue(EnableTouchEventsProperty); set => SetValue(EnableTouchEventsProperty, value); }

		public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;
		public event EventHandler<SKTouchEventArgs> Touch;

		/// <summary>The last painted picture, for whoever shows the view.</summary>
		public SKImage Snapshot { get; private set; }

		/// <summary>Paints now onto a new surface of the view's size (its requested size before any layout).</summary>
		public void InvalidateSurface()
		{
			// Unlike SkiaSharp, where InvalidateSurface only requests a redraw and PaintSurface is
			// raised later by the platform, this stub paints at once; a view with no size and no
			// request gets 360×640, while WidthRequest 200 with no height gives 200×640.
			int w = (int)(Width > 0 ? Width : WidthRequest > 0 ? WidthRequest : 360);
			int h = (int)(Height > 0 ? Height : HeightRequest > 0 ? HeightRequest : 640);
			var info = new SKImageInfo(w, h);
			using (var surface = SKSurface.Create(info))
			{
				PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
				Snapshot?.Dispose();
				Snapshot = surface.Snapshot();
			}
		}

		/// <summary>A finger on the view: raised only while EnableTouchEvents is on.</summary>
		public void SendTouch(SKTouchAction action, SKPoint location)
		{
			if (EnableTouchEvents) Touch?.Invoke(this, new SKTouchEventArgs(action, location));
		}
	}
}
