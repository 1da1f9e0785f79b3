using System;
using LORREVEX.Framework.Options;

namespace LORREVEX.Options
{
  #region USBHub8LineOptions
  /// <summary>
  /// Settings of one hub: its line (port, baud rate, timeouts...), the comments of its eight
  /// ports, the number of rows its views use and which columns they show.
  /// </summary>
  [Serializable]
  public class USBHub8LineOptions : LineOptions
  {
    #region Construction and Initializing
    /// <summary>
    /// Comments start empty (Communication then names the ports "USBPort n"); the views show one
    /// row with index and comment.
    /// </summary>
    public USBHub8LineOptions()
    {
      Comment0 = string.Empty;
      Comment1 = string.Empty;
      Comment2 = string.Empty;
      Comment3 = string.Empty;
      Comment4 = string.Empty;
      Comment5 = string.Empty;
      Comment6 = string.Empty;
      Comment7 = string.Empty;
      RowsCount = 1;
      MultiplexerIndexVisible = true;
      MultiplexerCommentVisible = true;
      USBStatusIndexVisible = true;
      USBStatusCommentVisible = true;
      CurrentIndexVisible = true;
      CurrentCommentVisible = true;
      TemperatureIndexVisible = true;
      TemperatureCommentVisible = true;
    }
    #endregion Construction and Initializing

    #region Properties
    /// <summary>
    /// Comment (name) of port 1; Comment1 to Comment7 name ports 2 to 8.
    /// </summary>
    public string Comment0 { get; set; }

    public string Comment1 { get; set; }

    public string Comment2 { get; set; }

    public string Comment3 { get; set; }

    public string Comment4 { get; set; }

    public string Comment5 { get; set; }

    public string Comment6 { get; set; }

    public string Comment7 { get; set; }

    /// <summary>
    /// Number of rows the eight ports are laid out in by the views (0 to 8).
    /// </summary>
    public int RowsCount { get; set; }

    public bool MultiplexerIndexVisible { get; set; }

    public bool MultiplexerCommentVisible { get; set; }

    public bool USBStatusIndexVisible { get; set; }

    public bool USBStatusCommentVisible { get; set; }

    public bool CurrentIndexVisible { get; set; }

    public bool CurrentCommentVisible { get; set; }

    public bool TemperatureIndexVisible { get; set; }

    public bool TemperatureCommentVisible { get; set; }
    #endregion Properties
  }
  #endregion USBHub8LineOptions
}
