// Stand-in for the phone and its PC connectivity library. A phone is a folder under Connectivity.Folder
// holding phone.xml (serial, model, name, connected yes/no, connection medium, its drives with their
// capacity) and one folder per drive, named by the drive letter. A phone is plugged in while its
// description says connected="yes". Beside them: applications.xml (the installed applications),
// settings.xml (what is set as wallpaper, ringtone, theme) and outbox.xml (the SMS sent), each made
// when first needed. Phone paths are written "C:\Images\beach.png", leading backslashes allowed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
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
        private const string ApplicationsFile = "applications.xml";
        private const string SettingsFile = "settings.xml";
        private const string OutboxFile = "outbox.xml";
        /// <summary>
        /// The uid a newly installed application gets when none above it is taken.
        /// </summary>
        private const uint FirstFreeUid = 0x2000A001;
        /// <summary>
        /// What each of the phone's own files says at its top.
        /// </summary>
        private static readonly Dictionary<string, string> s_stateFiles = new Dictionary<string, string>
        {
            { ApplicationsFile, "Applications installed on a phone of the phone stand-in (stubs/Phone): name and uid (hexadecimal)." },
            { SettingsFile, "What a phone of the phone stand-in (stubs/Phone) has set as wallpaper, ringtone and theme." },
            { OutboxFile, "The SMS a phone of the phone stand-in (stubs/Phone) has sent, oldest first." }
        };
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
            List<PhoneDrive> drives = new List<PhoneDrive>();
            foreach (XElement drive in Check().Elements("drive"))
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

        #region Files
        /// <summary>
        /// The names of the files in a folder of the phone (not its sub-folders); none when it does not exist.
        /// </summary>
        public List<string> ListFiles(string folder)
        {
            string local = Local(folder);
            return Directory.Exists(local) ? Directory.GetFiles(local).Select(Path.GetFileName).ToList() : new List<string>();
        }

        /// <summary>
        /// Opens a file of the phone for reading.
        /// </summary>
        public Stream OpenFile(string path)
        {
            return File.OpenRead(Local(path));
        }

        /// <summary>
        /// Creates (or overwrites) a file on the phone, and its folder.
        /// </summary>
        public Stream CreateFile(string path)
        {
            string local = Local(path);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            return File.Create(local);
        }

        /// <summary>
        /// Deletes a file of the phone; false when there is no such file.
        /// </summary>
        public bool DeleteFile(string path)
        {
            string local = Local(path);
            bool found = File.Exists(local);
            if (found)
            {
                File.Delete(local);
            }
            return found;
        }
        #endregion

        #region Applications, settings, messages
        /// <summary>
        /// The installed applications: name and uid (hexadecimal, "0x2000A001").
        /// </summary>
        public List<KeyValuePair<string, string>> GetApplications()
        {
            Check();
            return Load(ApplicationsFile).Root.Elements("application")
                .Select(a => new KeyValuePair<string, string>((string)a.Attribute("name"), (string)a.Attribute("uid"))).ToList();
        }

        /// <summary>
        /// Installs the package at the path, named after the file: it replaces an application of the same
        /// name (keeping its uid) or the same uid; a new one without a uid gets the next free uid.
        /// </summary>
        /// <returns>The uid of the installed application.</returns>
        public string Install(string path, string uid)
        {
            string local = Local(path);
            if (!File.Exists(local))
            {
                throw new FileNotFoundException("No package " + path, path);
            }
            string name = Path.GetFileNameWithoutExtension(local);
            XDocument applications = Load(ApplicationsFile);
            List<XElement> entries = applications.Root.Elements("application").ToList();
            XElement same = entries.Find(a => (string)a.Attribute("name") == name);
            uid = uid ?? (same != null ? (string)same.Attribute("uid") : null);
            entries.Where(a => a == same || (string)a.Attribute("uid") == uid).Remove();
            if (uid == null)
            {
                uint next = FirstFreeUid;
                foreach (XElement entry in applications.Root.Elements("application"))
                {
                    next = Math.Max(next, uint.Parse(((string)entry.Attribute("uid")).Substring(2), NumberStyles.HexNumber) + 1);
                }
                uid = "0x" + next.ToString("X8");
            }
            applications.Root.Add(new XElement("application", new XAttribute("name", name), new XAttribute("uid", uid)));
            Save(applications, ApplicationsFile);
            return uid;
        }

        /// <summary>
        /// Removes the application with the uid; false when none is installed.
        /// </summary>
        public bool Uninstall(string uid)
        {
            Check();
            XDocument applications = Load(ApplicationsFile);
            List<XElement> found = applications.Root.Elements("application").Where(a => (string)a.Attribute("uid") == uid).ToList();
            found.Remove();
            Save(applications, ApplicationsFile);
            return found.Count > 0;
        }

        /// <summary>
        /// Sets the file (a phone path) or installed application as "wallpaper", "ringtone" or "theme".
        /// </summary>
        public void SetAs(string kind, string path)
        {
            Check();
            XDocument settings = Load(SettingsFile);
            settings.Root.SetAttributeValue(kind, path.TrimStart('\\'));
            Save(settings, SettingsFile);
        }

        /// <summary>
        /// Sends an SMS: it goes to the end of the outbox.
        /// </summary>
        public void SendSms(string number, string text)
        {
            Check();
            XDocument outbox = Load(OutboxFile);
            outbox.Root.Add(new XElement("sms", new XAttribute("number", number), text));
            Save(outbox, OutboxFile);
        }
        #endregion

        #region Phone folder
        /// <summary>
        /// The description of the phone in this folder, null while it is not plugged in.
        /// </summary>
        internal static XElement Describe(string folder)
        {
            string file = Path.Combine(folder, DescriptionFile);
            XElement description = File.Exists(file) ? XElement.Load(file) : null;
            return description != null && (string)description.Attribute("connected") == "yes" ? description : null;
        }

        /// <summary>
        /// The description of the phone; fails once it has been unplugged.
        /// </summary>
        private XElement Check()
        {
            XElement description = Describe(m_folder);
            if (description == null)
            {
                throw new PhoneLinkException("Phone " + SerialNumber + " is not connected");
            }
            return description;
        }

        /// <summary>
        /// The PC path of a phone path: "C:\Images\a.png" is C/Images/a.png in the phone's folder.
        /// </summary>
        private string Local(string path)
        {
            Check();
            string phonePath = path.TrimStart('\\');
            int colon = phonePath.IndexOf(':');
            string local = Path.Combine(m_folder, phonePath.Substring(0, colon));
            foreach (string part in phonePath.Substring(colon + 1).Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                local = Path.Combine(local, part);
            }
            return local;
        }

        /// <summary>
        /// One of the phone's own files, or a new one saying what it stands for.
        /// </summary>
        private XDocument Load(string name)
        {
            string file = Path.Combine(m_folder, name);
            return File.Exists(file)
                ? XDocument.Load(file)
                : new XDocument(new XComment(" " + s_stateFiles[name] + " "), new XElement(Path.GetFileNameWithoutExtension(name)));
        }

        private void Save(XDocument state, string name)
        {
            state.Save(Path.Combine(m_folder, name));
        }
        #endregion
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
