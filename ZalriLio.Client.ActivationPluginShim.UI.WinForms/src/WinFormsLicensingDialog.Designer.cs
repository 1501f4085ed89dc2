namespace ZalriLio.Client.ActivationPluginShim.UI.WinForms
{
    partial class WinFormsLicensingDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WinFormsLicensingDialog));

            this.m_Browser = new ZalriLio.Client.ActivationPluginShim.UI.Common.WebBrowserEx();
            this.SuspendLayout();
            // 
            // m_Browser
            // 
            this.m_Browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_Browser.Location = new System.Drawing.Point(0, 0);
            this.m_Browser.MinimumSize = new System.Drawing.Size(20, 20);
            this.m_Browser.Name = "m_Browser";
            this.m_Browser.Size = new System.Drawing.Size(284, 402);
            this.m_Browser.TabIndex = 0;
            // 
            // WinFormsLicensingDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 402);
            this.Controls.Add(this.m_Browser);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WinFormsLicensingDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.LicensingClientUI_Load);
            this.ResumeLayout(false);
        }

        private ZalriLio.Client.ActivationPluginShim.UI.Common.WebBrowserEx m_Browser;
    }
}
