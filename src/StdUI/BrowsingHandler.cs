/*
 * Connects the catalog, browse, details and favourites windows to the controller and engine.
 * Clicks in those windows either fill a window from catalog trees already held in memory or
 * enqueue engine commands and browser requests, and the results come back through
 * HandleControllerEventUIThread and HandleControllerEventEngineThread. A configuration response
 * rebuilds the group (bundle) lines and clears the stored trees, while each catalog child-node
 * reply is merged into the stored root nodes and then drawn according to the target of its ticket.
 * New-content marks are read from a cache while drawing, and the keys seen are batched and written
 * to the cache only on the engine thread.
 */
using Aldavo.Common.DataTypes.Configuration10;
using Engine.EngineServices.Favorites;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.StdUI.UI.GenericControls;
using Common;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.NewContent;
using Aldavo.Common.Queueing;
using devtools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Web;
using System.Windows.Forms;

namespace Aldavo.StdUI
{
	/// <summary>
	/// Registered as both a UI-thread and an engine-thread listener, so controller events reach
	/// both Handle methods, and each acts only on the command numbers it checks.
	/// </summary>
	public class BrowsingHandler : IControllerHandler
	{
		/// <summary>
		/// Top-level catalog nodes collected by MergeExisting. Each one is a root searched by
		/// FindNodeFromTree and GetRootNode, and a received node whose key already appears in one
		/// of them is merged instead of added. Emptied on each configuration response.
		/// </summary>
		private ArrayList m_catalognodes;
		/// <summary>
		/// Nodes already given a line or folder sub-item in the catalog window by
		/// PopulateCatalogWindow, checked so a repeat pass over the same tree does not add them
		/// again.
		/// </summary>
		private ArrayList m_drawnCatalogs;
		private BrowseWindow m_browseWindow;
		private CatalogWindow m_catalogWindow;
		private ContentDetailsWindow m_detailsWindow;
		private PurchaseHandler m_PurchaseHandler;
		/// <summary>
		/// Maps each catalog id from a group's non-icon details to the group that owns it. Looked
		/// up by a root node's Catalog.Id when drawing, and by node key for titles and new-content
		/// keys. Dictionary.Add throws on a duplicate id, which the configuration handler catches
		/// by emptying the whole map.
		/// </summary>
		private Dictionary<string, Custom10> m_Bundles;
		/// <summary>
		/// Titles of the favourites now shown, used to reject a duplicate name when adding a
		/// favourite; rebuilt from every SCGetFavorites reply.
		/// </summary>
		private List<string> m_favorites;
		private NewContentCache m_newContentCache;

		/// <summary>
		/// Pairs of (parent key, item key) seen while drawing, waiting to be introduced to
		/// m_newContentCache. They are added on the UI thread and committed on the engine thread,
		/// so every access locks the list itself.
		/// </summary>
		private List<KeyValuePair<string, string>> m_newContentIntroductionsBatch;
		
		/// <summary>
		/// Hooks the title-navigation, favourite-click and delete-favourites events, then registers
		/// as a controller listener only after all collections exist, so an event arriving at once
		/// finds them created.
		/// </summary>
		public BrowsingHandler(BrowseWindow browseWindow, CatalogWindow catalogWindow, ContentDetailsWindow detailswindow, ETicketTarget browseTarget, ETicketTarget catalogTarget)
		{
			this.m_browseWindow = browseWindow;
			this.m_catalogWindow = catalogWindow;
            this.m_detailsWindow = detailswindow;            

			this.m_browseWindow.EventClickTitleNavi += new MainForm.ClickEvent(this.ClickEventFromBrowseNaviButton);
			Singletons.MainFormObj.FavouritesWindow.FavoriteClickEvent += new MainForm.ClickEvent(this.ClickEventFromFavorite);
			Singletons.MainFormObj.DeleteFavoritesEvent += new MainForm.ClickEvent(this.ClickEventDeleteFavorites);

			this.m_catalognodes = new ArrayList();
			this.m_drawnCatalogs = new ArrayList();
			this.m_Bundles = new Dictionary<string, Custom10>();

			this.m_favorites = new List<string>();

			this.m_newContentCache = new NewContentCache();
			this.m_newContentIntroductionsBatch = new List<KeyValuePair<string, string>>();

			this.AddMeToControllerListener();
		}

		public void AddMeToControllerListener()
		{
			Singletons.ControllerObj.AddListenerUIThread(this);
			Singletons.ControllerObj.AddListenerEngineThread(this);
		}
		/// <summary>
		/// Builds a favourite for the clicked CatalogNode and asks the user for its title. On OK
		/// the node's icon, when one is found locally, is attached as base64 and an
		/// SCAddToFavorites command for the active device is enqueued; the engine-thread handler
		/// then asks for the favourites again so the window is rebuilt. Cancel enqueues nothing.
		/// Any exception is traced and reported as SortRequestFailed.
		/// </summary>
		public AldavoError ClickEventAddFavorite(object target, object sender)
		{
			try
			{
				Favorite favorite = new Favorite();
				CatalogNode node = (CatalogNode)target;
				DataEntity entity = node.GetEntity();
				favorite.UserTitle = entity.Name;
				favorite.CatalogNamespace = node.Catalog.Namespace;
				favorite.FolderID = node.Key;
				favorite.CatalogName = entity.Name;
				favorite.Tag = node;
				favorite.CatalogURI = node.Catalog.UriAddress;
				favorite.NameSpace = node.Catalog.Namespace;
                string iconDataBase64 = string.Empty;
				InputDialog inputDialog = new InputDialog(Singletons.MainFormObj, Singletons.LangObj.GetString("MessageBox.FavoriteName"), favorite.UserTitle);
				DialogResult dialogResult = DialogResult.Cancel;
				// The dialog reopens while the user presses OK with a title already in
				// m_favorites, after a message naming that title; it ends on Cancel or on OK with
				// a new title.
				do
				{
					dialogResult = inputDialog.ShowDialog();
					// The edited text is copied on Cancel too, but then nothing is enqueued.
					favorite.UserTitle = inputDialog.EditText;
					if (dialogResult == DialogResult.OK && this.m_favorites.Contains(favorite.UserTitle))
					{
                        string message = string.Format(Singletons.LangObj.GetString("MessageBox.Favorites.AlreadyExists"), favorite.UserTitle);
						BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Content Catalog!", message);
					}
				}
				while (dialogResult == DialogResult.OK && this.m_favorites.Contains(favorite.UserTitle));
				if (DialogResult.OK == dialogResult)
				{
                    iconDataBase64 = this.ResolveIconFromEntity(node);
                    if (!iconDataBase64.Equals(string.Empty))
                    {
                        favorite.SetIconData(iconDataBase64);
                    }
					CommandItem commandItem = new CommandItem(ECommandNumber.SCAddToFavorites);
					commandItem.Object = favorite;
					commandItem.Object2 = Singletons.ControllerObj.PhoneHandler.ActiveDevice;
					Singletons.EngineObj.EnqueueCommand(commandItem);
				}
			}
			catch (Exception ex)
			{
				TRACE.LINE(ex.ToString());
				return AldavoError.SortRequestFailed;
			}
			return AldavoError.OK;
		}

		/// <summary>
		/// Expects target to be a List&lt;object&gt; whose elements all implement IFavorite; a cast
		/// failure on any element is caught and nothing is enqueued. The whole list goes in one
		/// SCDeleteFromFavorites command, which the engine-thread handler follows with
		/// SCGetFavorites.
		/// </summary>
		public AldavoError ClickEventDeleteFavorites(object target, object sender)
		{
			try
			{
				List<object> targetFavs = (List<object>)target;
				List<IFavorite> favList = new List<IFavorite>();				
				foreach (object fav in targetFavs)
				{
					IFavorite favorite = (IFavorite)fav;
					favList.Add(favorite);
				}
				CommandItem commandItem = new CommandItem(ECommandNumber.SCDeleteFromFavorites);
				commandItem.Object = favList;
				commandItem.Object2 = Singletons.ControllerObj.ActiveDevice;
				Singletons.EngineObj.EnqueueCommand(commandItem);
			}
			catch (Exception ex)
			{
				TRACE.LINE(ex.ToString());
				return AldavoError.SortRequestFailed;
			}
			return AldavoError.OK;
		}


		/// <summary>
		/// Looks the favourite's FolderID up in each stored root tree and opens the first match as
		/// a browse click. When no stored tree holds the folder it returns OK without changing any
		/// window.
		/// </summary>
		public AldavoError ClickEventFromFavorite(object target, object sender)
		{
			try
			{
				IFavorite favorite = (IFavorite)target;
				foreach (CatalogNode rootNode in this.m_catalognodes)
				{
					// The root passed as hint only changes the search when the folder key equals
					// the root's own key; for any other key the hint key differs and every key
					// match is accepted.
					CatalogNode foundNode = this.FindNodeFromTree(rootNode, favorite.FolderID, rootNode);
					if (foundNode != null)
					{
						return this.ClickEventFromBrowseItem(foundNode, null);
					}
				}
			}
			catch (Exception ex)
			{
				TRACE.LINE(ex.ToString());
				return AldavoError.SortRequestFailed;
			}
			return AldavoError.OK;
		}
		/// <summary>
		/// A null target hides the browse window; SetBrowseWindowTitle and the bundle view set a
		/// null back target when there is no level above. Any other target is handled as a browse
		/// click.
		/// </summary>
		public AldavoError ClickEventFromBrowseNaviButton(object target, object sender)
		{
			try
			{
				if (target == null)
				{
					this.m_browseWindow.HideWindow();
				}
				else
				{
					return this.ClickEventFromBrowseItem(target, null);
				}
			}
			catch (Exception ex)
			{
				TRACE.LINE(ex.ToString());
				return AldavoError.SortRequestFailed;
			}
			return AldavoError.OK;
		}
		/// <summary>
		/// For a CatalogNode, a folder whose children are already loaded is listed at once and
		/// selected in the catalog window, and the browse window is hidden if that selection fails.
		/// A folder without loaded children gets a browser request for the browse-window target and
		/// shows busy until the SCBrowseCatalogChildNodes reply is drawn. Any other entity type
		/// opens the details window.
		/// </summary>
		public AldavoError ClickEventFromBrowseItem(object target, object sender)
		{
			try
			{
				Singletons.ControllerObj.ClearPendingRequests();
				CatalogNode node = target as CatalogNode;
				// A Custom10 target opens the bundle view; this test comes before node is used
				// because the as-cast leaves node null for it.
				if (target is Custom10)
				{
					this.ClickEventFromBundleItem(target, null);
					return AldavoError.OK;
				}
				// A target that is neither CatalogNode nor Custom10 leaves node null, throws here
				// and is reported as SortRequestFailed.
				if (node.Value.Type == EntityTypes.FolderRef)
				{
					if (node.HasChildren)
					{
						this.m_browseWindow.ShowOnTop();
						this.m_browseWindow.SetBusy(true);
						this.PopulateBrowsingWindow(node, true);
						if (!this.m_catalogWindow.SelectItem(node, false))
						{
							this.m_browseWindow.HideWindow();
						}
					}
					else
					{
						Singletons.ControllerObj.CreateBrowserRequest(ETicketTarget.BrowseWindow, node, node.Catalog);
						this.m_browseWindow.ShowOnTop();
						this.m_browseWindow.SetBusy(true);
					}
				}
				else
				{
					this.m_detailsWindow.ShowOnTop();
					this.PopulateBrowsingWindowWithDetails(node);
				}
			}
			catch (Exception ex)
			{
				TRACE.LINE(ex.ToString());
				return AldavoError.SortRequestFailed;
			}
			return AldavoError.OK;
		}
		/// <summary>
		/// Same folder and details split as ClickEventFromBrowseItem, but with a hard cast and no
		/// bundle case; a non-null sender is passed to SelectItem as true, and a failed selection
		/// does not hide the browse window.
		/// </summary>
		public AldavoError ClickEventFromCatalogItem(object target, object sender)
		{
			try
			{
				CatalogNode node = (CatalogNode)target;
				Singletons.ControllerObj.ClearPendingRequests();
				if (node.Value.Type == EntityTypes.FolderRef)
				{
					if (node.HasChildren)
					{
						this.m_browseWindow.ShowOnTop();
						this.m_browseWindow.SetBusy(true);
						this.PopulateBrowsingWindow(node, true);
						this.m_catalogWindow.SelectItem(node, sender != null);
					}
					else
					{
						Singletons.ControllerObj.CreateBrowserRequest(ETicketTarget.BrowseWindow, node, node.Catalog);
						this.m_browseWindow.ShowOnTop();
						this.m_browseWindow.SetBusy(true);
					}
				}
				else
				{
					this.m_detailsWindow.ShowOnTop();
					this.m_catalogWindow.SelectItem(node, false);
					this.PopulateBrowsingWindowWithDetails(node);
				}
			}
			catch (Exception ex)
			{
				TRACE.LINE(ex.ToString());
				return AldavoError.SortRequestFailed;
			}
			return AldavoError.OK;
		}
		/// <summary>
		/// Enqueues SCDownloadItem for the node and registers the returned ticket with the
		/// controller so its replies are treated as known.
		/// </summary>
		public AldavoError StartDownload(CatalogNode node)
		{
			CommandItem commandItem = new CommandItem(ECommandNumber.SCDownloadItem);
			commandItem.Object = node;
			ulong commandTicket = Singletons.EngineObj.EnqueueCommand(commandItem);
			Singletons.ControllerObj.MakeTicketKnown(commandTicket);
			return AldavoError.OK;
		}
		/// <summary>
		/// Content with mime type text/html is opened as a web page instead of downloaded. Only an
		/// absolute http or https address is handed to the engine as an SCStartProcess command,
		/// after a notification; for example an ftp address, or the empty string left when there
		/// are no purchase options, is traced and the method returns OK. Other mime types go
		/// through StartDownload.
		/// </summary>
		public AldavoError ClickEventDownloadItem(object target, object sender)
		{
			try
			{
				CatalogNode node = (CatalogNode)target;
				DataEntity entity = node.GetEntity();
				if (entity.DownloadableContent.Mime.Equals("text/html"))
				{
					string downloadAddress = "";
					// Each pass overwrites the address, so with several purchase options the last
					// one enumerated supplies the page address.
					foreach (KeyValuePair<string, PurchaseOption> option in entity.PurchaseOptions)
					{
						downloadAddress = option.Value.DownloadDetails.UriAddress;
					}
					System.Uri pageUri;
					if (!System.Uri.TryCreate(downloadAddress, System.UriKind.Absolute, out pageUri) || (pageUri.Scheme != System.Uri.UriSchemeHttp && pageUri.Scheme != System.Uri.UriSchemeHttps))
					{
						TRACE.LINE("Download address is not a web address");
						return AldavoError.OK;
					}
					this.NotifyOpenInExternalApp();
					// The Process object is never started here; it only carries the
					// ProcessStartInfo that the engine receives.
					Process process = new Process();
					process.StartInfo.FileName = downloadAddress;
					process.StartInfo.CreateNoWindow = false;
					CommandItem commandItem = new CommandItem(ECommandNumber.SCStartProcess);
					commandItem.Object = process.StartInfo;
					Singletons.EngineObj.EnqueueCommand(commandItem);
				}
				else
				{
					this.StartDownload(node);
				}
			}
			catch (Exception ex)
			{
				TRACE.LINE(ex.ToString());
				return AldavoError.SortRequestFailed;
			}
			return AldavoError.OK;
		}
		/// <summary>
		/// The description is a localization key and RequestLocalizedString asks the engine side to
		/// show the localized text for it rather than the key.
		/// </summary>
		private void NotifyOpenInExternalApp()
		{
			CommandItem commandItem = new CommandItem(ECommandNumber.SCShowNotification);
			NotificationMessage notification = new NotificationMessage();
			notification.NotificationForum = NotificationForum.OperationSpecific;
			notification.Name = "Content Catalog!";
			notification.RequestLocalizedString = true;
			notification.Description = "Notification.ContentOpenedInExternalPCApplication";
			commandItem.Object = notification;
			Singletons.EngineObj.EnqueueCommand(commandItem);
		}


		/// <summary>
		/// Catalog-window group lines are wired to this handler. A Custom10 target lists the
		/// catalogs of that group; anything else must be a CatalogNode and is passed on as a
		/// catalog-item click with the same sender.
		/// </summary>
		public AldavoError ClickEventFromBundleItem(object target, object sender)
		{
            try
            {
                Custom10 bundle = target as Custom10;
                if (bundle != null)
                {
                    this.m_browseWindow.ShowOnTop();
                    this.m_browseWindow.SetBusy(true);
                    this.PopulateBrowsingWindow(bundle, true);
                    this.m_catalogWindow.SelectItem(bundle, sender != null);
                }
                else
                {
                    CatalogNode node = (CatalogNode)target;
                    this.ClickEventFromCatalogItem(node, sender);
                }
            }
            catch (Exception ex)
            {
                TRACE.LINE(ex.ToString());
                return AldavoError.SortRequestFailed;
            }
            return AldavoError.OK;
		}

		/// <summary>
		/// Shows the file as the details screenshot when status equals Success; any other status
		/// leaves the window unchanged.
		/// </summary>
		private void OnDownloadCompleted(object sender, uint status, string fileName)
		{
			if (status == (uint)AldavoError.Success)
			{
				Bitmap image = (Bitmap)Image.FromFile(fileName);
				this.m_detailsWindow.SetScreenShot(image);
			}
		}


		/// <summary>
		/// Handles three commands on the UI thread: SCGetConfiguration rebuilds the group lines,
		/// SCGetFavorites rebuilds the favourites window, and SCBrowseCatalogChildNodes merges a
		/// received catalog tree and redraws. Every other command returns at once, and any
		/// exception is only traced.
		/// </summary>
		public void HandleControllerEventUIThread(CommandItem item, IEngine engine, ISettings settings)
		{
			try
			{
				ECommandNumber commandNumber = item.CommandNumber;
				if (commandNumber == ECommandNumber.SCGetConfiguration)
				{
					// A new configuration replaces everything drawn before, so both windows, the
					// bundle map, the stored roots and the drawn list are emptied before the
					// groups are read.
					this.m_browseWindow.removeAll();
					this.m_catalogWindow.removeAll();
					this.m_Bundles.Clear();
					this.m_catalognodes.Clear();
					this.m_drawnCatalogs.Clear();
					try
					{
						ConfigurationResponse configurationResponse = item.Object as ConfigurationResponse;
						Dictionary<string, Custom10> groups = configurationResponse.ClientConfiguration.Groups;
						foreach (KeyValuePair<string, Custom10> groupPair in groups)
						{
							Custom10 group = groupPair.Value;
							string iconId = "";
							// The detail keyed "icon" names the group's icon; the id of every
							// other detail is a catalog id mapped to this group. With details
							// keyed icon, a and b, m_Bundles gets the ids from a and b, both
							// pointing at this group.
							foreach (KeyValuePair<string, Custom10> detailPair in group.Detail)
							{
								Custom10 detail = detailPair.Value;
								Content content = detail.ContentDict["id"];
								string id = content.Value;
								if (detailPair.Key == "icon")
								{
									iconId = id;
								}
								else
								{
									this.m_Bundles.Add(id, group);
								}
							}
							string iconDataBase;
							string iconDataUri;
							// A group without icon data or icon URI gets an empty string here
							// instead of failing the whole configuration.
							try
							{
								iconDataBase = group.Detail["icon"].ContentDict["data"].Data;
							}
							catch (Exception)
							{
								iconDataBase = "";
							}
							try
							{
								iconDataUri = group.Detail["icon"].ContentDict["uri"].Value;
							}
							catch (Exception)
							{
								iconDataUri = "";
							}
							// Top-level groups are tracked for new content under the fixed parent
							// key CatalogNode.RootKey. SetBrowseWindowTitle skips a node with that key.
							KeyValuePair<string, string> newContentKey = new KeyValuePair<string, string>(CatalogNode.RootKey, group.ContentDict["id"].Value);
							CatalogItem catalogItem = this.m_catalogWindow.addLine(group.ContentDict["name"].Value, group);
							// The setter is passed so the icon manager can set the icon on the
							// line itself; the bitmap returned now is also set at once.
							Bitmap icon = Singletons.ControllerObj.IconManager.ResolveEmbeddedIcon(iconDataBase, iconId, iconDataUri, new IconManager.IconSetter(catalogItem.SetIcon));
							catalogItem.SetIcon(icon);
							catalogItem.EventClickCatalogItem += new MainForm.ClickEvent(this.ClickEventFromBundleItem);
							// The mark is read before the key is queued, so it reflects the cache
							// as it was before this drawing.
							bool isNew = this.m_newContentCache.IsNew(newContentKey.Key, newContentKey.Value);
							catalogItem.SetNewIndicator(isNew);
							this.IntroduceItemDelayed(newContentKey.Key, newContentKey.Value);
						}
					}
					catch (Exception ex)
					{
						TRACE.LINE("Bundle handling exception: " + ex.ToString());
						this.m_Bundles.Clear();
					}
					return;
				}
				if (commandNumber == ECommandNumber.SCGetFavorites)
				{
					// For each favourite, every stored root tree holding its folder supplies an
					// icon, which is stored on the favourite and sent to the device. The
					// favourite's Icon, or a skin bitmap when it has none, is shown, and its title
					// is recorded for the duplicate check.
					Favorites favorites = (Favorites)item.Object;
					Singletons.MainFormObj.FavouritesWindow.Clear();
					this.m_favorites.Clear();
					foreach (KeyValuePair<string, IFavorite> pair in favorites.GetFavorites())
					{
						IFavorite favorite = pair.Value;
						foreach (CatalogNode rootNode in this.m_catalognodes)
						{
							CatalogNode foundNode = this.FindNodeFromTree(rootNode, favorite.FolderID, rootNode);
							if (foundNode != null)
							{
								string iconDataBase64 = this.ResolveIconFromEntity(foundNode);
								if (!iconDataBase64.Equals(string.Empty))
								{
									favorite.SetIconData(iconDataBase64);
									// The ticket of this command is not passed to MakeTicketKnown;
									// the engine-thread SCSetFavoriteIcon case asks for favourites
									// again only for a known ticket.
									CommandItem commandItem = new CommandItem(ECommandNumber.SCSetFavoriteIcon);
									commandItem.Object = favorite;
									commandItem.Object2 = Singletons.ControllerObj.ActiveDevice;
									Singletons.EngineObj.EnqueueCommand(commandItem);
								}
							}
						}
						Bitmap bitmap = favorite.Icon;
						if (bitmap == null)
						{
							bitmap = SkinLoader.GetBitmap("CatalogsNotSupportedFileFormatIcon");
						}
						this.m_favorites.Add(favorite.UserTitle);
						Singletons.MainFormObj.FavouritesWindow.AddFavourite(favorite.UserTitle, bitmap, favorite);
					}
					return;
				}
				if (commandNumber != ECommandNumber.SCBrowseCatalogChildNodes)
				{
					return;
				}
				// Replies are accepted only for tickets known under one of the three browse
				// targets; any other reply is ignored.
				if (!Singletons.ControllerObj.IsTicketKnown(ETicketTarget.BrowseWindow, item.TicketID) && !Singletons.ControllerObj.IsTicketKnown(ETicketTarget.CatalogWindow, item.TicketID) && !Singletons.ControllerObj.IsTicketKnown(ETicketTarget.CatalogWindowHidden, item.TicketID))
				{
					return;
				}
				Catalog20 catalog = item.Object as Catalog20;
				// An error keyed "416" makes the request node's catalog ignore its session and
				// sends the same request again to the same target; nothing is drawn for this
				// reply.
				if (catalog != null && catalog.Error != null && catalog.Error.ContainsKey("416"))
				{
					CatalogNode requestNode = (CatalogNode)item.Object2;
					requestNode.Catalog.IgnoreSession = true;
					ETicketTarget ticketTarget = Singletons.ControllerObj.TicketTarget(item.TicketID);
					Singletons.ControllerObj.CreateBrowserRequest(ticketTarget, requestNode, catalog);
					return;
				}
				// Only the first error in the catalog is shown, since the loop breaks after one
				// dialog.
				if (item.ErrorCode != AldavoError.OK)
				{
					TRACE.LINE("cmditem failed (SCBrowseCatalogChildNodes)");
					if (catalog != null && catalog.Error != null)
					{
						foreach (KeyValuePair<string, Error> error in catalog.Error)
						{
							BaseDialog.ShowMessageDialog(Singletons.MainFormObj, "Content Catalog!", error.Value.Message.BodyText.Value);
							break;
						}
					}
					return;
				}
				// The ticket info is either the CatalogNode the request was made for or a bool.
				// When it is a bool, ticketNode is null and the bool tells whether the reply tree
				// has an extra top level, in which case the nodes to merge start at the first
				// child of that level.
				CatalogNode ticketNode = Singletons.ControllerObj.GetTicketInfo(item.TicketID) as CatalogNode;
				CatalogNode firstNode = null;
				bool nested = false;
				if (Singletons.ControllerObj.GetTicketInfo(item.TicketID) is bool)
				{
					nested = (bool)Singletons.ControllerObj.GetTicketInfo(item.TicketID);
				}
				if (nested)
				{
					CatalogNode topNode = (CatalogNode)catalog.GetRootNode().FirstChild;
					firstNode = (CatalogNode)topNode.FirstChild;
				}
				else
				{
					CatalogNode rootNode = catalog.GetRootNode();
					firstNode = (CatalogNode)rootNode.FirstChild;
				}
				// Merging comes before drawing so the stored trees already hold the received
				// children when the windows are filled.
				this.MergeExisting(firstNode);
				if (ticketNode != null)
				{
					// Looked up after the merge, so treeRoot is the stored root holding the
					// requested node, not the reply's own tree.
					CatalogNode treeRoot = this.GetRootNode(ticketNode);
					ETicketTarget target = Singletons.ControllerObj.TicketTarget(item.TicketID);
					// Requests for the catalog-window target are made by PopulateBrowsingWindow
					// for children shown in the browse list, so the catalog tree is redrawn
					// without new requests and the browse window lists the parent of the requested
					// node.
					if (target == ETicketTarget.CatalogWindow)
					{
						this.PopulateCatalogWindow(treeRoot, treeRoot.Catalog, false);
						this.m_catalogWindow.ReSelect();
						this.m_browseWindow.ShowOnTop();
						this.m_browseWindow.removeAll();
						this.m_browseWindow.SetBusy(true);
						this.PopulateBrowsingWindow(ticketNode.ParentNode as CatalogNode, false);
					}
					else if (target == ETicketTarget.BrowseWindow)
					{
						// The requested node is found again in the stored tree, using itself as
						// hint, then drawn into the catalog window with requests for unloaded
						// nodes, selected, and listed in the browse window.
						CatalogNode foundNode = this.FindNodeFromTree(treeRoot, ticketNode.Key, ticketNode);
						this.m_catalogWindow.SuspendLayout();
						this.PopulateCatalogWindow(foundNode, foundNode.Catalog, true);
						this.m_catalogWindow.SelectItem(foundNode, true);
						this.m_catalogWindow.ResumeLayout(true);
						this.m_browseWindow.ShowOnTop();
						this.m_browseWindow.removeAll();
						this.m_browseWindow.SetBusy(true);
						this.PopulateBrowsingWindow(foundNode, true);
					}
					else if (target == ETicketTarget.CatalogWindowHidden)
					{
						// Only the catalog window is redrawn for the hidden target; the browse
						// window stays busy while catalog requests remain.
						this.PopulateCatalogWindow(treeRoot, treeRoot.Catalog, false);
						this.m_catalogWindow.ReSelect();
						this.m_browseWindow.SetBusy(Singletons.ControllerObj.PendingCatalogRequests());
					}
				}
				else
				{
					// Without a node in the ticket info, the received top nodes are drawn and any
					// still without an entity are requested.
					this.m_catalogWindow.SuspendLayout();
					this.PopulateCatalogWindow(firstNode, firstNode.Catalog, true);
					this.m_catalogWindow.ResumeLayout(true);
				}
				// Clears the busy indicator once an accepted reply has been drawn.
				Singletons.MainFormObj.ShowBusyHomeAndCatalogs("", false);
			}
			catch (Exception ex)
			{
				TRACE.LINE(ex.ToString());
			}
		}
		/// <summary>
		/// Queues one introduction; a key pair seen twice is queued twice and introduced twice at
		/// commit.
		/// </summary>
		private void IntroduceItemDelayed(string keyParent, string keyItem)
		{
			KeyValuePair<string, string> item = new KeyValuePair<string, string>(keyParent, keyItem);
			// The UI thread adds while the engine thread may commit.
			lock (this.m_newContentIntroductionsBatch)
			{
				this.m_newContentIntroductionsBatch.Add(item);
			}
		}
		/// <summary>
		/// Called on the engine thread just before SetDevice switches the cache or Save writes it,
		/// so the queued keys reach the cache first.
		/// </summary>
		private void CommitDelayedIntroductions()
		{
			lock (this.m_newContentIntroductionsBatch)
			{
				foreach (KeyValuePair<string, string> introduction in this.m_newContentIntroductionsBatch)
				{
					this.m_newContentCache.Introduce(introduction.Key, introduction.Value);
				}
				this.m_newContentIntroductionsBatch.Clear();
			}
		}
		/// <summary>
		/// Returns an indented text listing of a node, its following siblings and their
		/// descendants, one line per node with the entity name or, when no entity is loaded, the
		/// catalog id followed by "(ID)".
		/// </summary>
		private string PrintTree(CatalogNode node, int depth)
		{
			string result = "";
			string indent = "";
			for (int i = 0; i < depth; i++)
			{
				indent += " ";
			}
			do
			{
				DataEntity entity = node.GetEntity();
				if (entity != null)
				{
					result = result + indent + entity.Name + "\n";
				}
				else
				{
					result = result + indent + node.Catalog.Id + " (ID) \n";
				}
				if (node.HasChildren)
				{
					result += this.PrintTree(node.FirstChild as CatalogNode, ++depth);
				}
				node = node.NextSibling as CatalogNode;
			}
			while (node != null);
			return result;
		}
		/// <summary>
		/// Runs on the engine thread. A started download is followed by a commit command; a device
		/// change commits the queued new-content keys and then switches the cache to that device;
		/// adding or deleting favourites enqueues a fresh SCGetFavorites whose ticket is
		/// registered, and a set-icon reply does the same only for a known ticket; closing commits
		/// and saves the cache.
		/// </summary>
		public void HandleControllerEventEngineThread(CommandItem item, IEngine engine, ISettings settings)
		{
			try
			{
				switch (item.CommandNumber)
				{
				case ECommandNumber.SCStartDownload:
					Singletons.EngineObj.EnqueueCommand(new CommandItem(ECommandNumber.SCCommitDownload));
					break;
				case ECommandNumber.SCStartDevicesPopulate:
					// A device populate whose object is not an IDevice leaves both the batch and
					// the cache as they are.
					if (!(item.Object is IDevice))
					{
						break;
					}
					this.CommitDelayedIntroductions();
					this.m_newContentCache.SetDevice(item.Object as IDevice);
					break;
				case ECommandNumber.SCDeleteFromFavorites:
				{
					CommandItem commandItem = new CommandItem(ECommandNumber.SCGetFavorites);
					commandItem.Object = Singletons.ControllerObj.PhoneHandler.ActiveDevice;
					Singletons.ControllerObj.MakeTicketKnown(Singletons.EngineObj.EnqueueCommand(commandItem));
					break;
				}
				case ECommandNumber.SCAddToFavorites:
				{
					CommandItem commandItem = new CommandItem(ECommandNumber.SCGetFavorites);
					commandItem.Object = Singletons.ControllerObj.PhoneHandler.ActiveDevice;
					Singletons.ControllerObj.MakeTicketKnown(Singletons.EngineObj.EnqueueCommand(commandItem));
					break;
				}
				case ECommandNumber.SCSetFavoriteIcon:
				{
					if (Singletons.ControllerObj.IsTicketKnown(item.TicketID, false))
					{
						CommandItem commandItem = new CommandItem(ECommandNumber.SCGetFavorites);
						commandItem.Object = Singletons.ControllerObj.PhoneHandler.ActiveDevice;
						Singletons.ControllerObj.MakeTicketKnown(Singletons.EngineObj.EnqueueCommand(commandItem));
					}
					break;
				}
				case ECommandNumber.SCApplicationClosing:
					this.CommitDelayedIntroductions();
					this.m_newContentCache.Save();
					break;
				}
			}
			catch (Exception ex)
			{
				TRACE.LINE(ex.ToString());
			}
		}
		public void SetPurchaseHandler(PurchaseHandler handler)
		{
			this.m_PurchaseHandler = handler;
		}
		/// <summary>
		/// Walks the given node and its following siblings. Each one whose key is found in any
		/// stored root tree is merged into every such match, and one found in none is added as a
		/// new root. Returns true when at least one merge happened. A null firstNode throws on the
		/// first key read.
		/// </summary>
		private bool MergeExisting(CatalogNode firstNode)
		{
			bool result = false;
			CatalogNode node = firstNode;
			do
			{
				bool merged = false;
				foreach (CatalogNode root in this.m_catalognodes)
				{
					// No hint is given, so the first node with a matching key in each tree is used
					// whatever its path.
					CatalogNode existing = this.FindNodeFromTree(root, node.Key, null);
					if (existing != null)
					{
						existing.Merge(node);
						merged = true;
						result = true;
					}
				}
				if (!merged)
				{
					this.m_catalognodes.Add(node);
				}
				node = node.NextSibling as CatalogNode;
			}
			while (node != null);
			return result;
		}
		/// <summary>
		/// Fills the details window for an item node: name, type text, version, description and the
		/// prices of non-free options. Purchase option "0" decides the action: free makes it a
		/// download, otherwise a purchase through the purchase handler. The node needs a
		/// CatalogNode parent, whose name becomes the back entry, and its entity needs an option
		/// keyed "0". The icon and the screenshot keyed "0" are resolved last.
		/// </summary>
		private void PopulateBrowsingWindowWithDetails(CatalogNode node)
		{
			DataEntity entity = node.GetEntity();
			DataEntity parentEntity = ((CatalogNode)node.ParentNode).GetEntity();
			this.m_detailsWindow.ShowOnTop();
			string details = "";
			try
			{
				// An empty Type falls back to content purpose "0"; if that lookup throws, the type
				// text is left empty.
				if (entity.Type.Equals(string.Empty))
				{
					details = entity.DownloadableContent.ContentPurposes["0"].Value;
				}
				else
				{
					details = entity.Type;
				}
			}
			catch (System.Exception)
			{
				details = "";
			}
			this.m_detailsWindow.WindowTitle = entity.Name;
			this.m_detailsWindow.AddDetails(entity.Name, details, entity.SubscribableContent.Version, entity.Description);
			this.m_detailsWindow.clearPrices();
			foreach (KeyValuePair<string, PurchaseOption> option in entity.PurchaseOptions)
			{
				if (!option.Value.Free) {
					this.m_detailsWindow.AddPrice(option.Value.PriceText, option.Key);
				}
			}
			if (entity.PurchaseOptions["0"].Free)
			{
				this.m_detailsWindow.SetDownloadable(true);
				// Assigning with = replaces the handler set for the previous item, so the details
				// button fires only the action of the item now shown.
				this.m_detailsWindow.EventClickPurchase = new MainForm.ClickEvent(this.ClickEventDownloadItem);
			}
			else
			{
				this.m_detailsWindow.SetDownloadable(false);
				this.m_detailsWindow.EventClickPurchase = new MainForm.ClickEvent(this.m_PurchaseHandler.ClickEventPurchase);
			}
			if (entity.Preview.Count > 0)
			{
				this.m_detailsWindow.SetPreviewable(true);
			}
			else
			{
				this.m_detailsWindow.SetPreviewable(false);
			}
			this.m_detailsWindow.AddHandleToBack(parentEntity.Name, node.ParentNode);
			this.m_detailsWindow.SetHandle(node);
			this.m_detailsWindow.EventClickTitleNavi = new MainForm.ClickEvent(this.ClickEventFromBrowseNaviButton);

			this.m_detailsWindow.EventClickPreview = new MainForm.ClickEvent(this.m_PurchaseHandler.ClickEventPreview);

			string name = entity.Name;
			Bitmap bitmap = Singletons.ControllerObj.IconManager.ResolveIcon(entity, node.Catalog, ref name, new IconManager.IconSetter(this.m_detailsWindow.SetIcon));
			this.m_detailsWindow.SetIcon(bitmap);
			if (entity.ScreenShot.ContainsKey("0"))
			{
				// A non-empty returned path is treated as an already finished download and shown
				// at once; the callback is also passed to DownloadItem.
				string screenShotFile = Singletons.ControllerObj.DownloadItem(entity.ScreenShot["0"].UriAddress, entity.Id, new ProgressCompletedHandler(this.OnDownloadScreenshotCompleted), null);
				if (!screenShotFile.Equals(string.Empty))
				{
					this.OnDownloadScreenshotCompleted(null, (uint)AldavoError.Success, screenShotFile);
				}
			}
		}
		/// <summary>
		/// Shows the file as the details screenshot when status equals Success; any other status
		/// leaves the window unchanged.
		/// </summary>
		private void OnDownloadScreenshotCompleted(object sender, uint status, string fileName)
		{
			if (status == (uint)AldavoError.Success)
			{
				Bitmap image = (Bitmap)Image.FromFile(fileName);
				this.m_detailsWindow.SetScreenShot(image);
			}

		}
		/// <summary>
		/// Builds the breadcrumb by walking from the node up to the top, inserting at the front so
		/// the list runs from top to node. Nodes keyed RootKey are left out, and a node whose key
		/// is in m_Bundles gets its group inserted before it. For a group G over a catalog node C
		/// keyed by one of G's ids over a folder F, the list is G, C, F and the back target is C.
		/// </summary>
		private void SetBrowseWindowTitle(CatalogNode parent)
		{
			CatalogNode node = parent;
			ArrayList path = new ArrayList();
			do
			{
				if (node.Key != CatalogNode.RootKey)
				{
					path.Insert(0, node);
				}
				if (this.m_Bundles.ContainsKey(node.Key))
				{
					path.Insert(0, this.m_Bundles[node.Key]);
				}
				node = node.ParentNode as CatalogNode;
			}
			while (node != null);
			this.m_browseWindow.ResetTitle();
			// The second-to-last entry is the level above the node; with fewer than two entries
			// the back target is null, which ClickEventFromBrowseNaviButton treats as hiding the
			// browse window.
			if (path.Count > 1)
			{
				this.m_browseWindow.SetBackTarget(path[path.Count - 2]);
			}
			else
			{
				this.m_browseWindow.SetBackTarget(null);
			}
			for (int i = 0; i < path.Count; i++)
			{
				CatalogNode pathNode = path[i] as CatalogNode;
				Custom10 bundle = path[i] as Custom10;
				if (pathNode != null)
				{
					this.m_browseWindow.AddToTitle(pathNode.GetEntity().Name, pathNode);
				}
				else if (bundle != null)
				{
					this.m_browseWindow.AddToTitle(bundle.ContentDict["name"].Value, bundle);
				}
			}
		}
		/// <summary>
		/// Adds one browse line for a node whose entity is loaded. An ItemRef is marked
		/// downloadable when option "0" is free and buyable otherwise, with a PC or terminal icon
		/// from detail "0"; any other type gets favourite and open buttons. Prices are shown only
		/// for non-free options.
		/// </summary>
		private void CreateBrowsingWindowNodeLine(CatalogNode node)
		{
			string name = node.GetEntity().Name;
			BrowseItem browseItem = this.m_browseWindow.addLine(node.GetEntity().Name, node);
			DataEntity entity = node.GetEntity();
			if (node.Value.Type.Equals(EntityTypes.ItemRef))
			{
				if (entity.PurchaseOptions["0"].Free)
				{
					browseItem.SetDownloadable(true);
				}
				else
				{
					browseItem.SetBuyable(true);
				}
				if (entity.Details.ContainsKey("0"))
                {
                    if (entity.Details["0"].Value == "PC")
                        browseItem.SetPCContentIcon();
                    else if (entity.Details["0"].Value == "terminal")
                        browseItem.SetMobileContentIcon();
                }
			}
			else
			{
				browseItem.SetFavorites();
				browseItem.SetOpenable(true);
			}
			if (entity.Preview.Count > 0)
			{
				browseItem.SetPreviewable(true);
			}
			// The new-content parent key is the parent's key, or the group id when the node's own
			// key is a catalog id of a group, so catalogs in a group are tracked under that group.
			CatalogNode parentNode = node.ParentNode as CatalogNode;
			if (parentNode != null)
			{
				string keyParent = parentNode.Key;
				if (this.m_Bundles.ContainsKey(node.Key))
				{
					Custom10 bundle = this.m_Bundles[node.Key];
					keyParent = bundle.ContentDict["id"].Value;
				}
				bool isNew = this.m_newContentCache.IsNew(keyParent, node.Key);
				browseItem.SetNewIndicator(isNew);
				this.IntroduceItemDelayed(keyParent, node.Key);
			}
			foreach (KeyValuePair<string, PurchaseOption> option in entity.PurchaseOptions)
			{
				if (!option.Value.Free) {
					browseItem.AddPrice(option.Value.PriceText, option.Key);
				}
			}
			// Line clicks and the open button both go to ClickEventFromBrowseItem; preview and
			// purchase go to the purchase handler, which must have been set through
			// SetPurchaseHandler before any line is drawn.
			browseItem.EventClickBrowseItem += new MainForm.ClickEvent(this.ClickEventFromBrowseItem);
			browseItem.EventClickOpen += new MainForm.ClickEvent(this.ClickEventFromBrowseItem);
			browseItem.EventClickPreview += new MainForm.ClickEvent(this.m_PurchaseHandler.ClickEventPreview);
			browseItem.EventClickPurchase += new MainForm.ClickEvent(this.m_PurchaseHandler.ClickEventPurchase);
			browseItem.EventClickDownload += new MainForm.ClickEvent(this.ClickEventDownloadItem);
			browseItem.EventClickAddFavorite += new MainForm.ClickEvent(this.ClickEventAddFavorite);

			Bitmap bitmap = Singletons.ControllerObj.IconManager.ResolveIcon(node.GetEntity(), node.Catalog, ref name, new IconManager.IconSetter(browseItem.SetIcon));
			browseItem.SetIcon(bitmap);
		}
		/// <summary>
		/// Lists every stored root whose catalog id maps to this exact group, compared by
		/// reference, with the group alone as title and no back target. Catalogs of the group that
		/// are not yet in m_catalognodes are not listed.
		/// </summary>
		public void PopulateBrowsingWindow(Custom10 bundle, bool createRequests)
		{
			this.m_browseWindow.ResetTitle();
			this.m_browseWindow.AddToTitle(bundle.ContentDict["name"].Value, bundle);
			this.m_browseWindow.SetBackTarget(null);
			this.m_browseWindow.SuspendLayout();
			foreach (CatalogNode node in this.m_catalognodes)
			{
				if (this.m_Bundles.ContainsKey(node.Catalog.Id) && this.m_Bundles[node.Catalog.Id] == bundle)
				{
					this.CreateBrowsingWindowNodeLine(node);
				}
			}
			this.m_browseWindow.ResumeLayout(true);
			this.m_browseWindow.SetBusy(Singletons.ControllerObj.PendingCatalogRequests());
		}

		/// <summary>
		/// Lists the loaded children of a node. Children without an entity are requested for the
		/// catalog-window target when createRequests is true, and that reply later lists this node
		/// again. The title and busy state are set even when the node has no children.
		/// </summary>
		public void PopulateBrowsingWindow(CatalogNode parent, bool createRequests)
		{
			if (parent.HasChildren)
			{
				this.m_browseWindow.SuspendLayout();
				for (CatalogNode child = parent.FirstChild as CatalogNode; child != null; child = child.NextSibling as CatalogNode)
				{
					if (child.GetEntity() == null)
					{
						if (createRequests)
						{
							Singletons.ControllerObj.CreateBrowserRequest(ETicketTarget.CatalogWindow, child, child.Catalog);
						}
					}
					else
					{
						this.CreateBrowsingWindowNodeLine(child);
					}
				}
				this.m_browseWindow.ResumeLayout(true);
			}
			this.SetBrowseWindowTitle(parent);
			this.m_browseWindow.SetBusy(Singletons.ControllerObj.PendingCatalogRequests());
		}

		/// <summary>
		/// Draws a node, its following siblings and all loaded descendants into the catalog window,
		/// recursing into children. Nodes without an entity are requested for the hidden target
		/// when createRequests is true, and their subtrees are skipped. For a loaded node: a folder
		/// in a group's catalog becomes a sub-item of the group, a stored root outside any group
		/// gets a full line with handlers, icon and new mark, and any other folder becomes a
		/// sub-item under its root.
		/// </summary>
		private void PopulateCatalogWindow(CatalogNode node, Catalog20 catalog, bool createRequests)
		{
			do
			{
				if (node.GetEntity() == null)
				{
					if (createRequests)
					{
						Singletons.ControllerObj.CreateBrowserRequest(ETicketTarget.CatalogWindowHidden, node, node.Catalog);
					}
				}
				else
				{
					CatalogNode rootNode = this.GetRootNode(node);
					bool isRootNode = this.m_catalognodes.Contains(node);
					bool isDrawn = this.m_drawnCatalogs.Contains(node);
					bool isBundle = this.m_Bundles.ContainsKey(rootNode.Catalog.Id);
					if (isBundle && !isDrawn)
					{
						Custom10 bundle = this.m_Bundles[rootNode.Catalog.Id];
						// The catalog's top folder goes directly under the group; deeper folders
						// go under their parent node.
						if (rootNode == node && node.Value.Type == EntityTypes.FolderRef)
						{
							this.m_catalogWindow.addSubItem(node.GetEntity().Name, bundle, bundle, node);
						}
						else if (node.Value.Type == EntityTypes.FolderRef)
						{
							this.m_catalogWindow.addSubItem(node.GetEntity().Name, bundle, node.ParentNode, node);
						}
					}
					else if (isRootNode && !isDrawn)
					{
						string name = node.GetEntity().Name;
						CatalogItem catalogItem = this.m_catalogWindow.addLine(node.GetEntity().Name, node);
						catalogItem.EventClickCatalogItem += new MainForm.ClickEvent(this.ClickEventFromCatalogItem);
						catalogItem.EventClickDownloadDirect += new MainForm.ClickEvent(this.ClickEventDownloadItem);
						this.m_drawnCatalogs.Add(node);
						DataEntity entity = node.GetEntity();
						if (node.Value.Type.Equals(EntityTypes.ItemRef))
						{
							if (entity.PurchaseOptions["0"].Free)
							{
								catalogItem.EnableDownloadButton();
							}
							if (entity.Details.ContainsKey("0"))
							{
							    if (entity.Details["0"].Value == "PC")
							        catalogItem.SetPCContentIcon();
							    else if (entity.Details["0"].Value == "terminal")
							        catalogItem.SetMobileContentIcon();
							}
						}

						Bitmap bitmap = Singletons.ControllerObj.IconManager.ResolveIcon(node.GetEntity(), catalog, ref name, new IconManager.IconSetter(catalogItem.SetIcon));
						catalogItem.SetIcon(bitmap);

						// A stored root is expected to have a CatalogNode parent; its key and the
						// node's key form the new-content pair.
						CatalogNode parentNode = (CatalogNode)node.ParentNode;
						bool isNew = this.m_newContentCache.IsNew(parentNode.Key, node.Key);
						catalogItem.SetNewIndicator(isNew);
						this.IntroduceItemDelayed(parentNode.Key, node.Key);
					}
					else if (node.Value.Type == EntityTypes.FolderRef && !isDrawn)
					{
						this.m_catalogWindow.addSubItem(node.GetEntity().Name, rootNode, node.ParentNode, node);
						this.m_drawnCatalogs.Add(node);
					}
					if (node.HasChildren)
					{
						this.PopulateCatalogWindow((CatalogNode)node.FirstChild, catalog, createRequests);
					}
				}
				node = (CatalogNode)node.NextSibling;
			}
			while (node != null);
		}
		/// <summary>
		/// Returns the first stored root whose tree holds a node with this key that passes the path
		/// check with the node as its own hint; null for a null node or when no root matches.
		/// </summary>
		private CatalogNode GetRootNode(CatalogNode node)
		{
			if (node == null)
			{
				return null;
			}
			foreach (CatalogNode root in this.m_catalognodes)
			{
				if (this.FindNodeFromTree(root, node.Key, node) != null)
				{
					return root;
				}
			}
			return null;
		}
		/// <summary>
		/// Depth-first search of tree and its descendants for a node with the given key. When a
		/// hint with that same key is given, a key match is accepted only if the path check leaves
		/// pathMatches true; with no hint, or a hint with another key, any key match is accepted.
		/// </summary>
		private CatalogNode FindNodeFromTree(CatalogNode tree, string key, CatalogNode findHint)
		{
			bool pathMatches = true;
			// The check runs for every node visited and compares the parent keys of the hint and
			// of that node level by level up both ancestor chains, each comparison overwriting
			// pathMatches, until either chain runs out.
			if (findHint != null && findHint.Key == key)
			{
				pathMatches = false;
				CatalogNode hintNode = findHint;
				CatalogNode treeNode = tree;
				CatalogNode nextTreeNode;
				do
				{
					CatalogNode hintParent = hintNode.ParentNode as CatalogNode;
					CatalogNode treeParent = treeNode.ParentNode as CatalogNode;
					if (hintParent != null && treeParent != null && hintParent.Key == treeParent.Key)
					{
						pathMatches = true;
					}
					else if (hintParent == null && treeParent == null)
					{
						pathMatches = true;
					}
					else
					{
						pathMatches = false;
					}
					if ((hintNode = (hintNode.ParentNode as CatalogNode)) == null)
					{
						break;
					}
					nextTreeNode = treeNode.ParentNode as CatalogNode;
					treeNode = nextTreeNode;
				}
				while (nextTreeNode != null);
			}
			if (tree.Key == key)
			{
				if (pathMatches)
				{
					return tree;
				}
			}
			if (tree.HasChildren)
			{
				for (CatalogNode child = tree.FirstChild as CatalogNode; child != null; child = (child.NextSibling as CatalogNode))
				{
					if (this.FindNodeFromTree(child, key, findHint) != null)
					{
						return this.FindNodeFromTree(child, key, findHint);
					}
				}
			}
			return null;
		}
        /// <summary>
        /// Returns the node's icon as base64 text, or an empty string when the entity or its icon
        /// is missing or no data is found. An icon with a URI is read from the device's icon
        /// download folder; an inline icon returns its inline text; otherwise the catalog data
        /// block it names supplies the data.
        /// </summary>
        private string ResolveIconFromEntity(CatalogNode node)
        {
            DataEntity entity = node.GetEntity();
            string iconDataBase64 = string.Empty;
            if (entity != null && entity.Icon != null)
            {
                if (!entity.Icon.Uri.Equals(string.Empty))
                {
                    string directory = Folders.GetIconDownloadsFolder(Singletons.SettingsObj, Singletons.ControllerObj.PhoneHandler.ActiveDevice) + "\\";
                    // The first file name tried is the URL-encoded URI and icon id joined by "_",
                    // plus the URI's extension; for URI "x/a.png" and id "7" it is
                    // UrlEncode("x/a.png_7") followed by ".png". The plain file name "a.png" is
                    // tried next.
                    string downloadDestination = HttpUtility.UrlEncode(entity.Icon.Uri + "_" + entity.Icon.Id);
                    string extension = Path.GetExtension(entity.Icon.Uri);
                    if (File.Exists(directory + downloadDestination + extension))
                    {
                        byte[] iconStream = File.ReadAllBytes(directory + downloadDestination + extension);
                        iconDataBase64 = System.Convert.ToBase64String(iconStream);
                    }
                    else
                    {
                        downloadDestination = Path.GetFileName(entity.Icon.Uri);
                        if (File.Exists(directory + downloadDestination))
                        {
                            byte[] iconStream = File.ReadAllBytes(directory + downloadDestination);
                            iconDataBase64 = System.Convert.ToBase64String(iconStream);
                        }
                    }
                }
                else if (entity.Icon.IsInline)
                {
                    iconDataBase64 = entity.Icon.InlineIcon;
                }
                else if (!entity.Icon.DataBlock.Equals(string.Empty))
                {
                    // A data block name missing from the catalog throws here, which ends the
                    // caller's try block.
                    iconDataBase64 = node.Catalog.DataBlocks[entity.Icon.DataBlock].Data;
                }
                if (!iconDataBase64.Equals(string.Empty))
                {
                    return iconDataBase64;
                }
            }
            return string.Empty;
        }
	}
}
