using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
