/*
 * Describes one entry of a message table in one of two shapes: a whole message with a hex id and
 * fixed data bytes, or a signal placed inside a message by a start position and a length.
 * ParseConfigEntry turns name/value pairs into one of these shapes. It requires exactly one of Id
 * or Signal, and for signals exactly one of StartBit or StartByte. Entries can form a tree through
 * Parent and Childs. The parent-taking constructor links both sides, and XmlIgnore keeps these
 * links and Tag out of XML, so a deserialized entry starts with no tree links.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Xml.Serialization;

namespace LORREVEX.Framework.Options
{
  // --------------------------------------------------------------------
  [Serializable]
  public class MessageTableConfigEntry
  {
    // ----------------------------------------
    public MessageTableConfigEntry()
    {
      // XmlSerializer needs a parameterless constructor. This one gives a Message-type entry with
      // Direction All and SignalType Bytes, while the message constructor below uses Undefined.
      Childs = new List<MessageTableConfigEntry>();
      SignalFormatBase = 10;
      Signed = false;
      SignalType = MessageTableConfigEntrySignalType.Bytes;
      // A zero-length array rather than null, so reading Data.Length on a default entry does not
      // meet null.
      Data = new byte[0] { };
      Len = 0;
      Start = 0;
      Signal = string.Empty;
      Id = 0;
      Message = string.Empty;
      Channel = string.Empty;
      Type = string.Empty;
      ConfigType = MessageTableConfigEntryType.Message;
      Direction = MessageTableDirectionType.All;
  }
    // ----------------------------------------
    public MessageTableConfigEntry(MessageTableDirectionType direction, string channel, string message, string type, int id, int len, byte[] data)
    {
      // Message shape, built by the parser from Id and Data. The array reference is stored as
      // passed, so later changes to the caller's array show through Data.
      Childs = new List<MessageTableConfigEntry>();
      SignalFormatBase = 10;
      Signed = false;
      Direction = direction;
      SignalType = MessageTableConfigEntrySignalType.Undefined;
      Data = data;
      Len = len;
      Start = 0;
      Signal = string.Empty;
      Id = id;
      Message = message;
      Channel = channel;
      Type = type;
      ConfigType = MessageTableConfigEntryType.Message;
    }
    // ----------------------------------------
    public MessageTableConfigEntry(string message, string signal, MessageTableConfigEntrySignalType signalType, int start, int len, int signalFormatBase, bool signed)
    {
      // Signal shape without a parent. Id, Channel and Type are cleared and Direction is
      // Undefined.
      Childs = new List<MessageTableConfigEntry>();
      SignalFormatBase = signalFormatBase;
      SignalType = signalType;
      Data = new byte[0] { };
      Len = len;
      Start = start;
      Signal = signal;
      Id = 0;
      Message = message;
      Channel = string.Empty;
      Type = string.Empty;
      ConfigType = MessageTableConfigEntryType.Signal;
      Direction = MessageTableDirectionType.Undefined;
      Signed = signed;
    }
    // ----------------------------------------
    public MessageTableConfigEntry(string message, string signal, MessageTableConfigEntrySignalType signalType, int start, int len, int signalFormatBase, bool signed, MessageTableConfigEntry parent)
    {
      Childs = new List<MessageTableConfigEntry>();
      SignalFormatBase = signalFormatBase;
      SignalType = signalType;
      Data = new byte[0] { };
      Len = len;
      Start = start;
      Signal = signal;
      Id = 0;
      Message = message;
      Channel = string.Empty;
      Type = string.Empty;
      ConfigType = MessageTableConfigEntryType.Signal;
      Direction = MessageTableDirectionType.Undefined;
      Signed = signed;
      // Setting Parent and adding this entry to parent.Childs keeps both directions of the link in
      // step. With a null parent the entry stays a root, as with the constructor above.
      Parent = parent;
      if (parent != null)
        parent.Childs.Add(this);
    }
    // ----------------------------------------
    public static MessageTableConfigEntry ParseConfigEntry(string value)
    {
      // value.Trim() runs before the try block, so a null string raises NullReferenceException
      // instead of a parse error.
      if (value.Trim() == string.Empty)
      {
        throw new Exception("Empty config entry");
      }
      try
      {
        NameValueList nameValueList = new NameValueList(value, ';');
        return MessageTableConfigEntry.ParseConfigEntry(nameValueList);
      }
      catch (Exception ex)
      {
        // Any failure below, including the checks in the list overload, is rethrown as a plain
        // Exception that holds the raw entry text and the inner message.
        throw new Exception("Error parse config entry: " + value + "; " + ex.Message);
      }
    }
    // ----------------------------------------
    public static MessageTableConfigEntry ParseConfigEntry(NameValueList values)
    {
      // The have* flags record which keys were present at all. For Signal, StartBit and StartByte,
      // an empty string cannot tell a missing key from an empty value.
      bool haveId = false;
      bool haveSignal = false;
      bool haveStartBit = false;
      bool haveStartByte = false;
      string message = string.Empty;
      string channel = string.Empty;
      string type = string.Empty;
      MessageTableDirectionType direction = MessageTableDirectionType.Undefined;
      int id = 0;
      string signal = string.Empty;
      string startBit = string.Empty;
      string startByte = string.Empty;
      string len = string.Empty;
      string data = string.Empty;
      int signalFormatBase = 10;
      bool signed = false;
      foreach (NameValue nameValue in values)
      {
        // Key names match regardless of case through ToLower, but values keep their case. A key
        // given twice keeps its later value.
        string itemName = nameValue.Name.ToLower();
        switch (itemName)
        {
          // message
          case "message":
            message = nameValue.Value;
            break;
          // channel
          case "channel":
            channel = nameValue.Value;
            break;
          // type
          case "type":
            type = nameValue.Value;
            break;
          // direction
          case "direction":
            try
            {
              // With ignoreCase true, a member name matches in any case, and Enum.Parse also
              // accepts numeric strings. Without a direction key, Direction stays Undefined.
              direction = (MessageTableDirectionType)Enum.Parse(typeof(MessageTableDirectionType), nameValue.Value, true);
            }
            catch (Exception ex)
            {
              throw new Exception("Error convert direction; " + ex.Message);
            }
            break;
          // id
          case "id":
            try
            {
              // Id is read as hexadecimal, so "1A0" gives 416.
              id = Convert.ToInt32(nameValue.Value, 16);
              haveId = true;
            }
            catch (Exception ex)
            {
              throw new Exception("Error convert id; " + ex.Message);
            }
            break;
          // signal
          case "signal":
            signal = nameValue.Value;
            haveSignal = true;
            break;
          // startbit
          case "startbit":
            startBit = nameValue.Value;
            haveStartBit = true;
            break;
          // startbyte
          case "startbyte":
            startByte = nameValue.Value;
            haveStartByte = true;
            break;
          // len
          case "len":
            len = nameValue.Value;
            break;
          // data
          case "data":
            data = nameValue.Value;
            break;
          // signed
          case "signed":
            // Convert.ToBoolean accepts only true or false, in any case. This conversion has no
            // local try, so its error reaches the outer wrapper without a key-specific prefix.
            signed = Convert.ToBoolean(nameValue.Value);
            break;
          // base
          case "base":
            try
            {
              // Base is read as a decimal integer, and no range is enforced here.
              signalFormatBase = Convert.ToInt32(nameValue.Value);
            }
            catch (Exception ex)
            {
              throw new Exception("Error convert base; " + ex.Message);
            }
            break;
          default:
            // An unknown key fails the whole entry instead of being ignored.
            throw new Exception("Invalid name in config entry: " + itemName);
        }
      }
      // Message and Len are required for both shapes. Channel, Type and Direction are optional.
      if (message == string.Empty)
      {
        throw new Exception("Invalid config entry: Message not set");
      }
      if (len == string.Empty)
      {
        throw new Exception("Invalid config entry: Len not set");
      }
      // Exactly one of Id and Signal must be present, and that choice selects the signal or the
      // message branch below.
      if ((haveId) && (haveSignal))
      {
        throw new Exception("Invalid config entry: Signal and Id set");
      }
      if ((!haveId) && (!haveSignal))
      {
        throw new Exception("Invalid config entry: Signal or Id not set");
      }
      if (haveSignal)
      {
        if ((haveStartBit) && (haveStartByte))
        {
          throw new Exception("Invalid config entry: StartBit and StartByte set");
        }
        if ((!haveStartBit) && (!haveStartByte))
        {
          throw new Exception("Invalid config entry: StartBit or StartByte not set");
        }
        // StartByte yields a Bytes signal and StartBit a Bits signal. Both store their value in
        // the same Start field, so the unit of Start depends on SignalType.
        if (haveStartByte)
        {
          int start;
          try
          {
            start = Convert.ToInt32(startByte);
          }
          catch (Exception ex)
          {
            throw new Exception("Error convert start byte; " + ex.Message);
          }
          int length;
          try
          {
            length = Convert.ToInt32(len);
          }
          catch (Exception ex)
          {
            throw new Exception("Error convert len; " + ex.Message);
          }
          // A signal keeps empty Data, and its Len is never compared against data.
          return new MessageTableConfigEntry(message, signal, MessageTableConfigEntrySignalType.Bytes, start, length, signalFormatBase, signed);
        }
        else
        {
          int start;
          try
          {
            start = Convert.ToInt32(startBit);
          }
          catch (Exception ex)
          {
            throw new Exception("Error convert start bit; " + ex.Message);
          }
          int length;
          try
          {
            length = Convert.ToInt32(len);
          }
          catch (Exception ex)
          {
            throw new Exception("Error convert len; " + ex.Message);
          }
          return new MessageTableConfigEntry(message, signal, MessageTableConfigEntrySignalType.Bits, start, length, signalFormatBase, signed);
        }
      }
      else
      {
        // Message shape: Data is required and must list exactly Len bytes.
        if (data == string.Empty)
        {
          throw new Exception("Invalid config entry: Data not set");
        }
        List<byte> bytes = new List<byte> { };
        try
        {
          // Bytes are split on single spaces and parsed as hex. Empty pieces from doubled spaces
          // are skipped, so "01  FF" gives 0x01 and 0xFF.
          string[] parts = data.Split(' ');
          foreach (string part in parts)
          {
            if (part != string.Empty)
            {
              bytes.Add(Convert.ToByte(part, 16));
            }
          }
        }
        catch (Exception ex)
        {
          throw new Exception("Error convert data; " + ex.Message);
        }
        // Len is converted outside any try here, so a non-numeric Len fails with the framework's
        // own message. Example: Len 3 with data "01 02" gives Count 2 and throws "Invalid data
        // len".
        int length = Convert.ToInt32(len);
        if (bytes.Count != length)
        {
          throw new Exception("Invalid data len");
        }
        // Only this branch passes Channel, Type and Direction into the entry. On signal entries
        // these values are dropped.
        return new MessageTableConfigEntry(direction, channel, message, type, id, length, bytes.ToArray());
      }
    }
    // ----------------------------------------
    public MessageTableConfigEntryType ConfigType;
    public MessageTableConfigEntrySignalType SignalType;
    public MessageTableDirectionType Direction;
    public string Channel;
    public string Type;
    public string Message;
    public int Id;
    public string Signal;
    public int SignalFormatBase;
    public int Start;
    public int Len;
    public byte[] Data;
    public bool Signed;
    /// <summary>
    /// XmlSerializer skips Parent, Childs and Tag, so neither the tree links nor an attached object
    /// are written or read.
    /// </summary>
    [XmlIgnore]
    public MessageTableConfigEntry Parent;
    [XmlIgnore]
    public List<MessageTableConfigEntry> Childs;
    [XmlIgnore]
    public object Tag;
  }
}
