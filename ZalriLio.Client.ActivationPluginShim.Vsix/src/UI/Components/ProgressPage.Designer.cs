namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
    partial class ProgressPage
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
            this.m_ProgressPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_ProgressPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ProgressPictureBox
            // 
            this.m_ProgressPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.m_ProgressPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ProgressPictureBox.Image = global::ZalriLio.Client.ActivationPluginShim.Vsix.Properties.Resources.progress_honeycomb_41_39;
            this.m_ProgressPictureBox.Location = new System.Drawing.Point(0, 0);
            this.m_ProgressPictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.m_ProgressPictureBox.Name = "m_ProgressPictureBox";
            this.m_ProgressPictureBox.Size = new System.Drawing.Size(150, 150);
            this.m_ProgressPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.m_ProgressPictureBox.TabIndex = 0;
            this.m_ProgressPictureBox.TabStop = false;
            // 
            // ProgressPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ProgressPictureBox);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ProgressPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ProgressPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PictureBox m_ProgressPictureBox;
    }
}
