/*
 * Edits the FTP server options in a dialog. On load it uses XmlServerOptions when the settings'
 * connection string is empty and ServerOptions otherwise, loads the options, and binds them to the
 * designer's binding source so the controls edit that object directly. If no certificate details
 * are set, TLS is switched off and saved at once. OK commits the edits, checks the port-range
 * input and saves back through the same connection string.
 */
using System;
using System.Windows.Forms;
using GalraNex.FtpServer.Data;
using Net=System.Net;

namespace FtpServerUI
{
	public partial class OptionsForm : Form
	{
		private IServerOptions serverOptions;
		private IServerSettings serverSettings = new XmlServerSettings();
		/// <summary>
		/// Set on load to true only when the certificate file name, password and serial number are
		/// all empty strings.
		/// </summary>
		private bool noCertificate = true;

		public OptionsForm()
		{
			InitializeComponent();
		}



		#region Event Handlers

		private void OptionsForm_Load(object sender, EventArgs e)
		{
			if (serverSettings.ConnectionString == "")
			{
                serverOptions = new XmlServerOptions();
				serverOptions.Load("");
			}
			else
			{
                serverOptions = new ServerOptions(serverSettings.SqLite);
				serverOptions.Load(serverSettings.ConnectionString);
			}

			FillIpHomesComboBox();
            noCertificate = (serverOptions.CertFileName == "" && serverOptions.CertFilePassword == "" && serverOptions.CertSerialNumber == "");
			serverOptionsBindingSource.DataSource = serverOptions;

			// Brings the range controls in line with the checkbox value that binding has just set.
			UpdatePortRangesGroupBox(usePortRangesCheckBox.Checked);

            if (noCertificate)
            {
                allowTlsCheckBox.Checked = false;
                allowTlsCheckBox.Enabled = false;
                noCertLabel.Visible = true;
                if (serverOptions.AllowTls)
                {
                    serverOptions.AllowTls = false;
                    // Saves the corrected flag right away, so it stays off even if the dialog is
                    // then cancelled.
                    serverOptions.Update(serverSettings.ConnectionString);
                }   
            }
        }


		/// <summary>
		/// Returns true only if IPAddress.Parse accepts the text; any exception gives false.
		/// </summary>
		private bool ValidIpAddress(string ipString)
		{
			try
			{
				Net.IPAddress.Parse(ipString);
				return true;
			}
			catch
			{
				return false;
			}
		}

        
        private void FillIpHomesComboBox()
        {
			ipHomesComboBox.Items.Clear();
			ipHomesComboBox.Items.Add("All IPv4");
			ipHomesComboBox.Items.Add("All IPv6");

			// An empty host name resolves the local machine; only its IPv4 and IPv6 addresses are
			// added after the two "All" entries.
			Net.IPHostEntry localHostEntry = Net.Dns.GetHostEntry("");
			foreach (Net.IPAddress ipAddress in localHostEntry.AddressList)
			{
				if (ipAddress.AddressFamily == Net.Sockets.AddressFamily.InterNetworkV6    ||
					ipAddress.AddressFamily == Net.Sockets.AddressFamily.InterNetwork)
						ipHomesComboBox.Items.Add(ipAddress.ToString());
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Pushes pending control edits into serverOptions so that Update saves them.
				serverOptionsBindingSource.EndEdit();

				//validate port ranges
				if (usePortRangesCheckBox.Checked)
				{
					if (routerAddressTextBox.Text != "" && !ValidIpAddress(routerAddressTextBox.Text))
					{
						routerAddressTextBox.Focus();
						throw new Exception("IP Addres appears to be invalid");
					}
					
					// For example, low 5000 with high 4000 is rejected, while equal values pass.
					if (lowPortNumericUpDown.Value > highPortNumericUpDown.Value)
					{
						lowPortNumericUpDown.Focus();
						throw new Exception("Low port cannot be larger than high port");
					}
				}

				if (serverSettings.ConnectionString == "")
					serverOptions.Update("");
				else
					serverOptions.Update(serverSettings.ConnectionString);
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				// Validation failures land here; DialogResult is not set, so the dialog stays open
				// for correction.
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Turns the low port, high port and router address controls and their labels on or off
		/// together.
		/// </summary>
		private void UpdatePortRangesGroupBox(bool onOff)
		{
			lowLabel.Enabled = onOff;
			lowPortNumericUpDown.Enabled = onOff;
			highLabel.Enabled = onOff;
			highPortNumericUpDown.Enabled = onOff;
			routerAddressLabel.Enabled = onOff;
			routerAddressTextBox.Enabled = onOff;
		}

		private void usePortRangesCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UpdatePortRangesGroupBox(usePortRangesCheckBox.Checked);
		}

		private void helpButton_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(this, FtpServerMainForm.HelpFileName, HelpNavigator.Topic, "Options.htm");
		}

		#endregion
	}
}
