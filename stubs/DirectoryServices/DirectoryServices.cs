// STAND-IN for System.DirectoryServices where the Windows one is absent: Mono's own cannot sort a
// search (Sort throws NotImplementedException) and returns binary attributes such as objectGUID
// as text. Only the members the deployment tool calls; each call is a real LDAP operation through
// Novell.Directory.Ldap (shipped with Mono). Paths are LDAP://host[:port][/base DN].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public enum SortDirection { Ascending, Descending }

    public class SortOption
    {
        public string PropertyName { get; set; }
        public SortDirection Direction { get; set; }
    }

    /// <summary>The values of one attribute, binary ones (objectGUID, objectSid) as byte[].</summary>
    public class ResultPropertyValueCollection : ReadOnlyCollectionBase
    {
        internal ResultPropertyValueCollection(IEnumerable<object> values) { foreach (object v in values) InnerList.Add(v); }
        public object this[int index] { get { return InnerList[index]; } }
    }

    public class ResultPropertyCollection
    {
        private readonly Dictionary<string, ResultPropertyValueCollection> values = new Dictionary<string, ResultPropertyValueCollection>(StringComparer.OrdinalIgnoreCase);
        internal void Add(string name, IEnumerable<object> v) { values[name] = new ResultPropertyValueCollection(v); }
        public ResultPropertyValueCollection this[string name]
        {
            get { ResultPropertyValueCollection v; return values.TryGetValue(name, out v) ? v : new ResultPropertyValueCollection(new object[0]); }
        }
    }

    public class PropertyValueCollection
    {
        private readonly ResultPropertyValueCollection values;
        internal PropertyValueCollection(ResultPropertyValueCollection values) { this.values = values; }
        public object Value { get { return values.Count == 0 ? null : values.Count == 1 ? values[0] : values.Cast<object>().ToArray(); } }
    }

    public class PropertyCollection
    {
        private readonly DirectoryEntry entry;
        internal PropertyCollection(DirectoryEntry entry) { this.entry = entry; }
        public PropertyValueCollection this[string propertyName]
        {
            get { return new PropertyValueCollection(entry.Read(propertyName)[propertyName]); }
        }
    }

    public class DirectoryEntry : IDisposable
    {
        internal readonly string Host;
        internal readonly int Port = 389;
        internal readonly string BaseDn = "";
        internal readonly string Username;
        internal readonly string Password;

        public DirectoryEntry(string path) : this(path, null, null) { }

        public DirectoryEntry(string path, string username, string password)
        {
            Path = path;
            Username = username;
            Password = password;
            string rest = path.Substring(path.IndexOf("://", StringComparison.Ordinal) + 3);
            int slash = rest.IndexOf('/');
            if (slash >= 0)
            {
                BaseDn = rest.Substring(slash + 1);
                rest = rest.Substring(0, slash);
            }
            int colon = rest.IndexOf(':');
            Host = colon >= 0 ? rest.Substring(0, colon) : rest;
            if (colon >= 0)
                Port = int.Parse(rest.Substring(colon + 1));
        }

        public string Path { get; }
        /// <summary>
        /// Every access runs a new base-scope search against the server, whereas .NET's
        /// DirectoryEntry loads a property cache once and answers later reads from it.
        /// </summary>
        public PropertyCollection Properties { get { return new PropertyCollection(this); } }

        /// <summary>Connects and binds with the entry's credentials (anonymously without them).</summary>
        internal LdapConnection Connect()
        {
            var connection = new LdapConnection();
            connection.Connect(Host, Port);
            // Without a user name this binds anonymously, whereas .NET's DirectoryEntry binds with
            // the current Windows credentials.
            if (!string.IsNullOrEmpty(Username))
                connection.Bind(LdapConnection.Ldap_V3, Username, Password);
            return connection;
        }

        internal ResultPropertyCollection Read(params string[] attributes)
        {
            var searcher = new DirectorySearcher(this) { SearchScope = LdapConnection.SCOPE_BASE, Filter = "(objectClass=*)" };
            searcher.PropertiesToLoad.AddRange(attributes);
            SearchResult result = searcher.FindOne();
            return result == null ? new ResultPropertyCollection() : result.Properties;
        }

        /// <summary>
        /// Does nothing here, because each operation opens and closes its own connection; .NET's
        /// Dispose releases the underlying directory object.
        /// </summary>
        public void Dispose() { }
    }

    public class SearchResult
    {
        internal SearchResult(string path) { Path = path; Properties = new ResultPropertyCollection(); }
        public string Path { get; }
        public ResultPropertyCollection Properties { get; }
    }

    public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
    {
        internal SearchResultCollection(IEnumerable<SearchResult> results) { foreach (SearchResult r in results) InnerList.Add(r); }
        public SearchResult this[int index] { get { return (SearchResult)InnerList[index]; } }
        public void Dispose() { }
    }

    public class DirectorySearcher : IDisposable
    {
        private static readonly string[] BinaryAttributes = { "objectGUID", "objectSid" };
        private readonly DirectoryEntry root;
        internal int SearchScope = LdapConnection.SCOPE_SUB;

        public DirectorySearcher(DirectoryEntry searchRoot) { root = searchRoot; }

        public string Filter { get; set; } = "(objectClass=*)";
        public int SizeLimit { get; set; }
        /// <summary>
        /// Stored but never read, so searches are not paged, unlike .NET, which pages results when
        /// PageSize is above zero.
        /// </summary>
        public int PageSize { get; set; }
        public SortOption Sort { get; set; } = new SortOption();
        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        public SearchResult FindOne()
        {
            SearchResultCollection results = Find(1);
            return results.Count == 0 ? null : results[0];
        }

        public SearchResultCollection FindAll()
        {
            return Find(SizeLimit);
        }

        private SearchResultCollection Find(int sizeLimit)
        {
            LdapConnection connection = root.Connect();
            try
            {
                var constraints = new LdapSearchConstraints { MaxResults = sizeLimit };
                string[] attributes = PropertiesToLoad.Count == 0 ? null : PropertiesToLoad.Cast<string>().ToArray();
                LdapSearchResults found = connection.Search(root.BaseDn, SearchScope, Filter, attributes, false, constraints);
                var results = new List<SearchResult>();
                while (found.hasMore())
                {
                    LdapEntry entry = found.next();
                    var result = new SearchResult("LDAP://" + root.Host + "/" + entry.DN);
                    foreach (LdapAttribute attribute in entry.getAttributeSet())
                    {
                        bool binary = BinaryAttributes.Contains(attribute.Name, StringComparer.OrdinalIgnoreCase);
                        result.Properties.Add(attribute.Name, binary
                            ? attribute.ByteValueArray.Select(v => (object)(byte[])(Array)v)
                            : attribute.StringValueArray.Cast<object>());
                    }
                    result.Properties.Add("distinguishedName", new object[] { entry.DN });
                    results.Add(result);
                }
                // Sorting happens after the search, comparing each result's first value of the
                // property as text, whereas .NET sends a server-side sort request.
                if (!string.IsNullOrEmpty(Sort.PropertyName))
                {
                    results = results.OrderBy(r => r.Properties[Sort.PropertyName].Count > 0 ? r.Properties[Sort.PropertyName][0].ToString() : "", StringComparer.OrdinalIgnoreCase).ToList();
                    if (Sort.Direction == SortDirection.Descending)
                        results.Reverse();
                }
                return new SearchResultCollection(results);
            }
            finally
            {
                connection.Disconnect();
            }
        }

        public void Dispose() { }
    }
}

namespace System.DirectoryServices.ActiveDirectory
{
    public class ActiveDirectoryObjectNotFoundException : Exception
    {
        public ActiveDirectoryObjectNotFoundException(string message) : base(message) { }
    }

    public class DomainController
    {
        public string Name { get; internal set; }
    }

    public class DomainControllerCollection : ReadOnlyCollectionBase { }

    public class Domain
    {
        public string Name { get; internal set; }
        public DomainControllerCollection DomainControllers { get; } = new DomainControllerCollection();
        public DomainController PdcRoleOwner { get; internal set; }

        /// <summary>This machine is not joined to a domain, so there is no current domain.</summary>
        public static Domain GetCurrentDomain()
        {
            // Throws every time, whereas .NET returns the domain of the current security context
            // and throws only when there is none.
            throw new ActiveDirectoryObjectNotFoundException("The current security context is not associated with an Active Directory domain or forest.");
        }
    }

    public class DomainCollection : ReadOnlyCollectionBase { }

    public class Forest
    {
        public DomainCollection Domains { get; } = new DomainCollection();

        public static Forest GetCurrentForest()
        {
            // Throws every time, like GetCurrentDomain here, whereas .NET throws only when no
            // forest is associated with the current context.
            throw new ActiveDirectoryObjectNotFoundException("The current security context is not associated with an Active Directory domain or forest.");
        }
    }
}
