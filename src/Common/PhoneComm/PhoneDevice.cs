using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml.Linq;
using Aldavo.Common.DataTypes;
using PhoneConnectivity;

namespace Aldavo.PhoneComm.Device
{
    /// <summary>
    /// A phone the program knows: remembered from an earlier run, and connected while the connectivity
    /// library shows it plugged in. Two instances are equal when their serial numbers are.
    /// </summary>
    public class PhoneDevice : IDevice
    {
        #region Members
        /// <summary>
        /// Path-map key of each kind of drive.
        /// </summary>
        private static readonly Dictionary<string, string> s_rootKeys = new Dictionary<string, string>
        {
            { "device", "PhoneMemoryRoot" },
            { "memcard", "MemoryCardRoot" },
            { "harddrive", "HardDriveRoot" }
        };

        /// <summary>
        /// The standard folders of every drive, a parent before its children.
        /// </summary>
        private static readonly string[,] s_folders =
        {
            { "Images", "Images\\" },
            { "Videos", "Videos\\" },
            { "Sounds", "Sounds\\" },
            { "DigitalSounds", "Sounds\\Digital\\" },
            { "SimpleSounds", "Sounds\\Simple\\" },
            { "Games", "Games\\" },
            { "Others", "Others\\" }
        };

        /// <summary>
        /// Uid of the phone client, the application that cannot be removed.
        /// </summary>
        private const string ClientUid = "0x20007803";

        /// <summary>
        /// The packages the phone installs once they are copied to it.
        /// </summary>
        private static readonly string[] s_packages = { ".jar", ".sis", ".sisx" };

        private readonly string m_serialNumber;
        private readonly string m_model;
        private readonly string m_medium;
        private string m_friendlyName;
        private EDeviceValidity m_validity;
        private Phone m_phone;
        private bool m_fileSystemOpen;
        /// <summary>
        /// The drives as last read from the phone, empty until then.
        /// </summary>
        private List<MemoryStatus> m_memory = new List<MemoryStatus>();
        #endregion

        /// <summary>
        /// A phone remembered in the known-phones file.
        /// </summary>
        internal PhoneDevice(XElement known)
        {
            m_serialNumber = (string)known.Attribute("serial");
            m_model = (string)known.Attribute("model");
            m_friendlyName = (string)known.Attribute("name");
            m_medium = (string)known.Attribute("medium");
        }

        /// <summary>
        /// A phone seen for the first time.
        /// </summary>
        internal PhoneDevice(Phone phone)
        {
            m_serialNumber = phone.SerialNumber;
            m_model = phone.Model;
            m_friendlyName = phone.Name;
            m_medium = phone.Medium;
        }

        #region IDevice
        public string SerialNumber
        {
            get { return m_serialNumber; }
        }

        /// <summary>
        /// The name the user knows the phone by; the phone service renames it.
        /// </summary>
        public string FriendlyName
        {
            get { return m_friendlyName; }
            internal set { m_friendlyName = value; }
        }

        public string DeviceModel
        {
            get { return m_model; }
        }

        public bool IsConnected
        {
            get { return m_phone != null; }
        }

        /// <summary>
        /// True while the phone is the active one and plugged in.
        /// </summary>
        public bool IsFileSystemOpen
        {
            get { return m_fileSystemOpen && IsConnected; }
            internal set { m_fileSystemOpen = value; }
        }

        public bool IsCatalogsCompatible
        {
            get { return m_validity == EDeviceValidity.Valid; }
        }

        public EDeviceValidity DeviceValidity
        {
            get { return m_validity; }
            set { m_validity = value; }
        }

        public int[] MediaTypes
        {
            get
            {
                switch (m_medium)
                {
                    case "storage": return new int[] { (int)EMediaTypes.EStorage };
                    case "bluetooth": return new int[] { (int)EMediaTypes.EBtobex };
                    case "pcsuite": return new int[] { (int)EMediaTypes.EPcsuite };
                    case "cable": return new int[] { (int)EMediaTypes.EDatacable };
                    default: return new int[] { (int)EMediaTypes.EOther };
                }
            }
        }

        public MemoryStatus ExternalMemoryStatus
        {
            get { return m_memory.Find(delegate(MemoryStatus drive) { return drive.MediaType == "memcard"; }); }
        }
        #endregion

        #region Equality
        public override bool Equals(object obj)
        {
            IDevice other = obj as IDevice;
            return other != null && other.SerialNumber == m_serialNumber;
        }

        public override int GetHashCode()
        {
            return m_serialNumber.GetHashCode();
        }
        #endregion

        #region Phone layer
        /// <summary>
        /// The phone plugged in now, and reads its drives.
        /// </summary>
        /// <exception cref="PhoneLinkException">The phone was unplugged meanwhile.</exception>
        internal void Attach(Phone phone)
        {
            m_phone = phone;
            ReadMemory();
        }

        /// <summary>
        /// The phone was unplugged.
        /// </summary>
        internal void Detach()
        {
            m_phone = null;
        }

        /// <summary>
        /// Reads the memory of each drive of the phone; empty while it is not plugged in.
        /// </summary>
        /// <exception cref="PhoneLinkException">The phone no longer answers.</exception>
        internal List<MemoryStatus> ReadMemory()
        {
            List<MemoryStatus> memory = new List<MemoryStatus>();
            if (m_phone == null)
            {
                return memory;
            }
            foreach (PhoneDrive drive in m_phone.GetDrives())
            {
                MemoryStatus status = new MemoryStatus();
                status.DriveLetter = drive.Letter + ":";
                status.MediaType = drive.Kind;
                status.TotalAmount = drive.Capacity.ToString();
                status.AvailableAmount = drive.Free.ToString();
                memory.Add(status);
            }
            m_memory = memory;
            return memory;
        }

        /// <summary>
        /// The paths of the phone: the root of each drive last read ("PhoneMemoryRoot" "C:\",
        /// "MemoryCardRoot", "HardDriveRoot"), then the standard folders relative to a root ("Images" "Images\").
        /// </summary>
        internal Dictionary<string, string> GetPathMap()
        {
            Dictionary<string, string> paths = new Dictionary<string, string>();
            foreach (MemoryStatus drive in m_memory)
            {
                paths[s_rootKeys[drive.MediaType]] = drive.DriveLetter + "\\";
            }
            for (int i = 0; i < s_folders.GetLength(0); i++)
            {
                paths[s_folders[i, 0]] = s_folders[i, 1];
            }
            return paths;
        }

        /// <summary>
        /// The phone as the known-phones file keeps it.
        /// </summary>
        internal XElement ToXml()
        {
            return new XElement("phone",
                new XAttribute("serial", m_serialNumber),
                new XAttribute("model", m_model),
                new XAttribute("name", m_friendlyName),
                new XAttribute("medium", m_medium));
        }
        #endregion

        #region Content
        /// <summary>
        /// The link to the phone plugged in.
        /// </summary>
        /// <exception cref="PhoneLinkException">The phone is not plugged in.</exception>
        private Phone Link
        {
            get
            {
                if (m_phone == null)
                {
                    throw new PhoneLinkException("Phone " + m_serialNumber + " is not connected");
                }
                return m_phone;
            }
        }

        /// <summary>
        /// The files of a folder, each with the folder as asked ("\\C:\Images\") as its Location.
        /// </summary>
        internal List<IDeviceFileInfo> ListFolder(string location)
        {
            List<IDeviceFileInfo> files = new List<IDeviceFileInfo>();
            foreach (string name in Link.ListFiles(location))
            {
                files.Add(new DeviceFileInfo { Name = name, Location = location, MIMEType = MimeMapping.GetMimeMapping(name) });
            }
            return files;
        }

        /// <summary>
        /// True when the phone client, which the catalogues need on the phone, is installed.
        /// </summary>
        internal bool HasClient
        {
            get { return Link.GetApplications().Exists(a => a.Value == ClientUid); }
        }

        internal List<ApplicationInfo> GetApplications()
        {
            return Link.GetApplications().ConvertAll(a => new ApplicationInfo { Name = a.Key, Uid = a.Value });
        }

        /// <summary>
        /// Opens a file of the phone ("\\C:\Images\a.png" or "C:\Images\a.png") for reading.
        /// </summary>
        internal Stream OpenFile(string path)
        {
            return Link.OpenFile(path);
        }

        /// <summary>
        /// Creates a file on the phone.
        /// </summary>
        internal Stream CreateFile(string path)
        {
            return Link.CreateFile(path);
        }

        /// <summary>
        /// Deletes a file of the phone; false when there is none.
        /// </summary>
        internal bool DeleteFile(string path)
        {
            return Link.DeleteFile(path);
        }

        /// <summary>
        /// Installs a file just copied to the phone: the client update as the phone client, a .jar, .sis or
        /// .sisx as an application; other files stay plain files.
        /// </summary>
        internal void Install(string path, bool client)
        {
            if (client || Array.IndexOf(s_packages, Path.GetExtension(path).ToLowerInvariant()) >= 0)
            {
                Link.Install(path, client ? ClientUid : null);
            }
        }

        internal void Uninstall(string uid)
        {
            Link.Uninstall(uid);
        }

        /// <summary>
        /// Sets the file (phone path) or application as "wallpaper", "ringtone" or "theme".
        /// </summary>
        internal void SetAs(string kind, string path)
        {
            Link.SetAs(kind, path);
        }

        internal void SendSms(string number, string text)
        {
            Link.SendSms(number, text);
        }
        #endregion
    }
}
