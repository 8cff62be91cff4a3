namespace MercuryDebugWindow
{
    partial class DebugWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox tbCount;
        private System.Windows.Forms.ListBox lbErrorStrings;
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbCount = new System.Windows.Forms.TextBox();
            this.lbErrorStrings = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // tbCount
            // 
            this.tbCount.Location = new System.Drawing.Point(1, 0);
            this.tbCount.Multiline = true;
            this.tbCount.Name = "tbCount";
            this.tbCount.Size = new System.Drawing.Size(510, 192);
            this.tbCount.TabIndex = 0;
            this.tbCount.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbCount_KeyDown);
            // 
            // lbErrorStrings
            // 
            this.lbErrorStrings.FormattingEnabled = true;
            this.lbErrorStrings.Location = new System.Drawing.Point(1, 198);
            this.lbErrorStrings.Name = "lbErrorStrings";
            this.lbErrorStrings.Size = new System.Drawing.Size(510, 199);
            this.lbErrorStrings.TabIndex = 1;
            // 
            // DebugWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 401);
            this.Controls.Add(this.lbErrorStrings);
            this.Controls.Add(this.tbCount);
            this.Name = "DebugWindow";
            this.Text = "DebugWindow";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DebugWindow_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
