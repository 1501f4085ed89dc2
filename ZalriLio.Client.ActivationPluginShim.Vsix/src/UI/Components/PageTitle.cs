/*
 * Shows a page heading: an icon in a fixed 40-pixel column beside an auto-sized, left-docked
 * label, arranged by a table layout that fills the control. Callers fill it through SetIcon and
 * SetTitle, which both reject null, and AssignTabIndexes hands the layout, icon and label to
 * TabIndexHelper in that order, starting at the given index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
	/// <summary>
	/// Created for Activation Dialog
	/// </summary>
	internal sealed class PageTitle : UserControl, INavigatableControl
	{
		public PageTitle()
		{
			InitializeComponent();

			// The label is taken out of tab navigation so focus passes over the heading.
			m_TitleText.TabStop = false;
			// This is set after InitializeComponent so it replaces the designer font.
			m_TitleText.Font = HoneycombFonts.GetNormalFont(HoneycombFonts.HeadingOneFontSize);
		}
		public void SetIcon(Image icon)
		{
			if (null == icon)
				throw new ArgumentNullException(nameof(icon));
			m_Icon.Image = icon;
		}
		public void SetTitle(string title)
		{
			if (null == title)
				throw new ArgumentNullException(nameof(title));
			// UseMnemonic is off, so '&' is shown literally. An empty string is accepted; only
			// null is rejected.
			m_TitleText.Text = title;
		}
		public int AssignTabIndexes(int nextTabIndex)
		{
			// The icon and text still receive indices, but both have TabStop off, so only the
			// layout is a real stop.
			var tabOrder = new Control[]
			{
				m_TitleLayout,
				m_Icon,
				m_TitleText,
			};

			return TabIndexHelper.AssignTabIndexes(nextTabIndex, tabOrder);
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
			m_TitleLayout = new System.Windows.Forms.TableLayoutPanel();
			m_Icon = new System.Windows.Forms.PictureBox();
			m_TitleText = new System.Windows.Forms.Label();
			m_TitleLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(m_Icon)).BeginInit();
			SuspendLayout();
			// 
			// m_TitleLayout
			// 
			m_TitleLayout.ColumnCount = 2;
			m_TitleLayout.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			m_TitleLayout.ColumnStyles.Add(new ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			m_TitleLayout.Controls.Add(m_Icon, 0, 0);
			m_TitleLayout.Controls.Add(m_TitleText, 1, 0);
			m_TitleLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			m_TitleLayout.Location = new System.Drawing.Point(0, 0);
			m_TitleLayout.Margin = new System.Windows.Forms.Padding(0);
			m_TitleLayout.Name = "m_TitleLayout";
			m_TitleLayout.RowCount = 1;
			m_TitleLayout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			m_TitleLayout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
			m_TitleLayout.Size = new System.Drawing.Size(316, 40);
			m_TitleLayout.TabIndex = 99;
			// 
			// m_Icon
			// 
			m_Icon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			m_Icon.Location = new System.Drawing.Point(0, 0);
			m_Icon.Margin = new System.Windows.Forms.Padding(0);
			m_Icon.Name = "m_Icon";
			m_Icon.Size = new System.Drawing.Size(40, 40);
			m_Icon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			m_Icon.TabIndex = 0;
			m_Icon.TabStop = false;
			// 
			// m_TitleText
			// 
			m_TitleText.AutoSize = true;
			m_TitleText.Dock = System.Windows.Forms.DockStyle.Left;
			m_TitleText.Location = new System.Drawing.Point(44, 0);
			m_TitleText.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			m_TitleText.Name = "m_TitleText";
			m_TitleText.Size = new System.Drawing.Size(0, 40);
			m_TitleText.TabIndex = 99;
			m_TitleText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			m_TitleText.UseMnemonic = false;
			// 
			// PageTitle
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(m_TitleLayout);
			Margin = new System.Windows.Forms.Padding(0);
			Name = "PageTitle";
			Size = new System.Drawing.Size(316, 40);
			m_TitleLayout.ResumeLayout(false);
			m_TitleLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(m_Icon)).EndInit();
			ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel m_TitleLayout;
		/// <summary>
		/// The image from SetIcon is zoomed to fit the 40x40 box, keeping its aspect ratio.
		/// </summary>
		private System.Windows.Forms.PictureBox m_Icon;
		private System.Windows.Forms.Label m_TitleText;
	}
}
