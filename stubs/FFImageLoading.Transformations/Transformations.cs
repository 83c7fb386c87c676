// Stand-in for FFImageLoading.Transformations: the settings of each transformation, not applied.
using System;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    [Flags]
    public enum CornerTransformType
    {
        TopLeftCut = 0x1, TopRightCut = 0x2, BottomLeftCut = 0x4, BottomRightCut = 0x8,
        TopLeftRounded = 0x10, TopRightRounded = 0x20, BottomLeftRounded = 0x40, BottomRightRounded = 0x80,
        AllCut = 0xF, AllRounded = 0xF0,
    }

    /// <summary>
    /// Holds settings only; FFImageLoading's transformation also changes the image.
    /// </summary>
    public class TintTransformation : ITransformation
    {
        public string HexColor { get; set; }
        public bool EnableSolidColor { get; set; }
    }

    public class CornersTransformation : ITransformation
    {
        public CornerTransformType CornersTransformType { get; set; }
        public double TopLeftCornerSize { get; set; }
        public double TopRightCornerSize { get; set; }
        public double BottomLeftCornerSize { get; set; }
        public double BottomRightCornerSize { get; set; }
    }
}
