using LORREVEX.Framework.Options;

namespace LORREVEX.Options
{
  #region USBHub8OptionsData
  /// <summary>
  /// The program's options (Program.OptionsType): the framework's options plus the hubs.
  /// </summary>
  public class USBHub8OptionsData : OptionsData
  {
    #region Members
    private USBHub8LinesOptions usbHub8GlobalOptions;
    #endregion Members

    #region Construction and Initializing
    public USBHub8OptionsData()
    {
      GeneralOptions.ApplicationTitle = "USBHub8";
      USBHub8GlobalOptions = new USBHub8LinesOptions();
    }
    #endregion Construction and Initializing

    #region Properties
    /// <summary>
    /// The hubs (Count) and their lines. Setting it, also when XmlSerializer sets the loaded
    /// object, names each line by its index: DefaultName "USBHub1", "USBHub2"... The views'
    /// persist strings are built from it, so they stay unique per hub.
    /// </summary>
    public USBHub8LinesOptions USBHub8GlobalOptions
    {
      get { return usbHub8GlobalOptions; }
      set
      {
        usbHub8GlobalOptions = value;
        for (int i = 0; i < value.USBHub8LineOptions.Length; i++)
        {
          value.USBHub8LineOptions[i].DefaultName = "USBHub" + (i + 1);
        }
      }
    }
    #endregion Properties
  }
  #endregion USBHub8OptionsData
}
