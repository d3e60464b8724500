using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aldavo.StdUI;
using Common;
using Engine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The whole program, joined as Program.Main joins it, on the sample phones and the content server stand-in,
    /// with the first-run disclaimer already accepted. One program serves every test of the "Program" collection.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        public readonly string Home = TestFolders.NewHome();
        public readonly ContentServer.Server Server;
        public readonly Controller Controller = new Controller();
        public readonly MainEngine Engine;

        public ProgramFixture()
        {
            TestFolders.CopyPhones(Home);
            Server = new ContentServer.Server(TestFolders.FreePort(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            Server.Start();
            File.WriteAllText(Path.Combine(Folders.GetApplicationDataFolder(), Settings.FileName), "<Settings><ServerAddress>"
                + Server.Address + "</ServerAddress><FirstTimeDisclaimer>False</FirstTimeDisclaimer></Settings>");
            Engine = Program.Start(new Settings(Folders.GetExecutingFolder()), Controller);
        }

        public MainForm MainForm
        {
            get { return Singletons.MainFormObj; }
        }

        /// <summary>
        /// Runs the function on the UI thread and returns its result.
        /// </summary>
        public T OnUI<T>(Func<T> function)
        {
            return (T)MainForm.Invoke(function);
        }

        /// <summary>
        /// Waits until the condition, checked on the UI thread, holds; fails after 30 s.
        /// </summary>
        public void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!OnUI(condition))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The controls of type T under the root, depth first.
        /// </summary>
        public static List<T> FindAll<T>(Control root) where T : Control
        {
            List<T> found = new List<T>();
            foreach (Control child in root.Controls)
            {
                if (child is T)
                {
                    found.Add((T)child);
                }
                found.AddRange(FindAll<T>(child));
            }
            return found;
        }

        /// <summary>
        /// Waits for a modal dialog of type T, lets the test look at it or fill it, and closes it with the result.
        /// </summary>
        public void Answer<T>(DialogResult result, Action<T> fill = null) where T : Form
        {
            T dialog = null;
            WaitFor(() => (dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null);
            OnUI(() =>
            {
                if (fill != null)
                {
                    fill(dialog);
                }
                dialog.DialogResult = result;
                return true;
            });
            WaitFor(() => !dialog.Visible);
        }

        /// <summary>
        /// Runs the action with the desktop's opener replaced by a script that writes down what it is asked to
        /// open, and returns that once it is written.
        /// </summary>
        public string Opened(Action action)
        {
            string bin = Path.Combine(Home, "bin");
            string opener = Path.Combine(bin, "xdg-open");
            string opened = Path.Combine(bin, "opened");
            Directory.CreateDirectory(bin);
            File.Delete(opened);
            File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" > '" + opened + ".part' && mv '" + opened + ".part' '" + opened + "'\n");
            Process.Start(new ProcessStartInfo("chmod", "+x " + opener) { UseShellExecute = false }).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
            try
            {
                action();
                WaitFor(() => File.Exists(opened));
                return File.ReadAllText(opened).Trim();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        /// <summary>
        /// Clicks the label's first link as the user does (its LinkClicked event).
        /// </summary>
        public static bool ClickLink(LinkLabel label)
        {
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) });
            return true;
        }

        public static string Texts(Control control)
        {
            return string.Join("|", FindAll<Label>(control).Select(l => l.Text));
        }

        public void Dispose()
        {
            MainForm.ForceKill = true;
            MainForm.BeginInvoke(new MethodInvoker(MainForm.Close));
            Controller.Join();
            Engine.Stop();
            Server.Stop();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
