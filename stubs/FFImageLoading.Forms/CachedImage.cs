// Stand-in for FFImageLoading.Forms' CachedImage: a Xamarin.Forms Image that keeps the download
// and transformation settings without applying them.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    /// <summary>
    /// Empty in this stub, unlike FFImageLoading's interface, which declares a Key and a Transform
    /// method.
    /// </summary>
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Forms
{
    /// <summary>
    /// Derives from Image here, unlike FFImageLoading's CachedImage, which derives from View.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleHeightProperty = BindableProperty.Create(nameof(DownsampleHeight), typeof(double), typeof(CachedImage), 0d);
        public static readonly BindableProperty DownsampleWidthProperty = BindableProperty.Create(nameof(DownsampleWidth), typeof(double), typeof(CachedImage), 0d);
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public double DownsampleHeight { get => (double)GetValue(DownsampleHeightProperty); set => SetValue(DownsampleHeightProperty, value); }

        public double DownsampleWidth { get => (double)GetValue(DownsampleWidthProperty); set => SetValue(DownsampleWidthProperty, value); }

        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }

        public List<ITransformation> Transformations { get; } = new List<ITransformation>();
    }
}
