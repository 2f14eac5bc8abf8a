using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using LansaNix;
using Xunit;

namespace Dashboard.Tests
{
  public sealed class LansaNixFixture : IDisposable
  {
    private readonly Process _xvfb;

    [DllImport("libdl.so.2")]
    private static extern IntPtr dlopen(string file, int mode);

    [DllImport("libX11.so.6")]
    private static extern IntPtr XOpenDisplay(string name);

    [DllImport("libX11.so.6")]
    private static extern int XCloseDisplay(IntPtr display);

    public LansaNixFixture()
    {
      if (Environment.OSVersion.Platform == PlatformID.Win32NT) return;
      // xunit runs a shadow copy of LansaNix.dll, away from the native stand-in in the test output.
      dlopen(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libLansaNix_Native.so"), 2);
      // WinForms under Mono needs an X display: without one, a private Xvfb is started.
      if (Environment.GetEnvironmentVariable("DISPLAY") != null) return;
      _xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 640x480x24") { UseShellExecute = false, RedirectStandardOutput = true });
      string display = ":" + _xvfb.StandardOutput.ReadLine();
      Environment.SetEnvironmentVariable("DISPLAY", display);
      // The display number comes before the server takes connections: wait until it does.
      for (int i = 0; i < 50; i++, System.Threading.Thread.Sleep(100))
      {
        IntPtr connection = XOpenDisplay(display);
        if (connection != IntPtr.Zero) { XCloseDisplay(connection); break; }
      }
    }

    public void Dispose()
    {
      if (_xvfb != null) _xvfb.Kill();
    }
  }

  public class LansaNixListenerTests : IClassFixture<LansaNixFixture>
  {
    // The native header block: a pointer to field/content string pairs, then a 32-bit count.
    private static IntPtr HeaderBlock(int count, params string[] pairs)
    {
      IntPtr array = Marshal.AllocHGlobal(IntPtr.Size * Math.Max(pairs.Length, 1));
      for (int i = 0; i < pairs.Length; i++) Marshal.WriteIntPtr(array, i * IntPtr.Size, Marshal.StringToHGlobalAnsi(pairs[i]));
      IntPtr block = Marshal.AllocHGlobal(IntPtr.Size + 4);
      Marshal.WriteIntPtr(block, array);
      Marshal.WriteInt32(block, IntPtr.Size, count);
      return block;
    }

    private static HTTPHeader[] GetHeaders(IntPtr block)
    {
      return (HTTPHeader[])typeof(ViewListenerBase).GetMethod("GetHeaders", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { block });
    }

    // The test project does not reference WinForms, so the control is reached late-bound.
    [Fact]
    public void EngineFinishLoadReachesTheControlsFinishLoadEvent()
    {
      Type type = typeof(ViewListenerBase).Assembly.GetType("LansaNix.Windows.Forms.BrowserViewControl");
      using (var disposable = (IDisposable)Activator.CreateInstance(type))
      {
        dynamic control = disposable;
        control.CreateBrowserView();
        Assert.Null(control.BrowserView);
        string path = null;
        HTTPHeader[] received = null;
        control.FinishLoad += new ViewListener.LansaNix_OnFinishLoad((frameId, validatedPath, isMainFrame, statusCode, headers) => { path = validatedPath; received = headers; });

        // What the engine calls through the listener's slot 4.
        object listener = type.GetProperty("ViewListener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(disposable);
        typeof(BrowserViewListener).GetMethod("SwigDirectorOnFinishLoad", BindingFlags.NonPublic | BindingFlags.Instance)
          .Invoke(listener, new object[] { 1, "http://localhost/page", true, 200, HeaderBlock(2, "Content-Type", "text/html", "Content-Length", "42") });

        Assert.Equal("http://localhost/page", path);
        Assert.Equal(new[] { "Content-Type", "Content-Length" }, Array.ConvertAll(received, h => h.Field));
        Assert.Equal(new[] { "text/html", "42" }, Array.ConvertAll(received, h => h.Content));
      }
    }

    [Fact]
    public void AnEmptyHeaderBlockGivesNull()
    {
      Assert.Null(GetHeaders(HeaderBlock(0, "Server", "test")));
    }
  }
}
