/*
 * Builds the window in code and keeps its grid in step with an app_server_interface that owns the
 * domains and computers. Adding, editing or removing a domain, and closing the computer dialog,
 * each change that object. save_state then writes both files and load_state reads them back before
 * the grid is redrawn. Choosing to deploy hands the domain and the chosen computers to a
 * BackgroundWorker, which runs one DO_DEPLOYMENT per computer and records each result. It reports
 * progress so the grid refreshes on the UI thread, and the state is saved when the run completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AdUtils;
using static AdUtils.JsonHandler;

namespace UnattendedMassDeploymentTool
{
    /// <summary>
    /// The tool's window: the saved domains and their computers with the deployment status, the
    /// domain actions, and the deployment of the computers chosen in add_computers_form.
    /// </summary>
    public class main_form : Form
    {
        /// <summary>
        /// Shared by every handler here and by add_computers_form, which receives it through
        /// set_appserver.
        /// </summary>
        private readonly app_server_interface appserver = new app_server_interface();
        private readonly ComboBox domain_list_combobox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Width = 220 };
        private readonly actions domain_actions = new actions { Location = new Point(240, 4) };
        private readonly Button add_domain_button = new Button { Text = "Add Domain", Location = new Point(400, 12), Width = 110 };
        private readonly Button remove_domain_button = new Button { Text = "Remove Domain", Location = new Point(520, 12), Width = 110 };
        private readonly DataGridView computers_grid = new DataGridView { Location = new Point(12, 64), Size = new Size(760, 380), ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        private readonly Label status_label = new Label { Location = new Point(12, 452), Width = 760 };
        /// <summary>
        /// Progress reporting is on so that deploy_computers, which runs off the UI thread, gets
        /// the grid redrawn through ProgressChanged instead of touching controls itself.
        /// </summary>
        private readonly BackgroundWorker deployer = new BackgroundWorker { WorkerReportsProgress = true };
        /// <summary>
        /// Replaced on each load_state by the list that app_server_interface returns, and kept as
        /// it is when that call gives null.
        /// </summary>
        private List<computer> computers = new List<computer>();

        public main_form()
        {
            Text = "Unattended Mass Deployment";
            ClientSize = new Size(784, 480);
            computers_grid.Columns.Add("computer", "Computer");
            computers_grid.Columns.Add("domain", "Domain");
            computers_grid.Columns.Add("status", "Deployment status");
            computers_grid.Columns.Add("result", "Result");
            Controls.AddRange(new Control[] { domain_list_combobox, domain_actions, add_domain_button, remove_domain_button, computers_grid, status_label });

            add_domain_button.Click += (s, e) => add_or_edit_domain(null);
            remove_domain_button.Click += remove_domain_button_Click;
            domain_actions.edit_domain_clicked += (s, e) => { if (selected_domain() != null) add_or_edit_domain(selected_domain()); };
            domain_actions.add_computers_clicked += add_computers_clicked;
            deployer.DoWork += deploy_computers;
            deployer.ProgressChanged += (s, e) => refresh_computers();
            // Runs on the UI thread after the last computer, and save_state persists the statuses
            // that deploy_computers recorded.
            deployer.RunWorkerCompleted += (s, e) => { save_state(); status_label.Text = "Deployment finished."; };

            // Loading comes last so the controls and grid columns exist before refresh_domains
            // fills them.
            load_state();
        }

        /// <summary>
        /// Reads domains.json and computers.json; the computer list returned is the one the
        /// app_server_interface keeps changing, so the grid shows its live state.
        /// </summary>
        private void load_state()
        {
            string err_msg = "";
            // Both calls share err_msg, so the check below sees only the value left after the
            // second call.
            appserver.get_saved_domains(ref err_msg);
            computers = appserver.get_managed_computers(ref err_msg) ?? computers;
            if (err_msg != "success")
                status_label.Text = err_msg;
            refresh_domains();
        }

        private domain selected_domain()
        {
            // The combobox holds names only, so the domain object is fetched afresh from
            // app_server_interface each time.
            return domain_list_combobox.SelectedItem == null ? null : appserver.get_domain(domain_list_combobox.SelectedItem.ToString());
        }

        private void refresh_domains()
        {
            // The selection is kept by name across the rebuild. If that domain is gone the first
            // one is chosen, and an empty list leaves nothing selected.
            object selected = domain_list_combobox.SelectedItem;
            domain_list_combobox.Items.Clear();
            foreach (string name in appserver.get_domain_list())
                domain_list_combobox.Items.Add(name);
            if (selected != null && domain_list_combobox.Items.Contains(selected))
                domain_list_combobox.SelectedItem = selected;
            else if (domain_list_combobox.Items.Count > 0)
                domain_list_combobox.SelectedIndex = 0;
            refresh_computers();
        }

        private void refresh_computers()
        {
            // The grid is rebuilt from scratch and shows every managed computer, whichever domain
            // is selected.
            computers_grid.Rows.Clear();
            foreach (computer c in computers)
                computers_grid.Rows.Add(c.get_computer_name(), c.get_domain_name(), c.get_deployment_status(), c.get_result());
        }

        /// <summary>
        /// Writes domains.json and computers.json, then shows them as read back.
        /// </summary>
        private void save_state()
        {
            string err_msg = "";
            appserver.save_current_state(ref err_msg);
            if (err_msg != "success")
                new messagebox().showmessage(err_msg, 3);
            // Reloading after saving shows what was written and gives computers the list that
            // app_server_interface now holds.
            load_state();
        }

        private void add_or_edit_domain(domain old_domain)
        {
            using (add_domain_form form = new add_domain_form())
            {
                // Editing pre-fills the name, controller and user, but not the password.
                if (old_domain != null)
                    form.edit_domain_setup(old_domain.get_domain_name(), old_domain.get_domain_controller_name(), old_domain.get_username());
                // Only DialogResult.Yes counts as confirmation, and any other result discards the
                // dialog's input.
                if (form.ShowDialog(this) != DialogResult.Yes)
                    return;
                if (old_domain != null)
                    appserver.edit_domain(old_domain.get_domain_name(), form.get_validated_domain());
                else
                    appserver.add_domain(form.get_validated_domain());
                save_state();
            }
        }

        private void remove_domain_button_Click(object sender, EventArgs e)
        {
            domain d = selected_domain();
            if (d == null)
                return;
            appserver.remove_domain(d.get_domain_name());
            appserver.remove_computers_of_domain(d.get_domain_name());
            save_state();
        }

        private void add_computers_clicked(object sender, EventArgs e)
        {
            using (add_computers_form form = new add_computers_form())
            {
                form.set_appserver(appserver);
                if (selected_domain() != null)
                    form.show_computers_of_domain(selected_domain());
                // Mono scales the dialog for its font, then its children once more: its designed size lays it out anew.
                form.ClientSize = new Size(900, 500);
                DialogResult result = form.ShowDialog(this);
                // OK only saves the chosen computers, while Yes also starts a deployment.
                if (result != DialogResult.OK && result != DialogResult.Yes)
                    return;
                save_state();
                // While a deployment is already running, a second Yes only saves and does not
                // deploy.
                if (result == DialogResult.Yes && !deployer.IsBusy)
                {
                    // save_state read the domains back, so the domain is taken from there.
                    domain d = appserver.get_domain(form.get_current_domain().get_domain_name());
                    status_label.Text = "Deploying...";
                    // A copy of install_computers is passed, so the worker's list stays fixed
                    // after the dialog is disposed at the end of this block.
                    deployer.RunWorkerAsync(new KeyValuePair<domain, List<computer>>(d, new List<computer>(form.install_computers)));
                }
            }
        }

        /// <summary>
        /// Deploys each computer the way the worker does for a batch: the domain's credentials,
        /// the installer files beside the program, one DO_DEPLOYMENT per computer.
        /// </summary>
        private void deploy_computers(object sender, DoWorkEventArgs e)
        {
            var work = (KeyValuePair<domain, List<computer>>)e.Argument;
            domain d = work.Key;
            string baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
            foreach (computer c in work.Value)
            {
                InputJsonTemplate json_obj = new InputJsonTemplate();
                json_obj.command_data.domain_controller_name = d.get_domain_controller_name();
                json_obj.command_data.domain_net_bios_name = d.get_domain_name();
                json_obj.command_data.username = d.get_username();
                json_obj.command_data.password = d.get_password();
                json_obj.command_data.FQDN = d.get_domain_FQDN();
                json_obj.command_data.network = (int)EnumDictionary.NetworkType.Domain;
                json_obj.command_data.remote_pc_name = c.get_computer_name();
                json_obj.command_data.exe_installer_source_file_path = Path.Combine(baseDir, "AssistURSInstaller", "VelraVex.exe");
                json_obj.command_data.iss_source_file_path = Path.Combine(baseDir, "Resource", "Tools", EnumDictionary.EvdezaAssistAgentIss);
                json_obj.command_data.AssistDistributionAgent_binary_file_path = Path.Combine(baseDir, "AssistURSInstaller", EnumDictionary.AssistDistributionAgentExe);
                json_obj.som_data.som_action_id = "INSTALL_UNINSTALL_URS";
                json_obj.som_data.domain_id = d.get_domain_name();
                json_obj.som_data.name = c.get_computer_name();

                // If DO_DEPLOYMENT returns another type, the cast throws InvalidCastException and
                // the remaining computers are not deployed.
                var response = (install_agent_json_response_template)ADOpManager.DoADAction(json_obj.command_data, "DO_DEPLOYMENT", json_obj.som_data);
                // Statuses are keyed by computer and domain name, and the text written here is
                // what the grid's status column shows.
                appserver.update_deployment_status(c.get_computer_name(), d.get_domain_name(),
                    response.is_success ? "Deployment Success" : "Deployment Failed", response.error_message);
                // The percentage is unused. The call only raises ProgressChanged, which redraws
                // the grid on the UI thread while the next computer deploys.
                deployer.ReportProgress(0);
            }
        }
    }
}
