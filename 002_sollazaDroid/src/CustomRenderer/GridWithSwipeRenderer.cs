/*
 * Turns raw Android touch input on a GridWithSwipe into swipe calls on the shared element. Touch
 * and generic motion events are both fed to one GestureDetector, whose CustomGestureListener
 * raises four direction events. The renderer forwards each event to the matching method on the
 * current Element. Handlers are attached when the renderer gets its first element and detached
 * when its element is removed.
 */
using System;
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using sollaza.Droid.CustomRenderer;
using sollaza.CustomRenderer;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(GridWithSwipe), typeof(GridWithSwipeRenderer))]
namespace sollaza.Droid.CustomRenderer
{
    public class GridWithSwipeRenderer : ViewRenderer
    {
        /// <summary>
        /// Built once in the constructor and kept for the renderer's life; the detector wraps this
        /// listener, so swipes it detects come back through the listener's events.
        /// </summary>
        private readonly CustomGestureListener _listener;
        private readonly GestureDetector _detector;

        public GridWithSwipeRenderer(Context context) : base(context)
        {
			_listener = new CustomGestureListener();
			_detector = new GestureDetector(_listener);
        }

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
		{
			base.OnElementChanged(e);

			// Unsubscribe from event handlers and cleanup any resources
			if (e.NewElement == null)
			{
				GenericMotion -= HandleGenericMotion;
				Touch -= HandleTouch;

				_listener.OnSwipeLeft -= HandleOnSwipeLeft;
				_listener.OnSwipeRight -= HandleOnSwipeRight;
				_listener.OnSwipeTop -= HandleOnSwipeTop;
				_listener.OnSwipeDown -= HandleOnSwipeDown;
			}

			// Configure the control and subscribe to event handlers
			if (e.OldElement == null)
			{
				// Subscribing only when there was no old element means swapping one element for
				// another keeps the single existing subscription instead of adding duplicates.
				GenericMotion += HandleGenericMotion;
				Touch += HandleTouch;

				_listener.OnSwipeLeft += HandleOnSwipeLeft;
				_listener.OnSwipeRight += HandleOnSwipeRight;
				_listener.OnSwipeTop += HandleOnSwipeTop;
				_listener.OnSwipeDown += HandleOnSwipeDown;
			}
		}

		/// <summary>
		/// Both input paths go to the same detector, which decides from the sequence of motion
		/// events whether a swipe happened and in which direction.
		/// </summary>
		private void HandleTouch(object sender, TouchEventArgs e)
		{
			_detector.OnTouchEvent(e.Event);
		}

		private void HandleGenericMotion(object sender, GenericMotionEventArgs e)
		{
			_detector.OnTouchEvent(e.Event);
		}

		private void HandleOnSwipeLeft(object sender, EventArgs e)
		{
			// The cast relies on the export attribute, which registers this renderer only for
			// GridWithSwipe elements.
			var gridSwipeHandler = (GridWithSwipe)Element;
			gridSwipeHandler.OnSwipeLeft();
		}

		private void HandleOnSwipeRight(object sender, EventArgs e)
		{
			var gridSwipeHandler = (GridWithSwipe)Element;
			gridSwipeHandler.OnSwipeRight();
		}

		private void HandleOnSwipeTop(object sender, EventArgs e)
		{
			var gridSwipeHandler = (GridWithSwipe)Element;
			gridSwipeHandler.OnSwipeTop();
		}

		private void HandleOnSwipeDown(object sender, EventArgs e)
		{
			var gridSwipeHandler = (GridWithSwipe)Element;
			gridSwipeHandler.OnSwipeDown();
		}
	}
}
