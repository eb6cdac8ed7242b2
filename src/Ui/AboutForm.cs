/*
 * An About dialog of fixed size: the designer method builds and lays out a title, a logo, two link
 * labels and a hidden close button, and the constructor then swaps the label fonts and wires the
 * click handlers. Clicking the website label starts a process with that label's text, clicking the
 * email label copies its text to the clipboard and confirms in a message box, and the close button
 * closes the form. All shown text comes from the shared string table.
 */
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ui
{
	internal class AboutForm : Form
	{
		private IContainer components = null;
		private System.Windows.Forms.Label titleLabel;
		private System.Windows.Forms.PictureBox logoPictureBox;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.LinkLabel emailLinkLabel;
		private System.Windows.Forms.LinkLabel websiteLinkLabel;

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal AboutForm()
		{
			// Must run first, because it creates the controls; the font and handler lines below
			// would otherwise dereference null fields.
			InitializeComponent();

			// Keeps each label's designer size but uses the family the font cache finds, in
			// Regular style, so the title loses its designer Bold.
			titleLabel.Font = new Font(FontMetrics.FontCache.FindFontFamily(Resources2.StringTable.GetString(19542)), titleLabel.Font.Size, FontStyle.Regular);
			websiteLinkLabel.Font = new Font(FontMetrics.FontCache.FindFontFamily(Resources2.StringTable.GetString(19542)), websiteLinkLabel.Font.Size, FontStyle.Regular);
			emailLinkLabel.Font = new Font(FontMetrics.FontCache.FindFontFamily(Resources2.StringTable.GetString(19542)), emailLinkLabel.Font.Size, FontStyle.Regular);
			websiteLinkLabel.Click += websiteLinkLabel_Click;
			emailLinkLabel.Click += emailLinkLabel_Click;
			closeButton.Click += closeButton_Click;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				{ components.Dispose(); }
			base.Dispose(disposing);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.titleLabel = new System.Windows.Forms.Label();
			this.closeButton = new System.Windows.Forms.Button();
			this.logoPictureBox = new System.Windows.Forms.PictureBox();
			this.emailLinkLabel = new System.Windows.Forms.LinkLabel();
			this.websiteLinkLabel = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.AutoSize = true;
			this.titleLabel.Font = new System.Drawing.Font(Resources2.StringTable.GetString(19570), 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
			this.titleLabel.ForeColor = System.Drawing.Color.Gray;
			this.titleLabel.Location = new System.Drawing.Point(141, 7);
			this.titleLabel.Name = Resources2.StringTable.GetString(19578);
			this.titleLabel.Size = new System.Drawing.Size(271, 21);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = Resources2.StringTable.GetString(19594);
			// 
			// closeButton
			// 
			this.closeButton.Font = new System.Drawing.Font(Resources2.StringTable.GetString(19570), 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
			this.closeButton.Location = new System.Drawing.Point(4, 17);
			this.closeButton.Name = Resources2.StringTable.GetString(19656);
			this.closeButton.Size = new System.Drawing.Size(122, 33);
			this.closeButton.TabIndex = 5;
			this.closeButton.Text = Resources2.StringTable.GetString(19674);
			this.closeButton.UseVisualStyleBackColor = true;
			this.closeButton.Visible = false;
			// 
			// logoPictureBox
			// 
			this.logoPictureBox.Image = Assets.Properties.Resources.Logo();
			this.logoPictureBox.Location = new System.Drawing.Point(6, 4);
			this.logoPictureBox.Name = Resources2.StringTable.GetString(19682);
			this.logoPictureBox.Size = new System.Drawing.Size(129, 54);
			this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.logoPictureBox.TabIndex = 4;
			this.logoPictureBox.TabStop = false;
			// 
			// emailLinkLabel
			// 
			this.emailLinkLabel.AutoSize = true;
			this.emailLinkLabel.Font = new System.Drawing.Font(Resources2.StringTable.GetString(19570), 9F);
			this.emailLinkLabel.Location = new System.Drawing.Point(279, 46);
			this.emailLinkLabel.Name = Resources2.StringTable.GetString(19708);
			this.emailLinkLabel.Size = new System.Drawing.Size(122, 12);
			this.emailLinkLabel.TabIndex = 7;
			this.emailLinkLabel.TabStop = true;
			this.emailLinkLabel.Text = Resources2.StringTable.GetString(19726);
			// 
			// websiteLinkLabel
			// 
			this.websiteLinkLabel.AutoSize = true;
			this.websiteLinkLabel.Font = new System.Drawing.Font(Resources2.StringTable.GetString(19570), 9F);
			this.websiteLinkLabel.Location = new System.Drawing.Point(141, 46);
			this.websiteLinkLabel.Name = Resources2.StringTable.GetString(19766);
			this.websiteLinkLabel.Size = new System.Drawing.Size(135, 12);
			this.websiteLinkLabel.TabIndex = 6;
			this.websiteLinkLabel.TabStop = true;
			this.websiteLinkLabel.Text = Resources2.StringTable.GetString(19792);
			// 
			// AboutForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(388, 62);
			this.Controls.Add(this.emailLinkLabel);
			this.Controls.Add(this.websiteLinkLabel);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.logoPictureBox);
			this.Controls.Add(this.titleLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = Resources2.StringTable.GetString(19838);
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = Resources2.StringTable.GetString(12724);
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void websiteLinkLabel_Click(object sender, System.EventArgs e)
		{
			// The first argument names the program to start; the label's text is passed as its
			// command-line argument.
			Process.Start(Resources2.StringTable.GetString(19858), websiteLinkLabel.Text);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void emailLinkLabel_Click(object sender, System.EventArgs e)
		{
			Clipboard.SetText(emailLinkLabel.Text);
			MessageBox.Show(this, Resources2.StringTable.GetString(19886), Resources2.StringTable.GetString(12724));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void closeButton_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
