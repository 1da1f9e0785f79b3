/*
 * Shows the settings of an eight-port USB hub in a table of per-port check boxes and drop-down
 * lists, plus three hub-wide switches, and moves them to and from the hub through the shared
 * Communication object. Reading sends "DR…" queries, parses each reply as a hex bit mask or a
 * decimal list index, and sets the controls from it. Saving packs the controls back into masks and
 * indexes, sends "D…" set commands and requires "ok" for each one. Both directions retry once
 * after 100 ms. A read happens automatically the first time the form is shown while the link is
 * active and open, and again whenever Load is pressed; Save writes the settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Logger;
using LORREVEX.Options;
using System.Threading;
using LORREVEX.Framework.Options;

namespace LORREVEX.Forms
{
	/// <summary>
	/// Dockable form that holds the hub settings page and its Load and Save actions.
	/// </summary>
	public class Config : DockForm
	{
		/// <summary>
		/// The constructor adds controls to this panel in rows of ten: a header label, eight port
		/// controls, then one extra control. Empty Labels fill the tenth slot on rows that have no
		/// extra control.
		/// </summary>
		private LORREVEXTablePanel tablePanel;

		/// <summary>
		/// Every read and write to the hub goes through PortWrite on this object, one command and
		/// one reply at a time.
		/// </summary>
		readonly Communication communication;
		readonly CheckBox normalAfterPowerOn;
		readonly CheckBox restorePortsAfterStandby;
        /// <summary>
        /// Each per-port array has eight entries, and entry i is port i. In the hex masks, port i
        /// is bit i, so port 0 is the lowest bit.
        /// </summary>
        readonly ComboBox[] chargingPort;
        readonly ComboBox[] currentLimit;
        readonly CheckBox[] usbOn;
		readonly CheckBox[] muxOn;
        readonly CheckBox[] deviceDetection;
        readonly CheckBox[] usbException;
		readonly CheckBox[] muxException;
        readonly CheckBox lockStandbyButton;
        readonly CheckBox[] hostAlarm;

		/// <summary>
		/// Keeps ConfigVisibleChanged from reading more than once. Both ConfigVisibleChanged and
		/// ReadWithRetry set it to true.
		/// </summary>
		bool configLoaded = false;

		/// <summary>
		/// Releases the designer container if one was assigned, then lets the base form dispose the
		/// rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the table panel and the form layout and hooks VisibleChanged. It must run before
		/// the constructor adds controls, because tablePanel is created here.
		/// </summary>
		private void InitializeComponent()
		{
            this.tablePanel = new LORREVEXTablePanel();
            this.SuspendLayout();
            // 
            // tablePanel
            // 
            this.tablePanel.AllowedTestMode = TestMode.None;
            this.tablePanel.AllowedUserLevel = UserLevel.Operator;
            this.tablePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tablePanel.AutoScroll = true;
            this.tablePanel.BlockSize = 9;
            this.tablePanel.BlockSpace = 32;
            this.tablePanel.ColumnSpace = 4;
            this.tablePanel.DefaultControlWidth = 0;
            this.tablePanel.Location = new System.Drawing.Point(12, 12);
            this.tablePanel.Name = "tablePanel";
            this.tablePanel.RowHeight = 32;
            this.tablePanel.RowsCount = 10;
            this.tablePanel.RowSpace = 0;
            this.tablePanel.Sizable = true;
            this.tablePanel.Size = new System.Drawing.Size(579, 510);
            this.tablePanel.TabIndex = 0;
            this.tablePanel.TestMode = TestMode.None;
            this.tablePanel.UserLevel = UserLevel.Operator;

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScroll = true;
			this.AutoScrollMinSize = new System.Drawing.Size(600, 400);
			this.ClientSize = new System.Drawing.Size(603, 534);
			this.Controls.Add(this.tablePanel);
			this.Name = "Config";
			this.VisibleChanged += new EventHandler(this.ConfigVisibleChanged);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Builds the table row by row. The order of the Controls.Add calls fixes where each
		/// control appears in the table. The port name labels come from usbHub8LineOptions.
		/// </summary>
		public Config(Logger logger, Trace trace, string title, string instance, Communication communication, USBHub8LineOptions usbHub8LineOptions) :
			base(logger, trace, title, instance)
		{
			this.communication = communication;

			this.InitializeComponent();

			this.normalAfterPowerOn = new CheckBox();
			this.normalAfterPowerOn.Text = "Normal after power on";
			this.normalAfterPowerOn.AutoSize = false;
			this.normalAfterPowerOn.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.normalAfterPowerOn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			this.restorePortsAfterStandby = new CheckBox();
			this.restorePortsAfterStandby.Text = "Restore ports after standby";
			this.restorePortsAfterStandby.AutoSize = false;
			this.restorePortsAfterStandby.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.restorePortsAfterStandby.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			this.lockStandbyButton = new CheckBox();
			this.lockStandbyButton.Text = "Lock standby button";
			this.lockStandbyButton.AutoSize = false;
			this.lockStandbyButton.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lockStandbyButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			// Header row: a "Port name" label, then the eight texts Comment0 to Comment7 as column
			// titles, with normalAfterPowerOn in the tenth slot.
			this.tablePanel.Controls.Add(new Label() { Text = "Port name", AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.tablePanel.Controls.Add(new Label() { Text = usbHub8LineOptions.Comment0, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.tablePanel.Controls.Add(new Label() { Text = usbHub8LineOptions.Comment1, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.tablePanel.Controls.Add(new Label() { Text = usbHub8LineOptions.Comment2, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.tablePanel.Controls.Add(new Label() { Text = usbHub8LineOptions.Comment3, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.tablePanel.Controls.Add(new Label() { Text = usbHub8LineOptions.Comment4, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.tablePanel.Controls.Add(new Label() { Text = usbHub8LineOptions.Comment5, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.tablePanel.Controls.Add(new Label() { Text = usbHub8LineOptions.Comment6, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.tablePanel.Controls.Add(new Label() { Text = usbHub8LineOptions.Comment7, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.tablePanel.Controls.Add(this.normalAfterPowerOn);

			// Eight entries to match the eight bits of the hub's port masks.
			chargingPort = new ComboBox[8];
            currentLimit = new ComboBox[8];
            usbOn = new CheckBox[8];
			muxOn = new CheckBox[8];
            deviceDetection = new CheckBox[8];
            hostAlarm = new CheckBox[8];
			usbException = new CheckBox[8];
			muxException = new CheckBox[8];

			// These buttons are created here but added later, as the tenth control of the Host
			// alarm and Current limit rows.
			Button loadButton = new Button { Text = "Load" };
			loadButton.Click += LoadButtonOnClick;
			Button storeButton = new Button { Text = "Save" };
			storeButton.Click += StoreButtonOnClick;

			this.tablePanel.Controls.Add(new Label() { Text = "USB port on", AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			for (int i = 0; i < 8; i++)
			{
				usbOn[i] = new CheckBox() { CheckAlign = System.Drawing.ContentAlignment.MiddleCenter };
				this.tablePanel.Controls.Add(usbOn[i]);
			}
			this.tablePanel.Controls.Add(this.restorePortsAfterStandby);

			this.tablePanel.Controls.Add(new Label() { Text = "Multiplexer on", AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			for (int i = 0; i < 8; i++)
			{
				muxOn[i] = new CheckBox() { CheckAlign = System.Drawing.ContentAlignment.MiddleCenter };
				this.tablePanel.Controls.Add(muxOn[i]);
			}
            this.tablePanel.Controls.Add(this.lockStandbyButton);

			this.tablePanel.Controls.Add(new Label() { Text = "Device detection", AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			for (int i = 0; i < 8; i++)
			{
                deviceDetection[i] = new CheckBox() { CheckAlign = System.Drawing.ContentAlignment.MiddleCenter };
                this.tablePanel.Controls.Add(deviceDetection[i]);
			}
			this.tablePanel.Controls.Add(new Label());

			this.tablePanel.Controls.Add(new Label() { Text = "USB port standby exception", AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			for (int i = 0; i < 8; i++)
			{
				usbException[i] = new CheckBox() { CheckAlign = System.Drawing.ContentAlignment.MiddleCenter };
				this.tablePanel.Controls.Add(usbException[i]);
			}
			this.tablePanel.Controls.Add(new Label());

			this.tablePanel.Controls.Add(new Label() { Text = "Multiplexer standby exception", AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			for (int i = 0; i < 8; i++)
			{
				muxException[i] = new CheckBox() { CheckAlign = System.Drawing.ContentAlignment.MiddleCenter };
				this.tablePanel.Controls.Add(muxException[i]);
			}
			this.tablePanel.Controls.Add(new Label());

			this.tablePanel.Controls.Add(new Label() { Text = "Port mode", AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			for (int i = 0; i < 8; i++)
			{
				chargingPort[i] = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList };
				// The position of each item is its mode number. Read selects by the number the hub
				// returns, and Store sends SelectedIndex, so reordering these entries changes what
				// is sent.
				chargingPort[i].Items.AddRange(new object[] {
					"Standard (SDP)",
					"Charging (CDP, BC1.2)",
					"Charging (DCP, Multi)",
					"Charging (DCP, BC1.2)"});
				this.tablePanel.Controls.Add(chargingPort[i]);
				// Set after the items exist, so each list starts on its first entry until Read
				// replaces it.
				chargingPort[i].SelectedIndex = 0;
			}
			this.tablePanel.Controls.Add(new Label());

			this.tablePanel.Controls.Add(new Label() { Text = "Host alarm", AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			for (int i = 0; i < 8; i++)
			{
				hostAlarm[i] = new CheckBox() { CheckAlign = System.Drawing.ContentAlignment.MiddleCenter };
				this.tablePanel.Controls.Add(hostAlarm[i]);
			}
			this.tablePanel.Controls.Add(loadButton);

			this.tablePanel.Controls.Add(new Label() { Text = "Current limit", AutoSize = false, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			for (int i = 0; i < 8; i++)
			{
				currentLimit[i] = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList };
				// As with port mode, the hub sends and receives the list index (0–7), not the mA
				// text.
				currentLimit[i].Items.AddRange(new object[] {
					"500 mA",
					"900 mA",
					"1000 mA",
					"1200 mA",
					"1500 mA",
					"1800 mA",
					"2000 mA",
					"2500 mA"});
				this.tablePanel.Controls.Add(currentLimit[i]);
				currentLimit[i].SelectedIndex = 0;
			}
			this.tablePanel.Controls.Add(storeButton);
		}

		/// <summary>
		/// Tries Read once and, if it throws, waits 100 ms and tries again. A second failure goes
		/// to the caller and leaves configLoaded unchanged. The failed first attempt may already
		/// have updated some controls before it threw.
		/// </summary>
		void ReadWithRetry()
		{
			try
			{
				Read();
			}
			catch (Exception)
			{
				Thread.Sleep(100);
				Read();
			}
			this.configLoaded = true;
		}

		/// <summary>
		/// Sends the queries in a fixed order and updates the controls from the replies. A reply
		/// that cannot be parsed makes Convert throw FormatException, which ReadWithRetry treats as
		/// a failure.
		/// </summary>
		void Read()
		{
			string reply = communication.PortWrite(TraceLevel.Normal, "", "DRM", "Read multiplexer configuration", 0, "");
			// The reply is parsed as hex, so "05" gives 5: bits 0 and 2, meaning ports 0 and 2 are
			// on.
			int muxPorts = Convert.ToInt32(reply, 16);

			reply = communication.PortWrite(TraceLevel.Normal, "", "DRP", "Read usb port configuration", 0, "");
			int usbPorts = Convert.ToInt32(reply, 16);

			reply = communication.PortWrite(TraceLevel.Normal, "", "DRA", "Read device detection configuration", 0, "");
			int detectionPorts = Convert.ToInt32(reply, 16);

			// -1 means the mask was not read. Only USB3 hubs are asked for it, and the loop below
			// disables the host alarm boxes when it is still -1.
			int hostAlarmPorts = -1;
			if (communication.USBHubDeviceType == USBHubDeviceType.USB3)
			{
				reply = communication.PortWrite(TraceLevel.Normal, "", "DRH", "Read host alarm configuration", 0, "");
				hostAlarmPorts = Convert.ToInt32(reply, 16);
			}

            for (int i = 0; i < 8; i++)
			{
				reply = communication.PortWrite(TraceLevel.Normal, "", "DRC" + i, "Read usb port " + i + " mode configuration", 0, "");
				// This reply is a decimal list index. A value outside 0–3 makes the SelectedIndex
				// setter throw ArgumentOutOfRangeException.
				chargingPort[i].SelectedIndex = Convert.ToInt32(reply);
			}

			for (int i = 0; i < 8; i++)
			{
				// Hubs other than USB3 are not queried for a current limit. Their lists are reset
				// to the first entry and greyed out.
				if (communication.USBHubDeviceType != USBHubDeviceType.USB3)
				{
					currentLimit[i].SelectedIndex = 0;
					currentLimit[i].Enabled = false;
				}
				else
				{
					reply = communication.PortWrite(TraceLevel.Normal, "", "DRL" + i, "Read cuurent limit port " + i, 0, "");
					currentLimit[i].SelectedIndex = Convert.ToInt32(reply);
					currentLimit[i].Enabled = true;
				}
			}

			reply = communication.PortWrite(TraceLevel.Normal, "", "DRF", "Read multiplexer exceptions configuration", 0, "");
			int muxExceptionPorts = Convert.ToInt32(reply, 16);

			reply = communication.PortWrite(TraceLevel.Normal, "", "DRE", "Read usb port exceptions configuration", 0, "");
			int usbExceptionPorts = Convert.ToInt32(reply, 16);

			for (int i = 0; i < 8; i++)
			{
				// Tests bit i of each mask. For example, with usbPorts 0x85, ports 0, 2 and 7 are
				// checked.
				int bit = (1 << i);

				this.usbOn[i].Checked = ((bit & usbPorts) == bit);
				this.muxOn[i].Checked = ((bit & muxPorts) == bit);
				this.deviceDetection[i].Checked = ((bit & detectionPorts) == bit);
				this.usbException[i].Checked = ((bit & usbExceptionPorts) == bit);
				this.muxException[i].Checked = ((bit & muxExceptionPorts) == bit);

				if (hostAlarmPorts != -1)
				{
					hostAlarm[i].Enabled = true;
					hostAlarm[i].Checked = ((bit & hostAlarmPorts) == bit);
				}
				else
				{
					hostAlarm[i].Enabled = false;
					hostAlarm[i].Checked = false;
				}
			}

			reply = communication.PortWrite(TraceLevel.Normal, "", "DRSS", "Read device status after power on configuration", 0, "");
			// Checked only when the reply is exactly "S"; any other reply unchecks the box.
			this.normalAfterPowerOn.Checked = (reply == "S");

			// The DRSI reply sets restorePortsAfterStandby.
			reply = communication.PortWrite(TraceLevel.Normal, "", "DRSI", "Read device status after power on configuration", 0, "");
			this.restorePortsAfterStandby.Checked = (reply == "S");

			reply = communication.PortWrite(TraceLevel.Normal, "", "DRST", "Read lock standby button configuration", 0, "");
			this.lockStandbyButton.Checked = (reply == "S");
		}

		/// <summary>
		/// Save handler. Failures after the retry are written to the logger with their stack trace,
		/// and nothing is shown to the user.
		/// </summary>
		void StoreButtonOnClick(object sender, EventArgs e)
		{
			try
			{
				StoreWithRetry();
			}
			catch (Exception ex)
			{
				Logger.Log(this.GetType().ToString(), LogLevel.Error, ex);
				Logger.Log(this.GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
			}
		}

		/// <summary>
		/// On failure, waits 100 ms and runs Store again from its first command, so commands that
		/// were already accepted are sent a second time.
		/// </summary>
		void StoreWithRetry()
		{
			try
			{
				Store();
			}
			catch (Exception)
			{
				Thread.Sleep(100);
				Store();
			}
		}

		/// <summary>
		/// Does nothing when the link is not active. Commands are sent in a fixed order and the
		/// first reply other than "ok" throws, so settings sent before it stay applied on the hub.
		/// </summary>
		void Store()
		{
			if (communication.IsActive())
			{
				int usbPorts = 0;
				for (int i = 0; i < 8; i++)
				{
					int bit = (1 << i);
					if (usbOn[i].Checked)
						usbPorts |= bit;
				}
				// The mask is formatted as two uppercase hex digits. Ports 0, 2 and 7 on give 0x85
				// and the command "DP85".
				string reply = communication.PortWrite(TraceLevel.Normal, string.Empty, "DP" + usbPorts.ToString("X2"), "Set port status", 0, string.Empty);
				if (reply != "ok")
					throw new Exception("Invalid set port response: " + reply);

				int muxPorts = 0;
				for (int i = 0; i < 8; i++)
				{
					int bit = (1 << i);
					if (muxOn[i].Checked)
						muxPorts |= bit;
				}
				reply = communication.PortWrite(TraceLevel.Normal, string.Empty, "DM" + muxPorts.ToString("X2"), "Set mux status", 0, string.Empty);
				if (reply != "ok")
					throw new Exception("Invalid set mux response: " + reply);

				int detectionPorts = 0;
				for (int i = 0; i < 8; i++)
				{
					int bit = (1 << i);
					if (deviceDetection[i].Checked)
						detectionPorts |= bit;
				}
				reply = communication.PortWrite(TraceLevel.Normal, string.Empty, "DA" + detectionPorts.ToString("X2"), "Set device detection", 0, string.Empty);
				if (reply != "ok")
					throw new Exception("Invalid set device detection response: " + reply);

				// Host alarm and current limit are written only for USB3 hubs, the same condition
				// under which Read enables those controls.
				if (communication.USBHubDeviceType == USBHubDeviceType.USB3)
				{
					int hostAlarmPorts = 0;
					for (int i = 0; i < 8; i++)
					{
						int bit = (1 << i);
						if (hostAlarm[i].Checked)
							hostAlarmPorts |= bit;
					}
					reply = communication.PortWrite(TraceLevel.Normal, string.Empty, "DH" + hostAlarmPorts.ToString("X2"), "Set host alarm", 0, string.Empty);
					if (reply != "ok")
						throw new Exception("Invalid set host alarm response: " + reply);

					// Only USB3 hubs have a current limit, as in Read.
					for (int i = 0; i < 8; i++)
					{
						// Port and index are appended as single digits. Port 5 at "1500 mA" (index
						// 4) gives "DL54".
						reply = communication.PortWrite(TraceLevel.Normal, string.Empty, "DL" + i + currentLimit[i].SelectedIndex, "Set current limt port " + i, 0, string.Empty);
						if (reply != "ok")
							throw new Exception("Invalid set current limit response: " + reply);
					}
				}

				for (int i = 0; i < 8; i++)
				{
					// Port and index are appended as single digits, e.g. port 3 in mode 2 gives
					// "DC32".
					reply = communication.PortWrite(TraceLevel.Normal, string.Empty, "DC" + i + chargingPort[i].SelectedIndex, "Set port charging mode", 0, string.Empty);
					if (reply != "ok")
						throw new Exception("Invalid set port charging mode response: " + reply);
				}

				int usbExceptionPorts = 0;
				for (int i = 0; i < 8; i++)
				{
					int bit = (1 << i);
					if (usbException[i].Checked)
						usbExceptionPorts |= bit;
				}
				reply = communication.PortWrite(TraceLevel.Normal, string.Empty, "DE" + usbExceptionPorts.ToString("X2"), "Set port standby exceptions", 0, string.Empty);
				if (reply != "ok")
					throw new Exception("Invalid set port standby exceptions response: " + reply);

				int muxExceptionPorts = 0;
				for (int i = 0; i < 8; i++)
				{
					int bit = (1 << i);
					if (muxException[i].Checked)
						muxExceptionPorts |= bit;
				}
				reply = communication.PortWrite(TraceLevel.Normal, string.Empty, "DF" + muxExceptionPorts.ToString("X2"), "Set mux standby exceptions", 0, string.Empty);
				if (reply != "ok")
					throw new Exception("Invalid set mux standby exceptions response: " + reply);

				// The fourth letter is "S" when checked and "R" when unchecked. Read treats an "S"
				// reply as checked.
				reply = communication.PortWrite(TraceLevel.Normal, string.Empty, this.normalAfterPowerOn.Checked ? "DSSS" : "DSSR", "Set power on mode", 0, string.Empty);
				if (reply != "ok")
					throw new Exception("Invalid set power on mode response: " + reply);

				reply = communication.PortWrite(TraceLevel.Normal, string.Empty, this.restorePortsAfterStandby.Checked ? "DSIS" : "DSIR", "Set after standby mode", 0, string.Empty);
				if (reply != "ok")
					throw new Exception("Invalid set after standby mode response: " + reply);

				reply = communication.PortWrite(TraceLevel.Normal, string.Empty, this.lockStandbyButton.Checked ? "DSTS" : "DSTR", "Set standby lock mode", 0, string.Empty);
				if (reply != "ok")
					throw new Exception("Invalid set standby lock mode response: " + reply);
			}
		}

		/// <summary>
		/// Reads again on every click, whether or not the settings were loaded before. This handler
		/// checks only IsActive, while the visibility path also requires IsOpen.
		/// </summary>
		void LoadButtonOnClick(object sender, EventArgs e)
		{
			if (communication.IsActive())
			{
				try
				{
					ReadWithRetry();
				}
				catch (Exception ex)
				{
					Logger.Log(this.GetType().ToString(), LogLevel.Error, ex);
					Logger.Log(this.GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// Runs on both show and hide. The Visible check limits the automatic read to showing the
		/// form.
		/// </summary>
		void ConfigVisibleChanged(object sender, EventArgs e)
		{
			if (communication.IsActive() && communication.IsOpen() && this.Visible)
			{
				if (!this.configLoaded)
				{
					// Set before the read, so a read that fails is not repeated every time the
					// form is shown again. Load can still retry it.
					this.configLoaded = true;
					try
					{
						ReadWithRetry();
					}
					catch (Exception ex)
					{
						Logger.Log(this.GetType().ToString(), LogLevel.Error, ex);
						Logger.Log(this.GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
					}
				}
			}
		}

		/// <summary>
		/// Designer container. Dispose checks it for null because nothing in this class assigns it.
		/// </summary>
		private IContainer components = null;
	}
}
