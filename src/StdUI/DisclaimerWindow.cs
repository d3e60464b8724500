using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Text;

using Aldavo.Common.DataTypes.Preminet20;
using Common;

namespace Aldavo.StdUI
{
    public partial class DisclaimerWindow : SubWindow
    {
        /// <summary>
        /// Raised by Decline with CancelHandle and this window; when nothing is attached, Decline
        /// does nothing.
        /// </summary>
        public MainForm.ClickEvent ClickCancel;

        public DisclaimerWindow()
        {
            InitializeComponent();
            // Without a language object, the header and buttons keep their designer texts.
            if (Singletons.LangObj != null)
            {
                MyDisclaimerHeader.Text = Singletons.LangObj.GetString("Disclaimer.Header");
                MyAcceptButton.Text = Singletons.LangObj.GetString("Disclaimer.Button.Accept");
                MyCancelButton.Text = Singletons.LangObj.GetString("Disclaimer.Button.Decline");
            }
        }

        /* Set the icon */
        public void SetIcon(Bitmap icon)
        {
            MyPictureBox.BackgroundImage = icon;
        }

        private PurchaseHandler MyPurchaseHandler;
        private object MyTarget;
        private object MySender;
        private CatalogNode MyCatalogNode;

        private object MyCancelHandle;

        public string DisclaimerMessage
        {
            get { return MyMessageArea.Text; }
            set 
            { 
                // check, if there is a HTTP address
                // other formats cannot be supported
	            int start = value.IndexOf("http://");
                if (start >= 0)
	            {
                    // we have found a HTTP
                    // try to find the end
                    // as we cannot find any special 
                    // structure theere, then we must use 
                    // spaces
                    int end = value.IndexOf(" ", start);
                    if (end == -1)
                    {
                        /* There was no space */
                        end = value.Length;
                    }
                    if (end > start)
                    {
                        string MyLink = value.Substring(start, end-start);
                        MyLink = MyLink.TrimEnd('.');
                        MyMessageArea.LinkArea = new LinkArea(start, end-start);
                        // LinkData carries the trimmed URL that OnLinkClicked opens.
                        MyMessageArea.Links[0].LinkData = MyLink;
                    }
		
	            } else 
	            {
                    /* no link is avaiable */
                    MyMessageArea.LinkArea = new LinkArea();
	            }
                MyMessageArea.Text = value;
            }
        }

        public PurchaseHandler PurchaseHandler
        {
            get { return MyPurchaseHandler; }
            set { MyPurchaseHandler = value; }
        }
        
        public object Target
        {
            get { return MyTarget; }
            set { MyTarget = value; }
        }

        public object Sender
        {
            get { return MySender; }
            set { MySender = value; }
        }

        public CatalogNode DisclaimerCatalogNode
        {
            get { return MyCatalogNode; }
            set { MyCatalogNode = value; }
        }

        public object CancelHandle
        {
            get { return MyCancelHandle; }
            set { MyCancelHandle = value; }
        }

        /* Skinnify the buttons & form */
        public override void SkinnifyMe()
        {
            // All four text controls use the same skin color key.
            MyAcceptButton.ForeColor = SkinLoader.GetColor("COLOR5001");
            MyCancelButton.ForeColor = SkinLoader.GetColor("COLOR5001");
            MyDisclaimerHeader.ForeColor = SkinLoader.GetColor("COLOR5001");
            MyMessageArea.ForeColor = SkinLoader.GetColor("COLOR5001");
            // Replaces the designer's 9.75 pt message font with 12 pt.
            MyMessageArea.Font = new System.Drawing.Font("Nokia Sans", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            base.SkinnifyMe();
        }


        /* Accep button pressed */
        private void MyAcceptButton_Click(object sender, EventArgs e)
        {
            // Both DisclaimerCatalogNode and PurchaseHandler must be set before Accept is clicked.
            // The flag is set before the purchase call.
            this.DisclaimerCatalogNode.Catalog.DisclaimerShown = true;
            MyPurchaseHandler.ClickEventPurchase(Target, Sender);
        }

        /* Cancel button pressed */
        private void MyCancelButton_Click(object sender, EventArgs e)
        {
            if (this.ClickCancel != null)
            {
                this.ClickCancel(CancelHandle, this);
            }
        }

        private void MyMessageArea_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            Shell.Open(e.LinkText);	
        }
        /// <summary>
        /// Wired to the message area in the designer, and opens the trimmed URL stored by
        /// DisclaimerMessage.
        /// </summary>
        private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Send the URL to the operating system.
            Shell.Open(e.Link.LinkData.ToString());
        }
    }
}
