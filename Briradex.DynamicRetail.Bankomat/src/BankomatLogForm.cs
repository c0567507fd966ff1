extern alias BankomatAddIn;

using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Briradex.DynamicRetail
{
	/// <summary>
	/// The log window of the card terminal connection. Its title is the one the Bankomat
	/// constructor looks for, so only one connection runs at a time. It lists the log lines and
	/// shows the line state, the queue sizes and the open balloon.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class BankomatLogForm : Form
	{
		private Label lblProtocol;
		private Label lblState;
		private Label lblQueues;
		private Label lblBalloon;
		private Panel pnlConnected;
		private ListBox lstLog;

		private string balloonTitle = "";
		// Held as object so that the WPF window type is only touched in the methods below, and the
		// log window still loads where WPF is missing.
		private object notification;

		public BankomatLogForm()
		{
			InitializeComponent();
		}

		public string ProtocolParam
		{
			set { lblProtocol.Text = value; }
		}

		/// <summary>
		/// Adds a non-empty line to the list and shows the state, the queue sizes of send, receive
		/// and journal, and whether the connection is up.
		/// </summary>
		public void Log(string line, string stateText, int sendQueue, int receiveQueue, int journalQueue, bool connected)
		{
			if (line != "")
			{
				lstLog.Items.Add(line);
				lstLog.TopIndex = lstLog.Items.Count - 1;
			}
			lblState.Text = stateText;
			lblQueues.Text = String.Format("Senden: {0}   Empfangen: {1}   Journal: {2}", sendQueue, receiveQueue, journalQueue);
			pnlConnected.BackColor = connected ? Color.LimeGreen : Color.Red;
		}

		public void BalloonOpen(string Title)
		{
			balloonTitle = Title;
			lblBalloon.Text = Title;
			try
			{
				OpenNotification(Title);
			}
			catch
			{
			}
		}

		public void BalloonUpdate(string Text)
		{
			lblBalloon.Text = balloonTitle + ": " + Text;
			try
			{
				if (notification != null)
					UpdateNotification(Text);
			}
			catch
			{
			}
		}

		public void BalloonClose()
		{
			balloonTitle = "";
			lblBalloon.Text = "";
			try
			{
				if (notification != null)
					CloseNotification();
			}
			catch
			{
			}
			notification = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OpenNotification(string Title)
		{
			if (notification != null)
				CloseNotification();
			BankomatAddIn::Briradex.DynamicRetail.Bankomat.NotificationWindow window = new BankomatAddIn::Briradex.DynamicRetail.Bankomat.NotificationWindow();
			window.NotifTitle = Title;
			window.Show();
			notification = window;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateNotification(string Text)
		{
			((BankomatAddIn::Briradex.DynamicRetail.Bankomat.NotificationWindow)notification).NotifText = Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CloseNotification()
		{
			((BankomatAddIn::Briradex.DynamicRetail.Bankomat.NotificationWindow)notification).Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				BalloonClose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			lblProtocol = new Label();
			lblState = new Label();
			lblQueues = new Label();
			lblBalloon = new Label();
			pnlConnected = new Panel();
			lstLog = new ListBox();
			this.SuspendLayout();
			// 
			// pnlConnected
			// 
			pnlConnected.BackColor = Color.Red;
			pnlConnected.BorderStyle = BorderStyle.FixedSingle;
			pnlConnected.Location = new Point(8, 8);
			pnlConnected.Name = "pnlConnected";
			pnlConnected.Size = new Size(16, 16);
			// 
			// lblProtocol
			// 
			lblProtocol.Location = new Point(32, 8);
			lblProtocol.Name = "lblProtocol";
			lblProtocol.Size = new Size(440, 16);
			// 
			// lblState
			// 
			lblState.Location = new Point(8, 30);
			lblState.Name = "lblState";
			lblState.Size = new Size(464, 16);
			// 
			// lblQueues
			// 
			lblQueues.Location = new Point(8, 50);
			lblQueues.Name = "lblQueues";
			lblQueues.Size = new Size(464, 16);
			// 
			// lblBalloon
			// 
			lblBalloon.Font = new Font(this.Font, FontStyle.Bold);
			lblBalloon.Location = new Point(8, 70);
			lblBalloon.Name = "lblBalloon";
			lblBalloon.Size = new Size(464, 16);
			// 
			// lstLog
			// 
			lstLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lstLog.HorizontalScrollbar = true;
			lstLog.IntegralHeight = false;
			lstLog.Location = new Point(8, 92);
			lstLog.Name = "lstLog";
			lstLog.Size = new Size(464, 200);
			// 
			// BankomatLogForm
			// 
			this.ClientSize = new Size(480, 300);
			this.Controls.Add(pnlConnected);
			this.Controls.Add(lblProtocol);
			this.Controls.Add(lblState);
			this.Controls.Add(lblQueues);
			this.Controls.Add(lblBalloon);
			this.Controls.Add(lstLog);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "BankomatLogForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Location = new Point(0, 0);
			this.Text = "Dynamic Retail B-Kassenanbindung";
			this.ResumeLayout(false);
		}
	}
}
