namespace Aldavo.Common.DataTypes
{
    /// <summary>
    /// A phone the program knows: plugged in or remembered from an earlier run.
    /// </summary>
    public interface IDevice
    {
        string SerialNumber { get; }
        string FriendlyName { get; }
        string DeviceModel { get; }
        bool IsConnected { get; }
        bool IsFileSystemOpen { get; }
        bool IsCatalogsCompatible { get; }
        EDeviceValidity DeviceValidity { get; set; }
        /// <summary>Connection media, as EMediaTypes values.</summary>
        int[] MediaTypes { get; }
        /// <summary>The memory card, null when the phone has none.</summary>
        MemoryStatus ExternalMemoryStatus { get; }
    }

    /// <summary>
    /// How a phone is connected.
    /// </summary>
    public enum EMediaTypes
    {
        ENone,
        EStorage,
        EBtobex,
        EPcsuite,
        EDatacable,
        EOther
    }

    /// <summary>
    /// What the program can do with a phone.
    /// </summary>
    public enum EDeviceValidity
    {
        Valid = 0,
        OnlyPcClientIsSupported,
        ClientNotCompatible
    }

    /// <summary>
    /// Memory of one drive of a phone, amounts in bytes as decimal text.
    /// </summary>
    public class MemoryStatus
    {
        public string DriveLetter { get; set; }
        /// <summary>"device", "memcard" or "harddrive".</summary>
        public string MediaType { get; set; }
        public string TotalAmount { get; set; }
        public string AvailableAmount { get; set; }
    }
}
