using System;
using System.Drawing;
using System.Windows.Forms;

namespace InvAddInWiz7
{
	/// <summary>
	/// Shows the product, its version and company, and the install folder that Connect puts into
	/// mPath before showing it.
	/// </summary>
	public class AboutBox : Form
	{
		public string mPath = "";

		public AboutBox()
		{
			Label info = new Label();
			info.Name = "info";
			info.SetBounds( 12, 12, 376, 80 );

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds( 313, 98, 75, 23 );

			this.Text = "About InvAddInWiz7";
			this.ClientSize = new Size( 400, 133 );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Controls.AddRange( new Control[] { info, ok } );
			this.AcceptButton = ok;
			this.CancelButton = ok;
			// mPath is set after construction
			this.Load += delegate
			{
				info.Text = Connect.AddInProductName + "\nVersion " + Connect.LiveUpdateVersion + "\n"
					+ Connect.AddInCompany + "\n\nInstalled in " + mPath;
			};
		}
	}
}
