using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Aldavo.Common;
using Aldavo.Common.DataTypes.Preminet20;
using Aldavo.Common.Queueing;
using Aldavo.StdUI;
using Aldavo.StdUI.UI.GenericControls;
using Common;
using Engine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Buying an item in the running program: PurchaseHandler's steps, the engine and the billing stand-in.
    /// </summary>
    [Collection("Program")]
    public class PurchaseTests
    {
        /// <summary>
        /// Tests in the "Program" collection share one running program and do not run in parallel.
        /// Each test must leave the form where the next one can start.
        /// </summary>
        private readonly ProgramFixture m_program;
        private CommandItem m_purchase;
        private CommandItem m_history;

        public PurchaseTests(ProgramFixture program)
        {
            m_program = program;
            // Keeps the latest TriggerPurchase and AddToDownloadHistory items, so a test can read
            // their error codes and payloads after the UI has finished.
            m_program.Engine.EngineDispatcher.EngineEvent.AddListener(delegate(CommandItem item, IEngine engine, ISettings settings)
            {
                if (item.CommandNumber == ECommandNumber.EngineThread_TriggerPurchase)
                {
                    m_purchase = item;
                }
                if (item.CommandNumber == ECommandNumber.EngineThread_AddToDownloadHistory)
                {
                    m_history = item;
                }
            });
            // Both catalogues must be listed before any test clicks.
            m_program.WaitFor(() => ProgramFixture.FindAll<CatalogItem>(Form.CatalogWindow).Count(line => line.itemButton.Text == "Essentials" || line.itemButton.Text == "On the web") == 2);
        }

        #region Helpers
        private MainForm Form
        {
            get { return m_program.MainForm; }
        }

        private BrowseItem Line(string key)
        {
            // A line is matched by the catalog node key in its Tag, or null while it is not shown.
            return ProgramFixture.FindAll<BrowseItem>(Form.BrowseWindow).FirstOrDefault(line => ((CatalogNode)line.Tag).Key == key);
        }

        /// <summary>
        /// Clicks the visible control with the text under the root as the user does (its Click event).
        /// </summary>
        private void Click(Func<Control> root, string text)
        {
            // OnClick is protected, so it is invoked through reflection. This runs the Click
            // handlers of any control type, not only buttons. Requiring Visible and Enabled keeps
            // to what a user could click.
            m_program.WaitFor(() => ProgramFixture.FindAll<Control>(root()).Any(c => c.Text == text && c.Visible && c.Enabled));
            m_program.OnUI(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(ProgramFixture.FindAll<Control>(root()).First(c => c.Text == text && c.Visible && c.Enabled), new object[] { EventArgs.Empty }));
        }

        /// <summary>
        /// Opens Essentials > Games > Action.
        /// </summary>
        private void OpenAction()
        {
            // OnUI is given a function that returns a value, hence the 0.
            m_program.OnUI(() => { ProgramFixture.FindAll<CatalogItem>(Form.CatalogWindow).First(line => line.itemButton.Text == "Essentials").itemButton.PerformClick(); return 0; });
            m_program.WaitFor(() => Line("games") != null);
            Click(() => Line("games"), "Open");
            m_program.WaitFor(() => Line("games.action") != null);
            Click(() => Line("games.action"), "Open");
            m_program.WaitFor(() => Line("games.action.racer") != null);
        }

        /// <summary>
        /// Chooses Racer's price, presses Buy and waits for the catalogue's disclaimer or the purchase pane.
        /// </summary>
        private void Buy(string price)
        {
            // Checking the price radio on Racer's line chooses the purchase option that Buy uses.
            m_program.OnUI(() => ProgramFixture.FindAll<RadioButton>(Line("games.action.racer")).First(radio => radio.Text == price).Checked = true);
            Click(() => Line("games.action.racer"), "Buy");
            m_program.WaitFor(() => Form.disclaimerWindow.Visible || Form.PurchaseForm.Visible);
        }

        /// <summary>
        /// Opens Racer's folder and buys it at the price, accepting the catalogue's disclaimer if it is shown.
        /// </summary>
        private void BuyRacer(string price)
        {
            OpenAction();
            Buy(price);
            // The catalogue's disclaimer is shown only until accepted. Tests share one program, so
            // whether it appears depends on earlier tests.
            if (m_program.OnUI(() => Form.disclaimerWindow.Visible))
            {
                Click(() => Form.disclaimerWindow, "Accept");
            }
        }

        /// <summary>
        /// Waits for the payment methods and checks the one with the text.
        /// </summary>
        private void Choose(string method)
        {
            m_program.WaitFor(() => ProgramFixture.FindAll<AldavoRadioButton>(Form.PurchaseForm).Any(radio => radio.Text == method));
            m_program.OnUI(() => ProgramFixture.FindAll<AldavoRadioButton>(Form.PurchaseForm).First(radio => radio.Text == method).Checked = true);
        }

        private void Type(string field, string text)
        {
            m_program.OnUI(() => ProgramFixture.FindAll<TextBox>(Form.PurchaseForm).First(box => box.Name == field).Text = text);
        }

        private string Pink()
        {
            // A pink background marks a field that failed validation. The names are sorted and
            // space-joined, e.g. "month number year".
            return m_program.OnUI(() => string.Join(" ", ProgramFixture.FindAll<TextBox>(Form.PurchaseForm).Where(box => box.BackColor == Color.Pink).Select(box => box.Name).OrderBy(name => name)));
        }

        private string Step()
        {
            // Gives, e.g., "Purchase, Step 1 of 3".
            return m_program.OnUI(() => Form.PurchaseForm.WindowTitle + ", " + ProgramFixture.FindAll<Label>(Form.PurchaseForm).First(label => label.Text.StartsWith("Step ")).Text);
        }

        /// <summary>
        /// Waits for the modal message dialog, returns its texts and closes it.
        /// </summary>
        private string Message()
        {
            BaseDialog dialog = null;
            // The captured dialog is assigned inside the wait and used after it.
            m_program.WaitFor(() => (dialog = Application.OpenForms.OfType<BaseDialog>().FirstOrDefault(f => f.Visible)) != null);
            // Empty labels are dropped, and the rest are joined with "|".
            string texts = m_program.OnUI(() => string.Join("|", ProgramFixture.FindAll<Label>(dialog).Select(label => label.Text).Where(text => text.Length > 0)));
            // Setting DialogResult on a modal form closes it.
            m_program.OnUI(() => dialog.DialogResult = DialogResult.OK);
            m_program.WaitFor(() => !dialog.Visible);
            return texts;
        }

        /// <summary>
        /// Unplugs the Work phone, or plugs it back in, and waits until the pane warns that the phone is not connected
        /// and dims its action button, or clears both.
        /// </summary>
        private void Plug(bool connected, string action)
        {
            TestFolders.Plug(Path.Combine(m_program.Home, "Phones"), "AX-500", connected);
            if (!connected)
            {
                // Unplugging also brings up a message dialog, which is answered with OK.
                m_program.Answer<BaseDialog>(DialogResult.OK);
            }
            // The warning must be shown exactly while unplugged, and the action button enabled
            // exactly while plugged in.
            m_program.WaitFor(() => ProgramFixture.FindAll<Label>(Form.PurchaseForm).Any(l => l.Visible && l.Text == "The phone is not connected.") != connected
                && ProgramFixture.FindAll<AldavoButton>(Form.PurchaseForm).Any(b => b.Visible && b.Text == action && b.Enabled == connected));
        }

        /// <summary>
        /// Leaves the purchase pane by its Cancel (Close after a completed purchase) for the item's folder.
        /// </summary>
        private void Leave(string text)
        {
            Click(() => Form.PurchaseForm, text);
            // Waiting for Racer's line too means the next step starts from its folder.
            m_program.WaitFor(() => !Form.PurchaseForm.Visible && Line("games.action.racer") != null);
        }
        #endregion

        [Fact]
        public void CardPurchaseGoesThroughTheDisclaimerAndTheStepsAndEndsUnpaid()
        {
            OpenAction();
            // The catalogue's disclaimer comes before its first purchase.
            m_program.OnUI(() =>
            {
                CatalogNode node = (CatalogNode)Line("games.action.racer").Tag;
                // The disclaimer flag lives on the catalogue of the root's first child. Resetting
                // it makes the disclaimer appear whatever earlier tests accepted.
                while (!node.IsRoot)
                {
                    node = (CatalogNode)node.ParentNode;
                }
                return ((CatalogNode)node.FirstChild).Catalog.DisclaimerShown = false;
            });
            Buy("EUR 3.00");
            Assert.True(m_program.OnUI(() => Form.disclaimerWindow.Visible));
            LinkLabel terms = m_program.OnUI(() => ProgramFixture.FindAll<LinkLabel>(Form.disclaimerWindow).Single());
            string address = m_program.Server.Address + "/files/web/terms.html";
            Assert.Equal("Games bought in this catalogue are licensed for one phone only. The full terms: " + address, m_program.OnUI(() => terms.Text));
            // Opened captures the address the link opens.
            Assert.Equal(address, m_program.Opened(() => m_program.OnUI(() => ProgramFixture.ClickLink(terms))));
            // Declining returns to browsing without starting a purchase.
            Click(() => Form.disclaimerWindow, "Decline");
            m_program.WaitFor(() => !Form.disclaimerWindow.Visible && Form.BrowseWindow.Visible && Line("games.action.racer") != null);

            Buy("EUR 3.00");
            Click(() => Form.disclaimerWindow, "Accept");
            Choose("Credit card");
            Assert.Equal("Purchase, Step 1 of 3", Step());
            Type("number", "4111111111111111");
            Type("month", "07");
            Type("year", "29");
            Click(() => Form.PurchaseForm, "Next");
            m_program.WaitFor(() => Form.PurchaseForm.WindowTitle == "Confirm purchase");
            Assert.Equal("Confirm purchase, Step 2 of 3", Step());
            Click(() => Form.PurchaseForm, "Confirm");

            // Without PayNext the server declines, so the purchase ends unpaid with GENERAL_ERROR.
            Assert.Equal("The server reported an error: The payment was declined; the item is not paid for.", Message());
            Assert.Equal(AldavoError.GENERAL_ERROR, m_purchase.ErrorCode);
            Dictionary<string, Response> answers = ((IPaymentMethods)m_purchase.Object).QueryResponseDict["card"].Response;
            // Answers come in field order: number, month, year, cvc, IMEI. The empty cvc leaves a
            // double space, and the IMEI sent is AX's serial.
            Assert.Equal("4111111111111111 07 29  356000000000501", string.Join(" ", answers.Values.Select(answer => answer.Value.Single())));
            // Still on Confirm, every button usable: try again, go back or cancel.
            Assert.Equal("Confirm purchase, Step 2 of 3", Step());
            Assert.True(m_program.OnUI(() => ProgramFixture.FindAll<AldavoButton>(Form.PurchaseForm).Count(button => button.Visible && button.Enabled) == 3));
            Leave("Cancel");
        }

        [Fact]
        public void CardFieldsMustBeFilledAndValidBeforeTheNextStep()
        {
            BuyRacer("EUR 1.00 a week");
            // Only the card is offered for the weekly price: it is checked at once.
            m_program.WaitFor(() => ProgramFixture.FindAll<AldavoRadioButton>(Form.PurchaseForm).Count(radio => radio.Checked) == 1);
            // Each row gives number, month, year and the fields expected pink. In the last row
            // only the month fails.
            string[][] cases =
            {
                new[] { "", "", "", "month number year" },
                new[] { "4111111111111112", "13", "1999", "month number year" },
                new[] { "4111-1111-1111-1111", "7", "123", "month number year" },
                new[] { "79927398713", "00", "2029", "month" },
            };
            foreach (string[] entry in cases)
            {
                Type("number", entry[0]);
                Type("month", entry[1]);
                Type("year", entry[2]);
                Click(() => Form.PurchaseForm, "Next");
                Assert.Equal(entry[3], Pink());
                Assert.Equal("Purchase, Step 1 of 3", Step());
            }
            // Correcting just the month of the last row is enough to reach Confirm.
            Type("month", "12");
            Click(() => Form.PurchaseForm, "Next");
            m_program.WaitFor(() => Form.PurchaseForm.WindowTitle == "Confirm purchase");
            Leave("Cancel");
        }

        [Fact]
        public void PaidSmsPurchaseSendsTheTextCompletesAndGoesToTheHistory()
        {
            BuyRacer("EUR 3.00");
            Choose("Text message");
            Assert.Equal("Purchase, Step 1 of 4", Step());
            // The text goes from the phone: unplugged mid-purchase, the pane warns until it is plugged back in.
            Plug(false, "Next");
            Plug(true, "Next");
            Click(() => Form.PurchaseForm, "Next");
            m_program.WaitFor(() => Form.PurchaseForm.WindowTitle == "Terms of service");
            Click(() => Form.PurchaseForm, "Accept");
            m_program.WaitFor(() => Form.PurchaseForm.WindowTitle == "Confirm purchase");
            Assert.Equal("Confirm purchase, Step 3 of 4", Step());
            Plug(false, "Confirm");
            Plug(true, "Confirm");

            // PayNext pays only the next purchase; the one after it is declined again.
            m_program.Server.PayNext();
            // Cleared so the wait below sees this purchase's history item, not one from an earlier
            // test.
            m_history = null;
            Click(() => Form.PurchaseForm, "Confirm");
            m_program.WaitFor(() => Form.PurchaseForm.WindowTitle == "Purchase complete");
            // Last, because in the shared program the outbox may hold texts from earlier tests.
            XElement sms = XElement.Load(Path.Combine(m_program.Home, "Phones", "AX-500", "outbox.xml")).Elements("sms").Last();
            Assert.Equal("12345 BUY", (string)sms.Attribute("number") + " " + sms.Value);
            Assert.Equal(AldavoError.OK, m_purchase.ErrorCode);
            m_program.WaitFor(() => m_history != null);
            PurchaseEntity entity = ((Dictionary<string, PurchaseEntity>)m_history.Object2).Values.Single();
            Assert.Equal("games.action.racer racer racer-buy", ((CatalogNode)m_history.Object).Key + " " + entity.Id + " " + entity.PurchaseOptionId);
            // The stand-in never serves a paid item's file: the purchase's download fails and is offered again.
            m_program.Answer<BaseDialog>(DialogResult.Cancel);
            m_program.OnUI(() => { ProgramFixture.FindAll<Button>(m_program.MainForm).Single(b => b.Name == "homeBtn").PerformClick(); return true; });
            Leave("Close");
        }
    }

    /// <summary>
    /// The engine's payment methods and purchases against the content server stand-in.
    /// </summary>
    public class PurchaseServiceTests : IDisposable
    {
        private readonly string m_home = TestFolders.NewHome();
        private readonly ContentServer.Server m_server;
        private readonly MainEngine m_engine;

        public PurchaseServiceTests()
        {
            // Each instance runs its own server on a free port, so one test's server does not
            // clash with another's.
            m_server = new ContentServer.Server(TestFolders.FreePort(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            m_server.Start();
            // The settings file must exist before the engine is built so that it uses this server,
            // with a 5000 ms timeout.
            File.WriteAllText(Path.Combine(m_home, Settings.FileName), "<Settings><ServerAddress>" + m_server.Address
                + "</ServerAddress><ServerTimeOut>5000</ServerTimeOut></Settings>");
            m_engine = new MainEngine(new Settings(m_home));
            m_engine.Start();
        }

        public void Dispose()
        {
            m_engine.Stop();
            m_server.Stop();
            Directory.Delete(m_home, true);
        }

        private CommandItem Run(ECommandNumber number, object object1, object object2)
        {
            CommandItem item = new CommandItem(number) { Object = object1, Object2 = object2 };
            ManualResetEvent done = new ManualResetEvent(false);
            // The item is awaited through CommandExecutedEvent, bounded to 10 s.
            item.CommandExecutedEvent += delegate { done.Set(); };
            m_engine.EnqueueCommand(item);
            Assert.True(done.WaitOne(10000));
            return item;
        }

        private Dictionary<string, IPaymentMethods> Methods(string item, string option)
        {
            PurchaseEntity entity = new PurchaseEntity { Id = item, PurchaseOptionId = option };
            // The entities go in Object2, keyed by item id. The reply maps each method to its
            // payment methods, or is null for a free option.
            return (Dictionary<string, IPaymentMethods>)Run(ECommandNumber.EngineThread_PaymentMethods, null,
                new Dictionary<string, PurchaseEntity> { { item, entity } }).Object;
        }

        private string Buy(IPaymentMethods methods, string method)
        {
            methods.PaymentMethod = method;
            CommandItem reply = Run(ECommandNumber.EngineThread_TriggerPurchase, methods, null);
            Assert.Same(methods, reply.Object);
            // Gives, e.g., "OK " for a paid purchase with no errors, the trailing space kept, or
            // "GENERAL_ERROR 402 ...".
            return (reply.ErrorCode == AldavoError.OK ? "OK" : reply.ErrorCode.ToString()) + " " + string.Join(", ", ((IBasePreminetResponse20)methods).Error.Select(error => error.Key + " " + error.Value.Message.BodyText.Value));
        }

        [Fact]
        public void EachPriceHasItsMethodsAndEveryPurchaseAnswersUnpaidUnlessTheTestPays()
        {
            Dictionary<string, IPaymentMethods> sudoku = Methods("sudoku", "sudoku-buy");
            Assert.Equal(new[] { "sms", "creditcard", "custom" }, sudoku.Keys);
            Assert.Equal(new[] { "number", "month", "year", "cvc", "IMEI" }, sudoku["creditcard"].QueryResponseDict["card"].Response.Keys);
            Assert.Equal("12345 BUY", sudoku["sms"].PurchaseOptions["sms"].SmsDetails["0"].Number + " " + sudoku["sms"].PurchaseOptions["sms"].SmsDetails["0"].Text);
            // The weekly price offers the card only.
            Assert.Equal(new[] { "creditcard" }, Methods("racer", "racer-week").Keys);
            // A free option has no payment methods at all.
            Assert.Null(Methods("blocks", "blocks-free"));

            const string unpaid = "GENERAL_ERROR 402 The payment was declined; the item is not paid for.";
            Assert.Equal(unpaid, Buy(sudoku["custom"], "custom"));
            Assert.Equal(unpaid, Buy(sudoku["sms"], "sms"));
            m_server.PayNext();
            Assert.Equal("OK ", Buy(sudoku["creditcard"], "creditcard"));
            // The PayNext above paid only the previous purchase, so the same method is declined
            // again.
            Assert.Equal(unpaid, Buy(sudoku["creditcard"], "creditcard"));
            // A paid purchase does not open the paid file.
            WebException refused = Assert.Throws<WebException>(() => new WebClient().DownloadData(m_server.Address + "/files/content/sudoku.jar"));
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)refused.Response).StatusCode);
        }
    }
}
