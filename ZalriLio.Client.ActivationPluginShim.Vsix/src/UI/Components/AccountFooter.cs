/*
 * Builds a footer strip with a 2-pixel panel in the top table row, colored as a border line, above
 * a centered link whose text comes from resources. The constructor lays out the children, then
 * sets text, font and colors and hooks the link's click. A click is passed on through
 * OnAccountLinkClick with event args built from Resources.EndUserLoginUrlRedirect. RefreshStyle
 * re-reads the footer colors so a style change can be applied after construction.
 */
using System;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.Properties;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
	/// <summary>
	/// Created for Activation Dialog
	/// </summary>
	internal sealed class AccountFooter : UserControl, INavigatableControl, IStyledControl
	{
		public AccountFooter()
		{
			// Must run first, because it creates m_AccountLink and the other children that every
			// later step uses.
			InitializeComponent();

			m_AccountLink.Text = Resources.AccountFooterHyperlinkText;

			SetFonts();

			SetStyles();

			RegisterEventHandlers();
		}
		private void SetFonts()
		{
			m_AccountLink.Font = HoneycombFonts.GetNormalFont(HoneycombFonts.ParagraphFontSize);
		}
		public int AssignTabIndexes(int nextTabIndex)
		{
			m_TableLayout.TabStop = true;
			m_AccountLink.TabStop = true;

			var tabOrder = new Control[]
			{
				m_TableLayout,
				m_AccountLink,
			};

			// Both controls are made tab stops so the helper numbers the table first, then the
			// link, starting at nextTabIndex; its result goes straight back to the caller.
			return TabIndexHelper.AssignTabIndexes(nextTabIndex, tabOrder);
		}
		public void RefreshStyle()
		{
			SetStyles();
		}
		/// <summary>
		/// This is a public delegate field rather than an event; with no handler attached, a click
		/// does nothing because of the null-conditional invoke.
		/// </summary>
		public EventHandler<AuthenticationDialogHyperlinkClickedEventArgs> OnAccountLinkClick;
		private void AccountLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
		{
			var eventArgs = new AuthenticationDialogHyperlinkClickedEventArgs(Resources.EndUserLoginUrlRedirect);
			OnAccountLinkClick?.Invoke(sender, eventArgs);
		}
		private void SetStyles()
		{
			var appearanceSet = StyleProvider.GetFooterAppearanceSet();

			m_FakeBorder.BackColor = appearanceSet.Normal.BorderColor;

			HoneycombStyles.StyleTextWithHyperlink(m_AccountLink, appearanceSet.Normal.ForeColor);

			// The clickable range covers the whole resource string, which is the same text the
			// constructor assigns, so the entire label acts as the link.
			var linkArea = new LinkArea(0, Resources.AccountFooterHyperlinkText.Length);
			m_AccountLink.LinkArea = linkArea;
		}
		private void RegisterEventHandlers()
		{
			m_AccountLink.LinkClicked += AccountLink_LinkClicked;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			m_TableLayout = new System.Windows.Forms.TableLayoutPanel();
			m_AccountLink = new ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components.DialogLinkLabel();
			m_FakeBorder = new System.Windows.Forms.Panel();
			m_TableLayout.SuspendLayout();
			SuspendLayout();
			// 
			// m_TableLayout
			// 
			m_TableLayout.ColumnCount = 2;
			m_TableLayout.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			m_TableLayout.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			m_TableLayout.Controls.Add(m_AccountLink, 0, 1);
			m_TableLayout.Controls.Add(m_FakeBorder, 0, 0);
			m_TableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			m_TableLayout.Location = new System.Drawing.Point(0, 0);
			m_TableLayout.Margin = new System.Windows.Forms.Padding(0);
			m_TableLayout.Name = "m_TableLayout";
			m_TableLayout.RowCount = 3;
			m_TableLayout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Absolute, 2F));
			m_TableLayout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			m_TableLayout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			m_TableLayout.Size = new System.Drawing.Size(316, 40);
			m_TableLayout.TabIndex = 99;
			// 
			// m_AccountLink
			// 
			m_AccountLink.AutoSize = true;
			m_TableLayout.SetColumnSpan(m_AccountLink, 2);
			m_AccountLink.Cursor = System.Windows.Forms.Cursors.Default;
			m_AccountLink.Dock = System.Windows.Forms.DockStyle.Top;
			m_AccountLink.Location = new System.Drawing.Point(0, 17);
			m_AccountLink.Margin = new System.Windows.Forms.Padding(0, 15, 0, 0);
			m_AccountLink.Name = "m_AccountLink";
			m_TableLayout.SetRowSpan(m_AccountLink, 2);
			m_AccountLink.Size = new System.Drawing.Size(316, 13);
			m_AccountLink.TabIndex = 0;
			m_AccountLink.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// m_FakeBorder
			// 
			m_TableLayout.SetColumnSpan(m_FakeBorder, 2);
			m_FakeBorder.Dock = System.Windows.Forms.DockStyle.Fill;
			m_FakeBorder.Location = new System.Drawing.Point(0, 0);
			m_FakeBorder.Margin = new System.Windows.Forms.Padding(0);
			m_FakeBorder.Name = "m_FakeBorder";
			m_FakeBorder.Size = new System.Drawing.Size(316, 2);
			m_FakeBorder.TabIndex = 99;
			// 
			// AccountFooter
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(m_TableLayout);
			Margin = new System.Windows.Forms.Padding(0);
			Name = "AccountFooter";
			Size = new System.Drawing.Size(316, 40);
			m_TableLayout.ResumeLayout(false);
			m_TableLayout.PerformLayout();
			ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel m_TableLayout;
		private DialogLinkLabel m_AccountLink;
		/// <summary>
		/// A 2-pixel-high panel in the first table row; SetStyles gives it the border color so it
		/// draws the footer's top line.
		/// </summary>
		private System.Windows.Forms.Panel m_FakeBorder;
	}
}
