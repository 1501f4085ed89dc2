namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
    partial class Header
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
            this.m_MainTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.m_CloseBtn = new UnfocusableButton();
            this.m_LogoPanel = new System.Windows.Forms.Panel();
            this.m_Logo = new System.Windows.Forms.PictureBox();
            this.m_MainTableLayout.SuspendLayout();
            this.m_LogoPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_Logo)).BeginInit();
            this.SuspendLayout();
            // 
            // m_MainTableLayout
            // 
            this.m_MainTableLayout.ColumnCount = 3;
            this.m_MainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 38F));
            this.m_MainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 49.5F));
            this.m_MainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 12.5F));
            this.m_MainTableLayout.Controls.Add(this.m_CloseBtn, 2, 0);
            this.m_MainTableLayout.Controls.Add(this.m_LogoPanel, 0, 0);
            this.m_MainTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_MainTableLayout.Location = new System.Drawing.Point(0, 0);
            this.m_MainTableLayout.Margin = new System.Windows.Forms.Padding(0);
            this.m_MainTableLayout.Name = "m_MainTableLayout";
            this.m_MainTableLayout.RowCount = 1;
            this.m_MainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_MainTableLayout.Size = new System.Drawing.Size(400, 50);
            this.m_MainTableLayout.TabIndex = 1001;
            // 
            // m_CloseBtn
            // 
            this.m_CloseBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.m_CloseBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_CloseBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_CloseBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_CloseBtn.Location = new System.Drawing.Point(350, 0);
            this.m_CloseBtn.Margin = new System.Windows.Forms.Padding(0);
            this.m_CloseBtn.Name = "m_CloseBtn";
            this.m_CloseBtn.Padding = new System.Windows.Forms.Padding(16);
            this.m_CloseBtn.Size = new System.Drawing.Size(50, 50);
            this.m_CloseBtn.TabIndex = 1003;
            this.m_CloseBtn.UseVisualStyleBackColor = false;
            this.m_CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // m_LogoPanel
            // 
            this.m_LogoPanel.Controls.Add(this.m_Logo);
            this.m_LogoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_LogoPanel.Location = new System.Drawing.Point(0, 0);
            this.m_LogoPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_LogoPanel.Name = "m_LogoPanel";
            this.m_LogoPanel.Padding = new System.Windows.Forms.Padding(16, 0, 16, 0);
            this.m_LogoPanel.Size = new System.Drawing.Size(152, 50);
            this.m_LogoPanel.TabIndex = 1002;
            // 
            // m_Logo
            // 
            this.m_Logo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_Logo.Image = global::ZalriLio.Client.ActivationPluginShim.Vsix.Properties.Resources.logo_zalrilio_main_horiz_851_204;
            this.m_Logo.Location = new System.Drawing.Point(16, 0);
            this.m_Logo.Margin = new System.Windows.Forms.Padding(0);
            this.m_Logo.Name = "m_Logo";
            this.m_Logo.Size = new System.Drawing.Size(120, 50);
            this.m_Logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.m_Logo.TabIndex = 2;
            this.m_Logo.TabStop = false;
            // 
            // Header
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_MainTableLayout);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "Header";
            this.Size = new System.Drawing.Size(400, 50);
            this.m_MainTableLayout.ResumeLayout(false);
            this.m_LogoPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_Logo)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel m_MainTableLayout;
        private UnfocusableButton m_CloseBtn;
        private System.Windows.Forms.PictureBox m_Logo;
        private System.Windows.Forms.Panel m_LogoPanel;
    }
}
