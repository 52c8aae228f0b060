/*
 * Receives swipe callbacks in four directions, each taking a bool edge argument.
 */
namespace Common.Models
{
    public interface IGestureListener
    {
        void OnSwipeDown(bool edge);
        void OnSwipeUp(bool edge);
        void OnSwipeRight(bool edge);
        void OnSwipeLeft(bool edge);
    }
}
