using System;
using Xamarin.Forms;

namespace sollaza.CustomRenderer
{
    /// <summary>
    /// A Grid that tells of swipes; the platform renderer calls the On* methods.
    /// </summary>
    public class GridWithSwipe : Grid
    {
        public event EventHandler SwipeLeft;
        public event EventHandler SwipeRight;
        public event EventHandler SwipeTop;
        public event EventHandler SwipeDown;

        public void OnSwipeLeft() => SwipeLeft?.Invoke(this, EventArgs.Empty);
        public void OnSwipeRight() => SwipeRight?.Invoke(this, EventArgs.Empty);
        public void OnSwipeTop() => SwipeTop?.Invoke(this, EventArgs.Empty);
        public void OnSwipeDown() => SwipeDown?.Invoke(this, EventArgs.Empty);
    }
}
