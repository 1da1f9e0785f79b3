/*
 * Holds the persisted settings for a group of hub lines: title, enabled flag, byte order flag, a
 * count, message table entries and an array of per-line option objects. The constructor fills
 * every array slot, so a new instance never has null entries. XmlSerializer writes the lines once,
 * through the USBHub8LineOptions array property. The thirty numbered properties are excluded with
 * XmlIgnore and give named access to single slots of that array.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using LORREVEX.Framework;
using LORREVEX.Framework.Options;
using LORREVEX.Framework.Visualization;
using LORREVEX.Framework.Controls;
using LORREVEX.Framework.Logger;

namespace LORREVEX.Options
{
  #region USBHub8LinesOptions
  [Serializable]
  public class USBHub8LinesOptions
  {
    #region Constants
    /// <summary>
    /// Upper bound on lines; it sizes the array and matches the 1 to 30 range of the device count
    /// box.
    /// </summary>
    public const int MaxCount = 30;
    #endregion Constants

    #region Members

    /// <summary>
    /// Holds MaxCount entries after construction, but the setter or deserialization can replace it
    /// with an array of any length.
    /// </summary>
    private USBHub8LineOptions[] usbHub8LineOptions;

    /// <summary>
    /// Number of lines in use; nothing in this class clamps it to 1..MaxCount or ties it to the
    /// array length.
    /// </summary>
    private int count;

    private string title;

    private bool enabled;

    /// <summary>
    /// Byte order flag stored with the options; this class only keeps the value.
    /// </summary>
    private bool mostSignificantByteFirst;

    /// <summary>
    /// Never null after construction, though the setter accepts null.
    /// </summary>
    private List<LORREVEX.Framework.Options.MessageTableConfigEntry> messageTableConfigEntries;
    #endregion Members

    #region Properties
    /// <summary>
    /// The one property through which XmlSerializer writes the lines; on load, the array read from
    /// XML replaces the constructed one.
    /// </summary>
    public USBHub8LineOptions[] USBHub8LineOptions
    {
      get { return usbHub8LineOptions; }
      set { usbHub8LineOptions = value; }
    }

    /// <summary>
    /// XmlSerializer omits values equal to DefaultValue, so these attributes must match the
    /// constructor: 1, empty title, false, false.
    /// </summary>
    [DefaultValue(1)]
    public int Count
    {
      get { return count; }
      set { count = value; }
    }

    [DefaultValue("")]
    public string Title
    {
      get { return title; }
      set { title = value; }
    }

    [DefaultValue(false)]
    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; }
    }

    [DefaultValue(false)]
    public bool MostSignificantByteFirst
    {
      get { return mostSignificantByteFirst; }
      set { mostSignificantByteFirst = value; }
    }

    public List<MessageTableConfigEntry> MessageTableConfigEntries
    {
      get { return messageTableConfigEntries; }
      set { messageTableConfigEntries = value; }
    }

    /// <summary>
    /// XmlIgnore keeps these aliases out of the XML, so each line is written only once, through the
    /// array.
    /// </summary>
    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions0
    {
      // Each numbered accessor reads or writes the slot of the same number in the current array;
      // an array shorter than index + 1 makes it throw IndexOutOfRangeException.
      get { return USBHub8LineOptions[0]; }
      set { USBHub8LineOptions[0] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions1
    {
      get { return USBHub8LineOptions[1]; }
      set { USBHub8LineOptions[1] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions2
    {
      get { return USBHub8LineOptions[2]; }
      set { USBHub8LineOptions[2] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions3
    {
      get { return USBHub8LineOptions[3]; }
      set { USBHub8LineOptions[3] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions4
    {
      get { return USBHub8LineOptions[4]; }
      set { USBHub8LineOptions[4] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions5
    {
      get { return USBHub8LineOptions[5]; }
      set { USBHub8LineOptions[5] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions6
    {
      get { return USBHub8LineOptions[6]; }
      set { USBHub8LineOptions[6] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions7
    {
      get { return USBHub8LineOptions[7]; }
      set { USBHub8LineOptions[7] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions8
    {
      get { return USBHub8LineOptions[8]; }
      set { USBHub8LineOptions[8] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions9
    {
      get { return USBHub8LineOptions[9]; }
      set { USBHub8LineOptions[9] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions10
    {
      get { return USBHub8LineOptions[10]; }
      set { USBHub8LineOptions[10] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions11
    {
      get { return USBHub8LineOptions[11]; }
      set { USBHub8LineOptions[11] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions12
    {
      get { return USBHub8LineOptions[12]; }
      set { USBHub8LineOptions[12] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions13
    {
      get { return USBHub8LineOptions[13]; }
      set { USBHub8LineOptions[13] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions14
    {
      get { return USBHub8LineOptions[14]; }
      set { USBHub8LineOptions[14] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions15
    {
      get { return USBHub8LineOptions[15]; }
      set { USBHub8LineOptions[15] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions16
    {
      get { return USBHub8LineOptions[16]; }
      set { USBHub8LineOptions[16] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions17
    {
      get { return USBHub8LineOptions[17]; }
      set { USBHub8LineOptions[17] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions18
    {
      get { return USBHub8LineOptions[18]; }
      set { USBHub8LineOptions[18] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions19
    {
      get { return USBHub8LineOptions[19]; }
      set { USBHub8LineOptions[19] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions20
    {
      get { return USBHub8LineOptions[20]; }
      set { USBHub8LineOptions[20] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions21
    {
      get { return USBHub8LineOptions[21]; }
      set { USBHub8LineOptions[21] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions22
    {
      get { return USBHub8LineOptions[22]; }
      set { USBHub8LineOptions[22] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions23
    {
      get { return USBHub8LineOptions[23]; }
      set { USBHub8LineOptions[23] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions24
    {
      get { return USBHub8LineOptions[24]; }
      set { USBHub8LineOptions[24] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions25
    {
      get { return USBHub8LineOptions[25]; }
      set { USBHub8LineOptions[25] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions26
    {
      get { return USBHub8LineOptions[26]; }
      set { USBHub8LineOptions[26] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions27
    {
      get { return USBHub8LineOptions[27]; }
      set { USBHub8LineOptions[27] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions28
    {
      get { return USBHub8LineOptions[28]; }
      set { USBHub8LineOptions[28] = value; }
    }

    [XmlIgnore]
    public USBHub8LineOptions USBHub8LineOptions29
    {
      // Slot 29 is the last one, MaxCount - 1.
      get { return USBHub8LineOptions[29]; }
      set { USBHub8LineOptions[29] = value; }
    }
    #endregion Properties

    #region Construction and Initializing
    /// <summary>
    /// Sets defaults that match the DefaultValue attributes and creates all 30 line objects, so
    /// every numbered property works on a new instance.
    /// </summary>
    public USBHub8LinesOptions()
    {
      enabled = false;
      title = string.Empty;
      count = 1;
      messageTableConfigEntries = new List<MessageTableConfigEntry>();

      USBHub8LineOptions = new USBHub8LineOptions[MaxCount];
      for (int index = 0; index < MaxCount; index++)
      {
        // Each slot gets its own instance, so changing one line never affects another.
        USBHub8LineOptions[index] = new USBHub8LineOptions();
      }
    }
    #endregion Construction and Initializing
  }
  #endregion USBHub8LinesOptions
}
