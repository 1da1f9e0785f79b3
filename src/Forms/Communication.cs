/*
 * Runs the serial command line to one eight-port USB hub and serves as its dock form. PortWrite
 * sends one command and reads one reply, turning a standby reply or a missing line end into an
 * error. The first time the port opens, the version reply decides USBHubDeviceType. GetValue,
 * SetValue and SetEvent match a name against each port's comment or fixed name and pass the
 * request to the status, multiplexer, current or temperature view set through the Set methods.
 * Each returns how many handlers matched; in query mode it only counts and touches no view.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

using LORREVEX.Framework.Forms;

using LORREVEX.Framework.Logger;
using LORREVEX.Framework.Options;
using LORREVEX.Options;
using FtdiHardware = LORREVEX.Framework.Hardware.FtdiHardware;
using System.IO;
using LORREVEX;
using LORREVEX.Framework.Tools;

namespace LORREVEX.Forms
{
  public class Communication : LORREVEX.Framework.Forms.FTDI
  {
    /// <summary>
    /// Also given to the base class. AdjustComments fills empty Comment0..Comment7 here, and these
    /// comments become alias names for ports 1 to 8.
    /// </summary>
    private readonly USBHub8LineOptions lineOptions;
    private USBHub8USBStatus usbHub8USBStatus;
    private USBHub8Mux usbHub8Mux;
    /// <summary>
    /// Set while the version reply is read, so that an OpenPort call made during that exchange
    /// returns at once without touching the port.
    /// </summary>
    private bool openPortActive;
    private USBHub8Current usbHub8Current;
    private USBHub8Temperature usbHub8Temperature;
    private System.ComponentModel.IContainer components = null;

    public Communication()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Keeps its default until ReadFirmwareVersion sets it after the port first opens.
    /// </summary>
    public USBHubDeviceType USBHubDeviceType { get; private set; }

    /// <summary>
    /// AdjustComments runs first, so the port aliases are filled before anything later reads
    /// lineOptions.
    /// </summary>
    public Communication( Logger logger, Trace trace, String title, USBHub8LineOptions lineOptions, int instance ) 
      : base( logger, trace, title, lineOptions, instance, false, true )
    {
      this.lineOptions = lineOptions;
      AdjustComments();
      InitializeComponent();
      Text = LineOptions.CardName + " communication";
      TabText = LineOptions.CardName + " communication";
    }

    /// <summary>
    /// Reads the version only when this call takes the port from closed to open; a port that was
    /// already open is not queried again. An exception from the version read propagates after the
    /// finally block clears the guard.
    /// </summary>
    public override void OpenPort( bool forceReconnect )
    {
      if( !openPortActive )
      {
        bool portWasOpen = IsOpen();
        base.OpenPort( forceReconnect );
        if( !portWasOpen && IsOpen() )
        {
          openPortActive = true;
          try
          {
            ReadFirmwareVersion();
          }
          finally 
          {
            openPortActive = false;
          }
        }
      }
    }

    /// <summary>
    /// Reads the "RV" reply and splits it on single spaces. For example, "V1.2 USB 3.0 HUB 8" gives
    /// version 1 and the device string "USB3.0HUB8", so the type is USB3. Any other device string
    /// gives USB2. A reply with fewer than five fields, a first field that is not a number, or
    /// USB3.0HUB8 with a version other than 1 throws. Fields after the fifth are ignored, and a
    /// double space adds an empty field that shifts the ones after it.
    /// </summary>
    private void ReadFirmwareVersion()
    {
      string response = PortWrite( TraceLevel.Normal, String.Empty, "RV", "Read firmeware version", 0, String.Empty );
      string[] versionParts = response.Split( ' ' );
      if( versionParts.Length < 5 )
      {
        throw new Exception( "Invalid device type: " + response );
      }
      int version;
      try
      {
        // The leading 'V' is trimmed and the invariant culture is used, so "1.2" parses with a dot
        // on any locale. The cast truncates, so "V1.9" gives 1.
        version = (int) Convert.ToDouble( versionParts[0].TrimStart( 'V' ), System.Globalization.CultureInfo.InvariantCulture );
      }
      catch( Exception exception )
      {
        throw new Exception( "Invalid device type: " + response, exception );
      }

      string deviceString = versionParts[1] + versionParts[2] + versionParts[3] + versionParts[4];
      switch( deviceString )
      {
        case "USB3.0HUB8":
          if( version == 1 )
          {
            USBHubDeviceType = USBHubDeviceType.USB3;
          }
          else
          {
            throw new Exception( "Invalid device type: " + response );
          }
          break;
        default:
          USBHubDeviceType = USBHubDeviceType.USB2;
          break;
      }
    }

    /// <summary>
    /// Only String.Empty is replaced; a null comment is left as it is. The defaults contain a space
    /// ("USBPort 1"), so they never equal the fixed names "USBPort1".."USBPort8" that the dispatch
    /// methods also accept.
    /// </summary>
    private void AdjustComments()
    {
      if( lineOptions.Comment0 == String.Empty )
      {
        lineOptions.Comment0 = "USBPort 1";
      }
      if( lineOptions.Comment1 == String.Empty )
      {
        lineOptions.Comment1 = "USBPort 2";
      }
      if( lineOptions.Comment2 == String.Empty )
      {
        lineOptions.Comment2 = "USBPort 3";
      }
      if( lineOptions.Comment3 == String.Empty )
      {
        lineOptions.Comment3 = "USBPort 4";
      }
      if( lineOptions.Comment4 == String.Empty )
      {
        lineOptions.Comment4 = "USBPort 5";
      }
      if( lineOptions.Comment5 == String.Empty )
      {
        lineOptions.Comment5 = "USBPort 6";
      }
      if( lineOptions.Comment6 == String.Empty )
      {
        lineOptions.Comment6 = "USBPort 7";
      }
      if( lineOptions.Comment7 == String.Empty )
      {
        lineOptions.Comment7 = "USBPort 8";
      }
    }

    /// <summary>
    /// Must be set before any non-query request that reaches the USB status view. SetUSBHub8Mux,
    /// SetUSBHub8Temperature and SetUSBHub8Current follow the same rule for their views.
    /// </summary>
    public void SetUSBHub8View( USBHub8USBStatus value )
    {
      usbHub8USBStatus = value;
    }

    /// <summary>
    /// Every command is followed by reading exactly one reply. A reply of "off" means standby and
    /// throws. A missing end of line becomes "USB HUB 8 not available", without the inner
    /// exception. Other exceptions pass through unchanged.
    /// </summary>
    public override string PortWrite( TraceLevel traceLevel, string name, string message, string comment, int writeTimeout, string endOfString )
    {
      try
      {
        base.PortWrite( traceLevel, name, message, comment, writeTimeout, endOfString );
        string response = PortRead( traceLevel, name, comment + " response", 0, 0, String.Empty, true, String.Empty );
        if( response == "off" )
        {
          throw new Exception( "USB HUB 8 in standby" );
        }
        return response;
      }
      catch( FtdiHardware.EndOfLineNotReceivedException )
      {
        throw new Exception( "USB HUB 8 not available" );
      }
    }

    public void SetUSBHub8Mux( USBHub8Mux value )
    {
      usbHub8Mux = value;
    }

    public void SetUSBHub8Temperature( USBHub8Temperature value )
    {
      usbHub8Temperature = value;
    }

    public void SetUSBHub8Current( USBHub8Current value )
    {
      usbHub8Current = value;
    }

    /// <summary>
    /// The base class handles the name first. The count adds one per handler that recognised the
    /// name, so zero means the name is unknown. "Temperature" reads the temperature view at index 0
    /// as an integer, and the name still goes on to the port matching below.
    /// </summary>
    public override int GetValue( string name, out double value, bool query, bool stored )
    {
      int count = base.GetValue( name, out value, query, stored );
      switch( name )
      {
        case "Temperature":
          count++;
          if( !query )
          {
            value = (int) usbHub8Temperature.GetUSBPort( 0, stored );
          }
          break;
      }
      // The attribute comes from Card.GetAttribute, which may also change name through ref. The
      // port helpers compare the changed name.
      string attribute = Card.GetAttribute( ref name );
      count = GetValue( count, name, attribute, ref value, query, 0, lineOptions.Comment0, "USBPort1", stored );
      count = GetValue( count, name, attribute, ref value, query, 1, lineOptions.Comment1, "USBPort2", stored );
      count = GetValue( count, name, attribute, ref value, query, 2, lineOptions.Comment2, "USBPort3", stored );
      count = GetValue( count, name, attribute, ref value, query, 3, lineOptions.Comment3, "USBPort4", stored );
      count = GetValue( count, name, attribute, ref value, query, 4, lineOptions.Comment4, "USBPort5", stored );
      count = GetValue( count, name, attribute, ref value, query, 5, lineOptions.Comment5, "USBPort6", stored );
      count = GetValue( count, name, attribute, ref value, query, 6, lineOptions.Comment6, "USBPort7", stored );
      count = GetValue( count, name, attribute, ref value, query, 7, lineOptions.Comment7, "USBPort8", stored );
      return count;
    }

    /// <summary>
    /// Matches if name equals this port's comment or its fixed name. If a comment equals another
    /// port's fixed name, for example Comment0 = "USBPort2", both ports match. The count then rises
    /// by two, and value holds port 2's result because that call runs later.
    /// </summary>
    private int GetValue( int count, string name, string attribute, ref double value, bool query, int index, string commentA, string commentB, bool stored )
    {
      if( (name == commentA) || (name == commentB) )
      {
        USBHub8USBStatus.USBPortStatus usbPortStatus;
        switch( attribute )
        {
          case "":
          case "USB":
            count++;
            if( !query )
            {
              // Returns the whole status flag set as an integer. The On, IsOn, IsConnected and
              // Error cases below each test one flag and give 1 or 0.
              value = (int) usbHub8USBStatus.GetUSBPortStatus( index, stored );
            }
            break;
          case "On":
          case "USB.On":
            count++;
            if( !query )
            {
              usbPortStatus = usbHub8USBStatus.GetUSBPortStatus( index, stored );
              value = (usbPortStatus & USBHub8USBStatus.USBPortStatus.On) == USBHub8USBStatus.USBPortStatus.On ? 1 : 0;
            }
            break;
          case "IsOn":
          case "USB.IsOn":
            count++;
            if( !query )
            {
              usbPortStatus = usbHub8USBStatus.GetUSBPortStatus( index, stored );
              value = (usbPortStatus & USBHub8USBStatus.USBPortStatus.IsOn) == USBHub8USBStatus.USBPortStatus.IsOn ? 1 : 0;
            }
            break;
          case "IsConnected":
          case "USB.IsConnected":
            count++;
            if( !query )
            {
              usbPortStatus = usbHub8USBStatus.GetUSBPortStatus( index, stored );
              value = (usbPortStatus & USBHub8USBStatus.USBPortStatus.Connected) == USBHub8USBStatus.USBPortStatus.Connected ? 1 : 0;
            }
            break;
          case "Error":
          case "USB.Error":
            count++;
            if( !query )
            {
              usbPortStatus = usbHub8USBStatus.GetUSBPortStatus( index, stored );
              value = (usbPortStatus & USBHub8USBStatus.USBPortStatus.Error) == USBHub8USBStatus.USBPortStatus.Error ? 1 : 0;
            }
            break;
          case "Current":
          case "USB.Current":
            count++;
            if( !query )
            {
              // The raw reading is divided by 1000.0, so 250 gives 0.25.
              value = usbHub8Current.GetUSBPort( index, stored ) / 1000.0;
            }
            break;
          case "MUX":
            count++;
            if( !query )
            {
              value = (int) usbHub8Mux.GetUSBPort( index, stored );
            }
            break;
          case "MUX.On":
            count++;
            if( !query )
            {
              // MUX.On and MUX.IsOn run the same test, so both give 1 exactly when the multiplexer
              // status is On.
              value = USBHub8Mux.USBMuxStatus.On == usbHub8Mux.GetUSBPort( index, stored ) ? 1 : 0;
            }
            break;
          case "MUX.IsOn":
            count++;
            if( !query )
            {
              value = USBHub8Mux.USBMuxStatus.On == usbHub8Mux.GetUSBPort( index, stored ) ? 1 : 0;
            }
            break;
          case "MUX.Overload":
            count++;
            if( !query )
            {
              value = USBHub8Mux.USBMuxStatus.Overload == usbHub8Mux.GetUSBPort( index, stored ) ? 1 : 0;
            }
            break;
        }
      }
      return count;
    }

    /// <summary>
    /// "EjectUSBDrive" is handled here and never reaches port matching. A null or empty value
    /// throws. Otherwise the path value + ":\" is checked; for "E" that is "E:\", and drive 'E' is
    /// ejected. A longer value such as "EF" builds "EF:\", which is not a drive root, so no drive
    /// is ejected and no error is raised. A drive that does not exist is likewise skipped silently.
    /// </summary>
    public override int SetValue( string name, string value, bool query, bool store )
    {
      int count = base.SetValue( name, value, query, store );
      if( name == "EjectUSBDrive" )
      {
        count++;
        if( !query )
        {
          if( value != null )
          {
            if( value.Length > 0 )
            {
              if( Directory.Exists( value + ":\\" ) )
              {
                USBTools.EjectDrive( value[ 0 ] );
              }
            }
            else
            {
              throw new Exception ("Invalid drive letter");
            }
          }
          else
          {
            throw new Exception( "Invalid drive letter" );
          }
        }
      }
      else
      {
        string attribute = Card.GetAttribute( ref name );
        count = SetValue( count, name, attribute, value, query, 0, lineOptions.Comment0, "USBPort1" );
        count = SetValue( count, name, attribute, value, query, 1, lineOptions.Comment1, "USBPort2" );
        count = SetValue( count, name, attribute, value, query, 2, lineOptions.Comment2, "USBPort3" );
        count = SetValue( count, name, attribute, value, query, 3, lineOptions.Comment3, "USBPort4" );
        count = SetValue( count, name, attribute, value, query, 4, lineOptions.Comment4, "USBPort5" );
        count = SetValue( count, name, attribute, value, query, 5, lineOptions.Comment5, "USBPort6" );
        count = SetValue( count, name, attribute, value, query, 6, lineOptions.Comment6, "USBPort7" );
        count = SetValue( count, name, attribute, value, query, 7, lineOptions.Comment7, "USBPort8" );
      }
      return count;
    }

    /// <summary>
    /// The "", "On" and "USB" attributes all switch the port's USB power; "MUX" switches its
    /// multiplexer. Any non-zero integer means on, "0" means off, and text that is not a number
    /// throws during conversion.
    /// </summary>
    private int SetValue( int count, string name, string attribute, string value, bool query, int index, string commentA, string commentB )
    {
      if( (name == commentA) || (name == commentB) )
      {
        switch( attribute )
        {
          case "":
          case "On":
          case "USB":
            count++;
            if( !query )
            {
              usbHub8USBStatus.SetUSBPort( index, Convert.ToInt32( value ) != 0 );
            }
            break;
          case "MUX":
            count++;
            if( !query )
            {
              usbHub8Mux.SetUSBPort( index, Convert.ToInt32( value ) != 0 );
            }
            break;
        }
      }
      return count;
    }

    /// <summary>
    /// The lock and unlock events send "STS" and "STR" and accept only the reply "ok". These are
    /// the same commands the main form's menu items send. Any other name goes to the port matching.
    /// </summary>
    public override int SetEvent( string name, bool query, bool store )
    {
      int count = base.SetEvent( name, query, store );
      switch( name )
      {
        case "LockStandbyButton":
          count++;
          if( !query )
          {
            string response = PortWrite( TraceLevel.Normal, String.Empty, "STS", "Lock standby button", 0, String.Empty );
            if( response != "ok" )
            {
              throw new Exception( "Invalid set standby lock mode response: " + response );
            }
          }
          break;
        case "UnlockStandbyButton":
          count++;
          if( !query )
          {
            string response = PortWrite( TraceLevel.Normal, String.Empty, "STR", "Unlock standby button", 0, String.Empty );
            if( response != "ok" )
            {
              throw new Exception( "Invalid set standby lock mode response: " + response );
            }
          }
          break;
        default:
          string attribute = Card.GetAttribute( ref name );
          count = SetEvent( count, name, attribute, query, 0, lineOptions.Comment0, "USBPort1" );
          count = SetEvent( count, name, attribute, query, 1, lineOptions.Comment1, "USBPort2" );
          count = SetEvent( count, name, attribute, query, 2, lineOptions.Comment2, "USBPort3" );
          count = SetEvent( count, name, attribute, query, 3, lineOptions.Comment3, "USBPort4" );
          count = SetEvent( count, name, attribute, query, 4, lineOptions.Comment4, "USBPort5" );
          count = SetEvent( count, name, attribute, query, 5, lineOptions.Comment5, "USBPort6" );
          count = SetEvent( count, name, attribute, query, 6, lineOptions.Comment6, "USBPort7" );
          count = SetEvent( count, name, attribute, query, 7, lineOptions.Comment7, "USBPort8" );
          break;
      }
      return count;
    }

    /// <summary>
    /// Unlike SetValue, an empty attribute matches nothing here; the event needs an explicit On or
    /// Off suffix.
    /// </summary>
    private int SetEvent( int count, string name, string attribute, bool query, int index, string commentA, string commentB )
    {
      if( (name == commentA) || (name == commentB) )
      {
        switch( attribute )
        {
          case "On":
          case "USB.On":
            count++;
            if( !query )
            {
              usbHub8USBStatus.SetUSBPort( index, true ); 
            }
            break;
          case "Off":
          case "USB.Off":
            count++;
            if( !query )
            {
              usbHub8USBStatus.SetUSBPort( index, false );
            }
            break;
          case "MUX.On":
            count++;
            if( !query )
            {
              usbHub8Mux.SetUSBPort( index, true );
            }
            break;
          case "MUX.Off":
            count++;
            if( !query )
            {
              usbHub8Mux.SetUSBPort( index, false );
            }
            break;
        }
      }
      return count;
    }

    /// <summary>
    /// Registers 13 names for one port prefix: the bare prefix plus the MUX and USB attribute
    /// paths.
    /// </summary>
    private void RegisterVirtualInterface( string comment )
    {
      RegisterVirtualInterfaceName( String.Format( "{0}", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.MUX", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.MUX.On", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.MUX.Off", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.MUX.IsOn", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.MUX.Overload", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.USB", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.USB.On", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.USB.Off", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.USB.IsOn", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.USB.IsConnected", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.USB.Current", comment ) );
      RegisterVirtualInterfaceName( String.Format( "{0}.USB.Error", comment ) );
    }

    /// <summary>
    /// Each port is registered twice, once under its fixed name USBPort1..USBPort8 and once under
    /// its comment. This matches the two names the dispatch methods accept.
    /// </summary>
    public override void RegisterVirtualInterface()
    {
      base.RegisterVirtualInterface();
      RegisterVirtualInterfaceName( "EjectUSBDrive" );
      RegisterVirtualInterfaceName( "LockStandbyButton" );
      RegisterVirtualInterfaceName( "UnlockStandbyButton" );
      RegisterVirtualInterfaceName( "Temperature" );

      for( int i = 0; i < 8; i++ )
      {
        RegisterVirtualInterface( String.Format( "USBPort{0}", i + 1 ) );
      }

      RegisterVirtualInterface( lineOptions.Comment0 );
      RegisterVirtualInterface( lineOptions.Comment1 );
      RegisterVirtualInterface( lineOptions.Comment2 );
      RegisterVirtualInterface( lineOptions.Comment3 );
      RegisterVirtualInterface( lineOptions.Comment4 );
      RegisterVirtualInterface( lineOptions.Comment5 );
      RegisterVirtualInterface( lineOptions.Comment6 );
      RegisterVirtualInterface( lineOptions.Comment7 );
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Only creates the component container that Dispose releases.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }
  }
}
