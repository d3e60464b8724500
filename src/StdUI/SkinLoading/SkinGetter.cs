using System.Drawing;
using System.Drawing.Drawing2D;
using System.Web;


namespace Aldavo.StdUI.SkinLoading
{
    public static class SkinGetter
    {
        #region Public get skin method

        /// <summary>
        /// Get bitmap from the stdui dll
        /// </summary>
        public static Bitmap GetBitmap(string bitmap)
        {
            return SkinLoader.GetBitmap(bitmap);
        }

        /// <summary>
        /// Get color from the stdui dll
        /// </summary>
        public static Color GetColor(string color)
        {
            return SkinLoader.GetColor(color);
        }

        /// <summary>
        /// Get colorslide
        /// </summary>
        public static Bitmap GetColorSlide(string fromColor, string toColor, bool vertical)
        {
            Color fromRGB = SkinLoader.GetColor(fromColor);
            Color toRGB = SkinLoader.GetColor(toColor);
            return GetColorSlide(fromRGB, toRGB, vertical);
        }


        /// <summary>
        /// Get a colorslide bitmap
        /// </summary>
        public static Bitmap GetColorSlide(Color fromRGB, Color toRGB, bool vertical)
        {
            int size = 64;
            Bitmap result = new Bitmap(size, size);

            // Width and height must stay equal, because the horizontal branch uses the row counter
            // as the x coordinate.
            for (int line = 0; line < result.Size.Height; line++)
            {
                // The step is divided by 64, not 63, so the last row reaches 63/64 of the way to
                // toRGB. For example, 0 to 64 gives 0, 1, …, 63. The cast truncates, and the
                // values stay between the two endpoints, within 0..255.
                int r = (int)(fromRGB.R + line * ((double)(toRGB.R - fromRGB.R) / size));
                int g = (int)(fromRGB.G + line * ((double)(toRGB.G - fromRGB.G) / size));
                int b = (int)(fromRGB.B + line * ((double)(toRGB.B - fromRGB.B) / size));

                // Vertical fills the row at line, so the colour changes from top to bottom. Otherwise
                // it fills the column at line, so the colour changes from left to right.
                if (vertical)
                {
                    for (int pos = 0; pos < result.Size.Width; pos++)
                    {
                       // FromArgb with three arguments is fully opaque, so any alpha in the source
                       // colours is dropped.
                       result.SetPixel(pos, line, Color.FromArgb(r, g, b));
                    }
                }
                else
                { 
                    for (int pos = 0; pos < result.Size.Width; pos++)
                    {
                        result.SetPixel(line, pos, Color.FromArgb(r, g, b));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get a bitmap such a color
        /// </summary>
        public static Bitmap GetColorBitmap(string color)
        {
            Color src_color = SkinLoader.GetColor(color);

            Bitmap res = new Bitmap(64, 64);

            for (int x = 0; x < 64; x++)
            {
                for (int y = 0; y < 64; y++)
                {
                    res.SetPixel(x,y,src_color);
                }
            }

            return res;
        }
        #endregion
    }
}
