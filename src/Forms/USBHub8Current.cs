/*
 * Shows the current drawn on eight hub ports, in mA, each in its own analog input control inside a
 * table panel. The constructor registers the form with the shared Communication object and builds
 * the controls. Readings then arrive from four paths: the timer, visibility changes, user writes
 * on the communication, and GetUSBPort. Every path ends in UpdateStatusAction, which queries the
 * device only when its type is USB3 and otherwise zeroes and disables every port. The context menu
 * toggles the index and comment columns and stores each choice in the line options.
 */
using System;
using System.Windows.Forms;
using LORREVEX.Framework;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Interface;
using LORREVEX.Framework.Logger;
using LORREVEX.Framework.Options;
using LORREVEX.Framework.Visualization;
using LORREVEX.Options;

namespace LORREVEX.Forms
{
  public partial class USBHub8Current : DockForm
  {
    #region Members
    private readonly Communication communication;

    private readonly USBHub8LineOptions usbHub8LineOptions;

    private readonly AnalogInputControl[] analogInputControls;

    #endregion Members

    #region Construction and Initializing
    /// <summary>
    /// Builds only the designer layout; communication, options and the eight controls stay unset.
    /// </summary>
    public USBHub8Current()
    {
      InitializeComponent();
    }

    public USBHub8Current(Logger logger, Trace trace, string persist, string title, Communication communication, USBHub8LineOptions usbHub8LineOptions)
      : base(logger, trace, persist, title)
    {
      this.communication = communication;
      this.usbHub8LineOptions = usbHub8LineOptions;
      this.communication.SetUSBHub8Current(this);
      communication.OnUserWrite += CommunicationOnOnUserWrite;

      // Must run before the loop, because the loop adds controls to lorrevexTablePanel, which is
      // created here.
      InitializeComponent();

      analogInputControls = new AnalogInputControl[8];

      // A single range instance is shared by all eight controls; the range selector itself is
      // hidden.
      var ranges = new[] { new Range(0, "Current", 0, 0, 0, "mA") };

      for (var index = 0; index < analogInputControls.Length; index++)
      {
        // Index is 1-based for display, so array slot 0 is shown as port 1.
        analogInputControls[index] = new AnalogInputControl()
        {
          Index = index + 1,
          RangeVisible = false,
          Ranges = ranges,
          RangeIndex = 0,
          Format = "0.0"
        };
        lorrevexTablePanel.Controls.Add(analogInputControls[index]);
      }

      // The strings are copied once, so later changes to the options do not reach these controls.
      analogInputControls[0].Comment = usbHub8LineOptions.Comment0;
      analogInputControls[1].Comment = usbHub8LineOptions.Comment1;
      analogInputControls[2].Comment = usbHub8LineOptions.Comment2;
      analogInputControls[3].Comment = usbHub8LineOptions.Comment3;
      analogInputControls[4].Comment = usbHub8LineOptions.Comment4;
      analogInputControls[5].Comment = usbHub8LineOptions.Comment5;
      analogInputControls[6].Comment = usbHub8LineOptions.Comment6;
      analogInputControls[7].Comment = usbHub8LineOptions.Comment7;

      // The panel is resizable only while comments show; the comment handler keeps this in step.
      lorrevexTablePanel.Sizable = usbHub8LineOptions.CurrentCommentVisible;
      lorrevexTablePanel.RowsCount = usbHub8LineOptions.RowsCount;
      // The designer starts both items checked, so only a stored false changes CheckState and runs
      // the handler, which hides that column on every control and writes the value back; a stored
      // true fires nothing.
      indexVisibleToolStripMenuItem.Checked = usbHub8LineOptions.CurrentIndexVisible;
      commentVisibleToolStripMenuItem.Checked = usbHub8LineOptions.CurrentCommentVisible;
    }

    /// <summary>
    /// After any user write on the communication, all ports are reread at cyclic trace level,
    /// whether or not the form is visible.
    /// </summary>
    private void CommunicationOnOnUserWrite(object sender, EventArgs e)
    {
      UpdateStatusAction(TraceLevel.Cyclic);
    }

    /// <summary>
    /// Applies the menu state to all eight controls, saves it in the options and re-lays out the
    /// panel; errors are logged, not rethrown.
    /// </summary>
    private void IndexVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
    {
      try
      {
        foreach (var inputControl in analogInputControls)
        {
          inputControl.IndexVisible = indexVisibleToolStripMenuItem.Checked;
        }
        usbHub8LineOptions.CurrentIndexVisible = indexVisibleToolStripMenuItem.Checked;
        lorrevexTablePanel.AdjustControls();
      }
      catch (Exception ex)
      {
        Logger.Log(GetType().ToString(), LogLevel.Error, ex);
        Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
      }
    }

    private void CommentVisibleToolStripMenuItemCheckStateChanged(object sender, EventArgs e)
    {
      try
      {
        foreach (AnalogInputControl inputControl in analogInputControls)
        {
          inputControl.CommentVisible = commentVisibleToolStripMenuItem.Checked;
        }
        usbHub8LineOptions.CurrentCommentVisible = commentVisibleToolStripMenuItem.Checked;
        lorrevexTablePanel.AdjustControls();
        // Set after the re-layout, so the panel is sizable exactly while comments are visible.
        lorrevexTablePanel.Sizable = commentVisibleToolStripMenuItem.Checked;
      }
      catch (Exception ex)
      {
        Logger.Log(GetType().ToString(), LogLevel.Error, ex);
        Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
      }
    }

    /// <summary>
    /// Exceptions rethrown by the cyclic read end here and are logged, so the timer keeps running
    /// at the interval the catch block set.
    /// </summary>
    private void TimerTick(object sender, EventArgs e)
    {
      try
      {
        CyclicUpdateStatusAction();
      }
      catch (Exception ex)
      {
        Logger.Log(GetType().ToString(), LogLevel.Error, ex);
        Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
      }
    }
    #endregion Construction and Initializing

    #region Methods
    /// <summary>
    /// Reads only when the communication is active and open and the form is visible; otherwise
    /// nothing changes and the timer ticks again at its last interval.
    /// </summary>
    private void CyclicUpdateStatusAction()
    {
      if (communication.IsActive())
      {
        if (communication.IsOpen())
        {
          if (Visible)
          {
            // Stopping first means the next interval counts from the end of this read, not its
            // start.
            timer.Stop();

            try
            {
              UpdateStatusAction(TraceLevel.Cyclic);

              timer.Interval = 3000;
              timer.Start();
            }
            catch
            {
              // After a failed read the next attempt waits 10 s instead of 3 s; the next
              // successful read restores 3 s.
              timer.Interval = 10000;
              timer.Start();
              throw;
            }
          }
        }
      }
    }

    private void UpdateStatusAction(TraceLevel traceLevel)
    {
      // For any type other than USB3, every port shows 0 and is disabled, so GetUSBPort then
      // returns 0.
      switch(communication.USBHubDeviceType)
      {
        case USBHubDeviceType.USB3:
          UpdateStatusAction3(traceLevel);
          break;
        default:
          for (int index = 0; index < 8; index++)
          {
            var analogInputControl = analogInputControls[index];
            analogInputControl.Value = 0;
            analogInputControl.Enabled = false;
          }
          break;
      }
    }

    private void UpdateStatusAction3(TraceLevel traceLevel)
    {
      communication.Clear();

      for (int index = 0; index < 8; index++)
      {
        // Sends RI0 through RI7, one request per port, in ascending order.
        string reply = communication.PortWrite(traceLevel, string.Empty, "RI" + index, "Read current", 0, string.Empty);
        // The reply is hex in tenths of mA, e.g. "1F7" gives 50.3. A non-hex reply throws and ends
        // the loop, and later ports keep their old values.
        double value = Convert.ToUInt32(reply, 16) / 10.0;
        var analogInputControl = analogInputControls[index];
        analogInputControl.Value = value;
        analogInputControl.Enabled = true;
      }
    }

    /// <summary>
    /// Showing the form reads at once instead of waiting up to 3 s for the timer; on hiding, the
    /// Visible check skips the read.
    /// </summary>
    private void USBHub8CurrentVisibleChanged(object sender, EventArgs e)
    {
      try
      {
        CyclicUpdateStatusAction();
      }
      catch (Exception ex)
      {
        Logger.Log(GetType().ToString(), LogLevel.Error, ex);
        Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
      }
    }

    /// <summary>
    /// index is 0-based, 0 to 7. With stored true, returns the last shown value without device
    /// traffic; with false, all eight ports are reread first at normal trace level, even if the
    /// form is hidden.
    /// </summary>
    internal double GetUSBPort(int index, bool stored)
    {
      if (!stored)
      {
        UpdateStatusAction(TraceLevel.Normal);
      }
      return analogInputControls[index].Value;
    }
    #endregion Methods
  }
}
