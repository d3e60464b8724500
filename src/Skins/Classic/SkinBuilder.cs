using System;
using System.Drawing;
using System.IO;
using System.Resources;

namespace Skins
{
    /// <summary>
    /// Build step of the default skin: writes the skin's .resources file from its id list. Each line of the list is
    /// "id WxH [R,G,B[,A]]" for a bitmap (blank placeholder art of that size, filled with the colour when one is
    /// given, else transparent) or "id R,G,B[,A]" for a colour (kept as the string DllReader parses). '#' starts
    /// a comment.
    /// </summary>
    public static class SkinBuilder
    {
        /// <summary>
        /// Usage: SkinBuilder.exe list.txt out.resources
        /// </summary>
        public static void Main(string[] args)
        {
            using (ResourceWriter writer = new ResourceWriter(args[1]))
            {
                foreach (string line in File.ReadAllLines(args[0]))
                {
                    string[] parts = line.Split('#')[0].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0)
                    {
                        continue;
                    }
                    if (parts[1].Contains("x"))
                    {
                        string[] size = parts[1].Split('x');
                        Bitmap bitmap = new Bitmap(int.Parse(size[0]), int.Parse(size[1]));
                        if (parts.Length > 2)
                        {
                            using (Graphics graphics = Graphics.FromImage(bitmap))
                            {
                                graphics.Clear(ParseColor(parts[2]));
                            }
                        }
                        writer.AddResource(parts[0], bitmap);
                    }
                    else
                    {
                        writer.AddResource(parts[0], parts[1]);
                    }
                }
            }
        }

        private static Color ParseColor(string text)
        {
            string[] values = text.Split(',');
            int first = values.Length - 3;
            return Color.FromArgb(first == 1 ? int.Parse(values[0]) : 255,
                int.Parse(values[first]), int.Parse(values[first + 1]), int.Parse(values[first + 2]));
        }
    }
}
