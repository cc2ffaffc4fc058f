/*
 * Turns a fling into one of four swipe events by comparing its end point with its start point; the
 * velocities are not used.
 */
using System;
using Android.Views;

namespace sollaza.Droid.CustomRenderer
{
    /// <summary>
    /// Tells which way a fling went, by the larger of its horizontal and vertical moves.
    /// </summary>
    public class CustomGestureListener : GestureDetector.SimpleOnGestureListener
    {
        public event EventHandler OnSwipeLeft;
        public event EventHandler OnSwipeRight;
        public event EventHandler OnSwipeTop;
        public event EventHandler OnSwipeDown;

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            float dx = e2.GetX() - e1.GetX();
            float dy = e2.GetY() - e1.GetY();

            // The test is strictly larger, so a diagonal with |dx| == |dy| counts as vertical, and
            // a move of (0, 0) raises SwipeTop.
            if (Math.Abs(dx) > Math.Abs(dy))
            {
                if (dx > 0) OnSwipeRight?.Invoke(this, EventArgs.Empty);
                else OnSwipeLeft?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                if (dy > 0) OnSwipeDown?.Invoke(this, EventArgs.Empty);
                else OnSwipeTop?.Invoke(this, EventArgs.Empty);
            }
            // The fling is consumed even when no handler is attached.
            return true;
        }
    }
}
