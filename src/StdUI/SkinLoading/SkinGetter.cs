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
            int min = 64;
            Bitmap result = new Bitmap(min, min);

            // Width and height must stay equal, because the horizontal branch uses the row counter
            // as the x coordinate.
            for (int br1 = 0; br1 < result.Size.Height; br1++)
            {
                // The step is divided by 64, not 63, so the last row reaches 63/64 of the way to
                // toRGB. For example, 0 to 64 gives 0, 1, …, 63. The cast truncates, and the
                // values stay between the two endpoints, within 0..255.
                int r = (int)(fromRGB.R + br1 * ((double)(toRGB.R - fromRGB.R) / min));
                int g = (int)(fromRGB.G + br1 * ((double)(toRGB.G - fromRGB.G) / min));
                int b = (int)(fromRGB.B + br1 * ((double)(toRGB.B - fromRGB.B) / min));

                // Vertical fills row br1, so the colour changes from top to bottom. Otherwise it
                // fills column br1, so the colour changes from left to right.
                if (vertical)
                {
                    for (int br2 = 0; br2 < result.Size.Width; br2++)
                    {
                       // FromArgb with three arguments is fully opaque, so any alpha in the source
                       // colours is dropped.
                       result.SetPixel(br2, br1, Color.FromArgb(r, g, b));
                    }
                }
                else
                { 
                    for (int br2 = 0; br2 < result.Size.Width; br2++)
                    {
                        result.SetPixel(br1, br2, Color.FromArgb(r, g, b));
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

            for (int br1 = 0; br1 < 64; br1++)
            {
                for (int br2 = 0; br2 < 64; br2++)
                {
                    res.SetPixel(br1,br2,src_color);
                }
            }

            return res;
        }
        #endregion
    }
}
