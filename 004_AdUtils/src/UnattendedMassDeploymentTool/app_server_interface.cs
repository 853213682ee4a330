/*
 * Holds the lists of domains and managed computers in memory and persists them as indented JSON
 * files under the local application data folder. get_saved_domains and get_managed_computers
 * replace the lists from disk, decrypting domain passwords on load through crypto_handler.
 * save_current_state writes both lists back and encrypts the passwords in copies. Between a load
 * and a save, the other methods search, add, replace and remove entries by plain string
 * comparison; nothing reaches disk until save_current_state runs. Failures come back through an
 * err_msg ref string set to "success" on the normal paths, not as exceptions. computer is the
 * serialized record for one machine.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;

namespace UnattendedMassDeploymentTool
{
    public class app_server_interface
    {
        /// <summary>
        /// Both paths are fixed in the constructor; the folder is not created here, so a missing
        /// folder makes the writers in save_current_state throw, and the message ends up in
        /// err_msg.
        /// </summary>
        private string domains_filename;
        private string computers_filename;

        private Dictionary<string, string> domain_password;
        private List<domain> all_domains;
        private List<computer> all_computers;

        public int get_domains_count()
        {
            return all_domains.Count;
        }
        public int get_computers_count()
        {
            return all_computers.Count;
        }

        public app_server_interface()
        {
            domains_filename = Environment.GetEnvironmentVariable("localappdata") + @"\zohomeeting\domains.json";
            computers_filename = Environment.GetEnvironmentVariable("localappdata") + @"\zohomeeting\computers.json";
            domain_password = new Dictionary<string, string>();
            all_domains = new List<domain>();
            all_computers = new List<computer>();
        }



        /// <summary>
        /// Returns null in three cases: no file, a file that deserializes to null, and an error.
        /// Callers tell an error apart by err_msg not being "success". A missing file leaves
        /// all_domains as it was.
        /// </summary>
        public List<domain> get_saved_domains(ref string err_msg)
        {
            try
            {
                if (!File.Exists(domains_filename))
                {
                    err_msg = "success";
                    return null;
                }


                using (StreamReader sr = new StreamReader(domains_filename))
                {
                    string JsonStr = sr.ReadToEnd();
                    all_domains = JsonConvert.DeserializeObject<List<domain>>(JsonStr);
                    sr.Close();

                    if (all_domains == null)
                    {
                        // An empty file holds no domains, like a missing one.
                        all_domains = new List<domain>();
                        err_msg = "success";
                        return null;
                    }
                    else
                    {
                        // Passwords are decrypted in place, so the list in memory holds plain
                        // text; each stored password must be text that EncryptString produced, or
                        // DecryptString's failure lands in the catch.
                        for (int i = 0; i < all_domains.Count; i++)
                        {
                            SecureString Password = crypto_handler.DecryptString(all_domains[i].get_password());
                            all_domains[i].set_password(crypto_handler.ToInsecureString(Password));
                        }
                    }

                    err_msg = "success";
                    return all_domains;
                }
            }
            catch (Exception ex)
            {
                err_msg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the list's own object for the first exact, case-sensitive name match, so changes
        /// to it change the stored domain; null when nothing matches.
        /// </summary>
        public domain get_domain(string domain_name)
        {
            for (int i = 0; i < all_domains.Count; i++)
            {
                if (all_domains[i].get_domain_name() == domain_name)
                {
                    return all_domains[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Same contract as get_saved_domains: null with "success" for a missing or empty file,
        /// null with the exception message on error; computer records carry no encrypted fields.
        /// </summary>
        public List<computer> get_managed_computers(ref string err_msg)
        {
            try
            {
                if (!File.Exists(computers_filename))
                {
                    err_msg = "success";
                    return null;
                }


                using (StreamReader sr = new StreamReader(computers_filename))
                {
                    string json_string = sr.ReadToEnd();
                    all_computers = JsonConvert.DeserializeObject<List<computer>>(json_string);
                    sr.Close();

                    if (all_computers == null)
                    {
                        all_computers = new List<computer>();
                        err_msg = "success";
                        return null;
                    }

                    err_msg = "success";
                    return all_computers;
                }
            }
            catch (Exception ex)
            {
                err_msg = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Returns true on every path, including failure; callers must read err_msg to learn
        /// whether both files were written.
        /// </summary>
        public bool save_current_state(ref string err_msg)
        {
            Boolean append = false;
            try
            {
                string domains_json_string;
                string computers_json_string;

                //domains
                // The file gets copies with the passwords encrypted; the domains in memory keep theirs.
                List<domain> stored_domains = new List<domain>();
                // Copies are built so that the encrypted passwords go only to the file, while
                // all_domains keeps the plain-text passwords that is_domain_unaltered compares.
                for (int i = 0; i < all_domains.Count; i++)
                {
                    stored_domains.Add(new domain(all_domains[i].get_domain_name(), all_domains[i].get_domain_FQDN(), all_domains[i].get_domain_controller_name(), all_domains[i].get_username(), crypto_handler.EncryptString(crypto_handler.ToSecureString(all_domains[i].get_password()))));
                }
                domains_json_string = JsonConvert.SerializeObject(stored_domains, Formatting.Indented);
                // append is true only when the file is absent, where appending and creating are
                // the same; an existing file is opened with append false, so each save truncates
                // it and replaces its content.
                if (!File.Exists(domains_filename))
                {
                    append = true;
                }
                using (StreamWriter sw = new StreamWriter(domains_filename, append))
                {
                    sw.Write(domains_json_string);
                    sw.Close();
                }


                //computers
                append = false;
                // Computers are written as they are; if the domains file was written and this part
                // throws, the two files can disagree until the next save.
                computers_json_string = JsonConvert.SerializeObject(all_computers, Formatting.Indented);
                if (!File.Exists(computers_filename))
                {
                    append = true;
                }
                using (StreamWriter sw = new StreamWriter(computers_filename, append))
                {
                    sw.Write(computers_json_string);
                    sw.Close();
                }


                err_msg = "success";
            }
            catch (Exception ex)
            {
                err_msg = ex.Message;
            }

            return true;
        }



        /* ------------------------------------------ add domain part ---------------------------------- */
        public bool add_domain(domain d)
        {
            // No duplicate check is made; the domain is appended even if one with the same name or
            // controller already exists.
            all_domains.Add(d);
            return true;
        }
        /// <summary>
        /// True when any stored domain already uses this controller name; domain names are not
        /// compared.
        /// </summary>
        public bool is_domain_available(string domain_controller_name)
        {
            for (int i = 0; i < all_domains.Count; i++)
            {
                if (all_domains[i].get_domain_controller_name() == domain_controller_name)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only if one stored domain matches name, controller, username and password, all by
        /// exact comparison of the in-memory plain-text values; the FQDN is not compared.
        /// </summary>
        public bool is_domain_unaltered(domain d)
        {
            for (int i = 0; i < all_domains.Count; i++)
            {
                if (all_domains[i].get_domain_name() == d.get_domain_name() && all_domains[i].get_domain_controller_name() == d.get_domain_controller_name() && all_domains[i].get_username() == d.get_username() && all_domains[i].get_password() == d.get_password())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Replaces the first domain whose name matches; with no match the list is unchanged and
        /// the result is still true.
        /// </summary>
        public bool edit_domain(string old_domain_name, domain new_domain_obj)
        {
            for (int i = 0; i < all_domains.Count; i++)
            {
                if (all_domains[i].get_domain_name() == old_domain_name)
                {
                    all_domains[i] = new_domain_obj;
                    break;
                }
            }
            return true;
        }
        /// <summary>
        /// Removes only the first domain with this name; computers of that domain stay until
        /// remove_computers_of_domain is called.
        /// </summary>
        public bool remove_domain(string domain_name)
        {
            for (int i = 0; i < all_domains.Count; i++)
            {
                if (all_domains[i].get_domain_name() == domain_name)
                {
                    all_domains.RemoveAt(i);
                    break;
                }
            }
            return true;
        }
        /// <summary>
        /// Removes every computer of the domain; i-- makes the loop re-check the slot the removal
        /// shifted into, so for [A, A, B] both A entries go, where a plain loop would skip the
        /// second.
        /// </summary>
        public bool remove_computers_of_domain(string domain_name)
        {
            for (int i = 0; i < all_computers.Count; i++)
            {
                if (all_computers[i].get_domain_name() == domain_name)
                {
                    all_computers.RemoveAt(i);
                    i--;
                }
            }

            return true;
        }
        /* ------------------------------------------ add domain part end ------------------------------ */





        /* ------------------------------------------ main-domain combo box ---------------------------- */
        public List<string> get_domain_list()
        {
            // Names come out in list order, which is the load order followed by additions.
            List<string> list = new List<string>();

            for (int i = 0; i < all_domains.Count; i++)
            {
                list.Add(all_domains[i].get_domain_name());
            }

            return list;
        }
        /* ------------------------------------------ main-domain combo box end ------------------------ */






        /* ------------------------------------------ deploy computers option  ---------------------------------------- */
        public bool add_computer_deploy(List<computer> computers)
        {
            // Appends every given computer as it is, with no duplicate check;
            // add_computer_wishlist below does exactly the same.
            for (int i = 0; i < computers.Count; i++)
            {
                all_computers.Add(computers[i]);
            }
            return true;
        }
        /* ------------------------------------------ deploy computers option end ------------------------------------ */






        /* --------------------------------------------------- wishlist option --------------------------------------- */
        public bool add_computer_wishlist(List<computer> computers)
        {
            for (int i = 0; i < computers.Count; i++)
            {
                all_computers.Add(computers[i]);
            }
            return true;
        }
        /* ---------------------------------------------- wishlist option end ---------------------------------------- */






        /* --------------------------------------------------- deployment part --------------------------------------- */
        public void update_deployment_status(string computer_name, string domain_name, string status, string remarks)
        {
            // Updates the first computer matching both name and domain; if none matches, nothing
            // changes and no error is reported.
            for (int i = 0; i < all_computers.Count; i++)
            {
                if (all_computers[i].get_computer_name() == computer_name && all_computers[i].get_domain_name() == domain_name)
                {
                    all_computers[i].set_deployment_status(status, remarks);
                    return;
                }
            }
        }
        public string get_previous_deployment_status(string computer_name, string domain_name)
        {
            for (int i = 0; i < all_computers.Count; i++)
            {
                if (all_computers[i].get_computer_name() == computer_name && all_computers[i].get_domain_name() == domain_name)
                {
                    return all_computers[i].get_deployment_status();
                }
            }
            // The empty string is also the status a newly constructed computer starts with, so
            // callers cannot tell an unknown computer from one with no status yet.
            return "";
        }
        /* ------------------------------------------------ deployment part end -------------------------------- */






        /* --------------------------------------------------- radio buttons part --------------------------------------- */
        public CheckState is_computer_available(string computer_name, string deployment_format)
        {
            // Matches by computer name only and acts on the first match. Checked means no such
            // computer is stored. For the format "Yet to deploy", a stored status starting with
            // "Failed" removes the entry and gives Indeterminate. For any other format, a status
            // of "Yet to deploy" or one starting with "Deployment Failed" does the same. Any other
            // status gives Unchecked.
            for (int i = 0; i < all_computers.Count; i++)
            {
                if (all_computers[i].get_computer_name() == computer_name)
                {
                    if (deployment_format == "Yet to deploy")
                    {
                        if (all_computers[i].get_deployment_status().StartsWith("Failed"))
                        {
                            // Removing inside the loop is fine here because the method returns at
                            // once.
                            all_computers.RemoveAt(i);
                            return CheckState.Indeterminate;
                        }
                        else
                            return CheckState.Unchecked;
                    }
                    else
                    {
                        if (all_computers[i].get_deployment_status() == "Yet to deploy" || all_computers[i].get_deployment_status().StartsWith("Deployment Failed"))
                        {
                            all_computers.RemoveAt(i);
                            return CheckState.Indeterminate;
                        }
                        else
                            return CheckState.Unchecked;
                    }
                }
            }
            return CheckState.Checked;
        }
        /* ------------------------------------------------ radio buttons part end -------------------------------- */






        /*--------------------------------------------------- delete computers part --------------------------------- */
        public bool remove_computer(List<computer> computers)
        {
            // For each given computer, removes the first stored entry with the same name, whatever
            // its domain; names that are not stored are skipped.
            for (int i = 0; i < computers.Count; i++)
            {
                for (int j = 0; j < all_computers.Count; j++)
                {
                    if (computers[i].get_computer_name() == all_computers[j].get_computer_name())
                    {
                        all_computers.RemoveAt(j);
                        break;
                    }
                }
            }
            return true;
        }
        /* ---------------------------------------------- delete computers part end ------------------------------ */
    }




    /*                                                ------ ABSTRACTION FROM SERVER ------                       */
    public class computer
    {
        /// <summary>
        /// Public fields are what Newtonsoft writes to computers.json.
        /// </summary>
        public string computer_name = "";
        public string domain_name = "";
        /// <summary>
        /// Set when the object is created; set_added_on resets it to the current time.
        /// </summary>
        public DateTime added_on = DateTime.Now;

        public string deployment_status = "";
        /// <summary>
        /// Holds the remarks passed with the last status; it is cleared only by the next
        /// set_deployment_status call.
        /// </summary>
        public string result = "";

        public computer(string comp_name, string comp_domain)
        {
            computer_name = comp_name;
            domain_name = comp_domain;
            deployment_status = "";
        }
        /// <summary>
        /// Overwrites both the status and the remarks together; the status strings are the ones
        /// is_computer_available tests with StartsWith.
        /// </summary>
        public void set_deployment_status(string new_status, string new_remarks)
        {
            deployment_status = new_status;
            result = new_remarks;
        }
        public string get_computer_name()
        {
            return computer_name;
        }
        public string get_domain_name()
        {
            return domain_name;
        }
        public string get_deployment_status()
        {
            return deployment_status;
        }
        public string get_result()
        {
            return result;
        }
        public void set_added_on()
        {
            added_on = DateTime.Now;
        }
        public DateTime get_added_on()
        {
            return added_on;
        }
    }
}
