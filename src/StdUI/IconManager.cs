/*
 * Turns a catalog icon into a Bitmap for the UI. It first decodes embedded base64 data, either
 * inline or from a catalog data block. If that data is not a raster image, it starts a 64x64 SVG
 * rasterization. Otherwise it loads a previously downloaded file or queues a download.
 * Asynchronous paths return a skin placeholder at once. The caller's IconSetter is parked in
 * m_waiters under the icon's key, and the download and rasterization completion handlers fill
 * m_icons, invoke that setter and remove it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Web;
using Common;
using Aldavo.Common.DataTypes.Preminet20;
using Icon = Aldavo.Common.DataTypes.Preminet20.Icon;

using SVGRasterizer;

namespace Aldavo.StdUI
{
	public class IconManager
	{
		public delegate void IconSetter(Bitmap bitmap);

		private Dictionary<string, Bitmap> m_icons;
		/// <summary>
		/// Holds one setter per key, so a second request for the same icon replaces the earlier
		/// caller's setter.
		/// </summary>
		private Dictionary<string, IconSetter> m_waiters;

		public IconManager()
		{
			m_icons = new Dictionary<string, Bitmap>();
			m_waiters = new Dictionary<string, IconManager.IconSetter>();
		}

		/// <summary>
		/// Returns a bitmap to show now and sets iconId to the key under which iconSetter is
		/// registered. That key is the icon Id for embedded or SVG icons, the encoded download name
		/// for remote icons, and the placeholder name when nothing else applies.
		/// </summary>
		public Bitmap ResolveIcon(DataEntity dataEntity, Catalog20 catalog, ref string iconId, IconSetter iconSetter)
		{
			Bitmap bitmap = null;
			Rasterizer rasterizer;

			if ((bitmap = ResolveEmbeddedIcon(dataEntity.Icon, catalog, out rasterizer)) != null)
			{
				iconId = dataEntity.Icon.Id;
			}
			else if (rasterizer != null)
			{
				// The placeholder stays in use unless registering the completion listener hands
				// back a ready bitmap.
				bitmap = SkinLoader.GetBitmap("CatalogsNotSupportedFileFormatIcon");
				iconId = dataEntity.Icon.Id;
				rasterizer.Identifier = iconId;
				
				Bitmap rasterizedBitmap = null;
				if ((rasterizedBitmap = rasterizer.AddWorkerCompletedListener(OnSvgConversionCompleted)) != null)
				{
					bitmap = rasterizedBitmap;
				}
			}
			else
			{
				bitmap = SkinLoader.GetBitmap("CatalogsNotSupportedFileFormatIcon");
				iconId = "CatalogsNotSupportedFileFormatIcon";

				// Remote fallback; an icon with an empty Uri just keeps the placeholder.
				if (dataEntity.Icon != null && !dataEntity.Icon.Uri.Equals(string.Empty)) 
				{
					string fileExtension = Path.GetExtension(dataEntity.Icon.Uri);
					// Uri "icons/a.png" with Id "7" gives extension ".png" and the name
					// "icons%2fa.png_7", so the file looked for is "icons%2fa.png_7.png".
					string uniqueFileName = HttpUtility.UrlEncode(dataEntity.Icon.Uri + "_" + dataEntity.Icon.Id);

					string path = Folders.GetIconDownloadsFolder(Singletons.SettingsObj, Singletons.ControllerObj.ActiveDevice) + Path.DirectorySeparatorChar;

					if (File.Exists(path + uniqueFileName + fileExtension))
					{
						try
						{
							// A file that exists but cannot be loaded leaves the placeholder and
							// placeholder key; the exception is swallowed.
							bitmap = (Bitmap)Image.FromFile(path + uniqueFileName + fileExtension);
							iconId = uniqueFileName;
						}
						catch (Exception) { }
					}
					else
					{
						// The download is queued on the engine, so the result arrives later
						// through OnDownloadCompleted.
						FileDownload fileDownload = new FileDownload(dataEntity.Icon.Uri, uniqueFileName, Singletons.EngineObj, Singletons.SettingsObj, Folders.GetIconDownloadsFolder(Singletons.SettingsObj, Singletons.ControllerObj.ActiveDevice) + "\\");
						iconId = uniqueFileName;
						fileDownload.AllowConversion = true;
						fileDownload.Silent = true;
						fileDownload.AddProgressCompletedListener(new ProgressCompletedHandler(OnDownloadCompleted));
						fileDownload.DontResolveFileName = true;
						CommandItem downCmd = new CommandItem(Aldavo.Common.Queueing.ECommandNumber.DOWNLOAD_FILE);
						downCmd.Object = fileDownload;
						Singletons.EngineObj.EnqueueCommand(downCmd);
					}
				}
			}
			// The setter is registered under whatever key the branches above chose, replacing any
			// earlier setter for that key.
			if (m_waiters.ContainsKey(iconId))
			{
				m_waiters[iconId] = iconSetter;
			}
			else
			{
				m_waiters.Add(iconId, iconSetter);
			}

			return bitmap;
		}

		/// <summary>
		/// Any nonzero status returns at once and leaves the waiter registered.
		/// </summary>
		private void OnDownloadCompleted(object sender, uint status, string fileName) 
		{
			if (status != 0)
				return;

			try 
			{
				FileDownload fd = sender as FileDownload;
				Bitmap bitmap = (Bitmap)Image.FromFile(fileName);
				m_icons[fd.Identifier] = bitmap;
				// The indexer throws when no waiter exists for the identifier; the catch absorbs
				// that, and since Remove follows the call, a failed load keeps the waiter.
				m_waiters[fd.Identifier](bitmap);
				m_waiters.Remove(fd.Identifier);
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Wraps raw base64 data in an inline Icon with no catalog and runs the same fallbacks,
		/// using uri for the download path. The only paths that set bitmap all assign a bitmap or
		/// placeholder from SkinLoader.
		/// </summary>
		public Bitmap ResolveEmbeddedIcon(string iconData, string identifier, string uri, IconSetter iconSetter)
		{
			Icon icon = new Icon();
			icon.InlineIcon = iconData;
			icon.Id = identifier;

			Bitmap bitmap = null;
			Rasterizer rasterizer;

			// A catalog is not needed here because the icon is built only from inline data.
			if ((bitmap = ResolveEmbeddedIcon(icon, null, out rasterizer)) == null)
			{
				if (rasterizer != null)
				{
					bitmap = SkinLoader.GetBitmap("CatalogsNotSupportedFileFormatIcon");
					rasterizer.Identifier = identifier;

					Bitmap rasterizedBitmap = null;
					if ((rasterizedBitmap = rasterizer.AddWorkerCompletedListener(OnSvgConversionCompleted)) != null)
					{
						bitmap = rasterizedBitmap;
					}
				}
				else
				{
					bitmap = SkinLoader.GetBitmap("CatalogsNotSupportedFileFormatIcon");
					if (!uri.Equals(string.Empty))
					{
						string fileExtension = Path.GetExtension(uri);
						string uniqueFileName = HttpUtility.UrlEncode(uri + "_" + identifier);

						string path = Folders.GetIconDownloadsFolder(Singletons.SettingsObj, Singletons.ControllerObj.ActiveDevice) + Path.DirectorySeparatorChar;

						if (File.Exists(path + uniqueFileName + fileExtension))
						{
							try
							{
								bitmap = (Bitmap)Image.FromFile(path + uniqueFileName + fileExtension);
								// Reassigning the parameter changes only the key used for the
								// waiter below.
								identifier = uniqueFileName;
							}
							catch (Exception) { }
						}
						else
						{
							FileDownload fileDownload = new FileDownload(uri, uniqueFileName, Singletons.EngineObj, Singletons.SettingsObj, Folders.GetIconDownloadsFolder(Singletons.SettingsObj, Singletons.ControllerObj.ActiveDevice) + "\\");
							identifier = uniqueFileName;
							fileDownload.AllowConversion = true;
							fileDownload.Silent = true;
							fileDownload.AddProgressCompletedListener(new ProgressCompletedHandler(OnDownloadCompleted));
							fileDownload.DontResolveFileName = true;
							CommandItem downCmd = new CommandItem(Aldavo.Common.Queueing.ECommandNumber.DOWNLOAD_FILE);
							downCmd.Object = fileDownload;
							Singletons.EngineObj.EnqueueCommand(downCmd);

						}
					}

				}
			}

			if (m_waiters.ContainsKey(identifier))
			{
				m_waiters[identifier] = iconSetter;
			}
			else
			{
				m_waiters.Add(identifier, iconSetter);
			}

			if (bitmap != null)
			{
				return bitmap;
			}
			else
			{
				return SkinLoader.GetBitmap("CatalogsNotSupportedFileFormatIcon");
			}
		}

		/// <summary>
		/// Returns null with svgRasterizer null when icon is null, has neither inline data nor a
		/// data block, or fails with anything other than ArgumentException, for example bad base64.
		/// Callers treat that as a cue for the download path.
		/// </summary>
		private Bitmap ResolveEmbeddedIcon(Icon icon, Catalog20 catalog, out Rasterizer svgRasterizer)
		{
			Bitmap bitmap = null;
			MemoryStream stream = null;
			byte[] bytes = null;

			svgRasterizer = null;
			if (icon == null)
			{
				return bitmap;
			}

			try
			{
				bool bHandled = true;

				if (icon.IsInline)
				{
					bytes = Convert.FromBase64String(icon.InlineIcon);
				}
				else if (!icon.DataBlock.Equals(string.Empty))
				{
					// A data block name is resolved through the catalog, so a null catalog throws
					// here and ends in the general catch.
					bytes = Convert.FromBase64String(catalog.DataBlocks[icon.DataBlock].Data);
				}
				else
				{
					bHandled = false;
				}

				if (bHandled)
				{
					stream = new MemoryStream(bytes);
					bitmap = (Bitmap)Image.FromStream(stream);
					// The bitmap reads from its stream for as long as it lives, so it stays open.
					stream = null;
				}
			}
			catch (ArgumentException)
			{
				// Image.FromStream throws ArgumentException for data it cannot read as an image,
				// and such data is treated as SVG.
				svgRasterizer = new Rasterizer();
				svgRasterizer.Identifier = icon.Id;
				string size = "64x64";
				int width = 64;
				int height = 64;
				// "64x64" splits into "64" and "64", giving width 64 and height 64.
				if (size != null && !size.Equals(string.Empty))
				{
					string[] widthHeight = size.ToLower().Split('x');
					width = int.Parse(widthHeight[0]);
					height = int.Parse(widthHeight[1]);
				}
				svgRasterizer.ConvertSvgToBitmap(stream, width, height);
				// The stream now belongs to the rasterizer, so clearing it keeps finally from
				// closing it.
				stream = null;
			}
			catch (Exception) { }
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}

			return bitmap;
		}

		/// <summary>
		/// Cancelled or failed conversions are ignored and leave their waiter registered.
		/// </summary>
		private void OnSvgConversionCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null || e.Cancelled)
			{
				return;
			}

			ExtendedBackgroundWorker worker = sender as ExtendedBackgroundWorker;

			if (worker == null || worker.UserData == null || e.Result == null)
			{
				return;
			}

			// The worker's UserData is the Rasterizer, whose Identifier was set to the key the
			// caller's setter waits under.
			m_icons[((Rasterizer)worker.UserData).Identifier] = (Bitmap)e.Result;
			// A second rasterizer of the same icon finds its waiter already served and removed.
			IconSetter iconSetter;
			if (m_waiters.TryGetValue(((Rasterizer)worker.UserData).Identifier, out iconSetter))
			{
				iconSetter((Bitmap)e.Result);
				m_waiters.Remove(((Rasterizer)worker.UserData).Identifier);
			}
		}

	}
}
