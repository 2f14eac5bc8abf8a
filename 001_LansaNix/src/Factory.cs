/*
 * Starts the native engine once per process and hands out its factory handle, picking the x64 or
 * x86 entry points on every call. LansaNixLibrary holds the values that the start reads.
 * LicenseKey and HostDirectory must therefore be set before anything first reads Factory.Instance,
 * because later changes never reach the running engine. The shared-texture calls go through the
 * same handle, so the first of them may itself start the engine.
 */
namespace LansaNix {

using System;
using System.Runtime.InteropServices;
using N64 = LansaNix.LansaNix_NativePINVOKE_x64;
using N86 = LansaNix.LansaNix_NativePINVOKE_x86;

// The library settings. Named apart from the namespace, which the code also names as LansaNix.
public static class LansaNixLibrary {
  /// <summary>
  /// Created on the first read of DefaultViewContext and then reused, so every caller of the getter
  /// shares one context.
  /// </summary>
  private static Windows.BrowserViewContext s_DefaultViewContext;

  public static string LicenseKey { get; set; }
  public static string HostDirectory { get; set; }
  public static Windows.BrowserViewContext DefaultViewContext {
    get { return s_DefaultViewContext ?? (s_DefaultViewContext = new Windows.BrowserViewContext()); }
  }
}

// The process-wide native view context factory.
public static class Factory {
  private static IntPtr s_Factory;
  private static bool s_Initialized;

  // The engine is started once, with the licence key and host directory. Zero when it refused.
  internal static HandleRef Instance {
    get {
      // The flag is set before Initialize runs, so a zero result, or an exception, is never
      // retried by later reads.
      if (!s_Initialized) {
        s_Initialized = true;
        s_Factory = Initialize();
      }
      return new HandleRef(null, s_Factory);
    }
  }

  private static IntPtr Initialize() {
    bool x64 = PlatformDetector.X64;
    // settings and the pointer that FactorySettings_SWIGUpcast returns for it name the same native
    // object. The host directory is set through the first, and the start call takes the second.
    IntPtr settings = x64 ? N64.new_FactorySettings() : N86.new_FactorySettings();
    HandleRef settingsRef = new HandleRef(null, settings);
    HandleRef baseRef = new HandleRef(null, x64 ? N64.FactorySettings_SWIGUpcast(settings) : N86.FactorySettings_SWIGUpcast(settings));
    HandleRef rendering = new HandleRef(null, x64 ? N64.new_RenderingParameters() : N86.new_RenderingParameters());
    HandleRef noLog = new HandleRef(null, IntPtr.Zero);
    IntPtr factory;
    if (x64) {
      N64.FactorySettings_SetHostDirectory(settingsRef, LansaNixLibrary.HostDirectory);
      factory = N64.InitializeLansaNix(0, LansaNixLibrary.LicenseKey, baseRef, rendering, 0, noLog);
      // The settings and rendering parameters are deleted right after the start call. baseRef is
      // not deleted on its own because it points at the same object as settingsRef.
      N64.delete_FactorySettings(settingsRef);
      N64.delete_RenderingParameters(rendering);
    } else {
      N86.FactorySettings_SetHostDirectory(settingsRef, LansaNixLibrary.HostDirectory);
      factory = N86.InitializeLansaNix(0, LansaNixLibrary.LicenseKey, baseRef, rendering, 0, noLog);
      N86.delete_FactorySettings(settingsRef);
      N86.delete_RenderingParameters(rendering);
    }
    return factory;
  }

  public static CoherentHandle CreateSharedTexture(uint width, uint height, out IntPtr surface) {
    // The texture wrapper is built with ownership false, so disposing it never deletes the native
    // object. DestroySharedTexture is the call that releases it through the factory.
    return new CoherentHandle(PlatformDetector.X64 ? N64.ViewContextFactory_CreateSharedTexture(Instance, width, height, out surface) : N86.ViewContextFactory_CreateSharedTexture(Instance, width, height, out surface), false);
  }

  public static bool DestroySharedTexture(CoherentHandle handle) {
    // A null handle reaches the native call as a zero pointer through getCPtr.
    return PlatformDetector.X64 ? N64.ViewContextFactory_DestroySharedTexture(Instance, NativeObject.getCPtr(handle)) : N86.ViewContextFactory_DestroySharedTexture(Instance, NativeObject.getCPtr(handle));
  }
}

}
