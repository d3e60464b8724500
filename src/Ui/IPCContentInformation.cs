namespace Aldavo.Ui
{
    /// <summary>
    /// Supplies local folders where downloaded content and guides are stored.
    /// </summary>
    public interface IPCContentInformation
    {
        string DownloadedFolder();
        string GuidesAndManualsFolder();
    }
}
