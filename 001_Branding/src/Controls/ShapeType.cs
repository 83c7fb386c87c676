/*
 * Lists three shape kinds; Box is first, so it is the enum's default value.
 */
namespace Branding.Controls
{
    public enum ShapeType
    {
        Box,
        Circle,
        CircleIndicator
    }
}
