namespace Aldavo.StdUI
{
    using System;

    using global::Common;

    /// <summary>
    /// Enum with know ticket targets
    /// </summary>
    public enum ETicketTarget
    {
        /// <summary>
        /// Browse window listens these commands.
        /// </summary>
        BrowseWindow,

        /// <summary>
        /// Catalogue window listens these commands.
        /// </summary>
        CatalogWindow,

        /// <summary>
        /// Catalogue window (hidden) listens these commands.
        /// </summary>
        CatalogWindowHidden,
        
        /// <summary>
        /// The phone handler or the communcator intended to listen any
        /// commands passed around comms.
        /// </summary>
        PhoneHandler,
        
        /// <summary>
        /// This are the undefined target.
        /// </summary>
        Undefined
    }


    /// <summary>
    /// Handler for controller/comms event passing mechanism
    /// </summary>
    public interface IControllerHandler
    {
        /// <summary>
        /// Gets called back from the controller
        /// </summary>
        /// <param name="item"></param>
        /// <param name="engine"></param>
        /// <param name="settings"></param>
        void HandleControllerEventUIThread(CommandItem item, IEngine engine, ISettings settings);
        /// <summary>
        /// Counterpart of the UI-thread handler, called on the engine thread; implementations must
        /// not touch controls directly here.
        /// </summary>
        void HandleControllerEventEngineThread(CommandItem item, IEngine engine, ISettings settings);

        /// <summary>
        /// Makes this window to a controller listener
        /// </summary>
        void AddMeToControllerListener();
    }
}
