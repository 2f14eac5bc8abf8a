namespace LansaNix.Binding {

using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

public delegate void ManagedCallback(IntPtr arguments);

// The native arguments block has the layout of the header block: a pointer to an array of string
// pointers, then a 32-bit count at offset IntPtr.Size.
public class CallbackArguments {
  private readonly IntPtr m_Native;

  public CallbackArguments(IntPtr native) {
    m_Native = native;
  }

  // Converts the arguments to the handler's parameter types; missing ones stay null.
  internal object[] ToArray(ParameterInfo[] parameters) {
    IntPtr values = Marshal.ReadIntPtr(m_Native);
    int count = Marshal.ReadInt32(m_Native, IntPtr.Size);
    object[] result = new object[parameters.Length];
    for (int i = 0; i < result.Length && i < count; i++) {
      string value = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(values, i * IntPtr.Size));
      result[i] = Convert.ChangeType(value, parameters[i].ParameterType, CultureInfo.InvariantCulture);
    }
    return result;
  }
}

// Returned by View.BindCall. It holds the callback that native code calls until UnbindCall.
public class BoundEventHandle {
  internal readonly IntPtr Handle;
  private readonly ManagedCallback m_Callback;

  internal BoundEventHandle(IntPtr handle, ManagedCallback callback) {
    Handle = handle;
    m_Callback = callback;
  }
}

}
