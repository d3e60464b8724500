using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Gives each test its own application data folder, phones and port.
    /// </summary>
    public static class TestFolders
    {
        public static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            return home;
        }

        /// <summary>
        /// Copies the sample phones under the home and points the phone stand-in at the copy.
        /// </summary>
        public static string CopyPhones(string home)
        {
            string phones = Path.Combine(home, "Phones");
            string samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Phones");
            foreach (string file in Directory.GetFiles(samples, "*", SearchOption.AllDirectories))
            {
                string copy = phones + file.Substring(samples.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Environment.SetEnvironmentVariable(PhoneConnectivity.Connectivity.FolderVariable, phones);
            return phones;
        }

        /// <summary>
        /// Writes a file of a sample phone at once: the phone stand-in may be reading it at that moment.
        /// </summary>
        public static void Rewrite(string file, string text)
        {
            File.WriteAllText(file + ".new", text);
            File.Replace(file + ".new", file, null);
        }

        /// <summary>
        /// Plugs a sample phone in or out: its description says whether it is connected.
        /// </summary>
        public static void Plug(string phones, string model, bool connected)
        {
            string file = Path.Combine(phones, model, "phone.xml");
            XElement description = XElement.Load(file);
            description.SetAttributeValue("connected", connected ? "yes" : "no");
            Rewrite(file, description.ToString());
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
