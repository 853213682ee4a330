namespace UnattendedMassDeploymentTool
{
    /// <summary>
    /// A registered domain. The public fields are what Newtonsoft writes to domains.json; the
    /// password is held in plain text in memory and encrypted only in the file.
    /// </summary>
    public class domain
    {
        public string domain_name = "";
        public string domain_FQDN = "";
        public string domain_controller_name = "";
        public string username = "";
        public string password = "";

        public domain(string domain_name, string domain_FQDN, string domain_controller_name, string username, string password)
        {
            this.domain_name = domain_name;
            this.domain_FQDN = domain_FQDN;
            this.domain_controller_name = domain_controller_name;
            this.username = username;
            this.password = password;
        }
        public string get_domain_name() { return domain_name; }
        public string get_domain_FQDN() { return domain_FQDN; }
        public string get_domain_controller_name() { return domain_controller_name; }
        public string get_username() { return username; }
        public string get_password() { return password; }
        public void set_password(string new_password) { password = new_password; }
    }
}
