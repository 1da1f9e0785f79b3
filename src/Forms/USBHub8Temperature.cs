/*
 * Shows the hub's temperature in a table with a single analog input control. A timer, the form
 * becoming visible and each user write on the shared Communication object trigger a read. Only a
 * USB3 hub is read; any other device type shows 0 with the control disabled. GetUSBPort gives
 * other code either the last shown value or a fresh reading. The context menu toggles the index
 * and comment columns and stores the choice back into the line options.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Logger;
using LORREVEX.Framework.Options;
using LORREVEX.Framework.Visualization;
using LORREVEX.Options;

namespace LORREVEX.Forms
{
	public class USBHub8Temperature : DockForm
	{
		readonly Communication communication;
		readonly USBHub8LineOptions usbHub8LineOptions;

		/// <summary>
		/// Holds a single control, and the reading loops below are bounded by the literal 1, not by
		/// the array length.
		/// </summary>
		readonly AnalogInputControl[] analogInputControls;
		LORREVEXTablePanel lorrevexTablePanel;
		ContextMenuStrip contextMenuStrip;
		ToolStripMenuItem indexVisibleToolStripMenuItem;
		ToolStripMenuItem commentVisibleToolStripMenuItem;
		Timer timer;
		IContainer components = null;

		/// <summary>
		/// Builds only the layout; communication, options and the control array stay unassigned.
		/// </summary>
		public USBHub8Temperature()
		{
			InitializeComponent();
		}

		public USBHub8Temperature(Logger logger, Trace trace, string persist,
			string title, Communication communication,
			USBHub8LineOptions usbHub8LineOptions)
			: base(logger, trace, persist, title)
		{
			this.communication = communication;
			this.usbHub8LineOptions = usbHub8LineOptions;
			// Registers this form with the shared Communication and rereads the temperature after
			// every user write it reports.
			this.communication.SetUSBHub8Temperature(this);
			communication.OnUserWrite += CommunicationOnOnUserWrite;

			InitializeComponent();

			// Built after InitializeComponent because the table panel and menu items exist only
			// from then on. The single range labels the value in °C, and Format "0" shows whole
			// numbers.
			analogInputControls = new AnalogInputControl[1];
			Range[] ranges = new Range[]
			{
				new Range(0, "Temperature", 0, 0, 0, "°C")
			};

			for (int i = 0; i < analogInputControls.Length; i++)
			{
				AnalogInputControl analogInputControl = new AnalogInputControl();
				analogInputControl.Index = i + 1;
				analogInputControl.RangeVisible = false;
				analogInputControl.Ranges = ranges;
				analogInputControl.RangeIndex = 0;
				analogInputControl.Format = "0";
				analogInputControl.Comment = "Temperature";

				analogInputControls[i] = analogInputControl;

				lorrevexTablePanel.Controls.Add(analogInputControls[i]);
			}

			// Assigning false to a menu item the designer checked raises its CheckStateChanged
			// handler, which hides that column on the control and writes the option back;
			// assigning true changes nothing.
			lorrevexTablePanel.Sizable = usbHub8LineOptions.TemperatureCommentVisible;
			lorrevexTablePanel.RowsCount = usbHub8LineOptions.RowsCount;
			indexVisibleToolStripMenuItem.Checked = usbHub8LineOptions.TemperatureIndexVisible;
			commentVisibleToolStripMenuItem.Checked = usbHub8LineOptions.TemperatureCommentVisible;
		}

		void CommunicationOnOnUserWrite(object sender, EventArgs e)
		{
			UpdateStatusAction(TraceLevel.Cyclic);
		}

		void IndexVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
		{
			try
			{
				foreach (AnalogInputControl control in analogInputControls)
				{
					control.IndexVisible = indexVisibleToolStripMenuItem.Checked;
				}

				usbHub8LineOptions.TemperatureIndexVisible =
					indexVisibleToolStripMenuItem.Checked;
				lorrevexTablePanel.AdjustControls();
			}
			catch (Exception exc)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, exc);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exc.StackTrace);
			}
		}

		void CommentVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
		{
			try
			{
				foreach (AnalogInputControl control in analogInputControls)
				{
					control.CommentVisible = commentVisibleToolStripMenuItem.Checked;
				}

				usbHub8LineOptions.TemperatureCommentVisible =
					commentVisibleToolStripMenuItem.Checked;
				lorrevexTablePanel.AdjustControls();
				lorrevexTablePanel.Sizable = commentVisibleToolStripMenuItem.Checked;
			}
			catch (Exception exc)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, exc);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exc.StackTrace);
			}
		}

		void TimerTick(object sender, EventArgs e)
		{
			try
			{
				CyclicUpdateStatusAction();
			}
			catch (Exception exc)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, exc);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exc.StackTrace);
			}
		}

		/// <summary>
		/// Polls only when communication is active and open and the form is visible. A good read
		/// sets the next tick to 3000 ms; a failure sets 10000 ms and rethrows to the caller, which
		/// logs it.
		/// </summary>
		void CyclicUpdateStatusAction()
		{
			if (communication.IsActive())
			{
				if (communication.IsOpen())
				{
					if (Visible)
					{
						timer.Stop();
						try
						{
							UpdateStatusAction(TraceLevel.Cyclic);
							timer.Interval = 3000;
							timer.Start();
						}
						catch
						{
							timer.Interval = 10000;
							timer.Start();
							throw;
						}
					}
				}
			}
		}

		void UpdateStatusAction(TraceLevel traceLevel)
		{
			// Only USB3 hubs are read; every other device type gets the value 0 and a disabled
			// control, and GetUSBPort then returns that 0.
			switch (communication.USBHubDeviceType)
			{
				case USBHubDeviceType.USB3:
					UpdateStatusAction3(traceLevel);
					break;
				default:
					// temperature not supported by this kind of hardware
					for (int i = 0; i < 1; i++)
					{
						analogInputControls[i].Value = 0;
						analogInputControls[i].Enabled = false;
					}
					break;
			}
		}

		void UpdateStatusAction3(TraceLevel traceLevel)
		{
			communication.Clear();

			// The two-digit hex reply is a byte that holds a signed value: "F6" parses to 246 and
			// the sbyte cast yields -10 °C, while "19" gives 25. A reply that is not hex, or is
			// above FF, throws and leaves the previous value shown.
			for (int i = 0; i < 1; i++)
			{
				// read temperature
				string response = communication.PortWrite(
					traceLevel, "", "RT", "Read temperature", 0, "");
				// sbyte to byte and byte to sbyte convert because of possible
				// negative temperature value
				sbyte temperature = (sbyte)Convert.ToByte(response, 16);

				// write values
				analogInputControls[i].Value = temperature;
				// Re-enables the control, which the non-USB3 path disables.
				analogInputControls[i].Enabled = true;
			}
		}

		/// <summary>
		/// Polls at once when visibility changes, so a form just shown gets a reading without
		/// waiting for a tick.
		/// </summary>
		void USBHub8TemperatureVisibleChanged(object sender, EventArgs e)
		{
			try
			{
				CyclicUpdateStatusAction();
			}
			catch (Exception exc)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, exc);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, exc.StackTrace);
			}
		}

		/// <summary>
		/// The only valid index is 0. With stored false the temperature is read first and errors
		/// reach the caller; with stored true the last displayed value is returned.
		/// </summary>
		internal double GetUSBPort(int index, bool stored)
		{
			if (!stored)
			{
				UpdateStatusAction(TraceLevel.Normal);
			}
			return analogInputControls[index].Value;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lorrevexTablePanel = new LORREVEX.Framework.Controls.LORREVEXTablePanel();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.indexVisibleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.commentVisibleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// lorrevexTablePanel
			// 
			this.lorrevexTablePanel.AllowedTestMode = LORREVEX.Framework.Options.TestMode.None;
			this.lorrevexTablePanel.AllowedUserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
			this.lorrevexTablePanel.BlockSize = 1;
			this.lorrevexTablePanel.BlockSpace = 0;
			this.lorrevexTablePanel.ColumnSpace = 4;
			this.lorrevexTablePanel.ContextMenuStrip = this.contextMenuStrip;
			this.lorrevexTablePanel.DefaultControlWidth = 200;
			this.lorrevexTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lorrevexTablePanel.Location = new System.Drawing.Point(0, 0);
			this.lorrevexTablePanel.Name = "lorrevexTablePanel";
			this.lorrevexTablePanel.RowHeight = 25;
			this.lorrevexTablePanel.RowsCount = 4;
			this.lorrevexTablePanel.RowSpace = 0;
			this.lorrevexTablePanel.Sizable = true;
			this.lorrevexTablePanel.Size = new System.Drawing.Size(540, 421);
			this.lorrevexTablePanel.TabIndex = 0;
			this.lorrevexTablePanel.TestMode = LORREVEX.Framework.Options.TestMode.None;
			this.lorrevexTablePanel.UserLevel = LORREVEX.Framework.Options.UserLevel.Operator;
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.indexVisibleToolStripMenuItem,
            this.commentVisibleToolStripMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(165, 48);
			// 
			// indexVisibleToolStripMenuItem
			// 
			this.indexVisibleToolStripMenuItem.Checked = true;
			this.indexVisibleToolStripMenuItem.CheckOnClick = true;
			this.indexVisibleToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.indexVisibleToolStripMenuItem.Name = "indexVisibleToolStripMenuItem";
			this.indexVisibleToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.indexVisibleToolStripMenuItem.Text = "Index visible";
			this.indexVisibleToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.IndexVisibleToolStripMenuItemCheckStateChanged);
			// 
			// commentVisibleToolStripMenuItem
			// 
			this.commentVisibleToolStripMenuItem.Checked = true;
			this.commentVisibleToolStripMenuItem.CheckOnClick = true;
			this.commentVisibleToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.commentVisibleToolStripMenuItem.Name = "commentVisibleToolStripMenuItem";
			this.commentVisibleToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.commentVisibleToolStripMenuItem.Text = "Comment visible";
			this.commentVisibleToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.CommentVisibleToolStripMenuItemCheckStateChanged);
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 3000;
			this.timer.Tick += new System.EventHandler(this.TimerTick);
			// 
			// USBHub8Mux
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(540, 421);
			this.Controls.Add(this.lorrevexTablePanel);
			this.Name = "USBHub8Temperature";
			this.VisibleChanged += new System.EventHandler(this.USBHub8TemperatureVisibleChanged);
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
