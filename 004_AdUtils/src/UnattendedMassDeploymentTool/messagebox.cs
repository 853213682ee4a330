using System.Windows.Forms;

namespace UnattendedMassDeploymentTool
{
    /// <summary>
    /// The tool's message dialog. Type 1 is information, 2 a warning and 3 an error.
    /// </summary>
    public class messagebox
    {
        public DialogResult showmessage(string text, int type)
        {
            MessageBoxIcon icon = type == 3 ? MessageBoxIcon.Error : type == 2 ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
            return MessageBox.Show(text, "Unattended Mass Deployment", MessageBoxButtons.OK, icon);
        }
    }
}
