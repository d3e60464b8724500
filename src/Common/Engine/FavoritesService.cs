using System.Collections.Generic;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.Queueing;
using Common;
using Engine.EngineServices.Favorites;

namespace Engine
{
    /// <summary>
    /// The favourites commands, on the favourites of the phone each command names (kept per phone in
    /// Favorites.xml). After a phone is activated it reports SCGetFavorites with that phone's favourites,
    /// since the UI never asks for the first list.
    /// </summary>
    public class FavoritesService
    {
        #region Members
        private readonly MainEngine m_engine;
        #endregion

        /// <summary>
        /// Registers the favourites commands and listens for the phone activation.
        /// </summary>
        public FavoritesService(MainEngine engine)
        {
            m_engine = engine;
            engine.Handle(ECommandNumber.SCGetFavorites, OnGet);
            engine.Handle(ECommandNumber.SCAddToFavorites, OnStore);
            engine.Handle(ECommandNumber.SCSetFavoriteIcon, OnStore);
            engine.Handle(ECommandNumber.SCDeleteFromFavorites, OnDelete);
            engine.EngineDispatcher.EngineEvent.AddListener(OnEngineEvent);
        }

        #region Commands
        /// <summary>
        /// Object: the Favorites of the phone in Object.
        /// </summary>
        private void OnGet(CommandItem item)
        {
            item.Object = new Favorites((IDevice)item.Object);
        }

        /// <summary>
        /// Stores the Favorite in Object for the phone in Object2; one with the same title is replaced
        /// (SCSetFavoriteIcon sends a listed favourite back with its icon).
        /// </summary>
        private void OnStore(CommandItem item)
        {
            Favorites favorites = new Favorites((IDevice)item.Object2);
            favorites.Add((Favorite)item.Object);
            favorites.Save();
        }

        /// <summary>
        /// Removes the List&lt;IFavorite&gt; in Object from the favourites of the phone in Object2.
        /// </summary>
        private void OnDelete(CommandItem item)
        {
            Favorites favorites = new Favorites((IDevice)item.Object2);
            foreach (IFavorite favorite in (List<IFavorite>)item.Object)
            {
                favorites.Remove(favorite);
            }
            favorites.Save();
        }
        #endregion

        /// <summary>
        /// Reports the favourites of a phone just activated.
        /// </summary>
        private void OnEngineEvent(CommandItem item, IEngine engine, ISettings settings)
        {
            if (item.CommandNumber == ECommandNumber.SetActiveDevice && item.ErrorCode == AldavoError.OK && item.Object is IDevice)
            {
                CommandItem favorites = new CommandItem(ECommandNumber.SCGetFavorites);
                favorites.Object = new Favorites((IDevice)item.Object);
                m_engine.Report(favorites);
            }
        }
    }
}
