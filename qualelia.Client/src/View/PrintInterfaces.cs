using System.Collections.Generic;
using System.Drawing;

namespace qualelia.Client.View
{
  /// <summary>
  /// Implement if you are able to print online
  /// </summary>
  public interface IPrintable
  {
    /// <summary>
    /// Gets desired pixel size. Calling code calculates appropriate pixel scaling factor
    /// and upscales/pads client output to arrive at target unit size.
    /// </summary>
    Size PixelSize { get; }

    void Print(Graphics printGfx, Rectangle printRect);
  }

  /// <summary>
  /// Implement if you are able to print offline
  /// </summary>
  public interface IPrintableOffline : IPrintable
  {
    /// <summary>
    /// printCommandInfo carries extra data for the chosen PrintCommand; its content depends on that
    /// command.
    /// </summary>
    void Print(Graphics printGfx, Rectangle printRect, PrintCommand printCommand, object[] printCommandInfo);

    List<PrintObject> GetPrintableObjects();
  }

  public enum PrintCommand
  {
    Full,
    MainWindow,
    Slave,
    PrintMeAndChildren = Full,
    PrintMeOnly = MainWindow,
    PrintChild = Slave,
    Undefined,
    NormalDraw,
    PrintOnly = PrintMeOnly,
    Default = Full,
  }

  public interface IPrinter
  {
    void Print(IPrintable printable, string title, bool showSettings);
  }
}
