namespace UnattendedMassDeploymentTool
{
    partial class actions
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.add_computers_button = new System.Windows.Forms.PictureBox();
            this.edit_domain_button = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.add_computers_button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edit_domain_button)).BeginInit();
            this.SuspendLayout();
            // 
            // add_computers_button
            // 
            this.add_computers_button.Image = global::UnattendedMassDeploymentTool.Properties.Resources.add_computer;
            this.add_computers_button.Location = new System.Drawing.Point(25, 13);
            this.add_computers_button.Name = "add_computers_button";
            this.add_computers_button.Size = new System.Drawing.Size(24, 24);
            this.add_computers_button.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.add_computers_button.TabIndex = 0;
            this.add_computers_button.TabStop = false;
            this.add_computers_button.Click += new System.EventHandler(this.add_computers_button_Click);
            // 
            // edit_domain_button
            // 
            this.edit_domain_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.edit_domain_button.Image = global::UnattendedMassDeploymentTool.Properties.Resources.renamecomp;
            this.edit_domain_button.Location = new System.Drawing.Point(103, 16);
            this.edit_domain_button.Name = "edit_domain_button";
            this.edit_domain_button.Size = new System.Drawing.Size(18, 18);
            this.edit_domain_button.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.edit_domain_button.TabIndex = 1;
            this.edit_domain_button.TabStop = false;
            this.edit_domain_button.Click += new System.EventHandler(this.edit_domain_button_Click);
            // 
            // actions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.edit_domain_button);
            this.Controls.Add(this.add_computers_button);
            this.Name = "actions";
            this.Size = new System.Drawing.Size(150, 50);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.actions_Paint);
            this.Resize += new System.EventHandler(this.actions_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.add_computers_button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edit_domain_button)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox add_computers_button;
        private System.Windows.Forms.PictureBox edit_domain_button;
    }
}
