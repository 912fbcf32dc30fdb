/*
 * A small window for typing a query and running it through clsFFDB.QueryExecution, either by
 * clicking EXECUTE or by pressing Enter. A DataTable result is shown in the grid, and any other
 * result is shown as text in the bottom label.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace FFDB
{
    class frmFFDB : Form
    {
        TextBox txtQuery = new TextBox { Dock = DockStyle.Top };
        Button btnExecute = new Button { Text = "EXECUTE", Dock = DockStyle.Top };
        DataGridView dgvSonuÇ = new DataGridView { Dock = DockStyle.Fill };
        Label lblSonuÇ = new Label { Dock = DockStyle.Bottom };

        frmFFDB()
        {
            Text = "FFDB";
            // WinForms docks controls in reverse z-order, so the grid, added first, is docked last
            // and fills whatever space the top and bottom controls leave.
            Controls.AddRange(new Control[] { dgvSonuÇ, lblSonuÇ, btnExecute, txtQuery });
            AcceptButton = btnExecute;
            ActiveControl = txtQuery;
            btnExecute.Click += btnExecute_Click;
        }

        void btnExecute_Click(object sender, EventArgs e)
        {
            object SonuÇ = clsFFDB.QueryExecution(txtQuery.Text);
            dgvSonuÇ.DataSource = SonuÇ as DataTable;
            // A non-table result such as true shows as "True", while a null result gives an empty
            // label, and the grid is cleared because it gets null.
            lblSonuÇ.Text = SonuÇ is DataTable ? "" : Convert.ToString(SonuÇ);
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new frmFFDB());
        }
    }
}
