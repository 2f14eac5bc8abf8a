/*
 * Creates and drives a native browser context. BrowserViewContext collects settings as plain
 * properties and turns them into native context settings the first time NativeContext is read,
 * usually through ViewContextListener.CreateView. It then starts a timer that posts Update to the
 * creating thread every 16 ms. Dispose warns the views, runs one last update, stops the timer and
 * uninitializes the native context. Views are only requested here and arrive through their own
 * listener.
 */
namespace LansaNix.Windows {

using System;
using System.Runtime.InteropServices;
using System.Threading;
using N64 = LansaNix.LansaNix_NativePINVOKE_x64;
using N86 = LansaNix.LansaNix_NativePINVOKE_x86;

public enum DisplayModes { Unscaled, Scaled, Main }

public class BrowserViewContextConverter : System.ComponentModel.TypeConverter { }

// The settings of a browser context, shared by the views created in it. The native context is
// created with them on the first view request and updated on the creating thread.
public class BrowserViewContext : IDisposable {
  /// <summary>
  /// Zero until NativeContext first runs, zero when the engine failed to start, and zero again
  /// after Dispose.
  /// </summary>
  private IntPtr m_Context;
  private bool m_Started;
  /// <summary>
  /// Created only together with the native context, so a context that never started has no timer.
  /// </summary>
  private Timer m_Pump;

  public BrowserViewContext() {
    ViewContextListener = new ViewContextListener(this);
  }

  public bool EnableProxy { get; set; }
  public bool AllowCookies { get; set; }
  public string CachePath { get; set; }
  public string CustomUserAgentString { get; set; }
  public UserAgentType UserAgent { get; set; }
  public int DebuggerPort { get; set; }
  public bool HasAltGr { get; set; }
  public bool IsDisposed { get; private set; }
  public ViewContextListener ViewContextListener { get; private set; }
  public event EventHandler ContextBeingDestroyed;

  // Zero when the engine did not start.
  internal HandleRef NativeContext {
    get {
      // As in Factory.Instance, the flag is set before Create runs, so a zero result is kept and
      // never retried.
      if (!m_Started) {
        m_Started = true;
        m_Context = Create();
      }
      return new HandleRef(this, m_Context);
    }
  }

  private IntPtr Create() {
    HandleRef factory = Factory.Instance;
    // Without a factory, no settings are built and no timer starts, so every later NativeContext
    // read returns zero.
    if (factory.Handle == IntPtr.Zero) {
      return IntPtr.Zero;
    }
    bool x64 = PlatformDetector.X64;
    IntPtr settings = x64 ? N64.new_ContextSettings() : N86.new_ContextSettings();
    // s and b wrap the same native settings. The base-level fields go through the upcast pointer
    // b, and the cache path and user-agent string setters go through s.
    HandleRef s = new HandleRef(this, settings);
    HandleRef b = new HandleRef(this, x64 ? N64.ContextSettings_SWIGUpcast(settings) : N86.ContextSettings_SWIGUpcast(settings));
    IntPtr context;
    if (x64) {
      N64.ContextSettingsBase_EnableProxy_set(b, EnableProxy);
      N64.ContextSettingsBase_AllowCookies_set(b, AllowCookies);
      N64.ContextSettings_SetCachePath(s, CachePath);
      N64.ContextSettings_SetCustomUserAgentString(s, CustomUserAgentString);
      N64.ContextSettingsBase_UserAgent_set(b, (int)UserAgent);
      N64.ContextSettingsBase_DebuggerPort_set(b, DebuggerPort);
      // The context is created from the base pointer, and the settings are deleted right after.
      context = N64.ViewContextFactory_CreateViewContext__SWIG_2(factory, b);
      N64.delete_ContextSettings(s);
    } else {
      N86.ContextSettingsBase_EnableProxy_set(b, EnableProxy);
      N86.ContextSettingsBase_AllowCookies_set(b, AllowCookies);
      N86.ContextSettings_SetCachePath(s, CachePath);
      N86.ContextSettings_SetCustomUserAgentString(s, CustomUserAgentString);
      N86.ContextSettingsBase_UserAgent_set(b, (int)UserAgent);
      N86.ContextSettingsBase_DebuggerPort_set(b, DebuggerPort);
      context = N86.ViewContextFactory_CreateViewContext__SWIG_2(factory, b);
      N86.delete_ContextSettings(s);
    }
    // Capturing the creating thread's SynchronizationContext makes every Update run on that
    // thread. Without one, the plain SynchronizationContext posts to the thread pool instead.
    SynchronizationContext ui = SynchronizationContext.Current ?? new SynchronizationContext();
    // Due time 0 and a period of 16 ms give about 62 ticks a second (1000 / 16 = 62.5). The timer
    // thread does no native work itself; it only posts.
    m_Pump = new Timer(state => ui.Post(Update, null), null, 0, 16);
    return context;
  }

  // Runs the engine's work and delivers finished frames to the view listeners.
  private void Update(object state) {
    // Posts still queued when Dispose runs land here and return.
    if (IsDisposed || m_Context == IntPtr.Zero) {
      return;
    }
    HandleRef context = new HandleRef(this, m_Context);
    if (PlatformDetector.X64) {
      N64.ViewContext_Update(context);
      // On every tick the engine's work runs before the surfaces are fetched.
      N64.ViewContext_FetchSurfaces(context);
    } else {
      N86.ViewContext_Update(context);
      N86.ViewContext_FetchSurfaces(context);
    }
  }

  // The views are told first, so they destroy themselves while the context still runs.
  public void Dispose() {
    if (IsDisposed) {
      return;
    }
    if (ContextBeingDestroyed != null) {
      // Handlers run synchronously on the disposing thread, before anything is torn down.
      ContextBeingDestroyed(this, EventArgs.Empty);
    }
    // This last update must run before IsDisposed is set, since Update returns early once the flag
    // is true.
    Update(null);
    IsDisposed = true;
    if (m_Pump != null) {
      // Disposing the timer stops new ticks. A post that is already queued still arrives and
      // returns at the IsDisposed check.
      m_Pump.Dispose();
    }
    if (m_Context != IntPtr.Zero) {
      HandleRef context = new HandleRef(this, m_Context);
      if (PlatformDetector.X64) N64.ViewContext_Uninitialize(context); else N86.ViewContext_Uninitialize(context);
      // Zeroed so that Update never reaches the uninitialized context.
      m_Context = IntPtr.Zero;
    }
  }
}

public class ViewContextListener {
  private readonly BrowserViewContext m_Context;

  internal ViewContextListener(BrowserViewContext context) {
    m_Context = context;
  }

  public void CreateView(ViewInfo info, Forms.BrowserViewControl control) {
    // Both overloads read the same three members from their control, so either control type
    // reaches the private overload the same way.
    CreateView(info, control.InitialUrl, control.InitialScript, control.ViewListener);
  }

  public void CreateView(ViewInfo info, Controls.BrowserViewControl control) {
    CreateView(info, control.InitialUrl, control.InitialScript, control.ViewListener);
  }

  // The view arrives later through the listener's OnViewCreated. Without an engine none comes.
  private void CreateView(ViewInfo info, string url, string script, ViewListenerBase listener) {
    // Reading NativeContext here is what first creates the native context and its timer.
    HandleRef context = m_Context.NativeContext;
    if (context.Handle == IntPtr.Zero) {
      return;
    }
    if (PlatformDetector.X64) {
      // getCPtr sends a null ViewInfo or listener as a zero pointer.
      N64.ViewContext_CreateView__SWIG_1(context, NativeObject.getCPtr(info), url, ViewListenerBase.getCPtr(listener), script);
    } else {
      N86.ViewContext_CreateView__SWIG_1(context, NativeObject.getCPtr(info), url, ViewListenerBase.getCPtr(listener), script);
    }
  }
}

}
