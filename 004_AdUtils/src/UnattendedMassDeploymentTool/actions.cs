/*
 * Transparent user control with two picture-box buttons on either side of a vertical divider,
 * re-raising their clicks as its own add_computers_clicked and edit_domain_clicked events. The
 * resize handler centres each button in its half, and the paint handler draws the divider at
 * mid-width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UnattendedMassDeploymentTool
{
    public partial class actions : UserControl
    {
        public actions()
        {
            InitializeComponent();
            add_computers_button.Font = new Font("Segoe UI Emoji", 10, FontStyle.Regular);
            edit_domain_button.Font = new Font("Segoe UI Emoji", 10, FontStyle.Regular);
            // The transparent-backcolor style must be enabled before BackColor is set to
            // Transparent, since WinForms rejects that colour otherwise.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;

            ToolTip add = new ToolTip();
            ToolTip edit = new ToolTip();
            
            add.ShowAlways = true;
            edit.ShowAlways = true;
            add.SetToolTip(add_computers_button, "Add Computers");
            edit.SetToolTip(edit_domain_button, "Edit");
        }

        public event EventHandler add_computers_clicked;

        private void add_computers_button_Click(object sender, EventArgs e)
        {
            // The sender passed on is the picture box, not this control.
            add_computers_clicked(sender, e);
        }
        public event EventHandler edit_domain_clicked;

        private void edit_domain_button_Click(object sender, EventArgs e)
        {
            edit_domain_clicked(sender, e);
        }

        private void actions_Paint(object sender, PaintEventArgs e)
        {
            using (Pen divider = new Pen(Color.Gainsboro))
                e.Graphics.DrawLine(divider, new Point(Width/2, 0), new Point(Width/2, Height));
        }

        private void actions_Resize(object sender, EventArgs e)
        {
            // Each button is centred at a quarter or three quarters of the width: at 150x50, the
            // 24px add button lands at (75-12-37, 25-12) = (26, 13).
            add_computers_button.Location = new Point(Width / 2 - add_computers_button.Width / 2 - Width/4, Height / 2 - add_computers_button.Height / 2);
            edit_domain_button.Location = new Point(Width / 2 - edit_domain_button.Width / 2 + Width/4, Height / 2 - edit_domain_button.Height / 2);

        }
    }
}
