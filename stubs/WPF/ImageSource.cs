// Stand-in for WPF's System.Windows.Media.ImageSource: a picture, which the font list (UIFontInfo.Image) names.
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}
