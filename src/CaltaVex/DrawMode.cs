/*
 * Two drawing directions; values start at 1, so default(DrawMode) is unnamed.
 */
namespace CaltaVex
{
    public enum DrawMode
    {
        BottomUp = 1,
        TopBottom =2
    }
}
