/*
 * Builds the main window for one or more hubs. For each hub in the options it fixes the serial
 * settings and creates one Communication line. It then creates the status, multiplexer, current,
 * temperature and config forms that share that line. A submenu under "View" per hub opens those
 * forms and holds lock and unlock items for the standby button. These menu handlers get their
 * Communication back from the item's Tag, send the command, and log any failure instead of
 * throwing.
 */
using System;
using System.Windows.Forms;

using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Options;
using LORREVEX.Options;

namespace LORREVEX.Forms
{
  public class USBHub8MainForm : MainForm
  {
    private System.ComponentModel.IContainer components = null;
    private MenuStrip subMenuStrip;
    private ToolStripMenuItem windowsToolStripMenuItem;

    public USBHub8MainForm()
    {
      InitializeComponent();
      // InitializeComponent must run first, because it creates subMenuStrip, which is merged here.
      MergeMainMenus( subMenuStrip );
    }

    public USBHub8MainForm( LORREVEX.Framework.Program program ) 
      : base( program )
    {
      InitializeComponent();
      MergeMainMenus( subMenuStrip );
    }

    protected override void InitializeForms()
    {
      // The options object is cast to USBHub8OptionsData, so any other options type throws here.
      USBHub8OptionsData usbHub8OptionsData = (USBHub8OptionsData) this.Options;
      Init( usbHub8OptionsData );
    }

    private void Init( USBHub8OptionsData usbHub8OptionsData )
    {
      int countOfHubs = usbHub8OptionsData.USBHub8GlobalOptions.Count;
      USBHub8USBStatus[] usbHub8USBStatus = new USBHub8USBStatus[ countOfHubs ];
      USBHub8Mux[] usbHub8Mux = new USBHub8Mux[ countOfHubs ];
      USBHub8Current[] usbHub8Current = new USBHub8Current[ countOfHubs ];
      USBHub8Temperature[] usbHub8Temperature = new USBHub8Temperature[ countOfHubs ];
      Config[] config = new Config[ countOfHubs ];
      Communication[] communication = new Communication[ countOfHubs ];
      // Removes items from any earlier call, so each call rebuilds the View menu from the current
      // hub list.
      windowsToolStripMenuItem.DropDownItems.Clear();
      for( int i = 0; i < countOfHubs; i++ )
      {
        USBHub8LineOptions lineOptions = usbHub8OptionsData.USBHub8GlobalOptions.USBHub8LineOptions[ i ];
        // These serial settings overwrite whatever the options held, and they are set before the
        // Communication is built from lineOptions. Replies end with a carriage return.
        lineOptions.Baudrate = "19200";
        lineOptions.ReadTimeout = 500;
        lineOptions.WriteTimeout = 500;
        lineOptions.EndOfString = "\r";
        // Index i is passed as the instance number. Every view for this hub below receives this
        // same Communication object and the same lineOptions.
        communication[i] = new Communication( Logger, Trace, "USBHub", lineOptions, i );
        usbHub8USBStatus[ i ] = new USBHub8USBStatus( Logger, Trace, lineOptions.DefaultName + "USBStatus", lineOptions.CardName + " usb status", communication[ i ], lineOptions );
        usbHub8Mux[ i ] = new USBHub8Mux( Logger, Trace, lineOptions.DefaultName + "Multiplexer", lineOptions.CardName + " multiplexer", communication[ i ], lineOptions );
        usbHub8Current[ i ] = new USBHub8Current( Logger, Trace, lineOptions.DefaultName + "Current", lineOptions.CardName + " current", communication[ i ], lineOptions );
        config[ i ] = new Config( Logger, Trace, lineOptions.DefaultName + "Config", lineOptions.CardName + " config", communication[ i ], lineOptions );
        usbHub8Temperature[ i ] = new USBHub8Temperature( Logger, Trace, lineOptions.DefaultName + "Temperature", lineOptions.CardName + " temperature", communication[ i ], lineOptions );


        // The submenu is labelled with CardName, or with DefaultName when CardName is empty.
        ToolStripMenuItem subWindowsToolStripMenuItem = (ToolStripMenuItem) windowsToolStripMenuItem.DropDownItems.Add( lineOptions.CardName != String.Empty ? lineOptions.CardName : lineOptions.DefaultName );
        AddDockForm( usbHub8USBStatus[ i ], subWindowsToolStripMenuItem.DropDownItems.Add( String.Empty ) );
        AddDockForm( usbHub8Mux[ i ], subWindowsToolStripMenuItem.DropDownItems.Add( String.Empty ) );
        AddDockForm( usbHub8Current[ i ], subWindowsToolStripMenuItem.DropDownItems.Add( String.Empty ) );
        AddDockForm( usbHub8Temperature[ i ], subWindowsToolStripMenuItem.DropDownItems.Add( String.Empty ) );
        AddDockForm( communication[ i ], subWindowsToolStripMenuItem.DropDownItems.Add( String.Empty ) );
        // A "-" entry is added as a separator, splitting the runtime views from the config form
        // and the standby commands.
        subWindowsToolStripMenuItem.DropDownItems.Add( "-" );
        AddDockForm( config[ i ], subWindowsToolStripMenuItem.DropDownItems.Add( String.Empty ) );
        subWindowsToolStripMenuItem.DropDownItems.Add( "-" );
        ToolStripMenuItem lockStandByButton = ( ToolStripMenuItem ) subWindowsToolStripMenuItem.DropDownItems.Add( "Lock standby button" );
        lockStandByButton.Click += LockStandByButtonToolStripMenuItemOnClick;
        // The click handler reads the Tag back to know which hub's line to use.
        lockStandByButton.Tag = communication[ i ];
        ToolStripMenuItem unlockStandByButton = ( ToolStripMenuItem ) subWindowsToolStripMenuItem.DropDownItems.Add( "Unlock standby button" );
        unlockStandByButton.Click += UnlockStandByButtonToolStripMenuItemOnClick;
        unlockStandByButton.Tag = communication[ i ];
      }
    }

    /// <summary>
    /// Sends "STS" to the hub stored in the item's Tag and requires the reply "ok". Any failure,
    /// including a standby or not-available error from PortWrite, is logged as an error and as a
    /// stack trace, and is not shown to the user.
    /// </summary>
    private void LockStandByButtonToolStripMenuItemOnClick( object sender, EventArgs e )
    {
      try
      {
        ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem) sender;
        Communication communication = ( Communication ) toolStripMenuItem.Tag;
        string response = communication.PortWrite( TraceLevel.Normal, String.Empty, "STS", "Lock standby button", 0, String.Empty );
        if( response != "ok" )
        {
          throw new Exception( "Invalid set standby lock mode response: " + response );
        }
      }
      catch( Exception exception )
      {
        Logger.Log( GetType().ToString(), LogLevel.Error, exception );
        Logger.Log( GetType().ToString(), LogLevel.ErrorTrace, exception.StackTrace );
      }
    }

    /// <summary>
    /// Same as the lock handler but sends "STR" to release the standby button.
    /// </summary>
    private void UnlockStandByButtonToolStripMenuItemOnClick( object sender, EventArgs e )
    {
      try
      {
        ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem) sender;
        Communication communication = ( Communication ) toolStripMenuItem.Tag;
        string response = communication.PortWrite( TraceLevel.Normal, String.Empty, "STR", "Unlock standby button", 0, String.Empty );
        if( response != "ok" )
        {
          throw new Exception( "Invalid set standby lock mode response: " + response );
        }
      }
      catch( Exception exception )
      {
        Logger.Log( GetType().ToString(), LogLevel.Error, exception );
        Logger.Log( GetType().ToString(), LogLevel.ErrorTrace, exception.StackTrace );
      }
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.subMenuStrip = new MenuStrip();
      this.windowsToolStripMenuItem = new ToolStripMenuItem();
      this.subMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // subMenuStrip
      // 
      this.subMenuStrip.Items.AddRange( new ToolStripItem[] { this.windowsToolStripMenuItem } );
      this.subMenuStrip.Location = new System.Drawing.Point( 0, 24 );
      this.subMenuStrip.Name = "subMenuStrip";
      this.subMenuStrip.Size = new System.Drawing.Size( 280, 24 );
      this.subMenuStrip.TabIndex = 5;
      this.subMenuStrip.Text = "menuStrip1";
      // 
      // windowsToolStripMenuItem
      // 
      this.windowsToolStripMenuItem.Name = "windowsToolStripMenuItem";
      this.windowsToolStripMenuItem.Size = new System.Drawing.Size( 44, 20 );
      this.windowsToolStripMenuItem.Text = "View";
      // 
      // USBHub8MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.ClientSize = new System.Drawing.Size( 280, 286 );
      this.Controls.Add( this.subMenuStrip );
      this.Name = "USBHub8MainForm";
      this.Controls.SetChildIndex( this.subMenuStrip, 0 );
      this.subMenuStrip.ResumeLayout( false );
      this.subMenuStrip.PerformLayout();
      this.ResumeLayout( false );
      this.PerformLayout();
    }
  }
}
