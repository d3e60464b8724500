namespace Aldavo.Common.DataTypes
{
    /// <summary>
    /// A message for the user, shown by the notifications panel or as a dialog.
    /// </summary>
    public class NotificationMessage
    {
        public string Name { get; set; }
        /// <summary>The text, or a language key when RequestLocalizedString is set.</summary>
        public string Description { get; set; }
        public NotificationMessageType MessageType { get; set; }
        /// <summary>How the message is shown; the default is a row in the notifications panel.</summary>
        public NotificationForum NotificationForum { get; set; }
        /// <summary>The command run when the user acts on the message.</summary>
        public global::Common.CommandItem CommandItem { get; set; }
        public bool RequestLocalizedString { get; set; }
        /// <summary>The values put into the localized text's {n} places, or null.</summary>
        public object[] ArgumentsForLocalizedMessage { get; set; }
    }

    /// <summary>
    /// What a notification is about.
    /// </summary>
    public enum NotificationMessageType
    {
        Other = 0,
        DLG_MESSAGE,
        Modern,
        /// <summary>A new item waiting for the user (a purchase not yet moved to the phone).</summary>
        Monitoring
    }

    /// <summary>
    /// How a notification is shown. Value 0 is a row in the panel, never a dialog.
    /// </summary>
    public enum NotificationForum
    {
        SplashScreen = 0,
        OperationSpecific,
        YESNO,
        /// <summary>A question in a message box (the launch offer): shown as YESNO, whose OK runs the command.</summary>
        WINFORMS_MESSAGE_BOX = YESNO,
        /// <summary>The question to install a downloaded update now: shown as YESNO.</summary>
        Immediate = YESNO,
        /// <summary>The same question for a forced update.</summary>
        Critical = YESNO,
        OK,
        OK_CANCEL
    }
}
