using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Options;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The window of a line to a device: its state with Open and Close buttons, a log of every
	/// command and reply, and a text box with which the user writes to the line. The transport
	/// (OpenPort, ClosePort, IsOpen, PortWrite, PortRead, Clear, DataAvailable) belongs to a
	/// derived class such as FTDI; here these do nothing. The derived class reports each message
	/// it writes or reads through Logging.
	/// </summary>
	public class Line : Card
	{
		const int MaxLogLines = 1000;

		readonly Container lineComponents = new Container();
		Label stateLabel;
		Button openButton;
		Button closeButton;
		TextBox sendTextBox;
		Button sendButton;
		protected TextBox infoTextBox;

		/// <summary>
		/// Raised after the user has written to the line from this window, so views can read the
		/// device's new state.
		/// </summary>
		public event EventHandler OnUserWrite;

		public Line()
		{
			InitializeLine(true);
		}

		/// <summary>
		/// The persist string is title followed by instance. With userWrite the window offers the
		/// text box and Send button. With AutoOpen (and Active) the line is opened once the message
		/// loop runs, after the main form has built all windows.
		/// </summary>
		public Line(LORREVEX.Framework.Logger.Logger logger, Trace trace, string title, LineOptions lineOptions, int instance, bool showModalFromToolsMenu, bool userWrite)
			: base(logger, trace, title + instance, title)
		{
			LineOptions = lineOptions;
			CardParameter = lineOptions;
			ShowModalFromToolsMenu = showModalFromToolsMenu;
			InitializeLine(userWrite);
			EnableButtons();

			Timer autoOpenTimer = new Timer(lineComponents);
			autoOpenTimer.Interval = 1;
			autoOpenTimer.Tick += AutoOpenTimerTick;
			autoOpenTimer.Start();
		}

		public LineOptions LineOptions { get; private set; }

		void InitializeLine(bool userWrite)
		{
			infoTextBox = new TextBox();
			infoTextBox.Dock = DockStyle.Fill;
			infoTextBox.Multiline = true;
			infoTextBox.ReadOnly = true;
			infoTextBox.WordWrap = false;
			infoTextBox.ScrollBars = ScrollBars.Both;
			infoTextBox.Font = new Font(FontFamily.GenericMonospace, 9F);
			Controls.Add(infoTextBox);

			openButton = new Button { Text = "Open", AutoSize = true };
			openButton.Click += OpenButtonClick;
			closeButton = new Button { Text = "Close", AutoSize = true };
			closeButton.Click += CloseButtonClick;
			stateLabel = new Label { AutoSize = true, Anchor = AnchorStyles.Left, Padding = new Padding(0, 6, 0, 0) };
			FlowLayoutPanel statePanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			statePanel.Controls.Add(openButton);
			statePanel.Controls.Add(closeButton);
			statePanel.Controls.Add(stateLabel);
			Controls.Add(statePanel);

			if (userWrite)
			{
				sendTextBox = new TextBox { Dock = DockStyle.Fill };
				sendTextBox.KeyDown += SendTextBoxKeyDown;
				sendButton = new Button { Text = "Send", Dock = DockStyle.Right, AutoSize = true };
				sendButton.Click += SendButtonClick;
				Panel sendPanel = new Panel { Dock = DockStyle.Bottom, Height = sendTextBox.PreferredHeight + 6, Padding = new Padding(2) };
				sendPanel.Controls.Add(sendTextBox);
				sendPanel.Controls.Add(sendButton);
				Controls.Add(sendPanel);
			}
		}

		#region Transport (done by derived classes)

		/// <summary>
		/// Opens the line (forceReconnect: closes it first). Overrides call this base at the end;
		/// it shows the new state.
		/// </summary>
		public virtual void OpenPort(bool forceReconnect)
		{
			UpdateStatus();
		}

		public virtual void ClosePort()
		{
			UpdateStatus();
		}

		public virtual bool IsOpen()
		{
			return false;
		}

		/// <summary>
		/// True when the line is switched on in its options.
		/// </summary>
		public virtual bool IsActive()
		{
			return LineOptions.Active;
		}

		/// <summary>
		/// Drops what waits to be read or written.
		/// </summary>
		public virtual void Clear()
		{
		}

		public virtual bool DataAvailable()
		{
			return false;
		}

		/// <summary>
		/// Writes message followed by endOfString. A writeTimeout of 0 and an empty endOfString
		/// take the line's settings. Derived lines may read and return the reply.
		/// </summary>
		public virtual string PortWrite(TraceLevel traceLevel, string name, string message, string comment, int writeTimeout, string endOfString)
		{
			return string.Empty;
		}

		public string PortWrite(TraceLevel traceLevel, string name, string message, string comment)
		{
			return PortWrite(traceLevel, name, message, comment, 0, string.Empty);
		}

		/// <summary>
		/// Reads up to endOfString. A readTimeout of 0 and an empty endOfString take the line's
		/// settings.
		/// </summary>
		public virtual string PortRead(TraceLevel traceLevel, string name, string comment, int readTimeout, int count, string endOfString, bool throwTimeoutException, string messageType)
		{
			return string.Empty;
		}

		#endregion

		#region Window

		/// <summary>
		/// Shows the line's state and enables the buttons that fit it.
		/// </summary>
		public virtual void UpdateStatus()
		{
			EnableButtons();
		}

		protected void EnableButtons()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new VoidDelegate(EnableButtons));
				return;
			}
			if (IsDisposed)
			{
				return;
			}
			bool active = IsActive();
			bool open = IsOpen();
			string state = !active ? "inactive" : open ? "open" : "closed";
			stateLabel.Text = LineOptions.Port != string.Empty ? LineOptions.Port + ": " + state : state;
			openButton.Enabled = active && !open;
			closeButton.Enabled = open;
			if (sendButton != null)
			{
				sendButton.Enabled = active;
			}
		}

		/// <summary>
		/// Records one message written (send) or read: always in the window's log, and in the Trace
		/// window (writes green, reads blue) when the logger's TraceLevel includes traceLevel. With
		/// hex the message is shown as the hex codes of its characters.
		/// </summary>
		public void Logging(TraceLevel traceLevel, string message, bool hex, bool send, string comment)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<TraceLevel, string, bool, bool, string>(Logging), traceLevel, message, hex, send, comment);
				return;
			}
			if (IsDisposed)
			{
				return;
			}
			string text = hex ? string.Join(" ", message.Select(c => ((int)c).ToString("X2"))) : message;
			string line = string.Format("{0} {1} {2}", send ? "Write" : "Read ", text, comment != string.Empty ? "(" + comment + ")" : string.Empty);
			string time = DateTime.Now.ToString("HH:mm:ss.fff");
			AddLogLine(time + " " + line);
			if (trace != null && traceLevel != TraceLevel.None && traceLevel <= Logger.TraceLevel)
			{
				trace.AddLogLine(new TraceBoxMessage(time + " " + Text + ": " + line, send ? Color.Green : Color.Blue));
			}
		}

		/// <summary>
		/// Appends a line to the window's log, which keeps the last MaxLogLines lines.
		/// </summary>
		public void AddLogLine(string message)
		{
			if (infoTextBox.Lines.Length >= MaxLogLines)
			{
				infoTextBox.Lines = infoTextBox.Lines.Skip(MaxLogLines / 2).ToArray();
			}
			infoTextBox.AppendText(message + Environment.NewLine);
		}

		void AutoOpenTimerTick(object sender, EventArgs e)
		{
			((Timer)sender).Stop();
			if (LineOptions.Active && LineOptions.AutoOpen)
			{
				TryOpenPort();
			}
		}

		void TryOpenPort()
		{
			try
			{
				OpenPort(true);
			}
			catch (Exception ex)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, ex);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
				EnableButtons();
			}
		}

		void OpenButtonClick(object sender, EventArgs e)
		{
			TryOpenPort();
		}

		void CloseButtonClick(object sender, EventArgs e)
		{
			try
			{
				ClosePort();
			}
			catch (Exception ex)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, ex);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
			}
		}

		void SendTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.SuppressKeyPress = true;
				SendButtonClick(sender, e);
			}
		}

		/// <summary>
		/// Writes the text box's text to the line, then raises OnUserWrite.
		/// </summary>
		void SendButtonClick(object sender, EventArgs e)
		{
			try
			{
				PortWrite(TraceLevel.Normal, string.Empty, sendTextBox.Text, "User");
				if (OnUserWrite != null)
				{
					OnUserWrite(this, EventArgs.Empty);
				}
			}
			catch (Exception ex)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, ex);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
			}
			EnableButtons();
		}

		#endregion

		/// <summary>
		/// Closes the line before the window is dropped.
		/// </summary>
		public override void Deinitialize()
		{
			ClosePort();
			base.Deinitialize();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lineComponents.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
