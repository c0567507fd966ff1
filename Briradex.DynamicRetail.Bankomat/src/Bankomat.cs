/*
 * Connects a host program to a payment terminal driven by a native protocol DLL, through a COM
 * class and a connector it owns. The connector's queues and line state are static, so every
 * instance shares one set. StartCommunication starts a Windows Forms timer whose ticks call
 * Communication. Each tick polls the DLL status, moves the line one step towards open, sends the
 * head of the send queue, and sorts a received record into the answer or journal queue by a
 * leading "J". A journal record raises JournalReceived, which Bankomat passes on as the COM
 * DataReceived event. Demo mode (comport 0) skips the DLL, and Send builds the answer and journal
 * records itself.
 */
extern alias BankomatAddIn;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Collections;
using System.Security;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;
using System.ComponentModel;
using Microsoft.Win32;
using AddIn = BankomatAddIn::Briradex.DynamicRetail.Bankomat.AddIn;

namespace Briradex.DynamicRetail
{

	/// <summary>
	/// Packs text, buttons and icon into the single argument a BackgroundWorker accepts, so
	/// MessageWorker_DoWork can unpack them on the worker thread.
	/// </summary>
	internal class MessageArgs
	{
		private string text;
		private MessageBoxButtons buttons;
		private MessageBoxIcon icon;

		public MessageArgs(string Text, MessageBoxButtons Buttons, MessageBoxIcon Icon)
		{
			text = Text;
			buttons = Buttons;
			icon = Icon;
		}

		public string MessageText
		{
			get { return text; }
			set { text = value; }
		}

		public MessageBoxButtons MessageButtons
		{
			get { return buttons; }
			set { buttons = value; }
		}

		public MessageBoxIcon MessageIcon
		{
			get { return icon; }
			set { icon = value; }
		}
	}

	/// <summary>
	/// With ClassInterfaceType.None, COM clients reach members only through BankomatInterface.
	/// ComSourceInterfaces links the DataReceived event here by name to the BankomatEvents dispatch
	/// interface.
	/// </summary>
	[
	Guid("a3dcd673-7f14-3939-adf3-1231311923a1"),
	ClassInterface(ClassInterfaceType.None),
	ProgId("Briradex.DynamicRetail.Bankomat"),
	ComSourceInterfaces("Briradex.DynamicRetail.BankomatEvents")
	]
	public class Bankomat : BankomatInterface
	{
		/// <summary>
		/// One worker is shared by all instances and can show only one box at a time; MESSAGE and
		/// ERROR check IsBusy to pick a fallback.
		/// </summary>
		static BackgroundWorker MessageWorker = new BackgroundWorker();

		public Bankomat()
		{
			// A null class name makes FindWindow match any top-level window with exactly this
			// title. A nonzero handle aborts construction with an exception.
			int hWnd = BankomatConnector.FindWindow(null, "Dynamic Retail B-Kassenanbindung");

			if (hWnd != 0)
			{
				throw new Exception("Already runnning");
			}
			// The worker and its handler are static: the handler is taken off before it is added,
			// so the worker holds it once however many instances are created.
			MessageWorker.DoWork -= new DoWorkEventHandler(MessageWorker_DoWork);
			MessageWorker.DoWork += new DoWorkEventHandler(MessageWorker_DoWork);
			// Turns off the Windows Forms check that throws when a control is used from a thread
			// other than the one that created it. The setting is process-wide.
			Control.CheckForIllegalCrossThreadCalls = false;
			// Each instance builds its own connector and hooks its journal event. The connector
			// keeps its queues and line state in static fields, so all instances still share one
			// line.
			if (bankomatconn == null)
			{
				bankomatconn = new BankomatConnector();
				bankomatconn.JournalReceived += new BankomatConnector.OnJournalReceived(bankomatconn_JournalReceived);
			}
		}

		/// <summary>
		/// Runs on the worker's thread, so the message box it shows does not block whoever called
		/// MESSAGE or ERROR.
		/// </summary>
		private static void MessageWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			MessageArgs args = (MessageArgs)e.Argument;
			ShowNonModalMessage(args.MessageText, args.MessageButtons, args.MessageIcon);
		}

		/// <summary>
		/// When no COM client has subscribed, the delegate is null and invoking it throws. That
		/// exception is swallowed here, and so is any exception from a client handler, so a journal
		/// record never breaks the polling step.
		/// </summary>
		private void bankomatconn_JournalReceived()
		{
			try
			{
				if (!NoEvents)
					DataReceivedEvent();
			}
			catch
			{
			}
		}

		private DataReceived DataReceivedEvent;
		/// <summary>
		/// Add and remove use a compare-and-swap loop. The code reads the current delegate and
		/// builds the combined one, then publishes it only if the field is still unchanged;
		/// otherwise it retries, so concurrent subscriptions are not lost.
		/// </summary>
		public event DataReceived DataReceived
		{
			add
			{
				DataReceived Old = DataReceivedEvent;
				DataReceived New;
				do
				{
					Old = DataReceivedEvent;
					New = (DataReceived)Delegate.Combine(Old, value);
				}
				while (Old != System.Threading.Interlocked.CompareExchange(ref DataReceivedEvent, New, Old));
			}
			remove
			{
				DataReceived Old = DataReceivedEvent;
				DataReceived New;
				do
				{
					Old = DataReceivedEvent;
					New = (DataReceived)Delegate.Remove(Old, value);
				}
				while (Old != System.Threading.Interlocked.CompareExchange(ref DataReceivedEvent, New, Old));
			}
		}

		[ComVisible(false)]
		public void Dispose()
		{
		}

		/// <summary>
		/// A Windows Forms timer raises Tick through the message loop of the thread that enabled
		/// it, so polling happens only while that thread pumps messages.
		/// </summary>
		System.Windows.Forms.Timer myTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Set by StartCommunication when the baud rate is negative. Once set it is not cleared
		/// here, so DataReceived stays silent for this instance.
		/// </summary>
		bool NoEvents = false;

		// Event delegate for Timer.Tick events.
		private void myTimer_Tick(object sender, EventArgs e)
		{
			// Each tick runs one step of the connector's poll-and-recover cycle.
			bankomatconn.Communication(null);
		}

		#region BankomatInterface Member

		public bool LineOpen
		{
			// The connector's getter runs a Communication step before it answers, so reading this
			// property also polls the DLL.
			get { return bankomatconn.LineOpen; }
		}

		public int ReceiveQueueSize
		{
			get { return bankomatconn.ReceiveQueueSize; }
		}

		public int SendQueueSize
		{
			get { return bankomatconn.SendQueueSize; }
		}

		public int JournalQueueSize
		{
			get { return bankomatconn.JournalQueueSize; }
		}

		public void SendRequest(string strData)
		{
			try
			{
				bankomatconn.Send(strData);
			}
			catch (Exception e)
			{
				// A failed send is reported only in a modal box and is not rethrown, so the COM
				// caller gets no error code.
				MessageBox.Show("Error Sending Request\n" + e.Message);
			}
		}

		public string ReceiveAnswer(Boolean Remove)
		{
			try
			{
				// With Remove true the answer is dequeued; with false it is only peeked. On an
				// empty queue, Queue throws InvalidOperationException, which lands here: the box
				// is shown and "" is returned.
				return bankomatconn.Receive(Remove);
			}
			catch (Exception e)
			{
				if (Remove)
					MessageBox.Show("Error deleting Answer\n" + e.Message);
				else
					MessageBox.Show("Error getting Answer\n" + e.Message);
				return "";
			}
		}

		public string ReceiveJournal(Boolean Remove)
		{
			try
			{
				// Works like ReceiveAnswer but on the journal queue, including the "" result when
				// that queue is empty.
				return bankomatconn.Journal(Remove);
			}
			catch (Exception e)
			{
				if (Remove)
					MessageBox.Show("Error deleting Journal\n" + e.Message);
				else
					MessageBox.Show("Error getting Journal\n" + e.Message);
				return "";
			}
		}

		public void TerminateCommunication()
		{
			try
			{
				// The timer is stopped before the protocol so that no tick polls the DLL during
				// shutdown. Each step has its own try, so a failure in the first does not skip the
				// second.
				myTimer.Enabled = false;
				myTimer.Dispose();
			}
			catch
			{
			}
			try
			{
				bankomatconn.Terminate();
			}
			catch
			{
			}
		}

		public bool StartTransaction()
		{
			// Acts as a single-user gate on a static counter. A caller that gets true must call
			// EndTransaction to let the next StartTransaction succeed.
			return bankomatconn.StartTransaction();
		}

		public void EndTransaction()
		{
			bankomatconn.EndTransaction();
		}

		public void BalloonOpen(string Title)
		{
			bankomatconn.BalloonOpen(Title);
		}
		public void BalloonClose()
		{
			bankomatconn.BalloonClose();
		}

		public void BalloonUpdate(string Text)
		{
			bankomatconn.BalloonUpdate(Text);
		}

		/// <summary>
		/// Maps the process priority class to 0–5; any class not listed reads as 0. The setter maps
		/// out-of-range numbers to Idle, so 7 makes the whole hosting process Idle.
		/// </summary>
		public int ProcessPriority
		{
			get
			{
				switch (Process.GetCurrentProcess().PriorityClass)
				{
					case ProcessPriorityClass.Idle:
						return 0;
					case ProcessPriorityClass.BelowNormal:
						return 1;
					case ProcessPriorityClass.Normal:
						return 2;
					case ProcessPriorityClass.AboveNormal:
						return 3;
					case ProcessPriorityClass.High:
						return 4;
					case ProcessPriorityClass.RealTime:
						return 5;
					default:
						return 0;
				}
			}
			set
			{
				ProcessPriorityClass NewPrio = ProcessPriorityClass.Idle;
				switch (value)
				{
					case 0: NewPrio = ProcessPriorityClass.Idle; break;
					case 1: NewPrio = ProcessPriorityClass.BelowNormal; break;
					case 2: NewPrio = ProcessPriorityClass.Normal; break;
					case 3: NewPrio = ProcessPriorityClass.AboveNormal; break;
					case 4: NewPrio = ProcessPriorityClass.High; break;
					case 5: NewPrio = ProcessPriorityClass.RealTime; break;
					default: NewPrio = ProcessPriorityClass.Idle; break;
				}
				Process.GetCurrentProcess().PriorityClass = NewPrio;
			}
		}


		public void About()
		{
			MessageBox.Show(String.Format("Version: 1.0\nDatum: 01.10.2007\nModus: {0}", ""), "Dynamic Retail Bankomat");
		}

		public Boolean ManualCardData(ref string No, ref string CVC, ref string Expires)
		{
			// The number and expiry are pre-filled, but the CVC is not. The ref values are
			// overwritten only on OK; on any other result they stay as passed and false is
			// returned.
			AddIn.ManualCardData frm = new AddIn.ManualCardData();
			frm.SetValues(No, Expires);

			DialogResult res = frm.ShowDialog();
			if (res == DialogResult.OK)
				frm.GetValues(ref No, ref CVC, ref Expires);

			return res == DialogResult.OK;
		}

		public Boolean ManualValidation(ref string No, ref string CVC, ref string Expires, ref string Validation)
		{
			// Same flow as ManualCardData, with Validation also pre-filled and read back on OK.
			AddIn.ManualCardData frm = new AddIn.ManualCardData();
			frm.SetValues(No, Expires, Validation);

			DialogResult res = frm.ShowDialog();
			if (res == DialogResult.OK)
				frm.GetValues(ref No, ref CVC, ref Expires, ref Validation);

			return res == DialogResult.OK;
		}

		public void MESSAGE(string Text)
		{
			// If the worker is already showing a box, this one is shown modally on the caller's
			// thread and blocks until it is dismissed. Otherwise it is handed to the worker.
			// Backslashes become line breaks, so "Line1\Line2" shows two lines.
			if (MessageWorker.IsBusy)
				MessageBox.Show(Text.Replace('\\', '\n'), "Dynamic Retail Bankomat", MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				MessageWorker.RunWorkerAsync(new MessageArgs(Text.Replace('\\', '\n'), MessageBoxButtons.OK, MessageBoxIcon.Information));
		}
		public void ERROR(string Text)
		{
			if (MessageWorker.IsBusy)
				MessageBox.Show(Text.Replace('\\', '\n'), "Dynamic Retail Bankomat", MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
				MessageWorker.RunWorkerAsync(new MessageArgs(Text.Replace('\\', '\n'), MessageBoxButtons.OK, MessageBoxIcon.Error));
		}

		private static void ShowNonModalMessage(string Text, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			MessageBox.Show(Text.Replace('\\', '\n'), "Dynamic Retail Bankomat", buttons, icon);
		}

		/// <summary>
		/// InitYes picks the default button: true makes Yes (Button1) the default. The result is
		/// true only when Yes is clicked.
		/// </summary>
		public Boolean CONFIRM(string Text, Boolean InitYes)
		{
			return MessageBox.Show(Text.Replace('\\', '\n'), "Dynamic Retail Bankomat", MessageBoxButtons.YesNo, MessageBoxIcon.Question, InitYes ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2) == DialogResult.Yes;
		}

		public string GetCurrentState()
		{
			// In demo mode State is always LINE_OPEN. Otherwise it asks the DLL, which also
			// refreshes the connector's static pending counts.
			return bankomatconn.GetStateMessageText(bankomatconn.State);
		}

		/// <summary>
		/// Signs carry options. Comport 0 selects demo mode, and a negative baud rate turns off
		/// DataReceived. Absolute values are passed on, so (3, -9600, log) runs port 3 at 9600 baud
		/// with events off.
		/// </summary>
		public void StartCommunication(int	comport, int	baudrate, string LogFile)
		{
			bankomatconn.ShowLogForm();
			m_bDemo = (comport == 0);
			if (baudrate < 0)
			{
				NoEvents = true;
			}
			bankomatconn.StartCommunication(Math.Abs(comport), Math.Abs(baudrate), m_bDemo, LogFile);
			// The Tick handler is attached only while the timer is disabled, so repeated calls
			// while it runs do not add duplicate handlers.
			if (!myTimer.Enabled)
			{
				myTimer.Enabled = true;
				myTimer.Interval = 300;
				myTimer.Tick += new EventHandler(myTimer_Tick);
			}

		}

		#endregion

		private BankomatConnector bankomatconn;
		/// <summary>
		/// Passed to the connector, whose own static demo flag is the one that controls DLL access.
		/// </summary>
		bool m_bDemo = true;


	}

	/// <summary>
	/// Hidden from COM. It wraps the native protocol calls and keeps line state and all three
	/// queues in static fields. Only the log form and the journal event belong to each instance.
	/// </summary>
	[ComVisible(false)]
	public class BankomatConnector
	{

		/// <summary>
		/// Values passed to EPS48_SetStatus; Communication requests OPEN when the line reports
		/// closed.
		/// </summary>
		public enum LineStatus
		{
			OPEN		= 0x01,
			CLOSED		= 0x00
		}

		/// <summary>
		/// Only SEND_OK makes Communication drop the sent record from the send queue.
		/// </summary>
		public enum EPS48SendResult
		{
			SEND_OK		= 0,
			SENDING		= 1,
			SEND_NOK	= -1
		}

		/// <summary>
		/// DLL return codes are cast directly to this enum. Codes not listed get an empty text from
		/// GetStateMessageText.
		/// </summary>
		public enum	EPS48Result
		{
			NO_ERROR			= 0,
			LINE_OPEN			= 1,
			LINE_NO_INIT		= (-1),
			LINE_NO_PROT		= (-2),
			LINE_NO_PROT_FIFO_ERROR = (-3),
			LINE_CLOSED			= (-4),
			LINE_CLOSED_FIFO_ERROR	= (-5),
			LINE_ERROR			= (-6),
			E_STARTPROT			= (-10),
			E_PROT_ALREADY_STARTED = (-11),
			E_OPEN_PORT			= (-20),
			E_UNKNOWN_PORT		= (-30),
			E_UNKNOWN_BAUDRATE	= (-31),
			E_OLD_DATA_TO_SEND	= (-40),
			FIFO_OPEN_ERROR		= (-300)
		}

		/// <summary>
		/// Texts returned by GetStateMessageText; the {0} placeholders are filled with the static
		/// Comport or Baudrate.
		/// </summary>
		private const string STR_LINE_OPEN = "Verbindung zum Bankomatterminal hergestellt";
		private const string STR_LINE_NO_INIT = "Protokoll nicht initialisiert";
		private const string STR_LINE_NO_PROT = "Protokoll nicht gestartet";
		private const string STR_LINE_NO_PROT_FIFO_ERROR = "Das Protokoll kann nicht gestartet werden da der FIFO Puffer einen Fehler gemeldet hat";
		private const string STR_LINE_CLOSED = "Verbindung zum Bankomatterminal unterbrochen";
		private const string STR_LINE_CLOSED_FIFO_ERROR = "Verbindung zum Bankomatterminal unterbrochen und der FIFO Puffer hat einen Fehler gemeldet";
		private const string STR_LINE_ERROR = "Verbindung zum Bankomatterminal nicht möglich (Schnittstelle gestört, Timer abgelaufen, falsche Baudrate)";
		private const string STR_NO_ERROR = "Protokoll wurde ordnungsgemäß initialisiert";
		private const string STR_E_UNKNOWN_PORT = "Portnummer {0} ungültig";
		private const string STR_E_UNKNOWN_BAUDRATE = "Baudrate {0} ungültig";
		private const string STR_E_PROT_ALREADY_STARTED = "Das Protokoll läuft bereits. Applikation muss neu gestartet werden, um den Comport zu ändern";
		private const string STR_E_STARTPROT = "Interner Fehler beim Starten des Protokolls aufgetreten";
		private const string STR_E_OPEN_PORT = "Fehler beim öffnen des Comports {0}";
		private const string STR_FIFO_OPEN_ERROR = "Fehler beim initialisieren des FIFO Puffers";
		private const string STR_E_OLD_DATA_TO_SEND = "Der letzte Datensatz wurde noch nicht gesendet";


		#region DllImport
		/// <summary>
		/// Native entry points of the protocol DLL; each status-returning call gives a short that
		/// the wrappers cast to EPS48Result.
		/// </summary>
		[DllImport("eps48.dll", CharSet=CharSet.Ansi)]
		[SuppressUnmanagedCodeSecurity]
		static extern short EPS48_InitProt(short ComPort, short BaudRate);
		[DllImport("eps48.dll", CharSet=CharSet.Ansi)]
		static extern short EPS48_InitProt_USB();
		[DllImport("eps48.dll", CharSet=CharSet.Ansi)]
		static extern short EPS48_InitProtEx(short ComPort, short BaudRate, char[] WorkDir, short WorkDirLength);
		[DllImport("eps48.dll")]
		static extern short EPS48_StartProt();
		[DllImport("eps48.dll")]
		static extern short EPS48_StopProt();
		[DllImport("eps48.dll")]
		static extern short EPS48_Send(char[] DataToSend, short DataLength);
		[DllImport("eps48.dll", CharSet=CharSet.Ansi)]
		static extern short EPS48_Receive(System.Text.StringBuilder DataToReceive, short DataLength);
		[DllImport("eps48.dll")]
		static extern void EPS48_SetStatus(short NewStatus);
		[DllImport("eps48.dll")]
		static extern short EPS48_GetStatus(ref short RecieveBufferLength, ref short SendBufferLength);
		#endregion

		#region constructor

		public BankomatConnector()
		{
			// The static instance count grows with each connector, and the log window is shown as
			// soon as the connector exists.
			m_iInstances++;
			ShowLogForm();
		}

		#endregion

		/// <summary>
		/// Filled by ref by EPS48_GetStatus; State and ReceiveBufferLength refresh them.
		/// </summary>
		private static short ToReceive = 0;
		private static short ToSend = 0;
		/// <summary>
		/// Send holds requests until the DLL accepts them, Recv holds answers, and Jrnl holds
		/// records that start with "J"; 10 is only the initial capacity.
		/// </summary>
		private static Queue SendQueue = new Queue(10);
		private static Queue RecvQueue = new Queue(10);
		private static Queue JrnlQueue = new Queue(10);

		private static bool m_LineOpen = false;

		/// <summary>
		/// Becomes true at the first poll that sees LINE_OPEN and stays true until Terminate. It
		/// feeds the log form's connected indicator.
		/// </summary>
		private static bool m_inititalized = false;
		private static int m_iUsers = 0;
		private static int m_iInstances = 0;

		private static DateTime m_Start = DateTime.Now;
		private static int Comport = 0;
		private static int Baudrate = 1200;
		private static bool m_bDemo = true;
		/// <summary>
		/// The state found by the latest Communication step; WriteLog shows its text on the log
		/// form.
		/// </summary>
		private static EPS48Result m_CurrentState;
		private static string logfilename = "";

		#region public methods of class connection

		public void ShowLogForm()
		{
			// The form is created only once per connector; later calls just show it again.
			if (logform == null)
			{
				logform = new BankomatLogForm();
			}
			ShowForm(null);
		}

		[ComVisible(false)]
		public delegate void OnJournalReceived();
		private OnJournalReceived JournalReceivedEvent;
		public event OnJournalReceived JournalReceived
		{
			add
			{
				OnJournalReceived Old = JournalReceivedEvent;
				OnJournalReceived New;
				do
				{
					Old = JournalReceivedEvent;
					New = (OnJournalReceived)Delegate.Combine(Old, value);
				}
				while (Old != System.Threading.Interlocked.CompareExchange(ref JournalReceivedEvent, New, Old));
			}
			remove
			{
				OnJournalReceived Old = JournalReceivedEvent;
				OnJournalReceived New;
				do
				{
					Old = JournalReceivedEvent;
					New = (OnJournalReceived)Delegate.Remove(Old, value);
				}
				while (Old != System.Threading.Interlocked.CompareExchange(ref JournalReceivedEvent, New, Old));
			}
		}



		private void ShowForm(object o)
		{
			// A failure to show the form is logged instead of thrown.
			try
			{
				logform.Show();
			}
			catch (Exception e)
			{
				WriteLog(e.Message);
			}
		}

		public EPS48Result InitProt(int ComPort, int BaudRate)
		{
			string path = System.IO.Path.GetTempPath();
			// The system temp directory is passed to the DLL as its working directory, together
			// with its length in characters.
			logform.ProtocolParam = String.Format("Com{0}: {1} (Temp: {2})", ComPort, Baudrate, path);
			return (EPS48Result)EPS48_InitProtEx((short)ComPort, (short)BaudRate, path.ToCharArray(), (short)path.Length);
		}

		public EPS48Result StartProt()
		{
			return (EPS48Result)EPS48_StartProt();
		}

		public EPS48Result GetStatus(ref short Receive, ref short Send)
		{
			// Reading State refreshes the counters in real mode. In demo mode the DLL is not
			// called, so the copied counts keep their last values.
			EPS48Result res = State;
			Receive = ToReceive;
			Send = ToSend;
			return res;
		}

		public EPS48Result SetStatus(LineStatus newStatus)
		{
			// After the new status is written, the call blocks for one second before reading the
			// state back, and that holds up the polling thread.
			EPS48_SetStatus((short)newStatus);
			System.Threading.Thread.Sleep(1000);
			return State;
		}

		public int ReceiveBufferLength
		{
			get
			{
				// The DLL fills both counts; only the receive count is returned.
				EPS48_GetStatus(ref ToReceive, ref ToSend);
				return ToReceive;
			}
		}

		public EPS48Result State
		{
			get
			{
				if (m_bDemo)
					return EPS48Result.LINE_OPEN;
				// In real mode the status call returns the line state and also fills both pending
				// counts.
				return (EPS48Result)EPS48_GetStatus(ref ToReceive, ref ToSend);
			}
		}

		public EPS48Result StopProt()
		{
			if (m_bDemo)
				return EPS48Result.LINE_CLOSED;
			return (EPS48Result)EPS48_StopProt();
		}

		public EPS48Result Receive(ref string received)
		{
			received = "";
			System.Text.StringBuilder str = new System.Text.StringBuilder(1024);
			// A positive result is the number of characters written. With 42, the first 42
			// characters are returned with NO_ERROR. A result of 0 casts to NO_ERROR with an empty
			// string, and negatives are returned as error codes.
			int res = EPS48_Receive(str, 1024);
			if (res > 0)
			{
				received = str.ToString(0, res);
				return EPS48Result.NO_ERROR;
			}
			return (EPS48Result)res;
		}

		public string GetStateMessageText(EPS48Result state)
		{
			switch (state)
			{
				case EPS48Result.LINE_OPEN:
					return STR_LINE_OPEN;
				case EPS48Result.LINE_NO_INIT:
					return STR_LINE_NO_INIT;
				case EPS48Result.LINE_NO_PROT:
					return STR_LINE_NO_PROT;
				case EPS48Result.LINE_NO_PROT_FIFO_ERROR:
					return STR_LINE_NO_PROT_FIFO_ERROR;
				case EPS48Result.LINE_CLOSED:
					return STR_LINE_CLOSED;
				case EPS48Result.LINE_CLOSED_FIFO_ERROR:
					return STR_LINE_CLOSED_FIFO_ERROR;
				case EPS48Result.LINE_ERROR:
					return STR_LINE_ERROR;
				case EPS48Result.E_STARTPROT:
					return STR_E_STARTPROT;
				case EPS48Result.E_PROT_ALREADY_STARTED:
					return STR_E_PROT_ALREADY_STARTED;
				case EPS48Result.E_OPEN_PORT:
					return String.Format(STR_E_OPEN_PORT, Comport);
				case EPS48Result.E_UNKNOWN_PORT:
					return String.Format(STR_E_UNKNOWN_PORT, Comport);
				case EPS48Result.E_UNKNOWN_BAUDRATE:
					return String.Format(STR_E_UNKNOWN_BAUDRATE, Baudrate);
				case EPS48Result.E_OLD_DATA_TO_SEND:
					return STR_E_OLD_DATA_TO_SEND;
				case EPS48Result.FIFO_OPEN_ERROR:
					return STR_FIFO_OPEN_ERROR;
				case EPS48Result.NO_ERROR:
					return STR_NO_ERROR;
			}
			// Reached for any code without a case above.
			return "";
		}

		public void Communication(object o)
		{
			if (m_bDemo)
			{
				m_LineOpen = true;
				m_inititalized = true;
				m_CurrentState = EPS48Result.LINE_OPEN;
				WriteLog("");
				return;
			}

			if ((Comport <= 0) && (Baudrate > 0))
			{
				m_CurrentState = EPS48Result.LINE_NO_INIT;
				return;
			}
			else
			{
				Int16 ReceiveCount = 0;
				Int16 SendCount = 0;
				EPS48Result LastState = m_CurrentState;
				// Takes a fresh status and the count of records waiting in the DLL for this tick.
				m_CurrentState = GetStatus(ref ReceiveCount, ref SendCount);
				if (ReceiveCount > 0)
					WriteLog(String.Format("Daten in FIFO-Buffer: {0}", ReceiveCount));

				m_LineOpen = (m_CurrentState == EPS48Result.LINE_OPEN);
				// The OR keeps the flag true once it is set, even when later polls see other
				// states.
				m_inititalized |= (m_CurrentState == EPS48Result.LINE_OPEN);

				// Logs a state only when it changes, so a line that stays closed is not logged
				// again on every tick. NO_ERROR is never logged here.
				if ((m_CurrentState != LastState) && (m_CurrentState != EPS48Result.NO_ERROR))
					WriteLog(m_CurrentState);

				// Each tick handles one state, so going from uninitialised to open takes several
				// ticks.
				switch (m_CurrentState)
				{
					case EPS48Result.LINE_CLOSED:
						m_CurrentState = SetStatus(LineStatus.OPEN);
						WriteLog(m_CurrentState);
						break;
					case EPS48Result.LINE_ERROR:
						System.Threading.Thread.Sleep(500);
						break;
					case EPS48Result.LINE_NO_INIT:
						m_CurrentState = InitProt(Comport, Baudrate);
						WriteLog(m_CurrentState);
						break;
					case EPS48Result.LINE_NO_PROT:
						m_CurrentState = StartProt();
						WriteLog(m_CurrentState);
						break;
					case EPS48Result.LINE_OPEN:
						// Peeks and removes the record only on SEND_OK, so a rejected send is
						// retried on the next tick with the same record. At most one record is
						// sent per tick.
						if (SendQueueSize > 0)
						{
							string DataToSend = SendQueue.Peek() as string;
							WriteLog("Daten zu senden: " + DataToSend);
							if (EPS48_Send(DataToSend.ToCharArray(), (short)DataToSend.Length) == (int)EPS48SendResult.SEND_OK)
								SendQueue.Dequeue();
						}
						// Uses the count taken at the start of this tick and reads at most one
						// record per tick.
						if (ReceiveCount > 0)
						{
							string Data = "";
							m_CurrentState = Receive(ref Data);
							if (m_CurrentState == EPS48Result.NO_ERROR)
							{
								// A leading "J" marks a journal record; everything else is an
								// answer.
								if (Data.StartsWith("J"))
								{
									JrnlQueue.Enqueue(Data);
									WriteLog("Journal empfangen: " + Data);
									// Raised synchronously on the polling thread, so a slow
									// subscriber holds up polling.
									JournalReceivedEvent();
								}
								else
								{
									RecvQueue.Enqueue(Data);
									WriteLog("Daten empfangen: " + Data);
								}
							}
						}
						break;
				}
			}
			// An empty string skips the file write but still updates the form's state and queue
			// counts.
			WriteLog("");
		}

		public bool LineOpen
		{
			get
			{
				Communication(null);
				// In demo mode this is always true.
				return m_bDemo || m_LineOpen;
			}
		}

		public int ReceiveQueueSize
		{
			get
			{
				return RecvQueue.Count;
			}
		}

		public int SendQueueSize
		{
			get
			{
				return SendQueue.Count;
			}
		}

		public int JournalQueueSize
		{
			get
			{
				return JrnlQueue.Count;
			}
		}

		public int TimeRunning
		{
			get
			{
				return DateTime.Now.Subtract(m_Start).Seconds;
			}
		}

		public void Send(string strData)
		{
			WriteLog("Neue Anfrage: " + strData);
			// In real mode the record is only queued here, and a later timer tick sends it.
			SendQueue.Enqueue(strData);
			if (m_bDemo)
			{
				// Demo mode removes the request at once, waits four seconds, and then queues a
				// built answer and journal record.
				SendQueue.Dequeue();
				string strAnswer;
				string strQuestion = strData;
				System.Threading.Thread.Sleep(4000);
				if (strQuestion.StartsWith("A") || (strQuestion.StartsWith("E")))
				{
					// Characters 4–11 are read as an amount in hundredths, so "00001250" gives
					// 12.5. A request shorter than 13 characters throws
					// ArgumentOutOfRangeException, which SendRequest reports.
					double amount = Convert.ToDouble(strQuestion.Substring(4, 8)) / 100.0;
					strAnswer = amount.ToString("N").PadLeft(10);
					MessageBox.Show(":" + strAnswer + ":" + strAnswer.Length);
					// Any periods in the formatted amount become commas.
					strAnswer = strAnswer.Replace('.', ',');
					strAnswer = "P000HHHHHHHHDDDDIIII JTTTxxxx mmmm    JJMMTTB-K: E" +
						strAnswer +
						strQuestion.Substring(12, 1);
					WriteLog("Daten erzeugt: " + strAnswer);
					RecvQueue.Enqueue(strAnswer);
					strAnswer = "J000BEZ     " +
						"03120001  " +
						strQuestion.Substring(4, 6) +
						"," +
						strQuestion.Substring(10, 2) +
						" BC92" + "\n" +
						" P=00 155901" + "\n";
					WriteLog("Journal erzeugt: " + strAnswer);
					JrnlQueue.Enqueue(strAnswer);
				}
				else
				{
					// The other demo branch reads characters up to index 14, so it needs a request
					// of at least 15 characters.
					strAnswer = "M" + "002" +
						strQuestion.Substring(7, 1) +
						"MASTERCARD          **** **** **** 3456  01/092123456789       06123456000006AZ6099B E Z A H L T       " +
						strQuestion.Substring(8, 7) +
						"000000000000000BEZAHLT!        0150";
					WriteLog("Daten erzeugt: " + strAnswer);
					RecvQueue.Enqueue(strAnswer);
					strAnswer = "J000JOURNALSATZ      NUMMER: 000001  \nZEIT  142713     DATUM  001113   \n";
					WriteLog("Journal erzeugt: " + strAnswer);
					JrnlQueue.Enqueue(strAnswer);
				}
			}
			WriteLog("Queued: " + strData);
		}

		public string Receive(Boolean Remove)
		{
			if (Remove)
			{
				// An empty queue throws InvalidOperationException; Bankomat.ReceiveAnswer catches
				// it. Only the removing path writes a log line.
				string str = (string)RecvQueue.Dequeue();
				WriteLog(String.Format("Empfangene Daten abgeholt: {0}", str));
				return str;
			}
			else
			{
				return (string)RecvQueue.Peek();
			}
		}

		public string Journal(Boolean Remove)
		{
			if (Remove)
			{
				// Formatting with "{0}" turns a null entry into "". Both paths write a log line.
				string str = String.Format("{0}", JrnlQueue.Dequeue());
				WriteLog(String.Format("Empfangene Journaldaten gelöscht: {0}", str));
				return str;
			}
			else
			{
				string str = String.Format("{0}", JrnlQueue.Peek());
				WriteLog(String.Format("Empfangene Journaldaten abgeholt: {0}", str));
				return str;
			}
		}

		public void Terminate()
		{
			// In demo mode StopProt returns without calling the DLL. The queues are left as they
			// are.
			StopProt();
			if (logform != null)
			{
				logform.Close();
				logform.Dispose();
			}
			m_inititalized = false;
			m_LineOpen = false;
			logform = null;
		}

		public bool StartTransaction()
		{
			if (m_iUsers == 0)
			{
				m_iUsers++;
				return true;
			}
			return false;
		}
		public void EndTransaction()
		{
			// Decrements without a check, so an extra call drives the counter below zero.
			// StartTransaction then returns false until the counter is back at zero.
			m_iUsers--;
		}
		public bool DemoMode
		{
			get
			{
				return m_bDemo;
			}
		}

		public void StartCommunication(int	comport, int	baudrate, bool DemoMode, string LogFile)
		{
			try
			{
				// Settings go into static fields, so they apply to every connector.
				Comport = comport;
				Baudrate = baudrate;
				m_bDemo = DemoMode;
				logfilename = LogFile;
				// Creates an empty log file if it is missing; an empty name turns file logging
				// off.
				if ((LogFile != "") && (!File.Exists(LogFile)))
					File.CreateText(LogFile).Close();
				if (m_bDemo)
				{
					WriteLog("Gestartet im Demomodus");
				}
				else
					WriteLog("Kommunikation gestartet");
			}
			catch (Exception e)
			{
				// Any failure, such as a bad log path, is logged instead of thrown. Fields set
				// before the failure keep their new values.
				WriteLog(e.Message);
			}
		}

		private void WriteLog(string logstring)
		{
			if (logstring != "")
				logstring = DateTime.Now.ToString() + ": " + logstring;
			try
			{
				if ((logfilename != "") && (logstring != ""))
					using (StreamWriter sw = File.AppendText(logfilename))
					{
						sw.WriteLine(logstring);
						sw.Close();
					}
				try
				{
					// The connected flag is true only for LINE_OPEN or NO_ERROR once the line has
					// been open at least once. Form errors are caught on their own, so they do not
					// affect the file write.
					logform.Log(logstring, GetStateMessageText(m_CurrentState), SendQueueSize, ReceiveQueueSize, JournalQueueSize, ((m_CurrentState == EPS48Result.LINE_OPEN) || (m_CurrentState == EPS48Result.NO_ERROR)) && m_inititalized);
				}
				catch
				{
				}
			}
			catch
			{
			}
		}
		private void WriteLog(EPS48Result result)
		{
			WriteLog(GetStateMessageText(result));
		}
		#endregion

		/// <summary>
		/// Belongs to this connector and is set to null by Terminate.
		/// </summary>
		BankomatLogForm logform;

		#region member functions of component inteface class

		public void BalloonOpen(string Title)
		{
			// The balloon calls are passed straight to this connector's log form.
			logform.BalloonOpen(Title);
		}
		public void BalloonClose()
		{
			logform.BalloonClose();
		}
		public void BalloonUpdate(string Text)
		{
			logform.BalloonUpdate(Text);
		}

		/// <summary>
		/// Used by the Bankomat constructor to find a window that already has the connector's
		/// title.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern int FindWindow(string lpClassName, string lpWindowName);
		#endregion

	}
}
