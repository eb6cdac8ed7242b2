using System.Drawing;

namespace Assets.Properties
{
    /// <summary>
    /// STAND-IN for the About box's hidden logo resource. Its data is not part of this project and
    /// is not recreated: the logo is a blank image of the picture box's size.
    /// </summary>
    internal static class Resources
    {
        internal static Image Logo()
        {
            return new Bitmap(129, 54);
        }

        internal static Image GetLogo()
        {
            return Logo();
        }
    }
}
