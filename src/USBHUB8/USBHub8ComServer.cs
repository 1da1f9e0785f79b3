namespace LORREVEX.USBHUB8
{
  /// <summary>
  /// The COM server the program becomes when started with -Embedding. COM is not available on
  /// Mono; for now Run returns at once, which ends the program.
  /// </summary>
  public class USBHub8ComServer
  {
    static readonly USBHub8ComServer instance = new USBHub8ComServer();

    public static USBHub8ComServer Instance
    {
      get { return instance; }
    }

    public void Run()
    {
    }
  }
}
