/*
 * Stores trace window settings: a list of column widths, empty by default, and the maximum number
 * of trace lines, 2000 unless set.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace LORREVEX.Framework.Options
{
    /// <summary>
    /// This Options class is used to store some trace window properties.
    /// </summary>
    public class TraceOptions
    {
        private List<int> columnWidth;
        private const int MaxTraceLinesDefault = 2000;
        private int maxTraceLines;

        /// <summary>
        /// The constructor.
        /// </summary>
        public TraceOptions()
        {
            this.ColumnWidth = new List<int>();
            this.MaxTraceLines = MaxTraceLinesDefault;
        }

        public List<int> ColumnWidth
        {
            get { return this.columnWidth; }
            set { this.columnWidth = value; }
        }


        /// <summary>
        /// Uses the same constant as the constructor, so a serializer that honors DefaultValue
        /// omits 2000 and a missing value still reads back as 2000.
        /// </summary>
        [DefaultValue(MaxTraceLinesDefault)]
        public int MaxTraceLines
        {
            get { return this.maxTraceLines; }
            set { this.maxTraceLines = value; }
        }
    }
}
