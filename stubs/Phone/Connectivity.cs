// Stand-in for the phone and its PC connectivity library. A phone is a folder under Connectivity.Folder
// holding phone.xml (serial, model, name, connected yes/no, connection medium, its drives with their
// capacity) and one folder per drive, named by the drive letter. A phone is plugged in while its
// description says connected="yes".
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace PhoneConnectivity
{
    /// <summary>
    /// Stands for the PC connectivity library: finds the phones plugged into the PC.
    /// </summary>
    public static class Connectivity
    {
        /// <summary>
        /// The environment variable naming the folder of the phones.
        /// </summary>
        public const string FolderVariable = "PHONE_STANDIN_FOLDER";

        /// <summary>
        /// The folder of the phones: the variable's value, else the folder Phones beside this library.
        /// </summary>
        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(FolderVariable);
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Path.GetDirectoryName(typeof(Connectivity).Assembly.Location), "Phones")
                    : folder;
            }
        }

        /// <summary>
        /// The phones plugged in now; none when the folder of the phones does not exist.
        /// </summary>
        public static List<Phone> ConnectedPhones()
        {
            List<Phone> phones = new List<Phone>();
            if (Directory.Exists(Folder))
            {
                foreach (string folder in Directory.GetDirectories(Folder))
                {
                    XElement description = Phone.Describe(folder);
                    if (description != null)
                    {
                        phones.Add(new Phone(folder, description));
                    }
                }
            }
            return phones;
        }
    }

    /// <summary>
    /// Stands for one phone as the connectivity library shows it. Every call reads the phone again and
    /// fails with PhoneLinkException once the phone has been unplugged.
    /// </summary>
    public class Phone
    {
        private const string DescriptionFile = "phone.xml";
        private readonly string m_folder;

        internal Phone(string folder, XElement description)
        {
            m_folder = folder;
            SerialNumber = (string)description.Attribute("serial");
            Model = (string)description.Attribute("model");
            Name = (string)description.Attribute("name");
            Medium = (string)description.Attribute("medium");
        }

        /// <summary>
        /// The serial number (IMEI) of the phone.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// The model name.
        /// </summary>
        public string Model { get; private set; }

        /// <summary>
        /// The name the phone gives itself.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// How the phone is connected: "storage", "bluetooth", "pcsuite" or "cable".
        /// </summary>
        public string Medium { get; private set; }

        /// <summary>
        /// The phone's drives with their capacity and free space now.
        /// </summary>
        /// <exception cref="PhoneLinkException">The phone has been unplugged.</exception>
        public List<PhoneDrive> GetDrives()
        {
            XElement description = Describe(m_folder);
            if (description == null)
            {
                throw new PhoneLinkException("Phone " + SerialNumber + " is not connected");
            }
            List<PhoneDrive> drives = new List<PhoneDrive>();
            foreach (XElement drive in description.Elements("drive"))
            {
                string letter = (string)drive.Attribute("letter");
                long used = 0;
                foreach (FileInfo file in new DirectoryInfo(Path.Combine(m_folder, letter)).GetFiles("*", SearchOption.AllDirectories))
                {
                    used += file.Length;
                }
                long capacity = (long)drive.Attribute("capacity");
                drives.Add(new PhoneDrive(letter, (string)drive.Attribute("kind"), capacity, capacity - used));
            }
            return drives;
        }

        /// <summary>
        /// The description of the phone in this folder, null while it is not plugged in.
        /// </summary>
        internal static XElement Describe(string folder)
        {
            string file = Path.Combine(folder, DescriptionFile);
            XElement description = File.Exists(file) ? XElement.Load(file) : null;
            return description != null && (string)description.Attribute("connected") == "yes" ? description : null;
        }
    }

    /// <summary>
    /// Stands for one drive of a phone: phone memory, memory card or hard disk.
    /// </summary>
    public class PhoneDrive
    {
        internal PhoneDrive(string letter, string kind, long capacity, long free)
        {
            Letter = letter;
            Kind = kind;
            Capacity = capacity;
            Free = free;
        }

        /// <summary>
        /// The drive letter, e.g. "C".
        /// </summary>
        public string Letter { get; private set; }

        /// <summary>
        /// "device" (phone memory), "memcard" or "harddrive".
        /// </summary>
        public string Kind { get; private set; }

        /// <summary>
        /// The size of the drive in bytes.
        /// </summary>
        public long Capacity { get; private set; }

        /// <summary>
        /// The free bytes: the capacity less the files on the drive.
        /// </summary>
        public long Free { get; private set; }
    }

    /// <summary>
    /// Stands for the library's error when the phone no longer answers.
    /// </summary>
    public class PhoneLinkException : IOException
    {
        public PhoneLinkException(string message) : base(message)
        {
        }
    }
}
