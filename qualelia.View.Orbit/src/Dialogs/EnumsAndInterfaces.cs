/*
 * Declares cursor drawing shapes and an interface exposing a control item's settings.
 */
namespace qualelia.View.Orbit.Dialogs;

internal enum CursorDrawingType
{
    Rectangle,
    TriangleUp,
    TriangleDown,
    Bitmap,
    LineStyle,
}
internal interface IControlItem
{
    IItemSettings ItemSettings { get; }
}
