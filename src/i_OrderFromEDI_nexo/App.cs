/*
 * Starts a WPF application whose startup shows a MainWindow constructed with true.
 */
using System.Windows;

namespace i_OrderFromEDI_nexo
{
  public class App : Application
  {
    [System.STAThread]
    public static void Main()
    {
      new App().Run();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      new MainWindow(true).Show();
      base.OnStartup(e);
    }
  }
}
