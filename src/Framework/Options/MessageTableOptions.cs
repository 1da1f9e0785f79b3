using System.Collections.Generic;

namespace LORREVEX.Framework.Options
{
    /// <summary>
    /// This is the Options class for a MessageTableOptions class
    /// </summary>
    public class MessageTableOptions : CardParameter
    {
        #region member variables

        /// <summary>
        /// Not set by this class, so Messages stays null until a caller assigns a list.
        /// </summary>
        private List<MessageTableConfigEntry> messages;

        #endregion

        #region Properties

        /// <summary>
        /// Get or set the message table
        /// </summary>
        public List<MessageTableConfigEntry> Messages
        {
            get { return this.messages; }
            set { this.messages = value; }
        }

        #endregion
    }
}
