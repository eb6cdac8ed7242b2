/*
 * Builds a fixed-size, always-on-top About window with a logo, a title, two link labels and a
 * close button that starts hidden. InitializeComponent creates and places the controls, and the
 * constructor then replaces the title and link fonts with a family looked up through
 * FontMetrics.FontCache before wiring the click handlers. Clicking the website link starts a
 * process with the link's text as its argument. Clicking the contact link copies its text to the
 * clipboard and shows a message box. Creating the form first validates the license and runs the
 * bootstrapper, and the static constructor runs Startup.Initializer.Initialize before any instance
 * exists.
 */
using System;
using System.Management;

using System.Runtime.CompilerServices;

using System.Windows.Forms;
using System.ComponentModel;

using System.Drawing;
using System.Diagnostics;
using System.Security;
namespace AboutDialog
{
    [LicenseProvider(typeof(AsnLicensing.LicenseKeyProvider))]
    internal class AboutForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.LinkLabel websiteLinkLabel;
        private System.Windows.Forms.LinkLabel contactLinkLabel;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Button closeButton;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions are fixed pixel coordinates for a 7x12 font scale base, so changing fonts or
        /// scaling can shift them. The BeginInit/EndInit pair and SuspendLayout/ResumeLayout batch
        /// the setup. The close button sits at (6,14) over the logo's area, but it is hidden.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.websiteLinkLabel = new System.Windows.Forms.LinkLabel();
            this.contactLinkLabel = new System.Windows.Forms.LinkLabel();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            //
            // titleLabel
            //
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font(Resources2.StringTable.Get(19570), 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.titleLabel.ForeColor = System.Drawing.Color.DimGray;
            this.titleLabel.Location = new System.Drawing.Point(141, 7);
            this.titleLabel.Name = Resources2.StringTable.Get(19578);
            this.titleLabel.Size = new System.Drawing.Size(305, 21);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = Resources2.StringTable.Get(29790);
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // websiteLinkLabel
            //
            this.websiteLinkLabel.AutoSize = true;
            this.websiteLinkLabel.Font = new System.Drawing.Font(Resources2.StringTable.Get(19570), 9F);
            this.websiteLinkLabel.Location = new System.Drawing.Point(140, 46);
            this.websiteLinkLabel.Name = Resources2.StringTable.Get(19766);
            this.websiteLinkLabel.Size = new System.Drawing.Size(135, 12);
            this.websiteLinkLabel.TabIndex = 2;
            this.websiteLinkLabel.TabStop = true;
            this.websiteLinkLabel.Text = Resources2.StringTable.Get(19792);
            //
            // contactLinkLabel
            //
            this.contactLinkLabel.AutoSize = true;
            this.contactLinkLabel.Font = new System.Drawing.Font(Resources2.StringTable.Get(19570), 9F);
            this.contactLinkLabel.Location = new System.Drawing.Point(312, 46);
            this.contactLinkLabel.Name = Resources2.StringTable.Get(19708);
            this.contactLinkLabel.Size = new System.Drawing.Size(122, 12);
            this.contactLinkLabel.TabIndex = 3;
            this.contactLinkLabel.TabStop = true;
            this.contactLinkLabel.Text = Resources2.StringTable.Get(19726);
            //
            // logoPictureBox
            //
            this.logoPictureBox.Image = (System.Drawing.Image)global::Assets.Properties.Resources.GetLogo();
            this.logoPictureBox.Location = new System.Drawing.Point(6, 4);
            this.logoPictureBox.Name = Resources2.StringTable.Get(19682);
            this.logoPictureBox.Size = new System.Drawing.Size(129, 54);
            this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.logoPictureBox.TabIndex = 4;
            this.logoPictureBox.TabStop = false;
            //
            // closeButton
            //
            this.closeButton.Font = new System.Drawing.Font(Resources2.StringTable.Get(19570), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.closeButton.Location = new System.Drawing.Point(6, 14);
            this.closeButton.Name = Resources2.StringTable.Get(19656);
            this.closeButton.Size = new System.Drawing.Size(122, 33);
            this.closeButton.TabIndex = 5;
            this.closeButton.Text = Resources2.StringTable.Get(19674);
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Visible = false;
            //
            // AboutForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(422, 62);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.contactLinkLabel);
            this.Controls.Add(this.websiteLinkLabel);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = Resources2.StringTable.Get(29860);
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Resources2.StringTable.Get(12724);
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal AboutForm()
        {
            // LicenseManager.Validate throws a LicenseException when no license can be granted, so
            // construction stops before any control exists.
            System.ComponentModel.LicenseManager.Validate(typeof(AboutForm));
            LicenseSupport.Bootstrapper.Run();
            // These locals are always null at the conditionals below, so each conditional stores
            // the method and subscribes it exactly once.
            System.EventHandler websiteClickHandler = null;
            System.EventHandler contactClickHandler = null;
            System.EventHandler closeClickHandler = null;
            InitializeComponent();
            // This overrides the Bold font from InitializeComponent and keeps only its size, so
            // the title ends up Regular.
            titleLabel.Font = new Font(FontMetrics.FontCache.FindFontFamily(Resources2.StringTable.Get(19542)), titleLabel.Font.Size, FontStyle.Regular);
            websiteLinkLabel.Font = new Font(FontMetrics.FontCache.FindFontFamily(Resources2.StringTable.Get(19542)), websiteLinkLabel.Font.Size, FontStyle.Regular);
            contactLinkLabel.Font = new Font(FontMetrics.FontCache.FindFontFamily(Resources2.StringTable.Get(19542)), contactLinkLabel.Font.Size, FontStyle.Regular);
            websiteLinkLabel.Click += (websiteClickHandler == null ? (websiteClickHandler = this.WebsiteLinkLabel_Click) : websiteClickHandler);
            contactLinkLabel.Click += (contactClickHandler == null ? (contactClickHandler = this.ContactLinkLabel_Click) : contactClickHandler);
            closeButton.Click += (closeClickHandler == null ? (closeClickHandler = this.CloseButton_Click) : closeClickHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static AboutForm()
        {
            Startup.Initializer.Initialize();
        }

        // event handlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WebsiteLinkLabel_Click(object sender, System.EventArgs e)
        {
            // This is the Process.Start(fileName, arguments) overload, so the visible link text is
            // passed as the argument to the looked-up program.
            System.Diagnostics.Process.Start(Resources2.StringTable.Get(19858), websiteLinkLabel.Text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ContactLinkLabel_Click(object sender, System.EventArgs e)
        {
            // Clipboard.SetText throws on a null or empty string and needs an STA thread.
            System.Windows.Forms.Clipboard.SetText(contactLinkLabel.Text);
            System.Windows.Forms.MessageBox.Show(this, Resources2.StringTable.Get(19886), Resources2.StringTable.Get(12724));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
