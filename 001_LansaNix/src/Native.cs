/*
 * Holds the pieces every native wrapper rests on. There is the platform test that picks the x64 or
 * x86 entry points, the NativeObject base that ties a native pointer to Dispose and the finalizer,
 * and the helpers that the x86 PINVOKE class registers with the native library. Errors raised on
 * the native side are stored per thread in SWIGPendingException and collected after the call. The
 * x64 class reuses the x86 helpers by deriving from them, so both share one static store.
 */
namespace LansaNix {

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class PlatformDetector {
  /// <summary>
  /// Win32NT covers every NT-based Windows, so any other platform value selects the x86 entry
  /// points even in a 64-bit process.
  /// </summary>
  public static bool IsWindowsOS { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }
  /// <summary>
  /// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one.
  /// </summary>
  public static bool Is64BitProcess { get { return IntPtr.Size == 8; } }
  // The same rule as in the listener classes: the x64 entry points only for a 64-bit process on Windows.
  internal static bool X64 { get { return IsWindowsOS && Is64BitProcess; } }
}

// Keeps the wrappers whose callbacks native code holds reachable until they are disposed.
public static class UnmanagedReference {
  /// <summary>
  /// Keyed by native pointer. Registering the same pointer again replaces the stored wrapper, and
  /// the lock serializes registration from several threads.
  /// </summary>
  static readonly Dictionary<IntPtr, object> s_Live = new Dictionary<IntPtr, object>();
  public static void Register(HandleRef handle) { lock (s_Live) s_Live[handle.Handle] = handle.Wrapper; }
  public static void Unregister(HandleRef handle) { lock (s_Live) s_Live.Remove(handle.Handle); }
}

public struct HTTPHeader {
  public string Field;
  public string Content;
}

/// <summary>
/// These enums declare no members, yet a cast from a native int still yields a value of them, so
/// they can carry whatever code the native side sends.
/// </summary>
public enum ViewType { }
public enum CursorTypes { }
public enum CertificateStatus { }
public enum TextInputControlType { TICT_None, TICT_Password }
public enum UserAgentType { Desktop }
public enum FileSelectionMode { OPEN_MULTIPLE, SAVE }

// A thin proxy of a native object: the pointer, and whether Dispose deletes it.
public abstract class NativeObject : IDisposable {
  /// <summary>
  /// The HandleRef holds this wrapper as well as the pointer, so the wrapper stays reachable for
  /// the length of each native call that takes it.
  /// </summary>
  internal HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal NativeObject(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper turns into a zero pointer rather than throwing, which lets optional arguments
  /// pass as null.
  /// </summary>
  internal static HandleRef getCPtr(NativeObject obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~NativeObject() {
    // A finalizer run takes the same path as an explicit Dispose, so either way Delete is reached
    // at most once.
    Dispose();
  }

  public virtual void Dispose() {
    // Ownership is cleared before Delete, so a second Dispose or the finalizer never deletes
    // twice. The pointer is zeroed even when it was not owned, so a disposed wrapper passes a zero
    // pointer to any later call.
    lock (this) {
      if (swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
        swigCMemOwn = false;
        Delete();
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Empty by default, so wrappers of objects the native side owns delete nothing.
  /// </summary>
  protected virtual void Delete() { }
}

internal partial class LansaNix_NativePINVOKE_x86 {

  protected class SWIGExceptionHelper {
    public delegate void SWIGStringDelegate(string message);
    /// <summary>
    /// The delegate sits in a static field so that it stays reachable for as long as native code
    /// may call it.
    /// </summary>
    static SWIGStringDelegate applicationDelegate = new SWIGStringDelegate(SetPendingApplicationException);

    [DllImport("LansaNix_Native", EntryPoint="SWIGRegisterExceptionCallbacks_LansaNix_Native")]
    public static extern void SWIGRegisterExceptionCallbacks_LansaNix_Native(SWIGStringDelegate applicationDelegate);

    // Kept pending and rethrown after the native call returns, not thrown across native frames.
    static void SetPendingApplicationException(string message) {
      SWIGPendingException.Set(new ApplicationException(message));
    }

    /// <summary>
    /// Runs once, the first time the class is touched, so the callback is registered before any
    /// call that uses it.
    /// </summary>
    static SWIGExceptionHelper() {
      SWIGRegisterExceptionCallbacks_LansaNix_Native(applicationDelegate);
    }
  }

  protected class SWIGStringHelper {
    public delegate string SWIGStringDelegate(IntPtr str);
    static SWIGStringDelegate stringDelegate = new SWIGStringDelegate(Marshal.PtrToStringAnsi);

    [DllImport("LansaNix_Native", EntryPoint="SWIGRegisterStringCallback_LansaNix_Native")]
    public static extern void SWIGRegisterStringCallback_LansaNix_Native(SWIGStringDelegate stringDelegate);

    static SWIGStringHelper() {
      SWIGRegisterStringCallback_LansaNix_Native(stringDelegate);
    }
  }

  protected class SWIGWStringHelper {
    public delegate string SWIGWStringDelegate(IntPtr wstr, int length);
    /// <summary>
    /// The length argument bounds the read, so the UTF-16 text need not be zero-terminated.
    /// </summary>
    static SWIGWStringDelegate wstringDelegate = new SWIGWStringDelegate(Marshal.PtrToStringUni);

    [DllImport("LansaNix_Native", EntryPoint="SWIGRegisterWStringCallback_LansaNix_Native")]
    public static extern void SWIGRegisterWStringCallback_LansaNix_Native(SWIGWStringDelegate wstringDelegate);

    static SWIGWStringHelper() {
      SWIGRegisterWStringCallback_LansaNix_Native(wstringDelegate);
    }
  }

  public class SWIGPendingException {
    /// <summary>
    /// ThreadStatic gives each thread its own slot, so an error set during one thread's native call
    /// is never seen by another thread.
    /// </summary>
    [ThreadStatic] static Exception pending;
    public static bool Pending { get { return pending != null; } }
    public static void Set(Exception e) { pending = e; }
    public static Exception Retrieve() {
      // Retrieve clears the slot, so each stored exception is returned once. Set replaces any
      // earlier exception not yet retrieved.
      Exception e = pending;
      pending = null;
      return e;
    }
  }

  // Reads a native array of count pointers to UTF-16 strings.
  public class CoherentWCharArrayToStringArrayHelper {
    public static string[] Convert(IntPtr array, int count) {
      string[] result = new string[count];
      for (int i = 0; i < count; i++) {
        // Entries are read at a stride of IntPtr.Size. With count 3, a 64-bit process reads
        // offsets 0, 8 and 16, and a 32-bit one reads 0, 4 and 8. A zero entry yields null, and
        // count 0 yields an empty array.
        result[i] = Marshal.PtrToStringUni(Marshal.ReadIntPtr(array, i * IntPtr.Size));
      }
      return result;
    }
  }
}

partial class LansaNix_NativePINVOKE_x64 {
  /// <summary>
  /// A derived class shares its base class's static fields, so x64 callers use the same per-thread
  /// slot as x86 callers.
  /// </summary>
  public class SWIGPendingException : LansaNix_NativePINVOKE_x86.SWIGPendingException { }
  public class CoherentWCharArrayToStringArrayHelper : LansaNix_NativePINVOKE_x86.CoherentWCharArrayToStringArrayHelper { }
}

}
