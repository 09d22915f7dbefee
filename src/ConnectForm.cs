/*
 * A modal dialog for an admin URL and password: OK and Cancel close it with their DialogResult,
 * and AdminServerUrl and Password read the text boxes as they stand.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zenranix.RALMETIX
{
	/// <summary>
	/// Asks for the admin interface of a running runtime; the defaults are those of RALMETIXConfig.
	/// </summary>
	public class ConnectForm : Form
	{
		private Label lblAdminServerUrl;
		private TextBox txtAdminServerUrl;
		private Label lblPassword;
		private TextBox txtPassword;
		private Button btnOK;
		private Button btnCancel;

		public ConnectForm()
		{
			InitializeComponent();
		}

		public string AdminServerUrl
		{
			get { return txtAdminServerUrl.Text; }
		}

		public string Password
		{
			get { return txtPassword.Text; }
		}

		private void InitializeComponent()
		{
			this.lblAdminServerUrl = new Label();
			this.txtAdminServerUrl = new TextBox();
			this.lblPassword = new Label();
			this.txtPassword = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// lblAdminServerUrl
			// 
			this.lblAdminServerUrl.AutoSize = true;
			this.lblAdminServerUrl.Location = new Point(12, 15);
			this.lblAdminServerUrl.Name = "lblAdminServerUrl";
			this.lblAdminServerUrl.Text = "Admin URL:";
			// 
			// txtAdminServerUrl
			// 
			this.txtAdminServerUrl.Location = new Point(90, 12);
			this.txtAdminServerUrl.Name = "txtAdminServerUrl";
			this.txtAdminServerUrl.Size = new Size(250, 20);
			this.txtAdminServerUrl.TabIndex = 0;
			this.txtAdminServerUrl.Text = "http://localhost:8090/";
			// 
			// lblPassword
			// 
			this.lblPassword.AutoSize = true;
			this.lblPassword.Location = new Point(12, 41);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new Point(90, 38);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new Size(250, 20);
			this.txtPassword.TabIndex = 1;
			this.txtPassword.Text = "1";
			this.txtPassword.UseSystemPasswordChar = true;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(184, 70);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(265, 70);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// ConnectForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(352, 105);
			this.Controls.Add(this.lblAdminServerUrl);
			this.Controls.Add(this.txtAdminServerUrl);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Connect to runtime";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
