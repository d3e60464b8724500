using Aldavo.Common.DataTypes;

namespace Aldavo.PhoneComm.Device
{
    /// <summary>
    /// A file on the phone as the phone layer lists it; its type name is the drag format of phone files.
    /// </summary>
    public class DeviceFileInfo : IDeviceFileInfo
    {
        public string Name { get; set; }
        public string Location { get; set; }
        public string MIMEType { get; set; }
    }
}
