// STAND-IN for System.DirectoryServices.AccountManagement (not in Mono): only the members the
// deployment tool calls. The domain context is an LDAP server (the directory stand-in set up by
// stubs/directory), reached through System.DirectoryServices; user names are the DNs the
// directory binds with.
using System;
using System.DirectoryServices;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine,
        Domain,
        ApplicationDirectory
    }

    public class PrincipalContext : IDisposable
    {
        public ContextType ContextType { get; }
        public string Name { get; }

        public PrincipalContext(ContextType contextType) : this(contextType, null)
        {
        }

        public PrincipalContext(ContextType contextType, string name)
        {
            ContextType = contextType;
            Name = contextType == ContextType.Machine ? (name ?? Environment.MachineName) : name;
        }

        /// <summary>
        /// The server this context talks to; a machine context that is not joined to a domain has none.
        /// </summary>
        public string ConnectedServer
        {
            get { return ContextType == ContextType.Machine ? "" : Name; }
        }

        /// <summary>
        /// True when the directory accepts a bind with these credentials.
        /// </summary>
        public bool ValidateCredentials(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return false;
            try
            {
                using (var entry = new DirectoryEntry("LDAP://" + Name, userName, password))
                {
                    return entry.Properties["objectClass"].Value != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal DirectoryEntry Root()
        {
            return new DirectoryEntry("LDAP://" + Name);
        }

        public void Dispose()
        {
        }
    }

    public class ComputerPrincipal : IDisposable
    {
        public string Name { get; private set; }
        public string DistinguishedName { get; private set; }

        public static ComputerPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            using (var root = context.Root())
            using (var searcher = new DirectorySearcher(root) { Filter = "(&(objectClass=computer)(cn=" + identityValue + "))" })
            {
                SearchResult result = searcher.FindOne();
                if (result == null)
                    return null;
                return new ComputerPrincipal { Name = identityValue, DistinguishedName = result.Properties["distinguishedName"][0].ToString() };
            }
        }

        public void Dispose()
        {
        }
    }
}
