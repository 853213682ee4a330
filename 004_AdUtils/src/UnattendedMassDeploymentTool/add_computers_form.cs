/*
 * Implements a borderless dialog where the user picks a domain, loads that domain's computers in
 * the background, ticks them into a right-hand selected list or types names by hand, and then
 * either deploys them or adds them to a wishlist through the app server interface. set_appserver
 * must be called before the form is used, because it fills the domain combobox that drives the
 * rest of the form. Picking any entry other than "None" starts the BackgroundWorker, and its
 * completion handler re-enables the controls. Two DataTables back the two grids. Three counters
 * (all, selected, confirmed) are kept in step by every tick handler and decide the header checkbox
 * states and whether the Add and Deploy labels look enabled.
 */
using AdUtils;
using static AdUtils.JsonHandler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UnattendedMassDeploymentTool.Properties;

namespace UnattendedMassDeploymentTool 
{
    public partial class add_computers_form : Form
    {
        /********* Constants *********/
        private const int CS_DROPSHADOW = 0x20000;

        /********* Variables *********/
        List<computer> add_to_wishlist = new List<computer>(); // Add this list to Wishlist
        /// <summary>
        /// Filled by deploy_button_Click and exposed as install_computers. It is cleared at the
        /// start of each deploy, so it holds only the computers from the last deploy.
        /// </summary>
        List<computer> add_to_install = new List<computer>(); // Add this list to deployment bench
        /// <summary>
        /// Holds the names for which is_computer_available answered Indeterminate. Add and Deploy
        /// each clear it and then refill it, so callers see only the names from the last action
        /// through redundant_computers.
        /// </summary>
        List<string> computers_to_remove = new List<string >();// Removing the list from the add_to_wishlist and add_to_install

        /// <summary>
        /// Rows are (checkbox bool, computer string). The worker appends them on the UI thread via
        /// Invoke. The grid shows the table's DefaultView, so the search filter hides rows without
        /// removing them from the table.
        /// </summary>
        DataTable all_computers_list;// List of computers loaded dynamically from the domain controller
        /// <summary>
        /// Has the same two columns. Rows come from ticks in the left grid and from manual entry,
        /// and here the checkbox column marks whether a row is confirmed for Add or Deploy.
        /// </summary>
        DataTable selected_computers_list;// List of computers that are selected to install/wishlist

        /// <summary>
        /// Set from the server's computers_count on the worker thread rather than from the table's
        /// row count. It is compared with selected_computers_count to choose the left header
        /// checkbox state, and a value of zero keeps the manual entry box disabled.
        /// </summary>
        int all_computers_count = 0;// Number of computers present in all domains list


        /// <summary>
        /// Each add and delete keeps this equal to the number of rows in selected_computers_list.
        /// Several loops use it as their upper bound over that table.
        /// </summary>
        int selected_computers_count = 0;// Number of computers that are present on selected computer list
        /// <summary>
        /// Counts the selected rows whose checkbox is ticked, so it stays between 0 and
        /// selected_computers_count. When it reaches zero, lock_buttons dims the Add and Deploy
        /// labels.
        /// </summary>
        int confirmed_computers = 0;// Number of computers that are available to install/wishlist

        /// <summary>
        /// Set when a domain is chosen in the combobox. Add and Deploy use its domain name for each
        /// new computer object, and get_current_domain returns it.
        /// </summary>
        domain current_domain = null;
        /// <summary>
        /// Gainsboro for inner dividers and mid gray for outer edges, shared by all the paint
        /// handlers.
        /// </summary>
        Pen light_border_pen, dark_border_pen;
        app_server_interface appserver;
        /// <summary>
        /// Only one load may run at a time. The combobox stays disabled while a load is busy, and
        /// RunWorkerAsync throws if the worker is already running.
        /// </summary>
        BackgroundWorker load_computers;
        /// <summary>
        /// One popup shared by load errors and by the empty manual entry warning.
        /// </summary>
        messagebox m;

        /******** Mouse Events *********/
        bool dragging = false;
        /// <summary>
        /// Cursor position in screen coordinates at MouseDown. Together with dragFormPoint it gives
        /// the offset applied on each MouseMove.
        /// </summary>
        Point dragCursorPoint;
        Point dragFormPoint;

        /********* Create Params to handle drop shadow border of the form instance *******/
        protected override CreateParams CreateParams
        {
            // Windows Forms reads this when it creates the window handle. The drop shadow class
            // style is ORed into the base parameters, which gives the borderless form a shadow.
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        /***** Properties ********/
        public List<computer> wishlist_computers { get { return add_to_wishlist; } }
        /// <summary>
        /// These return the live lists. After the dialog closes, the caller reads install_computers
        /// after Deploy (DialogResult Yes), wishlist_computers after Add (OK), and
        /// redundant_computers for names to drop from the other list.
        /// </summary>
        public List<computer> install_computers { get { return add_to_install; } }
        public List<string> redundant_computers { get { return computers_to_remove; } }

        /******* Constructor *********/
        public add_computers_form()
        {
            // InitializeComponent must run first, since every line below touches controls the
            // designer creates.
            InitializeComponent();
            light_border_pen = new Pen(Color.Gainsboro);
            dark_border_pen = new Pen(Color.FromArgb(128,128,128));
            // The spinner stays hidden behind the grid until a domain load brings it to the front.
            loading_gif.SendToBack();
            load_computers = new BackgroundWorker();
            // DoWork runs load_with_computers on a thread-pool thread. RunWorkerCompleted runs
            // after_loading_computers back on the UI thread.
            load_computers.DoWork += new DoWorkEventHandler(load_with_computers);
            load_computers.RunWorkerCompleted += new RunWorkerCompletedEventHandler(after_loading_computers);
            // Needed so that close_button_Click can call CancelAsync. The load loop checks
            // CancellationPending before each row.
            load_computers.WorkerSupportsCancellation = true;
            all_computers_list = new DataTable();
            selected_computers_list = new DataTable();
            // Column 0 is the bool checkbox and column 1 the computer name. Every handler reads
            // cells by these positions, so the column order must stay the same in both tables.
            all_computers_list.Columns.Add("checkbox", typeof(bool));
            all_computers_list.Columns.Add("computer", typeof(string));//Column for storing computer FQDN
            // Binding the table makes the grid build its columns from it. Column widths are set
            // later, once rows exist.
            all_computers.DataSource = all_computers_list;
            selected_computers_list.Columns.Add("checkbox", typeof(bool));
            selected_computers_list.Columns.Add("computer", typeof(string));
            selected_computers.DataSource = selected_computers_list;
            current_domain = null;
            /*******************/
            selected_computers_count = 0;
            all_computers_count = 0;
            confirmed_computers = 0;
            /******************/
            m = new messagebox();
            // This placeholder panel covers both grids until a domain is picked.
            no_domain_selected.Visible = true;
        }

        /// <summary>
        /// Must be called before the form is shown, because every later server call goes through
        /// appserver. It also fills the combobox straight away.
        /// </summary>
        public void set_appserver(app_server_interface app_server) 
        {
            appserver = app_server;
            load_all_domains_in_combobox();
        }

        /// <summary>
        /// Returns null until a domain is first chosen. Choosing "None" afterwards leaves the
        /// previously chosen domain in place.
        /// </summary>
        public domain get_current_domain() { return current_domain; }

        /******** Form paint functions ********/
        private void parent_Paint(object sender, PaintEventArgs e)
        {
            // Draws a one-pixel outer frame, using Width - 1 and Height - 1 so the right and
            // bottom edges fall inside the drawable area. The divider that follows sits at half
            // the form width and runs from y 82 down the grid's height, so at 900 by 500 it is
            // drawn at x 450 from y 82 to 423.
            e.Graphics.DrawRectangle(dark_border_pen, 0, 0, parent.Width - 1, parent.Height - 1);
            //Draw a border with a color Gainboro to split the panel into half
            e.Graphics.DrawLine(light_border_pen, this.Width / 2, 82, this.Width / 2, 82 + all_computers.Height);
        }

        /// <summary>
        /// Draws light lines at the top and bottom, dark lines on the sides, and a light divider at
        /// half the panel width between the two list headers.
        /// </summary>
        private void list_header_panel_Paint(object sender, PaintEventArgs e)
        {
            // Drawing a border with a color dim gray border
            e.Graphics.DrawLine(light_border_pen, 0, 0, list_header_panel.Width - 1, 0);
            e.Graphics.DrawLine(light_border_pen, 0, list_header_panel.Height - 1, list_header_panel.Width - 1, list_header_panel.Height - 1);
            e.Graphics.DrawLine(dark_border_pen, 0, 0, 0, list_header_panel.Height - 1);
            e.Graphics.DrawLine(dark_border_pen, list_header_panel.Width - 1, 0, list_header_panel.Width - 1, list_header_panel.Height - 1);

            e.Graphics.DrawLine(light_border_pen, list_header_panel.Width / 2, 0, list_header_panel.Width / 2, list_header_panel.Height);
        }

        /// <summary>
        /// Draws a light top edge, a dark bottom edge and a dark left edge, and a light right edge
        /// where this panel meets add_deploy_panel.
        /// </summary>
        private void manual_comp_panel_Paint(object sender, PaintEventArgs e)
        {
            //Drawing a border with a color dim gray to the manual computer add panel
            e.Graphics.DrawLine(light_border_pen, 0, 0, manual_comp_panel.Width - 1, 0);
            e.Graphics.DrawLine(dark_border_pen, 0, manual_comp_panel.Height - 1, manual_comp_panel.Width - 1, manual_comp_panel.Height - 1);
            e.Graphics.DrawLine(dark_border_pen, 0, 0, 0, manual_comp_panel.Height - 1);
            e.Graphics.DrawLine(light_border_pen, manual_comp_panel.Width - 1, 0, manual_comp_panel.Width - 1, manual_comp_panel.Height - 1);
        }

        /// <summary>
        /// Draws only the top, bottom and right edges, because the left side of this panel borders
        /// manual_comp_panel.
        /// </summary>
        private void add_deploy_panel_Paint(object sender, PaintEventArgs e)
        {
            //Drawing a border with a color dim gray to the add/deploy panel
            e.Graphics.DrawLine(light_border_pen, 0, 0, add_deploy_panel.Width - 1, 0);
            e.Graphics.DrawLine(dark_border_pen, 0, add_deploy_panel.Height - 1, add_deploy_panel.Width - 1, add_deploy_panel.Height - 1);            
            e.Graphics.DrawLine(dark_border_pen, add_deploy_panel.Width-1, 0, add_deploy_panel.Width-1, add_deploy_panel.Height-1);
        }

        /*********** Button Close Events ******/
        private void close_button_Click(object sender, EventArgs e)
        {
            // Asks the worker to stop. The row loop in load_with_computers checks
            // CancellationPending before each row, so a load in progress stops adding rows.
            load_computers.CancelAsync();
            // Setting DialogResult on a form shown with ShowDialog closes it. Cancel tells the
            // caller that nothing was chosen.
            this.DialogResult = DialogResult.Cancel;
        }

        /********* Resizing features **********/
        private void add_computers_form_Resize(object sender, EventArgs e)
        {
            // Recomputes each position from the form size so the two halves stay equal. At 900 by
            // 500 the bottom panels are 450 and 449 wide at y 425, and each grid is 448 by 341 at
            // y 83, which matches the designer layout.
            manual_comp_panel.Size = new Size((Size.Width/2), 75);
            manual_comp_panel.Location = new Point(0, Size.Height - 75);
            // Moves the manual tick box to x 2, overriding its designer position of x 8.
            manual_comp_list_checkbox.Location = new Point(2, 23);

            /**** Action Panel Position Adjust *******/
            add_deploy_panel.Size = new Size((Size.Width/2)-1, 75);
            add_deploy_panel.Location = new Point( (Size.Width/2)+1, Size.Height-75);

            /******* Selected computers panel position adjust *****/
            selected_computers_lbl.Location = new Point((this.Width / 2) + 30, 1);
            // Each search box sits 60 pixels left of the right edge of its half. With a 145-wide
            // box and a 900-wide form, x is 450 - 145 - 60 = 245 on the left and 900 - 145 - 60 =
            // 695 on the right.
            all_search_textbox.Location = new Point((Size.Width / 2) - all_search_textbox.Width - 60, 3);
            selected_search_textbox.Location = new Point((Size.Width) - selected_search_textbox.Width - 60, 3);
            list_header_panel.Location = new Point(0, 50);
            // The grid height removes the bottom panel (75), the header strip (32), the top bar
            // (50) and 2 pixels of border, so a 500-high form gives 341.
            all_computers.Size = new Size((Size.Width / 2)-2, (Size.Height - 75)-32-50-2);
            all_computers.Location = new Point(1, 83);
            selected_computers.Size = all_computers.Size;
            selected_computers.Location = new Point((Size.Width / 2) + 1, 83);
            // The search icons land at 450 - 26 - 15 = 409 and 900 - 29 - 15 = 856 for a 900-wide
            // form, the same as their designer positions.
            all_search_button.Location = new Point(this.Width / 2 - 26 - 15 , 6);
            selected_search_button.Location = new Point(this.Width - 29 - 15, 6);
            // The combobox ends where the left grid ends. It starts at x 125, so its width is 448
            // - 125 = 323.
            domain_list_combobox.Width = all_computers.Width - (domain_list_combobox.Location.X);
            user_info_panel.Location = selected_computers.Location;
            user_info_panel.Size = new Size(selected_computers.Width, selected_computers.Height);
            // Centres the hint label in the right grid area: (448/2) - (159/2) = 224 - 79 = 145
            // across and (341/2) - (71/2) = 170 - 35 = 135 down. The spinner is then centred on
            // the left grid in the same way, giving 224 - 20 = 204 across and 82 + 170 - 17 = 235
            // down.
            user_info_lbl.Location = new Point((user_info_panel.Width / 2)-(user_info_lbl.Width/2), (user_info_panel.Height/2)-(user_info_lbl.Height/2));
            /******** Loading_gif position adjust ********/
            loading_gif.Location = new Point((all_computers.Width / 2) - loading_gif.Width / 2,82 + (all_computers.Height / 2) - loading_gif.Height / 2);
            no_domain_selected.Width = parent.Width-2;
            // The placeholder covers the grid, the header strip and the bottom panel: 341 + 33 - 2
            // + 75 = 447.
            no_domain_selected.Height = all_computers.Height + 33-2+75;
            select_domain_msg.Location = new Point((no_domain_selected.Width/2)-select_domain_msg.Width/2, no_domain_selected.Height/2 - select_domain_msg.Height/2);
            selected_computers_checkbox.Location = new Point(list_header_panel.Width/2+ 8,8);
            // Recentres the form on its screen after every resize.
            this.CenterToScreen();
        }

        /********* Panel Mouse Events for dragging the form   ***********/
        private void parent_MouseDown(object sender, MouseEventArgs e)
        {
            // The form has no title bar, so this panel acts as the drag handle. The cursor and
            // form positions are recorded so that each move is applied relative to where the drag
            // began.
            dragging = true;
            dragCursorPoint = Cursor.Position;
            dragFormPoint = this.Location;
        }

        private void parent_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                // A maximized form is restored first so that it can move.
                if (this.WindowState == FormWindowState.Maximized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                // The new location is the starting location plus the cursor offset. A form at
                // (200,200), with the cursor moving from (100,100) to (130,90), ends at (230,190).
                Point dif = Point.Subtract(Cursor.Position, new Size(dragCursorPoint));
                this.Location = Point.Add(dragFormPoint, new Size(dif));
            }
        }

        private void parent_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends the drag. Without this, every later mouse move over the panel would keep moving
            // the form.
            dragging = false;
        }

        /********** Close button label color change ***********/
        private void close_button_MouseHover(object sender, EventArgs e)
        {
            close_button.Image = Resources.close_hover;
        }

        private void close_button_MouseLeave(object sender, EventArgs e)
        {
            close_button.Image = Resources.close_normal;
        }

        /********** Buttons Lock and Unlock Feature *********/
        private void lock_buttons()
        {
            // Dims both labels only when the right grid is empty or nothing is confirmed.
            // Color.FromArgb(100, colour) keeps the RGB values and lowers alpha to 100. The hover
            // handlers check for alpha 255, so a dimmed label keeps its look on hover.
            if(selected_computers.Rows.Count==0 || confirmed_computers == 0)
            {
                deploy_button.BackColor = Color.FromArgb(100, deploy_button.BackColor);
                add_button.BackColor = Color.FromArgb(100, add_button.BackColor);
            }
        }
        private void unlock_buttons()
        {
            // Restores full alpha, which makes the hover colour changes work again. It also hides
            // the hint panel behind the right grid.
            deploy_button.BackColor = Color.FromArgb(255, deploy_button.BackColor);
            add_button.BackColor = Color.FromArgb(255, add_button.BackColor);
            user_info_panel.SendToBack();
        }

        /********* Controlling Hover lock state **********/

        private void deploy_button_MouseHover(object sender, EventArgs e)
        {
            // Alpha 255 marks the unlocked state. A locked label keeps its dimmed colour while
            // hovered.
            if (deploy_button.BackColor.A == 255)
            {
                deploy_button.BackColor = Color.FromArgb(21, 90, 135);
            }
        }

        private void deploy_button_MouseLeave(object sender, EventArgs e)
        {
            if (deploy_button.BackColor.A == 255)
            {
                // Sets the label back to its normal blue, the same value the designer uses.
                deploy_button.BackColor = Color.FromArgb(52, 150, 214);
            }
        }

        private void add_button_MouseHover(object sender, EventArgs e)
        {
            if (add_button.BackColor.A == 255)
            {
                add_button.BackColor = Color.FromArgb(21, 90, 135);
            }
        }

        private void add_button_MouseLeave(object sender, EventArgs e)
        {
            if (add_button.BackColor.A == 255)
            {
                add_button.BackColor = Color.FromArgb(52, 150, 214);
            }

        }

        /* To load domain list to combobox */
        private void load_all_domains_in_combobox()
        {
            // Index 0 is always the literal "None" entry, whether or not the server returned a
            // list. A null reply leaves "None" as the only entry, and
            // domain_list_combobox_SelectedIndexChanged treats index 0 as no domain.
            List<string> domain_list = appserver.get_domain_list();
            if (domain_list != null)
            {
                domain_list.Insert(0, "None");
            }
            else
            {
                domain_list = new List<string>();
                domain_list.Add("None");
            }
            domain_list_combobox.DataSource = domain_list;
        }

        /* To load all computers of the domain */
        private void load_with_computers(object sender, DoWorkEventArgs ui_handle)
        {
            // Runs on the worker thread. A default response exists before the try block. On
            // success, Result carries the response object; on any exception, it carries only the
            // exception message.
            fetch_machine_details_json_response_temple fetch_domain_computer_response = new fetch_machine_details_json_response_temple();
            try
            {
                // This local shadows the field of the same name. The domain comes from the
                // argument given to RunWorkerAsync.
                domain current_domain = (domain)ui_handle.Argument;
                InputJsonTemplate template = new InputJsonTemplate();
                template.command_data.domain_controller_name = current_domain.get_domain_controller_name();
                template.command_data.domain_net_bios_name = current_domain.get_domain_name();
                template.command_data.username = current_domain.get_username();
                template.command_data.password = current_domain.get_password();
                template.command_data.FQDN = current_domain.get_domain_FQDN();
                
                // The native call blocks only the worker thread, so the UI thread stays free while
                // the spinner shows.
                fetch_domain_computer_response = DllGateInterOp.FetchDomainPcs(template.command_data, template.som_data);
                ui_handle.Result = fetch_domain_computer_response;
                // Written on the worker thread. after_loading_computers reads it on the UI thread
                // once the work has finished.
                all_computers_count = fetch_domain_computer_response.computers_count;
                Program.Logger.Log.Info(String.Format("str: is_success={0}, computers_count={1}", fetch_domain_computer_response.is_success, fetch_domain_computer_response.computers_count));
                if (fetch_domain_computer_response.is_success)
                {
                    this.Invoke((MethodInvoker)delegate //When we are trying to listing machines using backgroundworker, it will raise an exception of cross thread operation saying "control accessed from a thread other than the thread it was created"
                    {
                        // This loop runs inside Invoke because the table is bound to a grid owned
                        // by the UI thread, and Invoke waits until the whole loop has run there.
                        // Once CancelAsync has been requested the loop stops early, so only some
                        // of the computers may have been added.
                        for (int i = 0; i < fetch_domain_computer_response.computers_count; i++)
                        {
                            if (load_computers.CancellationPending)
                            {
                                break;
                            }
                            all_computers_list.Rows.Add(false, fetch_domain_computer_response.computers[i].machine_name);
                            Program.Logger.Log.Info("[][][][][][] machine name : " + fetch_domain_computer_response.computers[i].machine_name);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Program.Logger.Log.Info("Exception occured while domain amchine fetching : " + ex.Message);
                // A string Result makes the "as" cast in after_loading_computers return null, so
                // this message is shown as the error.
                ui_handle.Result = ex.Message;
            }
        }

        /*********** Run this function after task completed  ***********/
        private void after_loading_computers(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after DoWork returns, on success and on failure alike. It
            // re-enables the combobox that was disabled when the domain was picked.
            domain_list_combobox.Enabled = true;
            selected_computers_count = 0;
            // Re-enables the manual box, which was disabled when the domain was picked.
            manual_comp_add_txt.Enabled = true;
            /***For indicating checkbox**/
            checkbox_header.Checked = false; 
            loading_gif.SendToBack();
            // The cast returns null when DoWork stored an exception message, so both a failed
            // server reply and an exception take the error branch.
            fetch_machine_details_json_response_temple fetch_details_response = e.Result as fetch_machine_details_json_response_temple;
            if (fetch_details_response == null || !fetch_details_response.is_success)
            {
                // Going back to index 0 raises SelectedIndexChanged, which clears both tables and
                // counters and shows the no-domain panel.
                domain_list_combobox.SelectedIndex = 0;
                // TopMost is switched off while the message shows and switched on again
                // afterwards, whatever it was before.
                this.TopMost = false;
                m.showmessage(fetch_details_response != null ? fetch_details_response.error_message : Convert.ToString(e.Result), 3);
                this.TopMost = true;
            }
            // Column widths are set only when computers came back: 30 for the checkbox and 200 for
            // the name.
            if (all_computers_count > 0)
            {
                all_computers.Columns[0].Width = 30;//Width of checkbox column in computer list
                all_computers.Columns[1].Width = 200;//width of domain column in computer list
            }
        }

        /* To define UI state when no domain is selected */
        private void no_domain_selected_state()
        {
            no_domain_selected.Visible = true;
            // Moves the right-side hint behind the right grid while the no-domain placeholder is
            // shown.
            this.user_info_panel.SendToBack();
        }

        /* To define UI state when a domain is selected */
        private void domain_selected_state()
        {
            no_domain_selected.Visible = false;
            // With the placeholder hidden, the hint brings "Add computers from left panel" to the
            // front of the still empty right grid.
            user_info_panel.BringToFront();
        }

        /* Clearing all fields and showing computers of the selected computers */
        private void domain_list_combobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every domain change starts from empty tables and zeroed counters, so ticks made
            // under one domain never carry over to another. The manual box stays disabled until
            // after_loading_computers enables it again.
            all_computers_list.Clear();
            selected_computers_list.Clear();
            all_computers_count = 0;
            selected_computers_count = 0;
            confirmed_computers = 0;
            manual_comp_add_txt.Enabled = false;
            manual_comp_add_txt.Text = Resource.manual_comp_txt;
            manual_comp_add_txt.ForeColor = Color.DarkGray;
            all_search_textbox.Text = "";
            selected_search_textbox.Text = "";
            // Index 0 is the "None" entry added by load_all_domains_in_combobox.
            if (domain_list_combobox.SelectedIndex != 0)
            {
                loading_gif.BringToFront();
                // Stays disabled until the worker completes, so the user cannot start a second
                // load while one is running.
                domain_list_combobox.Enabled = false;
                // Looks the domain up on the server by the string shown in the combobox.
                current_domain = appserver.get_domain(domain_list_combobox.SelectedItem.ToString());
                domain_selected_state();
                // The domain is passed as the worker's argument, so the worker does not read the
                // field.
                load_computers.RunWorkerAsync(current_domain);
            }
            else
            {
                no_domain_selected_state();
                lock_buttons();
            }
        }

        public void show_computers_of_domain(domain d)
        {
            // Selecting the entry by its name raises SelectedIndexChanged and starts a load, just
            // as a user choice would.
            domain_list_combobox.SelectedItem = d.get_domain_name();
        }

        /* When column header is selected (which will not be likely to happen) so "clear-selection" is called to set all the rows state as initial */
        private void selected_computers_SelectionChanged(object sender, EventArgs e)
        {
            // Clearing the selection on every change keeps rows from showing the highlight colour.
            // The checkbox column, not row selection, marks which computers are chosen.
            selected_computers.ClearSelection();
        }

        private void all_computers_SelectionChanged(object sender, EventArgs e)
        {
            all_computers.ClearSelection();
        }

        /******* Check any of the listed computers ********/
        private void all_computers_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Follows the same flow as all_computers_CellMouseUp. It differs in two ways: it adds
            // a row without checking the selected list for the name, and it always decrements
            // confirmed_computers when a row is unticked.
            if (e.ColumnIndex == 0) // Column at index zero is the checkbox column
            {
                // The bool cell is compared through its string form, "True" or "False".
                if (all_computers.Rows[e.RowIndex].Cells[0].Value.ToString() == "False")
                {
                    all_computers.Rows[e.RowIndex].Cells[0].Value = true;
                    selected_computers_list.Rows.Add(true, all_computers.Rows[e.RowIndex].Cells[1].Value.ToString());
                    confirmed_computers++;
                    selected_computers_count++;
                    selected_computers.Columns[0].Width = 30;//Width of checkbox column in computer list
                    selected_computers.Columns[1].Width = 200;//width of domain column in computer list
                    unlock_buttons();
                    user_info_panel.SendToBack();
                    all_computers.EndEdit();
                }
                else
                {
                    all_computers.Rows[e.RowIndex].Cells[0].Value = false;
                    for (int i = 0; i < selected_computers_count; i++)
                    {
                        DataRow selected_row = selected_computers_list.Rows[i];
                        if (selected_row["computer"].ToString() == all_computers.Rows[e.RowIndex].Cells[1].Value.ToString())
                        {
                            selected_computers_count--;
                            confirmed_computers--;
                            selected_row.Delete();
                            break;
                        }
                    }
                }
                /*// Handling the header checkbox state indicating, such that all checkbox are checked or unchecked*/
                if (selected_computers_count == all_computers_count)
                {
                    checkbox_header.CheckState = CheckState.Checked;
                }
                else if (selected_computers_count == 0)
                {
                    checkbox_header.CheckState = CheckState.Unchecked;
                    lock_buttons();
                    user_info_panel.BringToFront();
                }
                else if (checkbox_header.Checked && selected_computers_count < all_computers_count)
                {
                    checkbox_header.CheckState = CheckState.Indeterminate;
                }

                /* Header checkbox state handling based on computers that are actually available to install or wishlist*/
                if (confirmed_computers == 0)
                {
                    selected_computers_checkbox.Checked = false;
                    lock_buttons();

                }
                else if (selected_computers_count == confirmed_computers)
                {
                    selected_computers_checkbox.Checked = true;
                    unlock_buttons();
                }
                else if ((confirmed_computers) < selected_computers_count)
                {
                    if (selected_computers_checkbox.Checked == true)
                    {
                        selected_computers_checkbox.CheckState = CheckState.Indeterminate;
                    }
                    unlock_buttons();
                }
                if (selected_computers_count > 0)
                {
                    user_info_panel.SendToBack();
                }
                else
                {
                    user_info_panel.BringToFront();
                }
            }
        }

        /******* Header column checkbox changing described functionality **********/
        private void checkbox_header_CheckedChanged(object sender, EventArgs e)
        {
            // With no computers loaded, the header is forced back off. That re-enters this handler
            // with Checked false, and since the count is still zero the second call changes
            // nothing.
            if (all_computers_count > 0)
            {
                if (checkbox_header.Checked)
                {
                    user_info_panel.SendToBack();
                    unlock_buttons();
                }

                // Walks the grid rows, so with a search filter active only the visible computers
                // are ticked or unticked.
                for (int i = 0; i < all_computers.Rows.Count; i++)
                {
                    DataGridViewRow r = all_computers.Rows[i];
                    if (checkbox_header.Checked)
                    {
                        // Rows that are already ticked are skipped so they are not added twice.
                        // Each new tick adds one selected row and one confirmed row: 5 visible
                        // rows with 2 ticked adds 3 rows and raises both counters by 3.
                        if (all_computers.Rows[i].Cells[0].Value.ToString() == "False")
                        {
                            all_computers.Rows[i].Cells[0].Value = true;
                            selected_computers_list.Rows.Add("True", r.Cells[1].Value);
                            selected_computers.Columns[0].Width = 30;//Width of checkbox column in computer list
                            selected_computers.Columns[1].Width = 200;//width of domain column in computer list
                            confirmed_computers++;
                            selected_computers_count++;
                        }
                    }
                    else if (all_computers.Rows[i].Cells[0].Value.ToString() == "True")
                    {
                        all_computers.Rows[i].Cells[0].Value = false;
                        // The selected list is searched in its table, which a search filter
                        // does not shorten.
                        for (int j = 0; j < selected_computers_list.Rows.Count; j++)
                        {
                            DataRow selected_r = selected_computers_list.Rows[j];
                            if (selected_r["computer"].ToString() == r.Cells[1].Value.ToString())
                            {
                                selected_computers_count--;
                                // confirmed_computers drops only if the row was still ticked in
                                // the right grid, which keeps it equal to the number of ticked
                                // rows.
                                if (selected_r["checkbox"].ToString() == "True")
                                    confirmed_computers--;
                                selected_r.Delete();
                                break;
                            }
                        }
                    }
                }


                // After unticking, lock_buttons does its own count checks before dimming, and the
                // hint returns only when the right list is empty.
                if (!checkbox_header.Checked)
                {
                    lock_buttons();
                    if (selected_computers_count == 0)
                    {
                        user_info_panel.BringToFront();
                    }
                }
                // Keeps the right header in step: when every selected row is confirmed the header
                // is ticked, when none are it is unticked, and a mix turns a ticked header
                // Indeterminate. Setting Checked runs
                // selected_computers_checkbox_header_CheckedChanged, but that handler changes only
                // rows whose state differs, so these writes alter no rows.
                if (confirmed_computers != 0 && selected_computers_count == confirmed_computers)
                {
                    selected_computers_checkbox.Checked = true;
                    unlock_buttons();
                }
                else if (confirmed_computers == 0)
                {
                    selected_computers_checkbox.Checked = false;
                    lock_buttons();
                }
                else if ((confirmed_computers) < selected_computers_count)
                {
                    if (selected_computers_checkbox.Checked == true)
                    {
                        selected_computers_checkbox.CheckState = CheckState.Indeterminate;
                    }
                    unlock_buttons();
                }
            }
            else 
            {
                checkbox_header.Checked = false;
            }
        }

        /******** Deploy button click *********/
        private void deploy_button_Click(object sender, EventArgs e)
        {
            // The click does anything only when selected_computers_count is positive. The label
            // colour is not checked.
            if (selected_computers_count > 0)
            {
                install_computers.Clear();
                computers_to_remove.Clear();
                // Clearing the search boxes runs their TextChanged handlers, which set each filter
                // to a pattern that matches every name.
                all_search_textbox.Text = "";
                selected_search_textbox.Text = "";
                // Iterates the table rather than the grid, so rows hidden by a filter are still
                // included. Only ticked (confirmed) rows are sent.
                for (int i = 0; i < selected_computers_list.Rows.Count; i++)
                {
                    if (selected_computers_list.Rows[i]["checkbox"].ToString() == "True")
                    {
                        // The server answers with a CheckState. Checked or Indeterminate means the
                        // computer is added, Indeterminate also puts its name on the removal list,
                        // and Unchecked skips it.
                        CheckState computer_availability = appserver.is_computer_available( selected_computers_list.Rows[i]["computer"].ToString(), "deploy");
                        if (computer_availability == CheckState.Checked || computer_availability == CheckState.Indeterminate)// If computers are not added for deployment or not added to wishlist
                        {
                            // Each computer gets the chosen domain's name, has set_added_on
                            // applied, and starts with the status "Yet to deploy".
                            computer com = new computer(selected_computers_list.Rows[i]["computer"].ToString(), current_domain.get_domain_name());
                            com.set_added_on();
                            com.set_deployment_status("Yet to deploy","");
                            install_computers.Add(com);
                        }
                        if (computer_availability == CheckState.Indeterminate)// If computers are added to wishlist and then added to deployment , they are removed from wishlist
                        {
                            computers_to_remove.Add(selected_computers_list.Rows[i]["computer"].ToString());
                        }
                    }
                }
                // Both tables are emptied before the list goes to the server. Setting DialogResult
                // Yes then closes the modal form.
                all_computers_list.Clear();
                selected_computers_list.Clear();
                appserver.add_computer_deploy(install_computers);
                this.DialogResult = DialogResult.Yes;
            }
        }
        /******** Adding to wiishlist *********/
        private void add_button_Click(object sender, EventArgs e)
        {
            // Works like deploy_button_Click, but passes a different availability argument, calls
            // add_computer_wishlist and returns DialogResult OK. New entries here also start as
            // "Yet to deploy".
            if (selected_computers_count > 0)
            {
                wishlist_computers.Clear();
                computers_to_remove.Clear();
                all_search_textbox.Text = "";
                selected_search_textbox.Text = "";
                for (int i = 0; i < selected_computers_list.Rows.Count; i++)
                {
                    if (selected_computers_list.Rows[i]["checkbox"].ToString() == "True")
                    {
                        CheckState computer_availability = appserver.is_computer_available(selected_computers_list.Rows[i]["computer"].ToString(),"yet to install");
                        if (computer_availability == CheckState.Checked || computer_availability == CheckState.Indeterminate)// If computers are not added for deployment or not added to wishlist
                        {
                            computer com = new computer(selected_computers_list.Rows[i]["computer"].ToString(), current_domain.get_domain_name());
                            com.set_added_on();
                            com.set_deployment_status("Yet to deploy", "");
                            wishlist_computers.Add(com);
                        }
                        if (computer_availability == CheckState.Indeterminate)// If computers are added to deploy and then added to wishlist , they are removed from deploy , so that duplicacy is avoided
                        {
                            computers_to_remove.Add(selected_computers_list.Rows[i]["computer"].ToString());
                        }
                    }
                }
                all_computers_list.Clear();
                selected_computers_list.Clear();
                appserver.add_computer_wishlist(wishlist_computers);
                this.DialogResult = DialogResult.OK;
            }
        }

        /* Searching icon for filtering computer names as per user's textbox input */
        private void all_search_button_Click(object sender, EventArgs e)
        {
            // Only when rows are loaded does the icon show and focus the hidden, read-only search
            // box. Its Leave handler hides the box again if it is left empty.
            if (all_computers_list.Rows.Count > 0)
            {
                if (all_search_textbox.ReadOnly == true)
                {
                    all_search_textbox.Visible = true;
                    all_search_textbox.ReadOnly = false;
                    this.ActiveControl = all_search_textbox;
                }
            }
        }

        private void selected_search_button_Click(object sender, EventArgs e)
        {
            // Works the same way for the right list, and only when it has rows.
            if (selected_computers_list.Rows.Count > 0)
            {
                if (selected_search_textbox.ReadOnly == true)
                {
                    selected_search_textbox.Visible = true;
                    selected_search_textbox.ReadOnly = false;
                    this.ActiveControl = selected_search_textbox;
                }
            }
        }

        /* Adding computers manually */
        private void manual_comp_add_txt_TextChanged(object sender, EventArgs e)
        {
            // Runs only while the manual checkbox is ticked. The text is split on commas, and each
            // part is looked up in the selected table with single quotes doubled for the filter
            // expression. The number of parts is then added to selected_computers_count, and the
            // box is set back to the placeholder text.
            if (manual_comp_list_checkbox.Checked)
            {
                List<string> comps_array = manual_comp_add_txt.Text.Split(',').ToList();
                for (int i = 0; i < comps_array.Count; i++)
                {
                    if (selected_computers_list.Select("computer='" + comps_array[i].Replace("'", "''") + "'").Length != 0)
                    {
                        selected_computers_list.Rows.Add(comps_array[i]);
                    }
                }
                selected_computers_count += comps_array.Count;
                manual_comp_add_txt.Text = Resource.manual_comp_txt;
            }
        }

        /// <summary>
        /// Does a linear, exact, case-sensitive match against the computer column of the whole
        /// table, whatever filter is active. Callers use it to keep a name from being listed twice.
        /// </summary>
        private bool is_comp_present_in_selected_list(string comp_name) 
        {
            bool present = false;
            for (int i = 0; i < selected_computers_list.Rows.Count; i++)
            {
                if (selected_computers_list.Rows[i]["computer"].ToString() == comp_name)
                {
                    present = true;
                    return present;
                }
            }
            return present;
        }

        private void manual_comp_list_checkbox_CheckedChanged(object sender, EventArgs e)
        {
            if (manual_comp_list_checkbox.Checked == true)
            {
                // The placeholder text is treated as empty input.
                if (manual_comp_add_txt.Text != Resource.manual_comp_txt)
                {
                    // Names are split on commas and trimmed, and a name that is already listed is
                    // skipped. For example, "pc1, pc2,pc1" adds pc1 and pc2 and raises both
                    // counters by 2. Manually added names start ticked, so they count as
                    // confirmed.
                    List<string> comps_array = manual_comp_add_txt.Text.Split(',').ToList();
                    for (int i = 0; i < comps_array.Count; i++)
                    {
                        comps_array[i] = comps_array[i].Trim();
                        if (!is_comp_present_in_selected_list(comps_array[i]))
                        {
                            selected_computers_list.Rows.Add("True", comps_array[i]);
                            confirmed_computers++;
                            selected_computers_count++;
                        }
                    }
                    if (comps_array.Count > 0)
                    {
                        selected_computers.Columns[0].Width = 30;//Width of checkbox column in computer list
                        selected_computers.Columns[1].Width = 200;//width of domain column in computer list
                    }
                    
                    manual_comp_add_txt.Text = Resource.manual_comp_txt;
                    //resetting the text while the checkbox is ticked makes the TextChanged handler count the placeholder once
                    selected_computers_count -= 1;
                    
                    // Unticking re-enters this handler with Checked false, and that call does
                    // nothing.
                    manual_comp_list_checkbox.Checked = false;
                    unlock_buttons();
                    if (comps_array.Count > 0)
                    {
                        user_info_panel.SendToBack();
                    }
                    // Syncs the right header from the two counters in the same way the tick
                    // handlers do.
                    if (selected_computers_count == confirmed_computers)
                    {
                        selected_computers_checkbox.Checked = true;
                        unlock_buttons();
                    }
                    else if (confirmed_computers == 0)
                    {
                        selected_computers_checkbox.Checked = false;
                        lock_buttons();
                    }
                    else if ((confirmed_computers) < selected_computers_count)
                    {
                        if (selected_computers_checkbox.Checked == true)
                        {
                            selected_computers_checkbox.CheckState = CheckState.Indeterminate;
                        }
                        unlock_buttons();
                    }
                }
                else
                {
                    // This also re-enters the handler with false before the user is told the box
                    // was empty.
                    manual_comp_list_checkbox.Checked = false;
                    m.showmessage("You haven't entered any computer name.", 3);
                }
            }
        }

        private void manual_comp_add_txt_Enter(object sender, EventArgs e)
        {
            // The placeholder is cleared for typing only after a domain has loaded computers.
            if (manual_comp_add_txt.Text == Resource.manual_comp_txt)
            {
                if (all_computers_count > 0)
                {
                    manual_comp_add_txt.Enabled = true;
                    manual_comp_add_txt.Text = "";
                    manual_comp_add_txt.ForeColor = Color.Black;
                }
            }
        }

        private void manual_comp_Add_txt_Leave(object sender, EventArgs e)
        {
            // If the box is left empty, the gray placeholder is put back. The box stays enabled
            // only while computers are loaded.
            if (manual_comp_add_txt.Text == "")
            {
                if (all_computers_count == 0)
                {
                    manual_comp_add_txt.Enabled = false;
                }
                else 
                {
                    manual_comp_add_txt.Enabled = true;
                }
                manual_comp_add_txt.Text = Resource.manual_comp_txt;
                manual_comp_add_txt.ForeColor = Color.DarkGray;
            }
        }

        /********* Textbox search functionalities for all computers and selected computers *********/
        private void all_search_textbox_TextChanged(object sender, EventArgs e)
        {
            // LIKE with % on both sides matches the text anywhere in the name, and single quotes
            // are doubled, so o'neil becomes computer like '%o''neil%'. The grid then holds only
            // matching rows, so an empty grid brings the "No computers found" panel to the front.
            all_computers_list.DefaultView.RowFilter = "computer like '%" + all_search_textbox.Text.Replace("'", "''") + "%'";
            if (all_computers.Rows.Count == 0)
            {
                all_computers_user_info.BringToFront();
            }
            else 
            {
                all_computers_user_info.SendToBack();
            }
        }

        private void all_search_textbox_Enter(object sender, EventArgs e)
        {
            // A box reached by tabbing is opened only when there are rows to search.
            if (all_computers_list.Rows.Count > 0)
            {
                if (all_search_textbox.ReadOnly == true)
                {
                    all_search_textbox.ReadOnly = false;
                    all_search_textbox.Visible = true;
                }
            }
        }

        private void all_search_textbox_Leave(object sender, EventArgs e)
        {
            // Only an empty box is hidden again, and its filter is cleared so that every row
            // shows. A box left with text keeps filtering.
            if (all_search_textbox.Text == "")
            {
                all_search_textbox.ReadOnly = true;
                all_search_textbox.Visible = false;
                all_computers_list.DefaultView.RowFilter = string.Empty;
            }
        }

        private void selected_search_textbox_TextChanged(object sender, EventArgs e)
        {
            // Applies the same filter to the right table. There is no "no results" panel on this
            // side.
            selected_computers_list.DefaultView.RowFilter = "computer like '%" + selected_search_textbox.Text.Replace("'", "''") + "%'";
        }

        private void selected_search_textbox_Enter(object sender, EventArgs e)
        {
            if (selected_computers_list.Rows.Count > 0)
            {
                if (selected_search_textbox.ReadOnly == true)
                {
                    selected_search_textbox.ReadOnly = false;
                    selected_search_textbox.Visible = true;
                }
            }
        }

        private void selected_search_textbox_Leave(object sender, EventArgs e)
        {
            if (selected_search_textbox.Text == "")
            {
                selected_search_textbox.ReadOnly = true;
                selected_search_textbox.Visible = false;
                selected_computers_list.DefaultView.RowFilter = string.Empty;
            }
        }

        private void no_domain_selected_Paint(object sender, PaintEventArgs e)
        {
            // Draws only the top edge, just below the header strip.
            e.Graphics.DrawLine(light_border_pen, 0, 0, no_domain_selected.Width - 1, 0);
        }
        /* Checkbox column click handling for selected computers */
        private void selected_computers_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Toggles the tick of one right-grid row and moves confirmed_computers by one. It then
            // syncs the right header the same way selected_computers_CellMouseUp does.
            if (e.ColumnIndex == 0)
            {
                if (selected_computers.Rows[e.RowIndex].Cells[0].Value.ToString() == "True")
                {
                    selected_computers.Rows[e.RowIndex].Cells[0].Value = CheckState.Unchecked;
                    confirmed_computers--;
                }
                else if (selected_computers.Rows[e.RowIndex].Cells[0].Value.ToString() == "False")
                {
                    selected_computers.Rows[e.RowIndex].Cells[0].Value = CheckState.Checked;
                    confirmed_computers++;
                }
                if (selected_computers_count == confirmed_computers)
                {
                    selected_computers_checkbox.Checked = true;
                    unlock_buttons();
                }
                else if (confirmed_computers == 0)
                {
                    selected_computers_checkbox.Checked = false;
                    lock_buttons();
                }
                else if ((confirmed_computers) < selected_computers_count)
                {
                    if (selected_computers_checkbox.Checked == true)
                    {
                        selected_computers_checkbox.CheckState = CheckState.Indeterminate;
                    }
                    unlock_buttons();
                }
            }
        }

        /// <summary>
        /// Writes the header's state into each table row whose grid row at the same index is
        /// visible. It does not change confirmed_computers.
        /// </summary>
        private void selected_computers_checkbox_CheckedChanged(object sender, EventArgs e)
        {
            if (selected_computers_count > 0)
            {
                for (int i = 0; i < selected_computers_count; i++)
                {
                    if(selected_computers.Rows[i].Visible == true)
                        selected_computers_list.Rows[i]["checkbox"] = selected_computers_checkbox.Checked;
                }
            }
            else 
            {
                selected_computers_checkbox.Checked = false;
            }
        }

        /// <summary>
        /// Applies the header's state to each visible row. The table row is reached through
        /// DataBoundItem because a filter makes grid indexes differ from table indexes. Only rows
        /// that change move confirmed_computers, so applying the same state again is harmless: with
        /// 4 rows, 3 ticked and the header then ticked, confirmed goes from 3 to 4.
        /// </summary>
        private void selected_computers_checkbox_header_CheckedChanged(object sender, EventArgs e)
        {
            if (selected_computers_count > 0)
            {
                // Only the rows the search filter shows are in the grid; each is changed in its
                // own table row.
                for (int i = 0; i < selected_computers.Rows.Count; i++)
                {
                    if (selected_computers.Rows[i].Visible == true)
                    {
                        DataRow selected_row = ((DataRowView)selected_computers.Rows[i].DataBoundItem).Row;
                        // Both sides are compared as "True" or "False" strings.
                        if (selected_row["checkbox"].ToString() != selected_computers_checkbox.Checked.ToString())
                        {
                            selected_row["checkbox"] = selected_computers_checkbox.Checked;
                            if (selected_computers_checkbox.Checked == true)
                            {
                                confirmed_computers++;
                            }
                            else 
                            {
                                confirmed_computers--;
                            }
                        }
                    }
                }
                // A ticked header unlocks the labels. Unticking calls lock_buttons, which dims
                // them only when confirmed_computers reaches zero or the grid is empty.
                if (selected_computers_checkbox.Checked)
                {
                    unlock_buttons();
                }
                else 
                {
                    lock_buttons();
                }
            }
            else
            {
                // With no selected rows the header is forced off. This re-enters the handler with
                // zero rows and stops there.
                selected_computers_checkbox.Checked = false;
            }
        }

        private void all_computers_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Handles ticks in the left grid on mouse-up over column 0. It flips the row and keeps
            // the right table and all three counters in step.
            if (e.ColumnIndex == 0) // Column at index zero is the checkbox column
            {
                if (all_computers.Rows[e.RowIndex].Cells[0].Value.ToString() == "False")
                {
                    // A name that is already listed, for example one typed in manually, is not
                    // added again, and the left row stays unticked.
                    if (!is_comp_present_in_selected_list(all_computers.Rows[e.RowIndex].Cells[1].Value.ToString()))
                    {
                        all_computers.Rows[e.RowIndex].Cells[0].Value = true;
                        selected_computers_list.Rows.Add(true, all_computers.Rows[e.RowIndex].Cells[1].Value.ToString());
                        confirmed_computers++;
                        selected_computers_count++;
                        selected_computers.Columns[0].Width = 30;//Width of checkbox column in computer list
                        selected_computers.Columns[1].Width = 200;//width of domain column in computer list
                        unlock_buttons();
                        user_info_panel.SendToBack();
                    }
                    all_computers.EndEdit();
                }
                else
                {
                    all_computers.Rows[e.RowIndex].Cells[0].Value = false;
                    // The loop bound is selected_computers_count, which equals the table's row
                    // count, and the loop looks for the row with the same name.
                    for (int i = 0; i < selected_computers_count; i++)
                    {
                        DataRow selected_row = selected_computers_list.Rows[i];
                        if (selected_row["computer"].ToString() == all_computers.Rows[e.RowIndex].Cells[1].Value.ToString())
                        {
                            selected_computers_count--;
                            // A row unticked in the selected list is no longer counted as confirmed.
                            if (selected_row["checkbox"].ToString() == "True")
                                confirmed_computers--;
                            // Rows added by Rows.Add are in the Added state, so Delete removes
                            // them from the collection at once. The loop breaks here because the
                            // match is found and the later rows have shifted down.
                            selected_row.Delete();
                            break;
                        }
                    }
                    all_computers.EndEdit();
                }
                /*// Handling the header checkbox state indicating, such that all checkbox are checked or unchecked*/
                if (selected_computers_count == all_computers_count)
                {
                    // The left header mirrors the tick count: all ticked sets Checked, none sets
                    // Unchecked and dims the labels, and a partial count after a full tick shows
                    // Indeterminate. Changing to Checked runs checkbox_header_CheckedChanged,
                    // whose loop finds no visible row left unticked.
                    checkbox_header.CheckState = CheckState.Checked;
                }
                else if (selected_computers_count == 0)
                {
                    checkbox_header.CheckState = CheckState.Unchecked;
                    lock_buttons();
                    user_info_panel.BringToFront();
                }
                else if (checkbox_header.Checked && selected_computers_count < all_computers_count)
                {
                    // Indeterminate keeps Checked true, so this raises no CheckedChanged and no
                    // rows are unticked.
                    checkbox_header.CheckState = CheckState.Indeterminate;
                }

                /* Header checkbox state handling based on computers that are actually available to install or wishlist*/
                if (confirmed_computers == 0)
                {
                    // The right header follows confirmed against selected. These writes meet rows
                    // that already match, so its handler changes nothing.
                    selected_computers_checkbox.Checked = false;
                    lock_buttons();

                }
                else if (selected_computers_count == confirmed_computers)
                {
                    selected_computers_checkbox.Checked = true;
                    unlock_buttons();
                }
                else if ((confirmed_computers) < selected_computers_count)
                {
                    if (selected_computers_checkbox.Checked == true)
                    {
                        // Only a ticked header becomes Indeterminate, which again leaves Checked
                        // true and raises no CheckedChanged.
                        selected_computers_checkbox.CheckState = CheckState.Indeterminate;
                    }
                    unlock_buttons();
                }
                // The hint panel stays in front of the right grid only while the grid has no rows.
                if (selected_computers_count > 0)
                {
                    user_info_panel.SendToBack();
                }
                else
                {
                    user_info_panel.BringToFront();
                }
            }
        }

        /// <summary>
        /// Flips a right-grid row's tick and moves confirmed_computers by one.
        /// selected_computers_count does not change because the row stays listed. For example, with
        /// 3 listed and 3 ticked, unticking one leaves 2 of 3: a ticked header becomes
        /// Indeterminate and the labels stay bright.
        /// </summary>
        private void selected_computers_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                if (selected_computers.Rows[e.RowIndex].Cells[0].Value.ToString() == "True")
                {
                    selected_computers.Rows[e.RowIndex].Cells[0].Value = CheckState.Unchecked;
                    confirmed_computers--;
                }
                else if (selected_computers.Rows[e.RowIndex].Cells[0].Value.ToString() == "False")
                {
                    selected_computers.Rows[e.RowIndex].Cells[0].Value = CheckState.Checked;
                    confirmed_computers++;
                }
                if (selected_computers_count == confirmed_computers)
                {
                    selected_computers_checkbox.Checked = true;
                    unlock_buttons();
                }
                else if (confirmed_computers == 0)
                {
                    selected_computers_checkbox.Checked = false;
                    lock_buttons();
                }
                else if ((confirmed_computers) < selected_computers_count)
                {
                    if (selected_computers_checkbox.Checked == true)
                    {
                        selected_computers_checkbox.CheckState = CheckState.Indeterminate;
                    }
                    unlock_buttons();
                }
            }
        }
    }
}
