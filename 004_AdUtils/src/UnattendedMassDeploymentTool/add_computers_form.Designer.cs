namespace UnattendedMassDeploymentTool
{
    partial class add_computers_form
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(add_computers_form));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.parent = new System.Windows.Forms.Panel();
            this.no_domain_selected = new System.Windows.Forms.Panel();
            this.select_domain_msg = new System.Windows.Forms.Label();
            this.user_info_panel = new System.Windows.Forms.Panel();
            this.user_info_lbl = new System.Windows.Forms.Label();
            this.add_deploy_panel = new System.Windows.Forms.Panel();
            this.add_button = new System.Windows.Forms.Label();
            this.deploy_button = new System.Windows.Forms.Label();
            this.selected_computers = new System.Windows.Forms.DataGridView();
            this.close_button = new System.Windows.Forms.Label();
            this.domain_list_combobox = new System.Windows.Forms.ComboBox();
            this.select_domain_lbl = new System.Windows.Forms.Label();
            this.loading_gif = new System.Windows.Forms.PictureBox();
            this.manual_comp_panel = new System.Windows.Forms.Panel();
            this.manual_comp_add_txt = new System.Windows.Forms.TextBox();
            this.manual_comp_list_checkbox = new System.Windows.Forms.CheckBox();
            this.all_computers = new System.Windows.Forms.DataGridView();
            this.list_header_panel = new System.Windows.Forms.Panel();
            this.selected_computers_lbl = new System.Windows.Forms.Label();
            this.computers_lbl = new System.Windows.Forms.Label();
            this.selected_search_button = new System.Windows.Forms.PictureBox();
            this.checkbox_header = new System.Windows.Forms.CheckBox();
            this.selected_search_textbox = new System.Windows.Forms.TextBox();
            this.all_search_textbox = new System.Windows.Forms.TextBox();
            this.all_search_button = new System.Windows.Forms.PictureBox();
            this.selected_computers_checkbox = new System.Windows.Forms.CheckBox();
            this.all_computers_user_info = new System.Windows.Forms.Panel();
            this.all_computers_user_info_text = new System.Windows.Forms.Label();
            this.parent.SuspendLayout();
            this.no_domain_selected.SuspendLayout();
            this.user_info_panel.SuspendLayout();
            this.add_deploy_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.selected_computers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.loading_gif)).BeginInit();
            this.manual_comp_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.all_computers)).BeginInit();
            this.list_header_panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.selected_search_button)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.all_search_button)).BeginInit();
            this.all_computers_user_info.SuspendLayout();
            this.SuspendLayout();
            // 
            // parent
            // 
            this.parent.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.parent.Controls.Add(this.no_domain_selected);
            this.parent.Controls.Add(this.user_info_panel);
            this.parent.Controls.Add(this.add_deploy_panel);
            this.parent.Controls.Add(this.selected_computers);
            this.parent.Controls.Add(this.close_button);
            this.parent.Controls.Add(this.domain_list_combobox);
            this.parent.Controls.Add(this.select_domain_lbl);
            this.parent.Controls.Add(this.loading_gif);
            this.parent.Controls.Add(this.manual_comp_panel);
            this.parent.Controls.Add(this.all_computers);
            this.parent.Controls.Add(this.list_header_panel);
            this.parent.Controls.Add(this.all_computers_user_info);
            this.parent.Location = new System.Drawing.Point(0, 0);
            this.parent.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.parent.Name = "parent";
            this.parent.Size = new System.Drawing.Size(900, 500);
            this.parent.TabIndex = 5;
            this.parent.Paint += new System.Windows.Forms.PaintEventHandler(this.parent_Paint);
            this.parent.MouseDown += new System.Windows.Forms.MouseEventHandler(this.parent_MouseDown);
            this.parent.MouseMove += new System.Windows.Forms.MouseEventHandler(this.parent_MouseMove);
            this.parent.MouseUp += new System.Windows.Forms.MouseEventHandler(this.parent_MouseUp);
            // 
            // no_domain_selected
            // 
            this.no_domain_selected.Controls.Add(this.select_domain_msg);
            this.no_domain_selected.Location = new System.Drawing.Point(0, 50);
            this.no_domain_selected.Name = "no_domain_selected";
            this.no_domain_selected.Size = new System.Drawing.Size(898, 449);
            this.no_domain_selected.TabIndex = 36;
            this.no_domain_selected.Paint += new System.Windows.Forms.PaintEventHandler(this.no_domain_selected_Paint);
            // 
            // select_domain_msg
            // 
            this.select_domain_msg.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.select_domain_msg.ForeColor = System.Drawing.Color.DarkGray;
            this.select_domain_msg.Location = new System.Drawing.Point(266, 127);
            this.select_domain_msg.Name = "select_domain_msg";
            this.select_domain_msg.Size = new System.Drawing.Size(383, 50);
            this.select_domain_msg.TabIndex = 0;
            this.select_domain_msg.Text = "Select a domain from dropdown to list the computers in it here";
            this.select_domain_msg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // user_info_panel
            // 
            this.user_info_panel.Controls.Add(this.user_info_lbl);
            this.user_info_panel.Location = new System.Drawing.Point(450, 85);
            this.user_info_panel.Name = "user_info_panel";
            this.user_info_panel.Size = new System.Drawing.Size(449, 341);
            this.user_info_panel.TabIndex = 35;
            // 
            // user_info_lbl
            // 
            this.user_info_lbl.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.user_info_lbl.ForeColor = System.Drawing.Color.DarkGray;
            this.user_info_lbl.Location = new System.Drawing.Point(147, 123);
            this.user_info_lbl.Name = "user_info_lbl";
            this.user_info_lbl.Size = new System.Drawing.Size(159, 71);
            this.user_info_lbl.TabIndex = 35;
            this.user_info_lbl.Text = "Add computers from left panel to show here";
            this.user_info_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // add_deploy_panel
            // 
            this.add_deploy_panel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.add_deploy_panel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.add_deploy_panel.Controls.Add(this.add_button);
            this.add_deploy_panel.Controls.Add(this.deploy_button);
            this.add_deploy_panel.Location = new System.Drawing.Point(450, 424);
            this.add_deploy_panel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.add_deploy_panel.Name = "add_deploy_panel";
            this.add_deploy_panel.Size = new System.Drawing.Size(449, 75);
            this.add_deploy_panel.TabIndex = 7;
            this.add_deploy_panel.Paint += new System.Windows.Forms.PaintEventHandler(this.add_deploy_panel_Paint);
            // 
            // add_button
            // 
            this.add_button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.add_button.BackColor = System.Drawing.Color.FromArgb(52, 150, 214);
            this.add_button.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.add_button.ForeColor = System.Drawing.Color.White;
            this.add_button.Location = new System.Drawing.Point(260, 22);
            this.add_button.Name = "add_button";
            this.add_button.Size = new System.Drawing.Size(80, 30);
            this.add_button.TabIndex = 1;
            this.add_button.Text = "Add";
            this.add_button.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.add_button.Click += new System.EventHandler(this.add_button_Click);
            this.add_button.MouseLeave += new System.EventHandler(this.add_button_MouseLeave);
            this.add_button.MouseHover += new System.EventHandler(this.add_button_MouseHover);
            // 
            // deploy_button
            // 
            this.deploy_button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.deploy_button.BackColor = System.Drawing.Color.FromArgb(52, 150, 214);
            this.deploy_button.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deploy_button.ForeColor = System.Drawing.Color.White;
            this.deploy_button.Location = new System.Drawing.Point(355, 22);
            this.deploy_button.Name = "deploy_button";
            this.deploy_button.Size = new System.Drawing.Size(80, 30);
            this.deploy_button.TabIndex = 0;
            this.deploy_button.Text = "Deploy";
            this.deploy_button.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.deploy_button.Click += new System.EventHandler(this.deploy_button_Click);
            this.deploy_button.MouseLeave += new System.EventHandler(this.deploy_button_MouseLeave);
            this.deploy_button.MouseHover += new System.EventHandler(this.deploy_button_MouseHover);
            // 
            // selected_computers
            // 
            this.selected_computers.AllowUserToAddRows = false;
            this.selected_computers.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selected_computers.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.selected_computers.BackgroundColor = System.Drawing.Color.White;
            this.selected_computers.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.selected_computers.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.selected_computers.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.selected_computers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.selected_computers.ColumnHeadersVisible = false;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.selected_computers.DefaultCellStyle = dataGridViewCellStyle2;
            this.selected_computers.Location = new System.Drawing.Point(451, 83);
            this.selected_computers.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.selected_computers.Name = "selected_computers";
            this.selected_computers.RowHeadersVisible = false;
            this.selected_computers.Size = new System.Drawing.Size(448, 341);
            this.selected_computers.TabIndex = 12;
            this.selected_computers.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.selected_computers_CellMouseUp);
            this.selected_computers.SelectionChanged += new System.EventHandler(this.selected_computers_SelectionChanged);
            // 
            // close_button
            // 
            this.close_button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.close_button.BackColor = System.Drawing.Color.White;
            this.close_button.ForeColor = System.Drawing.Color.FromArgb(52, 150, 214);
            this.close_button.Image = ((System.Drawing.Image)(resources.GetObject("close_button.Image")));
            this.close_button.Location = new System.Drawing.Point(869, 1);
            this.close_button.Name = "close_button";
            this.close_button.Size = new System.Drawing.Size(30, 30);
            this.close_button.TabIndex = 2;
            this.close_button.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.close_button.Click += new System.EventHandler(this.close_button_Click);
            this.close_button.MouseLeave += new System.EventHandler(this.close_button_MouseLeave);
            this.close_button.MouseHover += new System.EventHandler(this.close_button_MouseHover);
            // 
            // domain_list_combobox
            // 
            this.domain_list_combobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.domain_list_combobox.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.domain_list_combobox.FormattingEnabled = true;
            this.domain_list_combobox.Location = new System.Drawing.Point(125, 12);
            this.domain_list_combobox.Name = "domain_list_combobox";
            this.domain_list_combobox.Size = new System.Drawing.Size(325, 25);
            this.domain_list_combobox.TabIndex = 33;
            this.domain_list_combobox.SelectedIndexChanged += new System.EventHandler(this.domain_list_combobox_SelectedIndexChanged);
            // 
            // select_domain_lbl
            // 
            this.select_domain_lbl.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.select_domain_lbl.Location = new System.Drawing.Point(10, 14);
            this.select_domain_lbl.Name = "select_domain_lbl";
            this.select_domain_lbl.Size = new System.Drawing.Size(100, 23);
            this.select_domain_lbl.TabIndex = 32;
            this.select_domain_lbl.Text = "Select domain";
            this.select_domain_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // loading_gif
            // 
            this.loading_gif.Image = global::UnattendedMassDeploymentTool.Properties.Resources.loading_gif;
            this.loading_gif.Location = new System.Drawing.Point(169, 192);
            this.loading_gif.Name = "loading_gif";
            this.loading_gif.Size = new System.Drawing.Size(41, 35);
            this.loading_gif.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.loading_gif.TabIndex = 34;
            this.loading_gif.TabStop = false;
            // 
            // manual_comp_panel
            // 
            this.manual_comp_panel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.manual_comp_panel.Controls.Add(this.manual_comp_add_txt);
            this.manual_comp_panel.Controls.Add(this.manual_comp_list_checkbox);
            this.manual_comp_panel.Location = new System.Drawing.Point(1, 424);
            this.manual_comp_panel.Name = "manual_comp_panel";
            this.manual_comp_panel.Size = new System.Drawing.Size(449, 75);
            this.manual_comp_panel.TabIndex = 26;
            this.manual_comp_panel.Paint += new System.Windows.Forms.PaintEventHandler(this.manual_comp_panel_Paint);
            // 
            // manual_comp_add_txt
            // 
            this.manual_comp_add_txt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.manual_comp_add_txt.BackColor = System.Drawing.Color.White;
            this.manual_comp_add_txt.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.manual_comp_add_txt.ForeColor = System.Drawing.Color.DarkGray;
            this.manual_comp_add_txt.Location = new System.Drawing.Point(30, 12);
            this.manual_comp_add_txt.Multiline = true;
            this.manual_comp_add_txt.Name = "manual_comp_add_txt";
            this.manual_comp_add_txt.Size = new System.Drawing.Size(334, 48);
            this.manual_comp_add_txt.TabIndex = 24;
            this.manual_comp_add_txt.Text = "Manually type the computers name here seperated by comma and tick the checkbox";
            this.manual_comp_add_txt.TextChanged += new System.EventHandler(this.manual_comp_add_txt_TextChanged);
            this.manual_comp_add_txt.Enter += new System.EventHandler(this.manual_comp_add_txt_Enter);
            this.manual_comp_add_txt.Leave += new System.EventHandler(this.manual_comp_Add_txt_Leave);
            // 
            // manual_comp_list_checkbox
            // 
            this.manual_comp_list_checkbox.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.manual_comp_list_checkbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.manual_comp_list_checkbox.Location = new System.Drawing.Point(8, 23);
            this.manual_comp_list_checkbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.manual_comp_list_checkbox.Name = "manual_comp_list_checkbox";
            this.manual_comp_list_checkbox.Size = new System.Drawing.Size(30, 26);
            this.manual_comp_list_checkbox.TabIndex = 25;
            this.manual_comp_list_checkbox.UseVisualStyleBackColor = true;
            this.manual_comp_list_checkbox.CheckedChanged += new System.EventHandler(this.manual_comp_list_checkbox_CheckedChanged);
            // 
            // all_computers
            // 
            this.all_computers.AllowUserToAddRows = false;
            this.all_computers.AllowUserToResizeRows = false;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.all_computers.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle3;
            this.all_computers.BackgroundColor = System.Drawing.Color.White;
            this.all_computers.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.all_computers.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.all_computers.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.all_computers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.all_computers.ColumnHeadersVisible = false;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.all_computers.DefaultCellStyle = dataGridViewCellStyle4;
            this.all_computers.Location = new System.Drawing.Point(1, 83);
            this.all_computers.Margin = new System.Windows.Forms.Padding(0);
            this.all_computers.Name = "all_computers";
            this.all_computers.RowHeadersVisible = false;
            this.all_computers.Size = new System.Drawing.Size(448, 341);
            this.all_computers.TabIndex = 23;
            this.all_computers.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.all_computers_CellMouseUp);
            this.all_computers.SelectionChanged += new System.EventHandler(this.all_computers_SelectionChanged);
            // 
            // list_header_panel
            // 
            this.list_header_panel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.list_header_panel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.list_header_panel.Controls.Add(this.selected_computers_lbl);
            this.list_header_panel.Controls.Add(this.computers_lbl);
            this.list_header_panel.Controls.Add(this.selected_search_button);
            this.list_header_panel.Controls.Add(this.checkbox_header);
            this.list_header_panel.Controls.Add(this.selected_search_textbox);
            this.list_header_panel.Controls.Add(this.all_search_textbox);
            this.list_header_panel.Controls.Add(this.all_search_button);
            this.list_header_panel.Controls.Add(this.selected_computers_checkbox);
            this.list_header_panel.Location = new System.Drawing.Point(0, 50);
            this.list_header_panel.Name = "list_header_panel";
            this.list_header_panel.Size = new System.Drawing.Size(900, 32);
            this.list_header_panel.TabIndex = 31;
            this.list_header_panel.Paint += new System.Windows.Forms.PaintEventHandler(this.list_header_panel_Paint);
            // 
            // selected_computers_lbl
            // 
            this.selected_computers_lbl.BackColor = System.Drawing.Color.Transparent;
            this.selected_computers_lbl.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selected_computers_lbl.Location = new System.Drawing.Point(493, 1);
            this.selected_computers_lbl.Name = "selected_computers_lbl";
            this.selected_computers_lbl.Size = new System.Drawing.Size(135, 30);
            this.selected_computers_lbl.TabIndex = 32;
            this.selected_computers_lbl.Text = "Selected Computers";
            this.selected_computers_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // computers_lbl
            // 
            this.computers_lbl.BackColor = System.Drawing.Color.Transparent;
            this.computers_lbl.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.computers_lbl.Location = new System.Drawing.Point(30, 1);
            this.computers_lbl.Name = "computers_lbl";
            this.computers_lbl.Size = new System.Drawing.Size(126, 30);
            this.computers_lbl.TabIndex = 31;
            this.computers_lbl.Text = "Computers";
            this.computers_lbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // selected_search_button
            // 
            this.selected_search_button.BackColor = System.Drawing.Color.Transparent;
            this.selected_search_button.Image = global::UnattendedMassDeploymentTool.Properties.Resources.search_icon;
            this.selected_search_button.Location = new System.Drawing.Point(856, 6);
            this.selected_search_button.Name = "selected_search_button";
            this.selected_search_button.Size = new System.Drawing.Size(20, 20);
            this.selected_search_button.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.selected_search_button.TabIndex = 30;
            this.selected_search_button.TabStop = false;
            this.selected_search_button.Click += new System.EventHandler(this.selected_search_button_Click);
            // 
            // checkbox_header
            // 
            this.checkbox_header.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.checkbox_header.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkbox_header.Location = new System.Drawing.Point(8, 8);
            this.checkbox_header.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.checkbox_header.Name = "checkbox_header";
            this.checkbox_header.Size = new System.Drawing.Size(14, 16);
            this.checkbox_header.TabIndex = 13;
            this.checkbox_header.UseVisualStyleBackColor = true;
            this.checkbox_header.CheckedChanged += new System.EventHandler(this.checkbox_header_CheckedChanged);
            // 
            // selected_search_textbox
            // 
            this.selected_search_textbox.BackColor = System.Drawing.Color.White;
            this.selected_search_textbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.selected_search_textbox.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selected_search_textbox.Location = new System.Drawing.Point(667, 3);
            this.selected_search_textbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.selected_search_textbox.Name = "selected_search_textbox";
            this.selected_search_textbox.ReadOnly = true;
            this.selected_search_textbox.Size = new System.Drawing.Size(145, 25);
            this.selected_search_textbox.TabIndex = 22;
            this.selected_search_textbox.Visible = false;
            this.selected_search_textbox.TextChanged += new System.EventHandler(this.selected_search_textbox_TextChanged);
            this.selected_search_textbox.Enter += new System.EventHandler(this.selected_search_textbox_Enter);
            this.selected_search_textbox.Leave += new System.EventHandler(this.selected_search_textbox_Leave);
            // 
            // all_search_textbox
            // 
            this.all_search_textbox.BackColor = System.Drawing.Color.White;
            this.all_search_textbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.all_search_textbox.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.all_search_textbox.Location = new System.Drawing.Point(206, 3);
            this.all_search_textbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.all_search_textbox.Name = "all_search_textbox";
            this.all_search_textbox.ReadOnly = true;
            this.all_search_textbox.Size = new System.Drawing.Size(145, 25);
            this.all_search_textbox.TabIndex = 21;
            this.all_search_textbox.Visible = false;
            this.all_search_textbox.TextChanged += new System.EventHandler(this.all_search_textbox_TextChanged);
            this.all_search_textbox.Enter += new System.EventHandler(this.all_search_textbox_Enter);
            this.all_search_textbox.Leave += new System.EventHandler(this.all_search_textbox_Leave);
            // 
            // all_search_button
            // 
            this.all_search_button.BackColor = System.Drawing.Color.Transparent;
            this.all_search_button.Image = global::UnattendedMassDeploymentTool.Properties.Resources.search_icon;
            this.all_search_button.Location = new System.Drawing.Point(409, 6);
            this.all_search_button.Name = "all_search_button";
            this.all_search_button.Size = new System.Drawing.Size(20, 20);
            this.all_search_button.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.all_search_button.TabIndex = 29;
            this.all_search_button.TabStop = false;
            this.all_search_button.Click += new System.EventHandler(this.all_search_button_Click);
            // 
            // selected_computers_checkbox
            // 
            this.selected_computers_checkbox.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.selected_computers_checkbox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selected_computers_checkbox.Location = new System.Drawing.Point(451, 8);
            this.selected_computers_checkbox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.selected_computers_checkbox.Name = "selected_computers_checkbox";
            this.selected_computers_checkbox.Size = new System.Drawing.Size(14, 16);
            this.selected_computers_checkbox.TabIndex = 37;
            this.selected_computers_checkbox.UseVisualStyleBackColor = true;
            this.selected_computers_checkbox.CheckedChanged += new System.EventHandler(this.selected_computers_checkbox_header_CheckedChanged);
            // 
            // all_computers_user_info
            // 
            this.all_computers_user_info.Controls.Add(this.all_computers_user_info_text);
            this.all_computers_user_info.Location = new System.Drawing.Point(1, 85);
            this.all_computers_user_info.Name = "all_computers_user_info";
            this.all_computers_user_info.Size = new System.Drawing.Size(420, 341);
            this.all_computers_user_info.TabIndex = 36;
            // 
            // all_computers_user_info_text
            // 
            this.all_computers_user_info_text.Font = new System.Drawing.Font("Segoe UI Emoji", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.all_computers_user_info_text.ForeColor = System.Drawing.Color.DarkGray;
            this.all_computers_user_info_text.Location = new System.Drawing.Point(147, 123);
            this.all_computers_user_info_text.Name = "all_computers_user_info_text";
            this.all_computers_user_info_text.Size = new System.Drawing.Size(159, 71);
            this.all_computers_user_info_text.TabIndex = 35;
            this.all_computers_user_info_text.Text = "No computers found";
            this.all_computers_user_info_text.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // add_computers_form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(900, 500);
            this.Controls.Add(this.parent);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "add_computers_form";
            this.Text = "Add Computers";
            this.Resize += new System.EventHandler(this.add_computers_form_Resize);
            this.parent.ResumeLayout(false);
            this.no_domain_selected.ResumeLayout(false);
            this.user_info_panel.ResumeLayout(false);
            this.add_deploy_panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.selected_computers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.loading_gif)).EndInit();
            this.manual_comp_panel.ResumeLayout(false);
            this.manual_comp_panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.all_computers)).EndInit();
            this.list_header_panel.ResumeLayout(false);
            this.list_header_panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.selected_search_button)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.all_search_button)).EndInit();
            this.all_computers_user_info.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel parent;
        private System.Windows.Forms.Panel add_deploy_panel;
        private System.Windows.Forms.Label add_button;
        private System.Windows.Forms.Label deploy_button;
        private System.Windows.Forms.DataGridView selected_computers;
        private System.Windows.Forms.Label close_button;
        private System.Windows.Forms.ComboBox domain_list_combobox;
        private System.Windows.Forms.Label select_domain_lbl;
        private System.Windows.Forms.PictureBox loading_gif;
        private System.Windows.Forms.Panel manual_comp_panel;
        private System.Windows.Forms.TextBox manual_comp_add_txt;
        private System.Windows.Forms.CheckBox manual_comp_list_checkbox;
        private System.Windows.Forms.DataGridView all_computers;
        private System.Windows.Forms.Panel list_header_panel;
        private System.Windows.Forms.Label selected_computers_lbl;
        private System.Windows.Forms.Label computers_lbl;
        private System.Windows.Forms.PictureBox selected_search_button;
        private System.Windows.Forms.CheckBox checkbox_header;
        private System.Windows.Forms.TextBox selected_search_textbox;
        private System.Windows.Forms.TextBox all_search_textbox;
        private System.Windows.Forms.PictureBox all_search_button;
        private System.Windows.Forms.Label user_info_lbl;
        private System.Windows.Forms.Panel user_info_panel;
        private System.Windows.Forms.Panel no_domain_selected;
        private System.Windows.Forms.Label select_domain_msg;
        private System.Windows.Forms.CheckBox selected_computers_checkbox;
        private System.Windows.Forms.Panel all_computers_user_info;
        private System.Windows.Forms.Label all_computers_user_info_text;
    }
}
