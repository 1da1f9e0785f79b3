/*
 * Holds the settings of a group of lines for serialization: a fixed array of MaxCount LineOptions
 * plus a title, an enabled flag, a byte-order flag, a count and a message table list. The
 * constructor fills every slot, so each LineOptionsN wrapper can be read without a null check as
 * long as the array is not replaced. The thirty wrappers are excluded from XML and only forward to
 * the array, so the array property is the single serialized copy of the line settings.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace LORREVEX.Framework.Options
{
    /// <summary>
    /// This is the Options version of a Lines collection
    /// </summary>
    [Serializable()]
    public class LinesOptions
    {
        /// <summary>
        /// Sets the length of the array built by the constructor and matches the indexed wrappers
        /// below, LineOptions0 to LineOptions29; raising it adds slots but no wrappers.
        /// </summary>
        public const int MaxCount = 30;

        #region private Members

        /// <summary>
        /// Backing store for both LineOptions and every wrapper; they share one array, so a write
        /// through a wrapper is seen through LineOptions.
        /// </summary>
        private LineOptions[] lineOptions;
        /// <summary>
        /// Stored as given; nothing here checks it against the array length or MaxCount.
        /// </summary>
        private int count;
        private string title;
        private bool enabled;
        private bool mostSignificantByteFirst;
        private List<MessageTableConfigEntry> messageTableConfigEntries;
        #endregion

        #region public Properties

        /// <summary>
        /// Assigning a new array replaces every slot the wrappers see. An array shorter than thirty
        /// makes the higher wrappers throw IndexOutOfRangeException, and null makes all of them
        /// throw.
        /// </summary>
        public LineOptions[] LineOptions
        {
            get { return this.lineOptions; }
            set { this.lineOptions = value; }
        }

        /// <summary>
        /// XmlSerializer leaves out a value equal to its DefaultValue, and the constructor sets the
        /// same 1, so an omitted element reads back as 1.
        /// </summary>
        [DefaultValue(1)]
        public int Count
        {
            get { return this.count; }
            set { this.count = value; }
        }

        /// <summary>
        /// The default is the empty string, which the constructor also sets, so an empty title is
        /// not written to XML.
        /// </summary>
        [DefaultValue("")]
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        /// <summary>
        /// Defaults to false both here and in the constructor.
        /// </summary>
        [DefaultValue(false)]
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        /// <summary>
        /// Only stored here; defaults to false like Enabled.
        /// </summary>
        [DefaultValue(false)]
        public bool MostSignificantByteFirst
        {
            get { return this.mostSignificantByteFirst; }
            set { this.mostSignificantByteFirst = value; }
        }

        /// <summary>
        /// The constructor creates an empty list, so callers can add entries without creating the
        /// list first.
        /// </summary>
        public List<MessageTableConfigEntry> MessageTableConfigEntries
        {
            get { return this.messageTableConfigEntries; }
            set { this.messageTableConfigEntries = value; }
        }

        #endregion

        #region Properties wrapped to LineOptions
        /// <summary>
        /// XmlIgnore keeps the wrappers out of the XML, so each line is written once through the
        /// LineOptions array and not again for each wrapper.
        /// </summary>
        [XmlIgnore()]
        public LineOptions LineOptions0
        {
            get { return this.LineOptions[0]; }
            set { this.LineOptions[0] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions1
        {
            get { return this.LineOptions[1]; }
            set { this.LineOptions[1] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions2
        {
            get { return this.LineOptions[2]; }
            set { this.LineOptions[2] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions3
        {
            get { return this.LineOptions[3]; }
            set { this.LineOptions[3] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions4
        {
            get { return this.LineOptions[4]; }
            set { this.LineOptions[4] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions5
        {
            get { return this.LineOptions[5]; }
            set { this.LineOptions[5] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions6
        {
            get { return this.LineOptions[6]; }
            set { this.LineOptions[6] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions7
        {
            get { return this.LineOptions[7]; }
            set { this.LineOptions[7] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions8
        {
            get { return this.LineOptions[8]; }
            set { this.LineOptions[8] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions9
        {
            get { return this.LineOptions[9]; }
            set { this.LineOptions[9] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions10
        {
            get { return this.LineOptions[10]; }
            set { this.LineOptions[10] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions11
        {
            get { return this.LineOptions[11]; }
            set { this.LineOptions[11] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions12
        {
            get { return this.LineOptions[12]; }
            set { this.LineOptions[12] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions13
        {
            get { return this.LineOptions[13]; }
            set { this.LineOptions[13] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions14
        {
            get { return this.LineOptions[14]; }
            set { this.LineOptions[14] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions15
        {
            get { return this.LineOptions[15]; }
            set { this.LineOptions[15] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions16
        {
            get { return this.LineOptions[16]; }
            set { this.LineOptions[16] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions17
        {
            get { return this.LineOptions[17]; }
            set { this.LineOptions[17] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions18
        {
            get { return this.LineOptions[18]; }
            set { this.LineOptions[18] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions19
        {
            get { return this.LineOptions[19]; }
            set { this.LineOptions[19] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions20
        {
            get { return this.LineOptions[20]; }
            set { this.LineOptions[20] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions21
        {
            get { return this.LineOptions[21]; }
            set { this.LineOptions[21] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions22
        {
            get { return this.LineOptions[22]; }
            set { this.LineOptions[22] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions23
        {
            get { return this.LineOptions[23]; }
            set { this.LineOptions[23] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions24
        {
            get { return this.LineOptions[24]; }
            set { this.LineOptions[24] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions25
        {
            get { return this.LineOptions[25]; }
            set { this.LineOptions[25] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions26
        {
            get { return this.LineOptions[26]; }
            set { this.LineOptions[26] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions27
        {
            get { return this.LineOptions[27]; }
            set { this.LineOptions[27] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions28
        {
            get { return this.LineOptions[28]; }
            set { this.LineOptions[28] = value; }
        }
        [XmlIgnore()]
        public LineOptions LineOptions29
        {
            // The last wrapper; index 29 is the highest slot that MaxCount allows.
            get { return this.LineOptions[29]; }
            set { this.LineOptions[29] = value; }
        }
        #endregion

        /// <summary>
        /// Sets the same defaults that the DefaultValue attributes declare, so XML that omits them
        /// still yields these values.
        /// </summary>
        public LinesOptions()
        {
            Enabled = false;
            Title = String.Empty;
            Count = 1;
            MessageTableConfigEntries = new List<MessageTableConfigEntry>();
            // Allocated at MaxCount with a fresh LineOptions in every slot, so no slot is null and
            // no two slots share one object.
            this.LineOptions = new LineOptions[MaxCount];
            for (int i = 0; i < MaxCount; ++i)
            {
                this.LineOptions[i] = new LineOptions();
            }

        }

    }
}
