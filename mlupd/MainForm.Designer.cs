namespace mlupd
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.PBFile = new System.Windows.Forms.ProgressBar();
            this.LBProgress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // PBFile
            // 
            this.PBFile.Location = new System.Drawing.Point(14, 27);
            this.PBFile.Margin = new System.Windows.Forms.Padding(4);
            this.PBFile.Name = "PBFile";
            this.PBFile.Size = new System.Drawing.Size(354, 27);
            this.PBFile.TabIndex = 0;
            // 
            // LBProgress
            // 
            this.LBProgress.AutoSize = true;
            this.LBProgress.Location = new System.Drawing.Point(376, 34);
            this.LBProgress.Name = "LBProgress";
            this.LBProgress.Size = new System.Drawing.Size(14, 14);
            this.LBProgress.TabIndex = 1;
            this.LBProgress.Text = "-";
            this.LBProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(34)))), ((int)(((byte)(34)))));
            this.ClientSize = new System.Drawing.Size(430, 88);
            this.Controls.Add(this.LBProgress);
            this.Controls.Add(this.PBFile);
            this.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Update...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ProgressBar PBFile;
        private System.Windows.Forms.Label LBProgress;
    }
}
