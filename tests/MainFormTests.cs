/*
 * Drives the deployment tool's main window and its dialogs as a user would, reaching private
 * controls and handlers through reflection. The dialogs run modally, so the test queues a WinForms
 * timer first with Answer or AnswerMessageBox and then calls the private handler that opens the
 * dialog. The timer ticks on the UI thread inside the dialog's message loop, fills in fields,
 * clicks buttons and closes the dialog, which lets the handler call return. The constructor points
 * localappdata at a fresh folder, so each test starts without saved domains. Dispose disposes
 * every form still open.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using UnattendedMassDeploymentTool;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The window as a user drives it, under Xvfb, against the directory stand-in: dialogs are
    /// answered by a timer on the UI thread while the window waits on them.
    /// </summary>
    [Collection("stand-ins")]
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Flags for private instance fields and methods, which are read through reflection.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        /// <summary>
        /// A distinguished name is used as the user name. The agent command lines later expect it
        /// after CORP\.
        /// </summary>
        private const string User = "cn=Administrator,cn=Users,dc=corp,dc=local";
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string domainsFile;

        public MainFormTests()
        {
            // Set before any app_server_interface is created in this test. The domains file path
            // is then read from a private field of a fresh instance.
            Environment.SetEnvironmentVariable("localappdata", dataDir);
            // The stored path uses backslashes, so every file access in this class replaces them
            // with forward slashes to match the Mono path form.
            domainsFile = (string)typeof(app_server_interface).GetField("domains_filename", Private).GetValue(new app_server_interface());
            // On Windows the meeting application has made this folder.
            Directory.CreateDirectory(Path.GetDirectoryName(domainsFile.Replace('\\', '/')));
        }

        public void Dispose()
        {
            // ToList copies the collection first, because disposing a form removes it from
            // OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, Private).GetValue(target);
        }

        private static void Call(object target, string name, params object[] args)
        {
            // Public is included as well, so handlers of either visibility can be invoked.
            target.GetType().GetMethod(name, Private | BindingFlags.Public).Invoke(target, args);
        }

        /// <summary>Runs answer on the first open form of type T once ready says so, while the caller's dialog is up.</summary>
        private static void Answer<T>(Func<T, bool> ready, Action<T> answer) where T : Form
        {
            // Polls every 100 ms, but only while a message loop runs, that is, while the caller's
            // modal dialog is open. The ready callback lets it wait for asynchronous loading.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            DateTime until = DateTime.Now.AddSeconds(60);
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                // After 60 seconds it closes whatever form of type T is open, so a dialog that
                // never becomes ready cannot block the test forever.
                if (DateTime.Now > until)
                {
                    timer.Stop();
                    form?.Close();
                }
                else if (form != null && ready(form))
                {
                    timer.Stop();
                    answer(form);
                }
            };
            timer.Start();
        }

        private static System.Windows.Forms.Timer AnswerMessageBox(Action<string> seen)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Message boxes are found by type name. The private msgbox_text field is
                // preferred, and the form's Text is used when that field does not exist.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox"));
                if (box == null)
                    return;
                // The timer stops after the first box it sees, so each call answers one box. The
                // timer is returned so the caller can stop it when no box appears.
                timer.Stop();
                seen(box.GetType().GetField("msgbox_text", Private)?.GetValue(box) as string ?? box.Text);
                box.Close();
            };
            timer.Start();
            return timer;
        }

        private void AddDomain(main_form window, string password, Action<add_domain_form> afterAdd = null)
        {
            // Queued before add_or_edit_domain opens the dialog modally. Because ready always
            // returns true, the fields are filled as soon as the dialog appears.
            Answer<add_domain_form>(f => true, f =>
            {
                ((TextBox)Field(f, "domain_name_txt")).Text = "CORP";
                ((TextBox)Field(f, "Domain_FQDN_txt")).Text = "corp.local";
                ((TextBox)Field(f, "domain_controller_name_txt")).Text = "dc01.corp.local";
                ((TextBox)Field(f, "username_txt")).Text = User;
                ((TextBox)Field(f, "password_txt")).Text = password;
                // The add click starts the credential check, and afterAdd runs right after that
                // click, while the check is still running.
                Call(f, "add_button_Click", f, EventArgs.Empty);
                afterAdd?.Invoke(f);
            });
            // Passing null opens the dialog to add a domain, while passing a saved domain (as the
            // edit step below does) opens it for editing.
            Call(window, "add_or_edit_domain", new object[] { null });
        }

        [Fact]
        public void DomainIsValidatedSavedEncryptedEditedAndRemoved()
        {
            var window = new main_form();
            window.Show();
            string message = null;
            AnswerMessageBox(text => message = text);
            // A wrong password makes validation fail. A box shows the error, and no domains file
            // is written.
            AddDomain(window, "wrong");
            Assert.Equal("credential validation failed", message);
            Assert.False(File.Exists(domainsFile.Replace('\\', '/')));

            AddDomain(window, "Passw0rd!");
            JArray saved = JArray.Parse(File.ReadAllText(domainsFile.Replace('\\', '/')));
            Assert.Equal("CORP", (string)saved[0]["domain_name"]);
            // The file holds something other than the plain password, yet loading it through
            // app_server_interface returns the plain text, so the password is transformed on save
            // and restored on load.
            Assert.NotEqual("Passw0rd!", (string)saved[0]["password"]);
            Assert.Equal("Passw0rd!", new app_server_interface().get_saved_domains(ref message)[0].get_password());

            // The edit sets only the FQDN, controller and password. The other fields keep the
            // values of the domain passed in below.
            Answer<add_domain_form>(f => true, f =>
            {
                ((TextBox)Field(f, "Domain_FQDN_txt")).Text = "corp.local";
                ((TextBox)Field(f, "domain_controller_name_txt")).Text = "localhost";
                ((TextBox)Field(f, "password_txt")).Text = "Passw0rd!";
                Call(f, "add_button_Click", f, EventArgs.Empty);
            });
            Call(window, "add_or_edit_domain", new app_server_interface().get_saved_domains(ref message)[0]);
            Assert.Equal("localhost", new app_server_interface().get_saved_domains(ref message)[0].get_domain_controller_name());

            // The saved domain is removed, so a fresh load returns an empty list.
            Call(window, "remove_domain_button_Click", window, EventArgs.Empty);
            Assert.Empty(new app_server_interface().get_saved_domains(ref message));

            // Closed while the check runs: its end shows nothing.
            message = null;
            BackgroundWorker validator = null;
            System.Windows.Forms.Timer boxes = AnswerMessageBox(text => message = text);
            AddDomain(window, "wrong", f =>
            {
                // The dialog's BackgroundWorker is captured before the close, so the loop below
                // can wait for it to finish.
                validator = (BackgroundWorker)Field(f, "domain_validator");
                Call(f, "close_button_Click", f, EventArgs.Empty);
            });
            // Pumps messages for up to 30 seconds (300 × 100 ms) so the worker's completion runs
            // on the UI thread. One more DoEvents flushes anything it posted.
            for (int i = 0; i < 300 && validator.IsBusy; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Application.DoEvents();
            boxes.Stop();
            // The dialog was closed during the check, so its end must show no message box.
            Assert.Null(message);
        }

        [Fact]
        public void SavingKeepsThePasswordsInMemoryPlain()
        {
            var server = new app_server_interface();
            server.add_domain(new domain("CORP", "corp.local", "dc01.corp.local", User, "Passw0rd!"));
            string err_msg = "";
            // Saving twice checks that neither save leaves the stored form in memory. Both the
            // live domain and a fresh load give the plain password.
            server.save_current_state(ref err_msg);
            server.save_current_state(ref err_msg);
            Assert.Equal("Passw0rd!", server.get_domain("CORP").get_password());
            Assert.Equal("Passw0rd!", new app_server_interface().get_saved_domains(ref err_msg)[0].get_password());
        }
    
        /// <summary>Clicks the box of the computer in the dialog's list (all_computers or selected_computers).</summary>
        private static void ClickBox(add_computers_form f, string list, string name)
        {
            var grid = (DataGridView)Field(f, list);
            // Finds the row whose second column holds the name, then sends a left-button mouse-up
            // on its first cell through the grid's private handler.
            int row = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[1].Value == name).Index;
            Call(f, list + "_CellMouseUp", grid, new DataGridViewCellMouseEventArgs(0, row, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
        }

        /// <summary>True once the dialog has loaded the domain's computers.</summary>
        private static bool Loaded(add_computers_form f)
        {
            // Three or more computers, together with an enabled domain combo box, count as loaded.
            return ((System.Data.DataTable)Field(f, "all_computers_list")).Rows.Count >= 3 && ((ComboBox)Field(f, "domain_list_combobox")).Enabled;
        }

        /// <summary>Waits in the add computers dialog for the domain's computers, ticks these and unticks the last, then clicks the button if it can be reached.</summary>
        private static void ChooseComputers(string button, params string[] ticks)
        {
            Answer<add_computers_form>(Loaded, f =>
            {
                // Each name is ticked and the last name is clicked again. So PC01, PC02, PC03
                // leaves PC01 and PC02 chosen, which is why two rows are expected afterwards.
                foreach (string name in ticks.Concat(new[] { ticks.Last() }))
                    ClickBox(f, "all_computers", name);
                // A user reaches the button only where it lies inside the dialog.
                var control = (Control)Field(f, button.Replace("_Click", ""));
                // The button's bounds are mapped into the dialog's client coordinates. If the
                // button lies outside, the dialog is closed and nothing is chosen.
                if (f.ClientRectangle.Contains(f.RectangleToClient(control.RectangleToScreen(control.ClientRectangle))))
                    Call(f, button, f, EventArgs.Empty);
                else
                    f.Close();
            });
        }

        private static string[] Rows(main_form window)
        {
            var grid = (DataGridView)Field(window, "computers_grid");
            // Joins the name and status columns and sorts the result, so comparisons do not depend
            // on grid order.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "|" + r.Cells[2].Value).OrderBy(r => r).ToArray();
        }

        [Fact]
        public void ComputersAreFetchedWishListedAndKeptAcrossARestart()
        {
            var window = new main_form();
            window.Show();
            AddDomain(window, "Passw0rd!");
            ChooseComputers("add_button_Click", "PC01", "PC02", "PC03");
            // Opens the add computers dialog modally, which ChooseComputers has already queued an
            // answer for.
            Call(window, "add_computers_clicked", window, EventArgs.Empty);
            Assert.Equal(new[] { "PC01|Yet to deploy", "PC02|Yet to deploy" }, Rows(window));
            window.Dispose();

            // The new window is never shown, so its rows come from the state saved by the first
            // window.
            var restarted = new main_form();
            Assert.Equal(new[] { "PC01|Yet to deploy", "PC02|Yet to deploy" }, Rows(restarted));
        }

        [Fact]
        public void SelectedListKeepsCountAcrossDomainChangesUntickingAndSearch()
        {
            var window = new main_form();
            window.Show();
            AddDomain(window, "Passw0rd!");
            Exception failure = null;
            // Failures thrown inside a timer tick would not reach xUnit, so they are caught into
            // failure and asserted after the dialog closes.
            Answer<add_computers_form>(Loaded, f =>
            {
                ClickBox(f, "all_computers", "PC01");
                var domains = (ComboBox)Field(f, "domain_list_combobox");
                // Switching to another domain and back forces a reload. The nested Answer waits
                // until Loaded is true again before it checks the counts.
                domains.SelectedIndex = 0;
                domains.SelectedIndex = 1;
                Answer<add_computers_form>(Loaded, g =>
                {
                    try
                    {
                        var selectedHeader = (CheckBox)Field(g, "selected_computers_checkbox");
                        var allHeader = (CheckBox)Field(g, "checkbox_header");
                        ClickBox(g, "all_computers", "PC01");
                        ClickBox(g, "all_computers", "PC02");
                        ClickBox(g, "selected_computers", "PC01");
                        // Unticking PC01 in the selected list leaves the selected list partly
                        // ticked, so its header shows Indeterminate. Ticking PC01 again from the
                        // main list brings the header back to Checked.
                        Assert.Equal(CheckState.Indeterminate, selectedHeader.CheckState);
                        ClickBox(g, "all_computers", "PC01");
                        Assert.Equal(CheckState.Checked, selectedHeader.CheckState);

                        // Both headers act on the rows a search shows.
                        allHeader.Checked = true;
                        ((TextBox)Field(g, "selected_search_textbox")).Text = "PC03";
                        // With the search showing only PC03, unticking the selected header unticks
                        // only PC03. PC01 and PC02 stay ticked.
                        selectedHeader.Checked = false;
                        var selected = (System.Data.DataTable)Field(g, "selected_computers_list");
                        Assert.Equal(new[] { "PC01|True", "PC02|True", "PC03|False" }, selected.Rows.Cast<System.Data.DataRow>().Select(r => r["computer"] + "|" + r["checkbox"]).OrderBy(r => r));
                        // Unticking the main header empties the selected list, rows hidden by the
                        // search included.
                        allHeader.Checked = false;
                        Assert.Equal(0, selected.Rows.Count);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    // Closing the dialog ends its modal loop, so the add_computers_clicked call
                    // returns.
                    g.Close();
                });
            });
            Call(window, "add_computers_clicked", window, EventArgs.Empty);
            Assert.Null(failure);
        }

        [Fact]
        public void ChosenComputersAreDeployedThroughTheShareAndTheAgent()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string agentLog = Path.Combine(baseDir, "AssistURSInstaller", "agent-commands.log");
            // The installer is extracted into the base folder only when its exe is missing. The
            // zip comes from the web data folder.
            if (!File.Exists(Path.Combine(baseDir, "AssistURSInstaller", "VelraVex.exe")))
                ZipFile.ExtractToDirectory(Path.Combine(Environment.GetEnvironmentVariable("WEB_STANDIN_DATA") ?? "/tmp/web-standin", "files", "installer", "AssistURSInstaller.zip"), baseDir);
            // The agent log and the copied file are removed first, so the checks see only this
            // run.
            File.Delete(agentLog);
            File.Delete("/PC02/ADMIN$/ZA_Access.exe");

            var window = new main_form();
            window.Show();
            AddDomain(window, "Passw0rd!");
            ChooseComputers("deploy_button_Click", "PC01", "PC02", "PC03");
            Call(window, "add_computers_clicked", window, EventArgs.Empty);
            // Waits up to 60 seconds (600 × 100 ms) for the status label, pumping messages so the
            // deployment can report back to the window.
            for (int i = 0; i < 600 && ((Label)Field(window, "status_label")).Text != "Deployment finished."; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.Equal(new[] { "PC01|Deployment Success", "PC02|Deployment Success" }, Rows(window));
            Assert.True(File.Exists("/PC02/ADMIN$/ZA_Access.exe"));
            string commands = File.ReadAllText(agentLog);
            // The agent is invoked once per chosen computer, with the domain-qualified user.
            Assert.Contains(@"\PC01 -u CORP\" + User, commands);
            Assert.Contains(@"\PC02 -u CORP\" + User, commands);
        }
    }
}
