/*
 * A borderless, always-on-top dialog that collects a domain's NETBIOS name, FQDN, controller name
 * and admin credentials, and checks them before returning. Clicking the enabled Add label starts a
 * BackgroundWorker whose DoWork reads the text boxes on the UI thread and calls
 * DllGateInterOp.CredentialAuthentication. RunWorkerCompleted then builds the domain and sets
 * DialogResult to Yes on success, or shows the error and sets Ignore; either way the modal form
 * closes. After Yes the caller reads the result through get_validated_domain. The Add label's
 * alpha doubles as its enabled flag: 255 when all five boxes hold text, 100 otherwise.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using static AdUtils.JsonHandler;

namespace UnattendedMassDeploymentTool
{
    public class add_domain_form : Form
    {
        #region DROP SHADOW AROUND FORM
        /// <summary>
        /// Window class style that gives the window a drop shadow; it is OR-ed in below because
        /// FormBorderStyle.None leaves the form without a frame.
        /// </summary>
        private const int CS_DROPSHADOW = 0x00020000;
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams classParams = base.CreateParams;
                classParams.ClassStyle |= CS_DROPSHADOW;
                return classParams;
            }
        }
        #endregion


        /// <summary>
        /// Stays null until a validation succeeds; set_dialogresult is the only place that assigns
        /// it.
        /// </summary>
        private domain valid_domain;
        /// <summary>
        /// Created once per form, so only one validation can run at a time; add_button_Click dims
        /// the button before starting it, which blocks a second RunWorkerAsync while the worker is
        /// busy.
        /// </summary>
        BackgroundWorker domain_validator;

        /// <summary>
        /// Drag state shared by the three mouse handlers: the flag is set on press and cleared on
        /// release, and the two points are the cursor and form positions captured at the press.
        /// </summary>
        private Boolean dragging = false;
        private Point dragCursorPoint;
        private Point dragFormPoint;

        public add_domain_form()
        {
            InitializeComponent();

            CenterToScreen();

            domain_validator = new BackgroundWorker();
            domain_validator.DoWork += new DoWorkEventHandler(validate_domain);
            domain_validator.RunWorkerCompleted += new RunWorkerCompletedEventHandler(set_dialogresult);
            domain_validator.WorkerSupportsCancellation = true;
        }



        #region ENABLE DRAG AND MOVE OF FORM
        /// <summary>
        /// Wired to the form, the title bar and the heading, so pressing on any of them starts a
        /// drag.
        /// </summary>
        private void add_domain_form_MouseDown(object sender, MouseEventArgs e)
        {
            dragging = true;
            dragCursorPoint = Cursor.Position;
            dragFormPoint = this.Location;
        }
        private void add_domain_form_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                // A maximized window cannot be moved, so it is restored first.
                if (this.WindowState == FormWindowState.Maximized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                // The form moves by the cursor's offset from where the press began: pressed at
                // cursor (500,300) with the form at (100,50), a cursor now at (520,310) gives a
                // difference of (20,10) and the form moves to (120,60).
                Point dif = Point.Subtract(Cursor.Position, new Size(this.dragCursorPoint));
                this.Location = Point.Add(this.dragFormPoint, new Size(dif));
            }
        }
        private void add_domain_form_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
        }
        #endregion



        /// <summary>
        /// Prefills the dialog for editing and puts the focus on the password. Setting Text fires
        /// lock_add_button, but FQDN and password are left empty, so Add stays dimmed until the
        /// user fills both.
        /// </summary>
        public void edit_domain_setup(string name, string controller_name, string username)
        {
            domain_name_txt.Text = name;
            domain_controller_name_txt.Text = controller_name;
            username_txt.Text = username;
            ActiveControl = password_txt;
        }



        private void close_button_Click(object sender, EventArgs e)
        {
            // CancelAsync only raises CancellationPending; a running CredentialAuthentication call
            // still finishes, and validate_domain and set_dialogresult then drop its result.
            domain_validator.CancelAsync();
            DialogResult = DialogResult.Cancel;
        }



        /// <summary>
        /// Draws a one-pixel grey border and a separator under the title bar at y 32; Width - 1 and
        /// Height - 1 keep the right and bottom edges inside the client area, because DrawRectangle
        /// covers width + 1 pixels.
        /// </summary>
        private void add_domain_form_Paint(object sender, PaintEventArgs e)
        {
            using (Pen p = new Pen(Color.FromArgb(192, 192, 192)))
            {
                e.Graphics.DrawRectangle(p, 0, 0, this.Width - 1, this.Height - 1);
                e.Graphics.DrawLine(p, 0, 32, this.Width - 1, 32);
            }
        }



        #region mouse hover and leave effect
        private void close_button_MouseHover(object sender, EventArgs e)
        {
            this.close_button.Image = global::UnattendedMassDeploymentTool.Properties.Resources.close_hover;
        }
        private void close_button_MouseLeave(object sender, EventArgs e)
        {
            this.close_button.Image = global::UnattendedMassDeploymentTool.Properties.Resources.close_normal;
        }

        /// <summary>
        /// Color.FromArgb(alpha, color) keeps the current RGB and changes only the alpha, which the
        /// click and hover handlers read as the enabled state.
        /// </summary>
        private void lock_add_button(object sender, EventArgs e)
        {
            if (domain_name_txt.Text != "" && domain_controller_name_txt.Text != "" && username_txt.Text != "" && password_txt.Text != "" && Domain_FQDN_txt.Text != "")
                add_button.BackColor = Color.FromArgb(255, add_button.BackColor);
            else
                add_button.BackColor = Color.FromArgb(100, add_button.BackColor);
        }

        private void add_button_MouseHover(object sender, EventArgs e)
        {
            // Hover and leave recolour only an enabled button; the colours they set are opaque, so
            // the button stays enabled.
            if (add_button.BackColor.A == 255)
                add_button.BackColor = Color.FromArgb(21, 90, 135);
        }
        private void add_button_MouseLeave(object sender, EventArgs e)
        {
            if (add_button.BackColor.A == 255)
                add_button.BackColor = Color.FromArgb(52, 150, 214);
        }
        #endregion



        /// <summary>
        /// Null unless the last validation succeeded, so it is meant to be read after the dialog
        /// returns Yes.
        /// </summary>
        public domain get_validated_domain() { return valid_domain; }
        private void validate_domain(object sender, DoWorkEventArgs ui_handle)
        {
            // Giving Result a response object up front, and again in the catch, means the cast in
            // set_dialogresult always finds one, even when the call throws.
            ui_handle.Result = new credential_validation_json_response_template();
            try
            {
                InputJsonTemplate json_obj = new InputJsonTemplate();
                // The fields belong to the UI thread, so they are read there.
                Invoke((MethodInvoker)delegate
                {
                    json_obj.command_data.domain_controller_name = domain_controller_name_txt.Text;
                    json_obj.command_data.domain_net_bios_name = domain_name_txt.Text;
                    json_obj.command_data.username = username_txt.Text;
                    json_obj.command_data.password = password_txt.Text;
                    json_obj.command_data.FQDN = Domain_FQDN_txt.Text;
                });

                // Runs on the worker thread, so the dialog stays responsive and the loading image
                // keeps animating while credentials are checked.
                ui_handle.Result = AdUtils.DllGateInterOp.CredentialAuthentication(json_obj.command_data, json_obj.som_data);
            }
            catch (Exception ex)
            {
                ui_handle.Result = new credential_validation_json_response_template();
                Program.Logger.Log.Info("---------------------------------------" + ex.Message + "-----------------------------------------------------------");
            }
            // A dialog closed meanwhile wants no result.
            ui_handle.Cancel = domain_validator.CancellationPending;
        }
        /// <summary>
        /// Runs on the UI thread after the worker finishes. Setting DialogResult on the modal form
        /// closes it, on success and on failure alike; after the close button nothing is done.
        /// </summary>
        private void set_dialogresult(object sender, RunWorkerCompletedEventArgs e)
        {
            // When DoWork set Cancel, reading e.Result would throw InvalidOperationException, so
            // the handler returns before touching it.
            if (e.Cancelled)
                return;
            loading_gif.Visible = false;

            credential_validation_json_response_template output_json = (credential_validation_json_response_template)e.Result;
            Program.Logger.Log.Info(String.Format("response: is_success={0}", output_json.is_success));
            if (output_json.is_success)
            {
                // Built from the boxes on the UI thread, in the domain constructor's order:
                // NETBIOS name, FQDN, controller name, username, password.
                valid_domain = new domain(domain_name_txt.Text,Domain_FQDN_txt.Text, domain_controller_name_txt.Text, username_txt.Text, password_txt.Text);
                DialogResult = DialogResult.Yes;
            }
            else
            {
                messagebox msg = new messagebox();
                // This form is TopMost, so it is lowered while the message is shown and raised
                // again afterwards.
                TopMost = false;
                msg.showmessage(output_json.error_message, 3);
                TopMost = true;
                // Ignore also closes the modal dialog; the caller can tell a failed validation
                // (Ignore) apart from success (Yes) and the close button (Cancel).
                DialogResult = DialogResult.Ignore;
            }
        }
        private void add_button_Click(object sender, EventArgs e)
        {
            // Alpha 255 means all fields are filled. The button is dimmed at once, so further
            // clicks are ignored while the worker runs.
            if (add_button.BackColor.A == 255)
            {
                add_button.BackColor = Color.FromArgb(100, 52, 150, 214);
                loading_gif.Visible = true;
                domain_validator.RunWorkerAsync();
            }
        }



        /* -------------------------------------------------------------- AUTO-GENERATED BLOCK FROM WINDOWS FORM DESIGNER ------------------------------------------------------------- */
        #region Auto-Generated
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
            // components holds designer-created components; it is disposed only on an explicit
            // Dispose, not from the finalizer.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(add_domain_form));
            this.add_button = new System.Windows.Forms.Label();
            this.password_txt = new System.Windows.Forms.TextBox();
            this.username_txt = new System.Windows.Forms.TextBox();
            this.domain_controller_name_txt = new System.Windows.Forms.TextBox();
            this.domain_name_txt = new System.Windows.Forms.TextBox();
            this.password_lbl = new System.Windows.Forms.Label();
            this.domain_controller_name_lbl = new System.Windows.Forms.Label();
            this.domain_name_lbl = new System.Windows.Forms.Label();
            this.titlebar = new System.Windows.Forms.Panel();
            this.close_button = new System.Windows.Forms.PictureBox();
            this.form_heading = new System.Windows.Forms.Label();
            this.username_lbl = new System.Windows.Forms.Label();
            this.loading_gif = new System.Windows.Forms.PictureBox();
            this.Domain_FQDN = new System.Windows.Forms.Label();
            this.Domain_FQDN_txt = new System.Windows.Forms.TextBox();
            this.titlebar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.close_button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.loading_gif)).BeginInit();
            this.SuspendLayout();
            // 
            // add_button
            // 
            this.add_button.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(48)))), ((int)(((byte)(151)))), ((int)(((byte)(219)))));
            this.add_button.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.add_button.ForeColor = System.Drawing.Color.White;
            this.add_button.Location = new System.Drawing.Point(199, 366);
            this.add_button.Name = "add_button";
            this.add_button.Size = new System.Drawing.Size(75, 32);
            this.add_button.TabIndex = 42;
            this.add_button.Text = "Add";
            this.add_button.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.add_button.Click += new System.EventHandler(this.add_button_Click);
            this.add_button.MouseLeave += new System.EventHandler(this.add_button_MouseLeave);
            this.add_button.MouseHover += new System.EventHandler(this.add_button_MouseHover);
            // 
            // password_txt
            // 
            this.password_txt.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.password_txt.Location = new System.Drawing.Point(202, 256);
            this.password_txt.Name = "password_txt";
            this.password_txt.PasswordChar = '*';
            this.password_txt.Size = new System.Drawing.Size(177, 25);
            this.password_txt.TabIndex = 40;
            this.password_txt.TextChanged += new System.EventHandler(this.lock_add_button);
            // 
            // username_txt
            // 
            this.username_txt.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.username_txt.Location = new System.Drawing.Point(202, 218);
            this.username_txt.Name = "username_txt";
            this.username_txt.Size = new System.Drawing.Size(177, 25);
            this.username_txt.TabIndex = 39;
            this.username_txt.TextChanged += new System.EventHandler(this.lock_add_button);
            // 
            // domain_controller_name_txt
            // 
            this.domain_controller_name_txt.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.domain_controller_name_txt.Location = new System.Drawing.Point(202, 178);
            this.domain_controller_name_txt.Name = "domain_controller_name_txt";
            this.domain_controller_name_txt.Size = new System.Drawing.Size(177, 25);
            this.domain_controller_name_txt.TabIndex = 38;
            this.domain_controller_name_txt.TextChanged += new System.EventHandler(this.lock_add_button);
            // 
            // domain_name_txt
            // 
            this.domain_name_txt.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.domain_name_txt.Location = new System.Drawing.Point(202, 87);
            this.domain_name_txt.Name = "domain_name_txt";
            this.domain_name_txt.Size = new System.Drawing.Size(177, 25);
            this.domain_name_txt.TabIndex = 36;
            this.domain_name_txt.TextChanged += new System.EventHandler(this.lock_add_button);
            // 
            // password_lbl
            // 
            this.password_lbl.Font = new System.Drawing.Font("Segoe UI Symbol", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.password_lbl.Location = new System.Drawing.Point(40, 251);
            this.password_lbl.Name = "password_lbl";
            this.password_lbl.Size = new System.Drawing.Size(112, 32);
            this.password_lbl.TabIndex = 35;
            this.password_lbl.Text = "Admin Password";
            this.password_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // domain_controller_name_lbl
            // 
            this.domain_controller_name_lbl.Font = new System.Drawing.Font("Segoe UI Symbol", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.domain_controller_name_lbl.Location = new System.Drawing.Point(39, 173);
            this.domain_controller_name_lbl.Name = "domain_controller_name_lbl";
            this.domain_controller_name_lbl.Size = new System.Drawing.Size(155, 32);
            this.domain_controller_name_lbl.TabIndex = 33;
            this.domain_controller_name_lbl.Text = "Domain Controller Name";
            this.domain_controller_name_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // domain_name_lbl
            // 
            this.domain_name_lbl.Font = new System.Drawing.Font("Segoe UI Symbol", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.domain_name_lbl.Location = new System.Drawing.Point(39, 82);
            this.domain_name_lbl.Name = "domain_name_lbl";
            this.domain_name_lbl.Size = new System.Drawing.Size(155, 32);
            this.domain_name_lbl.TabIndex = 32;
            this.domain_name_lbl.Text = "Domain NETBIOS name";
            this.domain_name_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // titlebar
            // 
            this.titlebar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.titlebar.BackColor = System.Drawing.Color.White;
            this.titlebar.Controls.Add(this.close_button);
            this.titlebar.Controls.Add(this.form_heading);
            this.titlebar.Location = new System.Drawing.Point(1, 1);
            this.titlebar.Margin = new System.Windows.Forms.Padding(0);
            this.titlebar.Name = "titlebar";
            this.titlebar.Size = new System.Drawing.Size(421, 30);
            this.titlebar.TabIndex = 30;
            this.titlebar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.add_domain_form_MouseDown);
            this.titlebar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.add_domain_form_MouseMove);
            this.titlebar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.add_domain_form_MouseUp);
            // 
            // close_button
            // 
            this.close_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.close_button.Image = ((System.Drawing.Image)(resources.GetObject("close_button.Image")));
            this.close_button.Location = new System.Drawing.Point(390, 1);
            this.close_button.Name = "close_button";
            this.close_button.Size = new System.Drawing.Size(28, 28);
            this.close_button.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.close_button.TabIndex = 1;
            this.close_button.TabStop = false;
            this.close_button.Click += new System.EventHandler(this.close_button_Click);
            this.close_button.MouseLeave += new System.EventHandler(this.close_button_MouseLeave);
            this.close_button.MouseHover += new System.EventHandler(this.close_button_MouseHover);
            // 
            // form_heading
            // 
            this.form_heading.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.form_heading.Location = new System.Drawing.Point(17, 2);
            this.form_heading.Margin = new System.Windows.Forms.Padding(0);
            this.form_heading.Name = "form_heading";
            this.form_heading.Size = new System.Drawing.Size(169, 27);
            this.form_heading.TabIndex = 0;
            this.form_heading.Text = "Add Domain";
            this.form_heading.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.form_heading.MouseDown += new System.Windows.Forms.MouseEventHandler(this.add_domain_form_MouseDown);
            this.form_heading.MouseMove += new System.Windows.Forms.MouseEventHandler(this.add_domain_form_MouseMove);
            this.form_heading.MouseUp += new System.Windows.Forms.MouseEventHandler(this.add_domain_form_MouseUp);
            // 
            // username_lbl
            // 
            this.username_lbl.Font = new System.Drawing.Font("Segoe UI Symbol", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.username_lbl.Location = new System.Drawing.Point(40, 213);
            this.username_lbl.Name = "username_lbl";
            this.username_lbl.Size = new System.Drawing.Size(120, 32);
            this.username_lbl.TabIndex = 34;
            this.username_lbl.Text = "Admin Username";
            this.username_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // loading_gif
            // 
            this.loading_gif.Image = global::UnattendedMassDeploymentTool.Properties.Resources.loading_gif;
            this.loading_gif.Location = new System.Drawing.Point(202, 308);
            this.loading_gif.Name = "loading_gif";
            this.loading_gif.Size = new System.Drawing.Size(32, 32);
            this.loading_gif.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.loading_gif.TabIndex = 43;
            this.loading_gif.TabStop = false;
            this.loading_gif.Visible = false;
            // 
            // Domain_FQDN
            // 
            this.Domain_FQDN.AutoSize = true;
            this.Domain_FQDN.Font = new System.Drawing.Font("Segoe UI Symbol", 9.75F);
            this.Domain_FQDN.Location = new System.Drawing.Point(39, 137);
            this.Domain_FQDN.Name = "Domain_FQDN";
            this.Domain_FQDN.Size = new System.Drawing.Size(92, 17);
            this.Domain_FQDN.TabIndex = 44;
            this.Domain_FQDN.Text = "Domain FQDN";
            this.Domain_FQDN.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Domain_FQDN_txt
            // 
            this.Domain_FQDN_txt.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Domain_FQDN_txt.Location = new System.Drawing.Point(202, 137);
            this.Domain_FQDN_txt.Name = "Domain_FQDN_txt";
            this.Domain_FQDN_txt.Size = new System.Drawing.Size(177, 25);
            this.Domain_FQDN_txt.TabIndex = 37;
            this.Domain_FQDN_txt.TextChanged += new System.EventHandler(this.lock_add_button);
            // 
            // add_domain_form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(423, 459);
            this.Controls.Add(this.Domain_FQDN_txt);
            this.Controls.Add(this.Domain_FQDN);
            this.Controls.Add(this.loading_gif);
            this.Controls.Add(this.add_button);
            this.Controls.Add(this.password_txt);
            this.Controls.Add(this.username_txt);
            this.Controls.Add(this.domain_controller_name_txt);
            this.Controls.Add(this.domain_name_txt);
            this.Controls.Add(this.password_lbl);
            this.Controls.Add(this.domain_controller_name_lbl);
            this.Controls.Add(this.domain_name_lbl);
            this.Controls.Add(this.titlebar);
            this.Controls.Add(this.username_lbl);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "add_domain_form";
            this.Text = "Add Domain";
            this.TopMost = true;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.add_domain_form_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.add_domain_form_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.add_domain_form_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.add_domain_form_MouseUp);
            this.titlebar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.close_button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.loading_gif)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox loading_gif;
        /// <summary>
        /// A Label styled as a button; its BackColor alpha serves as the enabled flag that
        /// lock_add_button and add_button_Click rely on.
        /// </summary>
        private System.Windows.Forms.Label add_button;
        private System.Windows.Forms.TextBox password_txt;
        private System.Windows.Forms.TextBox username_txt;
        private System.Windows.Forms.TextBox domain_controller_name_txt;
        private System.Windows.Forms.TextBox domain_name_txt;
        private System.Windows.Forms.PictureBox close_button;
        private System.Windows.Forms.Label password_lbl;
        private System.Windows.Forms.Label domain_controller_name_lbl;
        private System.Windows.Forms.Label domain_name_lbl;
        private System.Windows.Forms.Panel titlebar;
        private System.Windows.Forms.Label form_heading;
        private System.Windows.Forms.Label username_lbl;
        private System.Windows.Forms.Label Domain_FQDN;
        private System.Windows.Forms.TextBox Domain_FQDN_txt;
        #endregion
        /* ---------------------------------------------------------------------------------------- END OF CODE ---------------------------------------------------------------------------------------- */
    }
}
