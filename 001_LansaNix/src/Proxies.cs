/*
 * Wraps the native view, event, request and response objects as NativeObject subclasses, each
 * member forwarding one native call through the x64 or x86 entry point. Objects the caller builds,
 * such as ViewInfo, MouseEventData, KeyEventData and the modifier states, own their native memory
 * and delete it on Dispose. Objects handed out by the native side are wrapped with ownership false
 * and are never deleted from here. Event data is filled in through setters and then passed to View
 * by pointer. The listener classes only declare the callback signatures the PINVOKE classes use.
 */
namespace LansaNix {

using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using LansaNix.Binding;
using N64 = LansaNix.LansaNix_NativePINVOKE_x64;
using N86 = LansaNix.LansaNix_NativePINVOKE_x86;

public class View : NativeObject {
  /// <summary>
  /// Set by either MarkAsDestroyed or the first Destroy, so the native destroy call is sent at most
  /// once per wrapper.
  /// </summary>
  private bool m_Destroyed;

  internal View(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }

  /// <summary>
  /// swigCPtr is the View-level pointer. For a BrowserView it is the upcast pointer, so these calls
  /// work on the View part of the object.
  /// </summary>
  public int GetWidth() { return PlatformDetector.X64 ? N64.View_GetWidth(swigCPtr) : N86.View_GetWidth(swigCPtr); }
  public int GetHeight() { return PlatformDetector.X64 ? N64.View_GetHeight(swigCPtr) : N86.View_GetHeight(swigCPtr); }
  public void Resize(uint width, uint height) { if (PlatformDetector.X64) N64.View_Resize(swigCPtr, width, height); else N86.View_Resize(swigCPtr, width, height); }
  /// <summary>
  /// getCPtr turns a null event into a zero pointer before the native call.
  /// </summary>
  public void KeyEvent(KeyEventData data) { if (PlatformDetector.X64) N64.View_KeyEvent(swigCPtr, getCPtr(data)); else N86.View_KeyEvent(swigCPtr, getCPtr(data)); }
  public void MouseEvent(MouseEventData data) { if (PlatformDetector.X64) N64.View_MouseEvent(swigCPtr, getCPtr(data)); else N86.View_MouseEvent(swigCPtr, getCPtr(data)); }
  public void Load(string path) { if (PlatformDetector.X64) N64.View_Load(swigCPtr, path); else N86.View_Load(swigCPtr, path); }
  public void Reload(bool ignoreCache) { if (PlatformDetector.X64) N64.View_Reload(swigCPtr, ignoreCache); else N86.View_Reload(swigCPtr, ignoreCache); }
  public void ExecuteScript(string script) { if (PlatformDetector.X64) N64.View_ExecuteScript(swigCPtr, script); else N86.View_ExecuteScript(swigCPtr, script); }
  public void InterceptURLRequests(bool intercept) { if (PlatformDetector.X64) N64.View_InterceptURLRequests(swigCPtr, intercept); else N86.View_InterceptURLRequests(swigCPtr, intercept); }
  public void ReplyToJavaScriptMessage(bool success, string result) { if (PlatformDetector.X64) N64.View_ReplyToJavaScriptMessage(swigCPtr, success, result); else N86.View_ReplyToJavaScriptMessage(swigCPtr, success, result); }
  public void AuthCredentialsResponse(string user, string password, bool proceed) { if (PlatformDetector.X64) N64.View_AuthCredentialsResponse(swigCPtr, user, password, proceed); else N86.View_AuthCredentialsResponse(swigCPtr, user, password, proceed); }
  public void DeleteNativeInstance() { if (PlatformDetector.X64) N64.View_DeleteNativeInstance(swigCPtr); else N86.View_DeleteNativeInstance(swigCPtr); }

  // After MarkAsDestroyed (the native view is gone), Destroy sends nothing.
  public void MarkAsDestroyed() { m_Destroyed = true; }

  public void Destroy() {
    // A repeated call, or one made after MarkAsDestroyed, returns here.
    if (m_Destroyed) return;
    m_Destroyed = true;
    if (PlatformDetector.X64) N64.View_Destroy(swigCPtr); else N86.View_Destroy(swigCPtr);
  }

  // The event goes through the view's binder: one argument, as UTF-8 text.
  public void TriggerEvent(string name, object argument) {
    // Invariant culture keeps the text stable across machines: 3.5 becomes "3.5", three bytes,
    // never "3,5". A null argument becomes empty text and is sent with length 0.
    byte[] data = Encoding.UTF8.GetBytes(Convert.ToString(argument, CultureInfo.InvariantCulture) ?? "");
    // The binder pointer is fetched fresh on each call and only wrapped here, never deleted.
    HandleRef binder = new HandleRef(this, PlatformDetector.X64 ? N64.View_GetBinder(swigCPtr) : N86.View_GetBinder(swigCPtr));
    // The byte length is passed with the array because GetBytes adds no terminating zero.
    if (PlatformDetector.X64) N64.DotNetBinder_RawEvent(binder, name, 1, (uint)data.Length, data); else N86.DotNetBinder_RawEvent(binder, name, 1, (uint)data.Length, data);
  }

  // JavaScript calls engine.call(name, ...); the arguments are converted to the handler's parameters.
  public BoundEventHandle BindCall(string name, Delegate handler) {
    // The parameter list is read once here and reused for every call from JavaScript. Its length
    // is also passed to the native binding.
    System.Reflection.ParameterInfo[] parameters = handler.Method.GetParameters();
    // DynamicInvoke matches the converted array against the handler's parameters at run time. An
    // exception thrown inside the handler comes back wrapped in TargetInvocationException.
    ManagedCallback callback = arguments => handler.DynamicInvoke(new CallbackArguments(arguments).ToArray(parameters));
    IntPtr handle = PlatformDetector.X64 ? N64.View_BindCallImpl(swigCPtr, name, callback, parameters.Length) : N86.View_BindCallImpl(swigCPtr, name, callback, parameters.Length);
    // The same delegate instance goes to native code and to the returned handle.
    return new BoundEventHandle(handle, callback);
  }

  /// <summary>
  /// The native handle that BindCall returned is sent together with this view's pointer.
  /// </summary>
  public void UnbindCall(BoundEventHandle handle) { if (PlatformDetector.X64) N64.View_UnbindCall(swigCPtr, handle.Handle); else N86.View_UnbindCall(swigCPtr, handle.Handle); }
}

public class BrowserView : View {
  /// <summary>
  /// The BrowserView-level pointer, kept beside the upcast one in swigCPtr. The navigation calls
  /// below need this one, and the View calls need the other.
  /// </summary>
  private HandleRef m_BrowserViewPtr;

  /// <summary>
  /// The base constructor receives the upcast pointer, so View members and Dispose act on the View
  /// part of the same native object.
  /// </summary>
  internal BrowserView(IntPtr cPtr, bool cMemoryOwn) : base(PlatformDetector.X64 ? N64.BrowserView_SWIGUpcast(cPtr) : N86.BrowserView_SWIGUpcast(cPtr), cMemoryOwn) {
    m_BrowserViewPtr = new HandleRef(this, cPtr);
  }

  public void GoBack() { if (PlatformDetector.X64) N64.BrowserView_GoBack(m_BrowserViewPtr); else N86.BrowserView_GoBack(m_BrowserViewPtr); }
  public void GoForward() { if (PlatformDetector.X64) N64.BrowserView_GoForward(m_BrowserViewPtr); else N86.BrowserView_GoForward(m_BrowserViewPtr); }
}

public class ViewInfo : NativeObject {
  /// <summary>
  /// The public constructor creates and owns the native info, so Dispose deletes it. The internal
  /// constructor wraps an existing pointer with whatever ownership its caller passes.
  /// </summary>
  public ViewInfo() : base(PlatformDetector.X64 ? N64.new_ViewInfo() : N86.new_ViewInfo(), true) { }
  internal ViewInfo(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }
  protected override void Delete() { if (PlatformDetector.X64) N64.delete_ViewInfo(swigCPtr); else N86.delete_ViewInfo(swigCPtr); }

  /// <summary>
  /// The fields are write-only: each setter writes straight into native memory and nothing is
  /// cached on the managed side.
  /// </summary>
  public int Width { set { if (PlatformDetector.X64) N64.ViewInfo_Width_set(swigCPtr, value); else N86.ViewInfo_Width_set(swigCPtr, value); } }
  public int Height { set { if (PlatformDetector.X64) N64.ViewInfo_Height_set(swigCPtr, value); else N86.ViewInfo_Height_set(swigCPtr, value); } }
  public int TargetFrameRate { set { if (PlatformDetector.X64) N64.ViewInfo_TargetFrameRate_set(swigCPtr, value); else N86.ViewInfo_TargetFrameRate_set(swigCPtr, value); } }
  public bool IsTransparent { set { if (PlatformDetector.X64) N64.ViewInfo_IsTransparent_set(swigCPtr, value); else N86.ViewInfo_IsTransparent_set(swigCPtr, value); } }
  public bool UsesSharedMemory { set { if (PlatformDetector.X64) N64.ViewInfo_UsesSharedMemory_set(swigCPtr, value); else N86.ViewInfo_UsesSharedMemory_set(swigCPtr, value); } }
  public bool ForceSoftwareRendering { set { if (PlatformDetector.X64) N64.ViewInfo_ForceSoftwareRendering_set(swigCPtr, value); else N86.ViewInfo_ForceSoftwareRendering_set(swigCPtr, value); } }
}

public class ChildViewInfo : NativeObject {
  internal ChildViewInfo(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }

  /// <summary>
  /// Each read builds a new non-owning wrapper around the pointer the native getter returns, so
  /// disposing it deletes nothing.
  /// </summary>
  public ViewInfo NewViewInfo { get { return new ViewInfo(PlatformDetector.X64 ? N64.ChildViewInfo_NewViewInfo_get(swigCPtr) : N86.ChildViewInfo_NewViewInfo_get(swigCPtr), false); } }
  /// <summary>
  /// Only the listener's native pointer is passed, and a null listener becomes zero. This wrapper
  /// keeps no managed reference to the listener.
  /// </summary>
  public ViewListenerBase Listener { set { if (PlatformDetector.X64) N64.ChildViewInfo_Listener_set(swigCPtr, ViewListenerBase.getCPtr(value)); else N86.ChildViewInfo_Listener_set(swigCPtr, ViewListenerBase.getCPtr(value)); } }
}

public class EventModifiersState : NativeObject {
  public EventModifiersState() : base(PlatformDetector.X64 ? N64.new_EventModifiersState() : N86.new_EventModifiersState(), true) { }
  internal EventModifiersState(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }
  protected override void Delete() { if (PlatformDetector.X64) N64.delete_EventModifiersState(swigCPtr); else N86.delete_EventModifiersState(swigCPtr); }

  /// <summary>
  /// Only Ctrl and Shift can be read back. The Alt, Caps and NumLock flags are write-only.
  /// </summary>
  public bool IsCtrlDown {
    get { return PlatformDetector.X64 ? N64.EventModifiersState_IsCtrlDown_get(swigCPtr) : N86.EventModifiersState_IsCtrlDown_get(swigCPtr); }
    set { if (PlatformDetector.X64) N64.EventModifiersState_IsCtrlDown_set(swigCPtr, value); else N86.EventModifiersState_IsCtrlDown_set(swigCPtr, value); }
  }
  public bool IsAltDown { set { if (PlatformDetector.X64) N64.EventModifiersState_IsAltDown_set(swigCPtr, value); else N86.EventModifiersState_IsAltDown_set(swigCPtr, value); } }
  public bool IsCapsOn { set { if (PlatformDetector.X64) N64.EventModifiersState_IsCapsOn_set(swigCPtr, value); else N86.EventModifiersState_IsCapsOn_set(swigCPtr, value); } }
  public bool IsNumLockOn { set { if (PlatformDetector.X64) N64.EventModifiersState_IsNumLockOn_set(swigCPtr, value); else N86.EventModifiersState_IsNumLockOn_set(swigCPtr, value); } }
  public bool IsShiftDown {
    get { return PlatformDetector.X64 ? N64.EventModifiersState_IsShiftDown_get(swigCPtr) : N86.EventModifiersState_IsShiftDown_get(swigCPtr); }
    set { if (PlatformDetector.X64) N64.EventModifiersState_IsShiftDown_set(swigCPtr, value); else N86.EventModifiersState_IsShiftDown_set(swigCPtr, value); }
  }
}

public class EventMouseModifiersState : NativeObject {
  /// <summary>
  /// With only a public constructor, this class only ever wraps native state it created and owns.
  /// </summary>
  public EventMouseModifiersState() : base(PlatformDetector.X64 ? N64.new_EventMouseModifiersState() : N86.new_EventMouseModifiersState(), true) { }
  protected override void Delete() { if (PlatformDetector.X64) N64.delete_EventMouseModifiersState(swigCPtr); else N86.delete_EventMouseModifiersState(swigCPtr); }

  /// <summary>
  /// Each button flag is written on its own, so any combination of pressed buttons can be
  /// described.
  /// </summary>
  public bool IsLeftButtonDown { set { if (PlatformDetector.X64) N64.EventMouseModifiersState_IsLeftButtonDown_set(swigCPtr, value); else N86.EventMouseModifiersState_IsLeftButtonDown_set(swigCPtr, value); } }
  public bool IsMiddleButtonDown { set { if (PlatformDetector.X64) N64.EventMouseModifiersState_IsMiddleButtonDown_set(swigCPtr, value); else N86.EventMouseModifiersState_IsMiddleButtonDown_set(swigCPtr, value); } }
  public bool IsRightButtonDown { set { if (PlatformDetector.X64) N64.EventMouseModifiersState_IsRightButtonDown_set(swigCPtr, value); else N86.EventMouseModifiersState_IsRightButtonDown_set(swigCPtr, value); } }
}

public class MouseEventData : NativeObject {
  /// <summary>
  /// The native side receives the ordinal values: MouseMove 0, MouseDown 1, MouseUp 2, MouseWheel
  /// 3. Reordering the members changes what is sent.
  /// </summary>
  public enum EventType { MouseMove, MouseDown, MouseUp, MouseWheel }
  public enum MouseButton { ButtonNone, ButtonLeft, ButtonMiddle, ButtonRight }

  public MouseEventData() : base(PlatformDetector.X64 ? N64.new_MouseEventData() : N86.new_MouseEventData(), true) { }
  protected override void Delete() { if (PlatformDetector.X64) N64.delete_MouseEventData(swigCPtr); else N86.delete_MouseEventData(swigCPtr); }

  public EventType Type { set { if (PlatformDetector.X64) N64.MouseEventData_Type_set(swigCPtr, (int)value); else N86.MouseEventData_Type_set(swigCPtr, (int)value); } }
  /// <summary>
  /// By the same ordinal cast, ButtonNone is sent as 0 and ButtonRight as 3.
  /// </summary>
  public MouseButton Button { set { if (PlatformDetector.X64) N64.MouseEventData_Button_set(swigCPtr, (int)value); else N86.MouseEventData_Button_set(swigCPtr, (int)value); } }
  public int X { set { if (PlatformDetector.X64) N64.MouseEventData_X_set(swigCPtr, value); else N86.MouseEventData_X_set(swigCPtr, value); } }
  public int Y { set { if (PlatformDetector.X64) N64.MouseEventData_Y_set(swigCPtr, value); else N86.MouseEventData_Y_set(swigCPtr, value); } }
  /// <summary>
  /// The wheel amounts are floats, so fractional scroll steps pass through unrounded.
  /// </summary>
  public float WheelX { set { if (PlatformDetector.X64) N64.MouseEventData_WheelX_set(swigCPtr, value); else N86.MouseEventData_WheelX_set(swigCPtr, value); } }
  public float WheelY { set { if (PlatformDetector.X64) N64.MouseEventData_WheelY_set(swigCPtr, value); else N86.MouseEventData_WheelY_set(swigCPtr, value); } }
  /// <summary>
  /// A null value is sent as a zero pointer.
  /// </summary>
  public EventMouseModifiersState MouseModifiers { set { if (PlatformDetector.X64) N64.MouseEventData_MouseModifiers_set(swigCPtr, getCPtr(value)); else N86.MouseEventData_MouseModifiers_set(swigCPtr, getCPtr(value)); } }
  // The native data keeps a copy; the getter wraps that copy.
  public EventModifiersState Modifiers {
    // Ownership is false, so disposing the returned wrapper deletes nothing. It reads valid memory
    // only while this event data lives.
    get { return new EventModifiersState(PlatformDetector.X64 ? N64.MouseEventData_Modifiers_get(swigCPtr) : N86.MouseEventData_Modifiers_get(swigCPtr), false); }
    set { if (PlatformDetector.X64) N64.MouseEventData_Modifiers_set(swigCPtr, getCPtr(value)); else N86.MouseEventData_Modifiers_set(swigCPtr, getCPtr(value)); }
  }
}

public class KeyEventData : NativeObject {
  /// <summary>
  /// Sent by the ordinal cast in Type: KeyDown 0, KeyUp 1, Char 2.
  /// </summary>
  public enum EventType { KeyDown, KeyUp, Char }

  /// <summary>
  /// Like MouseEventData, this class only ever wraps native data it created itself, so Dispose
  /// always deletes it.
  /// </summary>
  public KeyEventData() : base(PlatformDetector.X64 ? N64.new_KeyEventData() : N86.new_KeyEventData(), true) { }
  protected override void Delete() { if (PlatformDetector.X64) N64.delete_KeyEventData(swigCPtr); else N86.delete_KeyEventData(swigCPtr); }

  public EventType Type { set { if (PlatformDetector.X64) N64.KeyEventData_Type_set(swigCPtr, (int)value); else N86.KeyEventData_Type_set(swigCPtr, (int)value); } }
  public int KeyCode { set { if (PlatformDetector.X64) N64.KeyEventData_KeyCode_set(swigCPtr, value); else N86.KeyEventData_KeyCode_set(swigCPtr, value); } }
  public bool IsNumPad { set { if (PlatformDetector.X64) N64.KeyEventData_IsNumPad_set(swigCPtr, value); else N86.KeyEventData_IsNumPad_set(swigCPtr, value); } }
  public bool IsAutoRepeat { set { if (PlatformDetector.X64) N64.KeyEventData_IsAutoRepeat_set(swigCPtr, value); else N86.KeyEventData_IsAutoRepeat_set(swigCPtr, value); } }
  public EventModifiersState Modifiers { set { if (PlatformDetector.X64) N64.KeyEventData_Modifiers_set(swigCPtr, getCPtr(value)); else N86.KeyEventData_Modifiers_set(swigCPtr, getCPtr(value)); } }
}

public class CoherentHandle : NativeObject {
  /// <summary>
  /// Handles from Factory.CreateSharedTexture arrive here with ownership false, so Dispose frees
  /// nothing for them.
  /// </summary>
  internal CoherentHandle(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }

  public int HandleValue {
    get { return PlatformDetector.X64 ? N64.CoherentHandle_HandleValue_get(swigCPtr) : N86.CoherentHandle_HandleValue_get(swigCPtr); }
    set { if (PlatformDetector.X64) N64.CoherentHandle_HandleValue_set(swigCPtr, value); else N86.CoherentHandle_HandleValue_set(swigCPtr, value); }
  }
  /// <summary>
  /// Read from native memory on every access. ReadPixels opens the shared mapping by this name.
  /// </summary>
  public string SharedMemoryName { get { return PlatformDetector.X64 ? N64.CoherentHandle_SharedMemoryName_get(swigCPtr) : N86.CoherentHandle_SharedMemoryName_get(swigCPtr); } }

  // Reads count 32-bit pixels from the shared memory this handle names.
  internal int[] ReadPixels(int count) {
    int[] pixels = new int[count];
    // The mapping is opened by name on every call and closed before returning. A name with no
    // existing mapping makes OpenExisting throw.
    using (var file = System.IO.MemoryMappedFiles.MemoryMappedFile.OpenExisting(SharedMemoryName))
    using (var view = file.CreateViewAccessor(0, count * 4L, System.IO.MemoryMappedFiles.MemoryMappedFileAccess.Read)) {
      // Each 4-byte pixel is copied into one int in the machine's byte order.
      view.ReadArray(0, pixels, 0, count);
    }
    return pixels;
  }
}

public class SurfaceResponse : NativeObject {
  internal SurfaceResponse(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }
}

public class ViewError : NativeObject {
  internal ViewError(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }
}

public class URLRequest : NativeObject {
  /// <summary>
  /// As in BrowserView, the pointer is upcast before the base constructor stores it, so swigCPtr
  /// holds the pointer that URLRequestBase_GetURL takes.
  /// </summary>
  internal URLRequest(IntPtr cPtr, bool cMemoryOwn) : base(PlatformDetector.X64 ? N64.URLRequest_SWIGUpcast(cPtr) : N86.URLRequest_SWIGUpcast(cPtr), cMemoryOwn) { }

  /// <summary>
  /// The native text is copied as UTF-16, and a zero pointer gives null.
  /// </summary>
  public string GetURL() { return Marshal.PtrToStringUni(PlatformDetector.X64 ? N64.URLRequestBase_GetURL(swigCPtr) : N86.URLRequestBase_GetURL(swigCPtr)); }
}

public class Certificate : NativeObject {
  internal Certificate(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }
}

public class CertificateErrorResponse : NativeObject {
  internal CertificateErrorResponse(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }

  /// <summary>
  /// Both calls answer the same native response, and the wrapper itself records neither answer.
  /// </summary>
  public void ContinueRequest() { if (PlatformDetector.X64) N64.CertificateErrorResponse_ContinueRequest(swigCPtr); else N86.CertificateErrorResponse_ContinueRequest(swigCPtr); }
  public void CancelRequest() { if (PlatformDetector.X64) N64.CertificateErrorResponse_CancelRequest(swigCPtr); else N86.CertificateErrorResponse_CancelRequest(swigCPtr); }
}

public class ClientCertificateResponse : NativeObject {
  internal ClientCertificateResponse(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }

  /// <summary>
  /// The three strings are passed to native code exactly as given.
  /// </summary>
  public void ContinueRequest(string store, string subject, string thumbprint) { if (PlatformDetector.X64) N64.ClientCertificateResponse_ContinueRequest(swigCPtr, store, subject, thumbprint); else N86.ClientCertificateResponse_ContinueRequest(swigCPtr, store, subject, thumbprint); }
}

public class MediaStreamRequest : NativeObject {
  internal MediaStreamRequest(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }
}

public class FileSelectRequest : NativeObject {
  internal FileSelectRequest(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }

  /// <summary>
  /// The parameters are wrapped with ownership false, so disposing them deletes nothing.
  /// </summary>
  public FileSelectionParams GetFileSelectionParams() { return new FileSelectionParams(PlatformDetector.X64 ? N64.FileSelectRequest_GetFileSelectionParams(swigCPtr) : N86.FileSelectRequest_GetFileSelectionParams(swigCPtr), false); }
  public void Add(string path) { if (PlatformDetector.X64) N64.FileSelectRequest_Add(swigCPtr, path); else N86.FileSelectRequest_Add(swigCPtr, path); }
  public void Finish() { if (PlatformDetector.X64) N64.FileSelectRequest_Finish(swigCPtr); else N86.FileSelectRequest_Finish(swigCPtr); }
}

public class FileSelectionParams : NativeObject {
  internal FileSelectionParams(IntPtr cPtr, bool cMemoryOwn) : base(cPtr, cMemoryOwn) { }

  /// <summary>
  /// The native int is cast without checking: 0 is OPEN_MULTIPLE, 1 is SAVE, and any other number
  /// comes back as an undeclared enum value.
  /// </summary>
  public FileSelectionMode Mode { get { return (FileSelectionMode)(PlatformDetector.X64 ? N64.FileSelectionParams_Mode_get(swigCPtr) : N86.FileSelectionParams_Mode_get(swigCPtr)); } }
  public string DialogTitle { get { return Marshal.PtrToStringUni(PlatformDetector.X64 ? N64.FileSelectionParams_DialogTitle_get(swigCPtr) : N86.FileSelectionParams_DialogTitle_get(swigCPtr)); } }
  public string[] AcceptedMIMETypes {
    get {
      // The count is read separately and cast to int. Every read builds a new array, so a loop
      // should read the property once.
      if (PlatformDetector.X64) return N64.CoherentWCharArrayToStringArrayHelper.Convert(N64.FileSelectionParams_GetAcceptedMIMETypes(swigCPtr), (int)N64.FileSelectionParams_AcceptedMIMETypesCount_get(swigCPtr));
      return N86.CoherentWCharArrayToStringArrayHelper.Convert(N86.FileSelectionParams_GetAcceptedMIMETypes(swigCPtr), (int)N86.FileSelectionParams_AcceptedMIMETypesCount_get(swigCPtr));
    }
  }
}

// The callback shapes of the native directors that the PINVOKE classes name. Nothing here
// subclasses them, so only their delegate types are declared.
public class ViewListener : ViewListenerBase {
  /// <summary>
  /// The public delegates carry typed managed arguments. The internal ones below carry the raw
  /// pointers and ints that native code passes.
  /// </summary>
  public delegate void LansaNix_OnViewCreated(View view);
  public delegate void LansaNix_OnFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, HTTPHeader[] headers);
  public delegate void LansaNix_OnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error);
  public delegate void LansaNix_OnURLRequest(URLRequest request);
  public delegate void LansaNix_OnReadyForBindings(int frameId, string path, bool isMainFrame);
  public delegate void LansaNix_OnBindingsReleased(int frameId, string path, bool isMainFrame);
  public delegate void LansaNix_OnStartLoading();
  public delegate void LansaNix_OnStopLoading();
  public delegate void LansaNix_OnNavigateTo(string path);
  public delegate void LansaNix_OnError(ViewError error);
  public delegate void LansaNix_OnScriptMessage(MessageLevel level, string message, string sourceId, int line);
  public delegate void LansaNix_OnCursorChanged(CursorTypes cursor);
  public delegate void LansaNix_OnCallback(string eventName, CallbackArguments arguments);
  public delegate void LansaNix_OnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType);
  public delegate void LansaNix_OnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme);
  public delegate void LansaNix_OnCertificateError(string url, CertificateStatus status, Certificate certificate, CertificateErrorResponse response);
  public delegate void LansaNix_OnClientCertificateRequested(string url, ClientCertificateResponse response);
  public delegate void LansaNix_OnRequestMediaStream(MediaStreamRequest request);
  public delegate void LansaNix_OnFileSelectRequest(FileSelectRequest request);
  public delegate void LansaNix_OnCaretRectChanged(uint x, uint y, uint width, uint height);

  internal delegate void SwigDelegateViewListener_0();
  internal delegate int SwigDelegateViewListener_1();
  internal delegate void SwigDelegateViewListener_2(IntPtr view);
  internal delegate void SwigDelegateViewListener_3(IntPtr handle, bool usesSharedMemory, int width, int height);
  /// <summary>
  /// The headers arrive here as a raw pointer, while the public LansaNix_OnFinishLoad takes
  /// HTTPHeader[].
  /// </summary>
  internal delegate void SwigDelegateViewListener_4(int frameId, string validatedPath, bool isMainFrame, int statusCode, IntPtr headers);
  internal delegate void SwigDelegateViewListener_5(int frameId, string validatedPath, bool isMainFrame, string error);
  internal delegate void SwigDelegateViewListener_6(IntPtr request);
  internal delegate void SwigDelegateViewListener_7(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateViewListener_8(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateViewListener_9();
  internal delegate void SwigDelegateViewListener_10();
  internal delegate void SwigDelegateViewListener_11(string path);
  internal delegate void SwigDelegateViewListener_12(IntPtr error);
  internal delegate void SwigDelegateViewListener_13(int level, string message, string sourceId, int line);
  internal delegate void SwigDelegateViewListener_14(int cursor);
  internal delegate void SwigDelegateViewListener_15(string eventName, IntPtr arguments);
  internal delegate void SwigDelegateViewListener_16(string message, string defaultPrompt, string frameUrl, int messageType);
  internal delegate void SwigDelegateViewListener_17(bool isProxy, string host, uint port, string realm, string scheme);
  internal delegate void SwigDelegateViewListener_18(bool sharedMemory, uint width, uint height, IntPtr response);
  internal delegate void SwigDelegateViewListener_19(IntPtr surface, bool usesSharedMemory);
  internal delegate void SwigDelegateViewListener_20(string url, int status, IntPtr certificate, IntPtr response);
  internal delegate void SwigDelegateViewListener_21(string url, IntPtr response);
  internal delegate void SwigDelegateViewListener_22(IntPtr request);
  internal delegate void SwigDelegateViewListener_23(int type, bool canComposeInline);
  internal delegate void SwigDelegateViewListener_24(uint x, uint y, uint width, uint height);
  internal delegate void SwigDelegateViewListener_25();
  /// <summary>
  /// Besides SwigDelegateViewListener_1, this is the only view callback that returns a value to
  /// native code.
  /// </summary>
  internal delegate bool SwigDelegateViewListener_26(string openerUrl, string targetUrl, IntPtr childViewInfo);
  internal delegate void SwigDelegateViewListener_27(IntPtr request);
  internal delegate void SwigDelegateViewListener_28(int streamId, int channels, int bitDepth, int frequency);
  internal delegate void SwigDelegateViewListener_29(int streamId);
  internal delegate void SwigDelegateViewListener_30(int streamId);
  internal delegate void SwigDelegateViewListener_31(int streamId);
}

public class ContextListener {
  internal delegate void SwigDelegateContextListener_0();
  internal delegate void SwigDelegateContextListener_1(IntPtr error);
  internal delegate bool SwigDelegateContextListener_2(IntPtr download);
  internal delegate void SwigDelegateContextListener_3(IntPtr download, IntPtr data, uint size);
  internal delegate void SwigDelegateContextListener_4(IntPtr download, int error);
  internal delegate void SwigDelegateContextListener_5(IntPtr error);
  /// <summary>
  /// This path is marshalled as UTF-16, while the other string parameters in this file use the
  /// default string marshalling.
  /// </summary>
  internal delegate void SwigDelegateContextListener_6([MarshalAs(UnmanagedType.LPWStr)] string path);
}

public class ILogHandler {
  internal delegate void SwigDelegateILogHandler_0(int severity, string message, uint length);
  internal delegate void SwigDelegateILogHandler_1(string message);
}

public class FileHandler {
  /// <summary>
  /// Both URL parameters are marshalled as UTF-16.
  /// </summary>
  internal delegate void SwigDelegateFileHandler_0([MarshalAs(UnmanagedType.LPWStr)] string url, IntPtr resource, IntPtr response);
  internal delegate void SwigDelegateFileHandler_1([MarshalAs(UnmanagedType.LPWStr)] string url, IntPtr resource);
}

public class DotNetBinder {
  public delegate void BindingsCallback(uint userData);
}

}
