using System.Drawing;
using System.Resources;

/// <summary>
/// The program's own images (link buttons, drop cursor), from ImageResources.resx.
/// </summary>
internal static class ImageResources
{
    private static readonly ResourceManager resources = new ResourceManager("ImageResources", typeof(ImageResources).Assembly);

    public static Icon GetDropCursorIcon() { return (Icon)resources.GetObject("DropCursor"); }
    public static Image GetLinkImage() { return (Image)resources.GetObject("Link"); }
    public static Image GetLinkHoverImage() { return (Image)resources.GetObject("LinkHover"); }
    public static Image GetLinkPressedImage() { return (Image)resources.GetObject("LinkPressed"); }
}
