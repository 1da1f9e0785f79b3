namespace LORREVEX.Forms
{
    using System;
    using Framework.Forms;
    using Framework.Hardware;
    using Framework.Logger;
    using Framework.Options;
    using Framework.Tools;
    using Options;

    /// <summary>
    /// The <see cref="Communication"/> class is based on the <see cref="Framework.Forms.FTDI"/> class and 
    /// implements the communication of the USB HUB8 Monitor.
    /// </summary>
    public partial class Communication : FTDI
    {
        /// <summary>
        /// the line options structure for the USB HUB8 Monitor.
        /// </summary>
        private readonly USBHub8LineOptions lineOptions;

        /// <summary>
        /// Instance of the USB status forms, initialized be the call of SetUSBHub8View().
        /// </summary>
        private USBHub8USBStatus usbHub8USBStatus;

        /// <summary>
        /// Set through SetUSBHub8Mux; the MUX attributes below dereference it, so that call must
        /// come before any MUX access.
        /// </summary>
        private USBHub8Mux usbHub8Mux;

        public Communication()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Communication"/> class.
        /// </summary>
        /// <param name="logger">
        /// The logger instance.
        /// </param>
        /// <param name="trace">
        /// The status line.
        /// </param>
        /// <param name="title">
        /// The title.
        /// </param>
        /// <param name="lineOptions">
        /// The line options.
        /// </param>
        /// <param name="instance">
        /// The instance.
        /// </param>
        public Communication(Logger logger, Trace trace, string title, USBHub8LineOptions lineOptions, int instance) : 
            base(logger, trace, title, lineOptions, instance, false, true)
        {
            this.lineOptions = lineOptions;    // store the specific line options for later use

            this.InitializeComponent();

            this.Text = this.LineOptions.CardName + " communication";
            this.TabText = this.LineOptions.CardName + " communication";
        }

        /// <summary>
        /// Sets the USB status form.
        /// </summary>
        /// <param name="value">
        /// The <see cref="USBHub8USBStatus"/> form reference.
        /// </param>
        public void SetUSBHub8View(USBHub8USBStatus value)
        {
            // Must be called before any port access: GetValue, SetValue and SetEvent use this form
            // for every port attribute except MUX.
            this.usbHub8USBStatus = value;
        }

        /// <summary>
        /// Device specific version of the port write function. it tests first, if the port is 
        /// open and open it if required. Afterwards it calls the general FTDI PortWrite function.
        /// It handles also the specific errors.
        /// </summary>
        /// <param name="traceLevel">
        /// The tracing level.
        /// </param>
        /// <param name="name">
        /// The logging instance name.
        /// </param>
        /// <param name="message">
        /// The message to be written.
        /// </param>
        /// <param name="comment">
        /// The message comment.
        /// </param>
        /// <param name="writeTimeout">
        /// The write timeout, at which the write command will be cancelled.
        /// </param>
        /// <param name="endOfString">
        /// The string to be appended to the tail of the message
        /// </param>
        /// <returns>
        /// The device respond, if any.
        /// </returns>
        public override string PortWrite(TraceLevel traceLevel, string name, string message, string comment,
                                         int writeTimeout, string endOfString)
        {
            // Every command is followed by a read of one reply line, so callers always receive the
            // device's answer to their own command.
            try
            {
                base.PortWrite(traceLevel, name, message, comment, writeTimeout, endOfString);
                var result = this.PortRead(traceLevel, name, comment + " response", 0, 0, string.Empty, true, string.Empty);

                // A reply of "off" is reported as standby and never returned, so callers checking
                // for "ok" only see command replies.
                if (result == "off")
                    throw new Exception("USB HUB 8 in standby");
                return result;
            }
            catch (FtdiHardware.EndOfLineNotReceivedException)
            {
                // Only a missing line ending is translated here; any other exception from writing
                // or reading passes up unchanged.
                throw new Exception("USB HUB 8 not available");
            }
        }

        public void SetUSBHub8Mux(USBHub8Mux value)
        {
            usbHub8Mux = value;
        }

        /// <summary>
        /// Returns the base count plus one for each port attribute matched here. With query set,
        /// matches are only counted and value is not read from the hub.
        /// </summary>
        public override int GetValue(string name, out double value, bool query, bool stored)
        {
            var count = base.GetValue(name, out value, query, stored);

            // name is passed by reference, so the comparisons below use the name as GetAttribute
            // leaves it.
            var attribute = Card.GetAttribute(ref name);
            // A port matches by its configured comment or by its fixed name PortN. If two ports
            // share a comment, both match: count rises twice and value ends as the later port's
            // reading.
            count = this.GetValue(count, name, attribute, ref value, query, 0, this.lineOptions.Comment0, "Port0", stored);
            count = this.GetValue(count, name, attribute, ref value, query, 1, this.lineOptions.Comment1, "Port1", stored);
            count = this.GetValue(count, name, attribute, ref value, query, 2, this.lineOptions.Comment2, "Port2", stored);
            count = this.GetValue(count, name, attribute, ref value, query, 3, this.lineOptions.Comment3, "Port3", stored);
            count = this.GetValue(count, name, attribute, ref value, query, 4, this.lineOptions.Comment4, "Port4", stored);
            count = this.GetValue(count, name, attribute, ref value, query, 5, this.lineOptions.Comment5, "Port5", stored);
            count = this.GetValue(count, name, attribute, ref value, query, 6, this.lineOptions.Comment6, "Port6", stored);
            count = this.GetValue(count, name, attribute, ref value, query, 7, this.lineOptions.Comment7, "Port7", stored);
            return count;
        }

        private int GetValue(int count, String name, String attribute, ref double value, bool query, int index, String commentA, String commentB, bool stored)
        {
            if (name == commentA  ||  name == commentB)
            {
                // An empty attribute or "USB" returns the whole PortStatus flag set as an integer;
                // the attributes below reduce one flag to 0 or 1.
                if ((attribute == string.Empty) || (attribute == "USB"))
                {
                    count++;
                    if (!query)
                        value = (int) this.usbHub8USBStatus.GetPortStatus(index, stored);
                }
                else if (attribute == "On")
                {
                    count++;
                    if (!query)
                    {
                        USBHub8USBStatus.PortStatus status = this.usbHub8USBStatus.GetPortStatus(index, stored);
                        value = ((status & USBHub8USBStatus.PortStatus.On) == USBHub8USBStatus.PortStatus.On) ? 1 : 0;
                    }
                }
                else if (attribute == "IsOn")
                {
                    count++;
                    if (!query)
                    {
                        USBHub8USBStatus.PortStatus status = this.usbHub8USBStatus.GetPortStatus(index, stored);
                        value = ((status & USBHub8USBStatus.PortStatus.IsOn) == USBHub8USBStatus.PortStatus.IsOn) ? 1 : 0;
                    }
                }
                else if (attribute == "IsConnected")
                {
                    count++;
                    if (!query)
                    {
                        USBHub8USBStatus.PortStatus status = this.usbHub8USBStatus.GetPortStatus(index, stored);
                        value = ((status & USBHub8USBStatus.PortStatus.Connected) == USBHub8USBStatus.PortStatus.Connected) ? 1 : 0;
                    }
                }
                else if (attribute == "MUX")
                {
                    count++;
                    if (!query)
                    {
                        // Requires SetUSBHub8Mux to have been called; returns the multiplexer line
                        // as 0 or 1.
                        value = usbHub8Mux.GetPort(index, stored);
                    }
                }
            }
            // An unknown attribute on a matching name adds nothing to count and leaves value
            // unchanged.
            return count;            
        }

        public override int SetValue(string name, string value, bool query, bool store)
        {
            var count = base.SetValue(name, value, query, store);

            // EjectUSBDrive is handled alone and never reaches the port matching below.
            if (name == "EjectUSBDrive")
            {
                count++;
                if (!query)
                {
                    // Null and empty values throw. Only the first character is ejected, but the
                    // whole value is checked: "E" tests "E:\" and ejects E, while "EF" tests
                    // "EF:\", finds no such directory and does nothing.
                    if (value != null)
                    {
                        if (value.Length > 0)
                        {
                            if (System.IO.Directory.Exists(value + ":\\"))
                            {
                                USBTools.EjectDrive(value[0]);
                            }
                        }
                        else throw new Exception("Invalid drive letter");
                    }
                    else throw new Exception("Invalid drive letter");
                }
            }
            else
            {
                var attribute = Card.GetAttribute(ref name);
                // A name shared by two ports switches both of them.
                count = this.SetValue(count, name, attribute, value, query, 0, this.lineOptions.Comment0, "Port0");
                count = this.SetValue(count, name, attribute, value, query, 1, this.lineOptions.Comment1, "Port1");
                count = this.SetValue(count, name, attribute, value, query, 2, this.lineOptions.Comment2, "Port2");
                count = this.SetValue(count, name, attribute, value, query, 3, this.lineOptions.Comment3, "Port3");
                count = this.SetValue(count, name, attribute, value, query, 4, this.lineOptions.Comment4, "Port4");
                count = this.SetValue(count, name, attribute, value, query, 5, this.lineOptions.Comment5, "Port5");
                count = this.SetValue(count, name, attribute, value, query, 6, this.lineOptions.Comment6, "Port6");
                count = this.SetValue(count, name, attribute, value, query, 7, this.lineOptions.Comment7, "Port7");
            }
            return count;
        }

        private int SetValue(int count, string name, string attribute, string value, bool query, int index, string commentA, string commentB)
        {
            if ((name == commentA) || (name == commentB))
            {
                // Here "On" switches power like "USB"; IsOn and IsConnected are read only and are
                // not counted in SetValue.
                if (attribute == string.Empty || attribute == "USB" || attribute == "On")
                {
                    count++;
                    // Any nonzero integer switches on. A non-numeric value throws FormatException;
                    // a null value converts to 0 and switches off.
                    if (!query)
                        this.usbHub8USBStatus.SetPort(index, Convert.ToInt32(value) != 0);
                }
                else if (attribute == "MUX")
                {
                    count++;
                    if (!query)
                        this.usbHub8Mux.SetPort(index, Convert.ToInt32(value) != 0);
                }
            }
            return count;
        }

        public override int SetEvent(string name, bool query, bool store)
        {
            var count = base.SetEvent(name, query, store);

            switch (name)
            {
                case "LockStandbyButton":
                {
                    count++;
                    if (!query)
                    {
                        // The device must answer "ok"; a standby reply has already thrown inside
                        // PortWrite.
                        var response = PortWrite(TraceLevel.Normal, string.Empty, "STS", "Lock standby button", 0, string.Empty);
                        if (response != "ok")
                            throw new Exception("Invalid set standby lock mode response: " + response);
                    }

                    break;
                }

                case "UnlockStandbyButton":
                {
                    count++;
                    if (!query)
                    {
                        var response = PortWrite(TraceLevel.Normal, string.Empty, "STR", "Unlock standby button", 0, string.Empty);
                        if (response != "ok")
                            throw new Exception("Invalid set standby lock mode response: " + response);
                    }

                    break;
                }

                default:
                {
                    // Port events use the same name matching as GetValue, including the
                    // shared-comment case.
                    var attribute = Card.GetAttribute(ref name);
                    count = this.SetEvent(count, name, attribute, query, 0, this.lineOptions.Comment0, "Port0");
                    count = this.SetEvent(count, name, attribute, query, 1, this.lineOptions.Comment1, "Port1");
                    count = this.SetEvent(count, name, attribute, query, 2, this.lineOptions.Comment2, "Port2");
                    count = this.SetEvent(count, name, attribute, query, 3, this.lineOptions.Comment3, "Port3");
                    count = this.SetEvent(count, name, attribute, query, 4, this.lineOptions.Comment4, "Port4");
                    count = this.SetEvent(count, name, attribute, query, 5, this.lineOptions.Comment5, "Port5");
                    count = this.SetEvent(count, name, attribute, query, 6, this.lineOptions.Comment6, "Port6");
                    count = this.SetEvent(count, name, attribute, query, 7, this.lineOptions.Comment7, "Port7");
                    break;
                }
            }
            return count;
        }

        private int SetEvent(int count, string name, string attribute, bool query, int index, String commentA, String commentB)
        {
            if ((name == commentA) || (name == commentB))
            {
                // Bare "On" and "Off" act on USB power, as in SetValue; the multiplexer is reached
                // only through the MUX. prefix.
                if (attribute == "On" || attribute == "USB.On")
                {
                    count++;
                    if (!query)
                        this.usbHub8USBStatus.SetPort(index, true);
                }
                else if (attribute == "Off" || attribute == "USB.Off")
                {
                    count++;
                    if (!query)
                        this.usbHub8USBStatus.SetPort(index, false);
                }
                else if (attribute == "MUX.On")
                {
                    count++;
                    if (!query)
                        this.usbHub8Mux.SetPort(index, true);
                }
                else if (attribute == "MUX.Off")
                {
                    count++;
                    if (!query)
                        this.usbHub8Mux.SetPort(index, false);
                }
            }
            return count;
        }

        /// <summary>
        ///   Registers all virtual interfaces.
        /// </summary>
        public override void RegisterVirtualInterface()
        {
            base.RegisterVirtualInterface();

            // Each name registered here corresponds to a name or name.attribute pair matched in
            // GetValue, SetValue or SetEvent.
            RegisterVirtualInterfaceName("EjectUSBDrive");

            RegisterVirtualInterfaceName("LockStandbyButton");
            RegisterVirtualInterfaceName("UnlockStandbyButton");
            
            RegisterVirtualInterfaceName("Port0");
            RegisterVirtualInterfaceName("Port0.USB");
            RegisterVirtualInterfaceName("Port0.MUX");
            RegisterVirtualInterfaceName("Port0.IsConnected");
            RegisterVirtualInterfaceName("Port0.IsOn");
            RegisterVirtualInterfaceName("Port0.On");
            RegisterVirtualInterfaceName("Port0.USB.On");
            RegisterVirtualInterfaceName("Port0.MUX.On");
            RegisterVirtualInterfaceName("Port0.Off");
            RegisterVirtualInterfaceName("Port0.USB.Off");
            RegisterVirtualInterfaceName("Port0.MUX.Off");
           
        }
    }
}
