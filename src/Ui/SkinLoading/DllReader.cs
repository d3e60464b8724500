/*
 * Loads a skin from a resource-only assembly file and reads colours, bitmaps and other objects
 * from it. OpenArchive loads the assembly and opens the embedded resource set named after the
 * theme. The getters all read from that stored set, so OpenArchive must run before them.
 * CloseArchive releases the set.
 */
namespace Aldavo.Ui.SkinLoading
{
	using System;
	using System.Resources;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Reflection;
	using System.Drawing.Imaging;
	using Aldavo.Common;

	public class DllReader : ISkinReader
	{

		#region Data Members

		/// <summary>
		/// Indexes into the comma-split colour string when it has four parts, so that format is
		/// ordered alpha, red, green, blue.
		/// </summary>
		private const int m_alpha = 0;
		private const int m_red = 1;
		private const int m_green = 2;
		private const int m_blue = 3;
		private Assembly m_rscAssy;
		private string[] m_rscNames;
		private ResourceSet m_currentSkin;

		#endregion Data Members



		/// <summary>
		/// Open the DLL library in order to find and load the 
		/// requested skin (Classic when none is given)
		/// </summary>
		/// <param name="archivePath">Fully quallified file path 
		/// to the dll library</param>
		public uint OpenArchive(string archivePath, string themeName)
		{
			AldavoError error = AldavoError.NONE;

			m_rscAssy = Assembly.LoadFile(archivePath);
			m_rscNames = m_rscAssy.GetManifestResourceNames();
			string theme = themeName;
			if (themeName == null || themeName.Equals(string.Empty))
				theme = "Classic";

			// The resource name repeats the theme three times, so "Classic" gives
			// "Classic.Classic.Classic.resources".
			System.IO.Stream stream = m_rscAssy.GetManifestResourceStream(
					theme + "." + theme + "." + theme + ".resources");
			// A missing resource yields a null stream, which leaves the set null so the method
			// returns RSC_SKIN_MISSING rather than throwing.
			m_currentSkin = (stream == null) ? null : new ResourceSet(stream);

			if (m_currentSkin == null)
				error = AldavoError.RSC_SKIN_MISSING;
			return (uint)error;
		}


		public object GetObject(string resourceId)
		{
			return m_currentSkin.GetObject(resourceId);
		}


		public Color GetColor(string resourceID)
		{
			string colorValue = (string)this.GetObject(resourceID);
			if (colorValue == null)
				throw new Exception("Requested color ID (" + resourceID + ") does not exist in the dll");

			string[] rgba = colorValue.Split(',');
			int alpha  = 0;
			int red    = 0;
			int green  = 0;
			int blue   = 0;

			if (rgba.Length < 3)
				return Color.Empty;

			// Any other count of three or more reads the first three parts as red, green, blue
			// with alpha 255, so "10,20,30" becomes (255,10,20,30).
			if (rgba.Length == 4)
			{
				alpha  = int.Parse(rgba[m_alpha]);
				red    = int.Parse(rgba[m_red]);
				green  = int.Parse(rgba[m_green]);
				blue   = int.Parse(rgba[m_blue]);
			}
			else
			{
				alpha  = 255;
				red    = int.Parse(rgba[0]);
				green  = int.Parse(rgba[1]);
				blue   = int.Parse(rgba[2]);
			}

			return Color.FromArgb(alpha, red, green, blue);
		}


		public Bitmap GetBitmap(string resourceID)
		{
			return (Bitmap)this.GetObject(resourceID);
		}


		public uint CloseArchive()
		{
			// Skips releasing when OpenArchive found no skin.
			if (m_currentSkin != null)
			{
				m_currentSkin.Close();
				m_currentSkin.Dispose();
			}

			// All done
			return (uint)AldavoError.NONE;
		}
	}
}
