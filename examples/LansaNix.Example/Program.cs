/*
 * Opens a single window filled by the library's browser control. Once the form is shown, it prints
 * the start URL and whether the control created its view.
 */
using System;
using System.Windows.Forms;
using LansaNix;
using LansaNix.Windows.Forms;

namespace LansaNix.Example {
  // A window with the browser view control, opening the URL given as argument.
  static class Program {
    [STAThread]
    static void Main(string[] args) {
      LansaNixLibrary.LicenseKey = "YOUR_LANSANIX_LICENSE_KEY";
      LansaNixLibrary.HostDirectory = AppDomain.CurrentDomain.BaseDirectory;

      Form form = new Form { Text = "LansaNix example", Width = 800, Height = 600 };
      // The first command-line argument is the start URL; with none, the page is about:blank.
      BrowserViewControl browser = new BrowserViewControl { Dock = DockStyle.Fill, InitialUrl = args.Length > 0 ? args[0] : "about:blank" };
      form.Controls.Add(browser);
      form.Shown += (sender, e) => Console.WriteLine("Shown {0}, view: {1}", browser.InitialUrl, browser.BrowserView == null ? "none (the engine did not start)" : "created");
      Application.Run(form);
    }
  }
}
