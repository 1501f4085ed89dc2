namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
    partial class LogoutPage
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_PageLayout = new System.Windows.Forms.TableLayoutPanel();
            this.m_PageTitle = new PageTitle();
            this.m_AccountFooter = new AccountFooter();
            this.m_BodyLayout = new System.Windows.Forms.FlowLayoutPanel();
            this.m_BodyText = new System.Windows.Forms.Label();
            this.m_EmailAddressLbl = new System.Windows.Forms.Label();
            this.m_EmailAddress = new System.Windows.Forms.RichTextBox();
            this.m_LogoutBtn = new HoneycombButton();
            this.m_PageLayout.SuspendLayout();
            this.m_BodyLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_PageLayout
            // 
            this.m_PageLayout.ColumnCount = 3;
            this.m_PageLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.m_PageLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_PageLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.m_PageLayout.Controls.Add(this.m_PageTitle, 1, 1);
            this.m_PageLayout.Controls.Add(this.m_AccountFooter, 1, 6);
            this.m_PageLayout.Controls.Add(this.m_BodyLayout, 1, 3);
            this.m_PageLayout.Controls.Add(this.m_LogoutBtn, 1, 4);
            this.m_PageLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_PageLayout.Location = new System.Drawing.Point(0, 0);
            this.m_PageLayout.Margin = new System.Windows.Forms.Padding(0);
            this.m_PageLayout.Name = "m_PageLayout";
            this.m_PageLayout.RowCount = 8;
            this.m_PageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_PageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.m_PageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_PageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_PageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 44F));
            this.m_PageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_PageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 42F));
            this.m_PageLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_PageLayout.Size = new System.Drawing.Size(396, 614);
            this.m_PageLayout.TabIndex = 2301;
            // 
            // m_PageTitle
            // 
            this.m_PageTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_PageTitle.Location = new System.Drawing.Point(40, 20);
            this.m_PageTitle.Margin = new System.Windows.Forms.Padding(0);
            this.m_PageTitle.Name = "m_PageTitle";
            this.m_PageTitle.Size = new System.Drawing.Size(316, 40);
            this.m_PageTitle.TabIndex = 2302;
            this.m_PageTitle.TabStop = false;
            // 
            // m_AccountFooter
            // 
            this.m_AccountFooter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_AccountFooter.Location = new System.Drawing.Point(40, 552);
            this.m_AccountFooter.Margin = new System.Windows.Forms.Padding(0);
            this.m_AccountFooter.Name = "m_AccountFooter";
            this.m_AccountFooter.Size = new System.Drawing.Size(316, 42);
            this.m_AccountFooter.TabIndex = 2303;
            this.m_AccountFooter.TabStop = false;
            // 
            // m_BodyLayout
            // 
            this.m_BodyLayout.Controls.Add(this.m_BodyText);
            this.m_BodyLayout.Controls.Add(this.m_EmailAddressLbl);
            this.m_BodyLayout.Controls.Add(this.m_EmailAddress);
            this.m_BodyLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_BodyLayout.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.m_BodyLayout.Location = new System.Drawing.Point(40, 80);
            this.m_BodyLayout.Margin = new System.Windows.Forms.Padding(0);
            this.m_BodyLayout.Name = "m_BodyLayout";
            this.m_BodyLayout.Size = new System.Drawing.Size(316, 408);
            this.m_BodyLayout.TabIndex = 2304;
            this.m_BodyLayout.TabStop = true;
            // 
            // m_BodyText
            // 
            this.m_BodyText.AutoSize = true;
            this.m_BodyText.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_BodyText.Location = new System.Drawing.Point(0, 0);
            this.m_BodyText.Margin = new System.Windows.Forms.Padding(0);
            this.m_BodyText.Name = "m_BodyText";
            this.m_BodyText.Size = new System.Drawing.Size(0, 13);
            this.m_BodyText.TabIndex = 2305;
            this.m_BodyText.UseMnemonic = false;
            // 
            // m_EmailAddressLbl
            // 
            this.m_EmailAddressLbl.AutoSize = true;
            this.m_EmailAddressLbl.Location = new System.Drawing.Point(0, 33);
            this.m_EmailAddressLbl.Margin = new System.Windows.Forms.Padding(0, 20, 0, 0);
            this.m_EmailAddressLbl.Name = "m_EmailAddressLbl";
            this.m_EmailAddressLbl.Size = new System.Drawing.Size(0, 13);
            this.m_EmailAddressLbl.TabIndex = 2306;
            this.m_EmailAddressLbl.UseMnemonic = false;
            this.m_EmailAddressLbl.Visible = false;
            // 
            // m_EmailAddress
            // 
            this.m_EmailAddress.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_EmailAddress.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_EmailAddress.DetectUrls = false;
            this.m_EmailAddress.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_EmailAddress.Location = new System.Drawing.Point(0, 46);
            this.m_EmailAddress.Margin = new System.Windows.Forms.Padding(0);
            this.m_EmailAddress.MaxLength = 256;
            this.m_EmailAddress.Name = "m_EmailAddress";
            this.m_EmailAddress.ReadOnly = true;
            this.m_EmailAddress.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.m_EmailAddress.Size = new System.Drawing.Size(0, 96);
            this.m_EmailAddress.TabIndex = 2307;
            this.m_EmailAddress.Text = "";
            // 
            // m_LogoutBtn
            // 
            this.m_LogoutBtn.ButtonStyle = ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.HoneycombButtonStyle.Primary;
            this.m_LogoutBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_LogoutBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_LogoutBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_LogoutBtn.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_LogoutBtn.Location = new System.Drawing.Point(40, 488);
            this.m_LogoutBtn.Margin = new System.Windows.Forms.Padding(0);
            this.m_LogoutBtn.Name = "m_LogoutBtn";
            this.m_LogoutBtn.Size = new System.Drawing.Size(316, 44);
            this.m_LogoutBtn.TabIndex = 2308;
            this.m_LogoutBtn.UseVisualStyleBackColor = true;
            this.m_LogoutBtn.Click += new System.EventHandler(this.LogoutBtn_Click);
            // 
            // LogoutPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.m_PageLayout);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "LogoutPage";
            this.Size = new System.Drawing.Size(396, 614);
            this.m_PageLayout.ResumeLayout(false);
            this.m_BodyLayout.ResumeLayout(false);
            this.m_BodyLayout.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel m_PageLayout;
        private PageTitle m_PageTitle;
        private System.Windows.Forms.FlowLayoutPanel m_BodyLayout;
        private System.Windows.Forms.Label m_BodyText;
        private AccountFooter m_AccountFooter;
        private HoneycombButton m_LogoutBtn;
        private System.Windows.Forms.Label m_EmailAddressLbl;
        private System.Windows.Forms.RichTextBox m_EmailAddress;
    }
}
