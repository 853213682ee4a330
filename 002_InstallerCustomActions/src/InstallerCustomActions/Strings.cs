namespace InstallerCustomActions
{
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Strings.resx (the installer's messages).
    /// </summary>
    internal class Strings
    {
        private static readonly ResourceManager resourceMan = new ResourceManager("InstallerCustomActions.Strings", typeof(Strings).Assembly);

        internal static string STR14 { get { return resourceMan.GetString("STR14"); } }
    }
}
