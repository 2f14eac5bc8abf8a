/*
 * Wraps a native view-listener object so managed code can receive its callbacks by overriding
 * virtual methods. The public constructor creates the native object, hands it one delegate per
 * callback through director_connect, and registers the handle with UnmanagedReference. Dispose
 * unregisters the handle and deletes the native object only while this wrapper still owns it. Each
 * native call arrives at a private SwigDirector method, which turns raw pointers into wrapper
 * objects and ints into enums before calling the matching virtual method. Every native call uses
 * the x64 binding in a 64-bit Windows process and the x86 binding in all other cases.
 */
namespace LansaNix
{

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Base for listeners: derived classes override the virtual On... methods, whose bodies here do
/// nothing, to handle events coming from the native side.
/// </summary>
public class ViewListenerBase : IDisposable {
  /// <summary>
  /// Handle to the native object. Dispose sets it to a zero pointer, and later Dispose calls then
  /// skip deletion.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object. It is cleared before the delete, so the
  /// delete happens at most once.
  /// </summary>
  protected bool swigCMemOwn;
  /// <summary>
  /// These delegate fields keep each callback delegate reachable for as long as this object lives.
  /// The native side holds function pointers made from them, and a collected delegate would leave
  /// those pointers invalid.
  /// </summary>
  private SwigDelegateViewListenerBase_0 swigDelegate0;
  private SwigDelegateViewListenerBase_1 swigDelegate1;
  private SwigDelegateViewListenerBase_2 swigDelegate2;
  private SwigDelegateViewListenerBase_3 swigDelegate3;
  private SwigDelegateViewListenerBase_4 swigDelegate4;
  private SwigDelegateViewListenerBase_5 swigDelegate5;
  private SwigDelegateViewListenerBase_6 swigDelegate6;
  private SwigDelegateViewListenerBase_7 swigDelegate7;
  private SwigDelegateViewListenerBase_8 swigDelegate8;
  private SwigDelegateViewListenerBase_9 swigDelegate9;
  private SwigDelegateViewListenerBase_10 swigDelegate10;
  private SwigDelegateViewListenerBase_11 swigDelegate11;
  private SwigDelegateViewListenerBase_12 swigDelegate12;
  private SwigDelegateViewListenerBase_13 swigDelegate13;
  private SwigDelegateViewListenerBase_14 swigDelegate14;
  private SwigDelegateViewListenerBase_15 swigDelegate15;
  private SwigDelegateViewListenerBase_16 swigDelegate16;
  private SwigDelegateViewListenerBase_17 swigDelegate17;
  private SwigDelegateViewListenerBase_18 swigDelegate18;
  private SwigDelegateViewListenerBase_19 swigDelegate19;
  private SwigDelegateViewListenerBase_20 swigDelegate20;
  private SwigDelegateViewListenerBase_21 swigDelegate21;
  private SwigDelegateViewListenerBase_22 swigDelegate22;
  private SwigDelegateViewListenerBase_23 swigDelegate23;
  private SwigDelegateViewListenerBase_24 swigDelegate24;
  private SwigDelegateViewListenerBase_25 swigDelegate25;
  private SwigDelegateViewListenerBase_26 swigDelegate26;
  private SwigDelegateViewListenerBase_27 swigDelegate27;
  private SwigDelegateViewListenerBase_28 swigDelegate28;
  private SwigDelegateViewListenerBase_29 swigDelegate29;
  private SwigDelegateViewListenerBase_30 swigDelegate30;
  private SwigDelegateViewListenerBase_31 swigDelegate31;

  /// <summary>
  /// Wraps an existing native pointer without connecting callbacks or registering it. cMemoryOwn
  /// decides whether Dispose deletes the native object.
  /// </summary>
  internal ViewListenerBase(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Turns a null listener into a zero handle, so native calls receive a null pointer instead of
  /// the code dereferencing a null reference.
  /// </summary>
  internal static HandleRef getCPtr(ViewListenerBase obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs Dispose from the finalizer when the object was not disposed explicitly. Dispose then
  /// suppresses any further finalization.
  /// </summary>
  ~ViewListenerBase() {
    Dispose();
  }

  /// <summary>
  /// Unregisters the handle first, outside the lock. Under the lock it deletes the native object
  /// only if the handle is non-zero and this wrapper owns it. A second call finds a zero handle and
  /// deletes nothing.
  /// </summary>
  public virtual void Dispose() {
    UnmanagedReference.Unregister(swigCPtr);
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Cleared before the native delete so that the delete can never run a second time for
          // this wrapper.
          swigCMemOwn = false;
          if (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess) {
            LansaNix_NativePINVOKE_x64.delete_ViewListenerBase(swigCPtr);
          } else {
            LansaNix_NativePINVOKE_x86.delete_ViewListenerBase(swigCPtr);
          }
        }
        // Reset even when the object was not owned, so the wrapper no longer refers to the native
        // listener after disposal.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Called whether or not a handle was present, so the finalizer does not run Dispose again
      // after an explicit call.
      GC.SuppressFinalize(this);
    }
  }

/// <summary>
/// Severity passed to OnScriptMessage. The native side sends it as an int: 0 maps to ML_TIP, 1 to
/// ML_INFO, 2 to ML_WARNING and 3 to ML_ERROR.
/// </summary>
public enum MessageLevel {
    ML_TIP,
    ML_INFO,
    ML_WARNING,
    ML_ERROR
  }

  /// <summary>
  /// Reads a native block that holds a pointer to the header array at offset 0, followed by a
  /// 32-bit count at offset IntPtr.Size. The array stores two string pointers per header: field
  /// name first, then content. Returns null, not an empty array, when the array pointer is zero or
  /// the count is 0.
  /// </summary>
  internal static HTTPHeader[] GetHeaders(IntPtr native) {
    IntPtr headers = Marshal.ReadIntPtr(native);
    int count = Marshal.ReadInt32(native, IntPtr.Size);
    if (headers == IntPtr.Zero || count == 0) {
      return null;
    }
    HTTPHeader[] managed = new HTTPHeader[count];
    for (int i = 0; i < count; i++) {
      // The field pointer for header i sits at slot 2i and its content pointer at slot 2i+1. For i
      // = 1 that means byte offsets 16 and 24 in a 64-bit process, and 8 and 12 in a 32-bit
      // process. Both strings are read as ANSI.
      managed[i].Field = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(headers, i * 2 * IntPtr.Size));
      managed[i].Content = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(headers, (i * 2 + 1) * IntPtr.Size));
    }
    return managed;
  }

  /// <summary>
  /// Does nothing by default. It is reached from the native side through delegate 0.
  /// </summary>
  public virtual void Release() { }
  /// <summary>
  /// Asks the native object for its type and casts the int result to ViewType. An override in a
  /// derived class is offered to the native side through delegate 1, which the constructor connects
  /// only when such an override exists.
  /// </summary>
  public virtual ViewType GetViewListenerType() {
    ViewType ret = (ViewType)(PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.ViewListenerBase_GetViewListenerType(swigCPtr) : LansaNix_NativePINVOKE_x86.ViewListenerBase_GetViewListenerType(swigCPtr));
    return ret;
  }

  /// <summary>
  /// These default handlers do nothing. Any wrapper arguments passed to them are built by the
  /// SwigDirector methods with false as the ownership argument.
  /// </summary>
  public virtual void OnViewCreated(View view) { }
  public virtual void OnDraw(CoherentHandle handle, bool usesSharedMemory, int width, int height) { }
  public virtual void OnFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, HTTPHeader[] headers) { }
  public virtual void OnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) { }
  public virtual void OnURLRequest(URLRequest request) { }
  public virtual void OnReadyForBindings(int frameId, string path, bool isMainFrame) { }
  public virtual void OnBindingsReleased(int frameId, string path, bool isMainFrame) { }
  public virtual void OnStartLoading() { }
  public virtual void OnStopLoading() { }
  public virtual void OnNavigateTo(string path) { }
  public virtual void OnError(ViewError error) { }
  public virtual void OnScriptMessage(MessageLevel level, string message, string sourceId, int line) { }
  public virtual void OnCursorChanged(CursorTypes cursor) { }
  public virtual void OnCallback(string eventName, LansaNix.Binding.CallbackArguments arguments) { }
  public virtual void OnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) { }
  public virtual void OnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) { }
  /// <summary>
  /// Like GetViewListenerType, CreateSurface and DestroySurface are handed to the native side only
  /// when a derived class overrides them. Otherwise their delegate fields stay null when passed to
  /// director_connect.
  /// </summary>
  public virtual void CreateSurface(bool sharedMemory, uint width, uint height, SurfaceResponse response) { }
  public virtual void DestroySurface(CoherentHandle surface, bool usesSharedMemory) { }
  public virtual void OnCertificateError(string url, CertificateStatus status, Certificate certificate, CertificateErrorResponse response) { }
  public virtual void OnClientCertificateRequested(string url, ClientCertificateResponse response) { }
  public virtual void OnRequestMediaStream(MediaStreamRequest request) { }
  public virtual void OnTextInputTypeChanged(TextInputControlType type, bool canComposeInline) { }
  public virtual void OnCaretRectChanged(uint x, uint y, uint width, uint height) { }
  public virtual void OnIMEShouldCancelComposition() { }
  /// <summary>
  /// Answers false unless a derived class overrides it.
  /// </summary>
  public virtual bool OnCanCreateChildWindow(string openerUrl, string targetUrl, ChildViewInfo childViewInfo) { return false; }
  public virtual void OnFileSelectRequest(FileSelectRequest request) { }
  public virtual void OnAudioStreamCreated(int streamId, int channels, int bitDepth, int frequency) { }
  public virtual void OnAudioStreamPlay(int streamId) { }
  public virtual void OnAudioStreamPause(int streamId) { }
  public virtual void OnAudioStreamClose(int streamId) { }

  /// <summary>
  /// Creates a new native listener that this wrapper owns, then connects the callbacks and
  /// registers the handle. Connecting has to come after the native object exists, because
  /// director_connect takes swigCPtr.
  /// </summary>
  public ViewListenerBase() : this(PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.new_ViewListenerBase() : LansaNix_NativePINVOKE_x86.new_ViewListenerBase(), true) {
    SwigDirectorConnect();
    // Registration happens only here, so wrappers made by the internal constructor are never
    // registered. Dispose still calls Unregister for them.
    UnmanagedReference.Register(swigCPtr);
  }

  /// <summary>
  /// Builds one delegate per callback, indices 0 to 31, and passes all 32 in that order to the
  /// native director_connect. A delegate's position in that call is what pairs it with its native
  /// callback, so the order must match the native side.
  /// </summary>
  private void SwigDirectorConnect() {
    swigDelegate0 = new SwigDelegateViewListenerBase_0(SwigDirectorRelease);
    // Connected only when a subclass overrides GetViewListenerType. For a plain ViewListenerBase,
    // or a subclass without that override, swigDelegate1 stays null.
    if (SwigDerivedClassHasMethod("GetViewListenerType", swigMethodTypes1)) swigDelegate1 = new SwigDelegateViewListenerBase_1(SwigDirectorGetViewListenerType);
    swigDelegate2 = new SwigDelegateViewListenerBase_2(SwigDirectorOnViewCreated);
    swigDelegate3 = new SwigDelegateViewListenerBase_3(SwigDirectorOnDraw);
    swigDelegate4 = new SwigDelegateViewListenerBase_4(SwigDirectorOnFinishLoad);
    swigDelegate5 = new SwigDelegateViewListenerBase_5(SwigDirectorOnFailLoad);
    swigDelegate6 = new SwigDelegateViewListenerBase_6(SwigDirectorOnURLRequest);
    swigDelegate7 = new SwigDelegateViewListenerBase_7(SwigDirectorOnReadyForBindings);
    swigDelegate8 = new SwigDelegateViewListenerBase_8(SwigDirectorOnBindingsReleased);
    swigDelegate9 = new SwigDelegateViewListenerBase_9(SwigDirectorOnStartLoading);
    swigDelegate10 = new SwigDelegateViewListenerBase_10(SwigDirectorOnStopLoading);
    swigDelegate11 = new SwigDelegateViewListenerBase_11(SwigDirectorOnNavigateTo);
    swigDelegate12 = new SwigDelegateViewListenerBase_12(SwigDirectorOnError);
    swigDelegate13 = new SwigDelegateViewListenerBase_13(SwigDirectorOnScriptMessage);
    swigDelegate14 = new SwigDelegateViewListenerBase_14(SwigDirectorOnCursorChanged);
    swigDelegate15 = new SwigDelegateViewListenerBase_15(SwigDirectorOnCallback);
    swigDelegate16 = new SwigDelegateViewListenerBase_16(SwigDirectorOnJavaScriptMessage);
    swigDelegate17 = new SwigDelegateViewListenerBase_17(SwigDirectorOnGetAuthCredentials);
    if (SwigDerivedClassHasMethod("CreateSurface", swigMethodTypes18)) swigDelegate18 = new SwigDelegateViewListenerBase_18(SwigDirectorCreateSurface);
    if (SwigDerivedClassHasMethod("DestroySurface", swigMethodTypes19)) swigDelegate19 = new SwigDelegateViewListenerBase_19(SwigDirectorDestroySurface);
    swigDelegate20 = new SwigDelegateViewListenerBase_20(SwigDirectorOnCertificateError);
    swigDelegate21 = new SwigDelegateViewListenerBase_21(SwigDirectorOnClientCertificateRequested);
    swigDelegate22 = new SwigDelegateViewListenerBase_22(SwigDirectorOnRequestMediaStream);
    swigDelegate23 = new SwigDelegateViewListenerBase_23(SwigDirectorOnTextInputTypeChanged);
    swigDelegate24 = new SwigDelegateViewListenerBase_24(SwigDirectorOnCaretRectChanged);
    swigDelegate25 = new SwigDelegateViewListenerBase_25(SwigDirectorOnIMEShouldCancelComposition);
    swigDelegate26 = new SwigDelegateViewListenerBase_26(SwigDirectorOnCanCreateChildWindow);
    swigDelegate27 = new SwigDelegateViewListenerBase_27(SwigDirectorOnFileSelectRequest);
    swigDelegate28 = new SwigDelegateViewListenerBase_28(SwigDirectorOnAudioStreamCreated);
    swigDelegate29 = new SwigDelegateViewListenerBase_29(SwigDirectorOnAudioStreamPlay);
    swigDelegate30 = new SwigDelegateViewListenerBase_30(SwigDirectorOnAudioStreamPause);
    swigDelegate31 = new SwigDelegateViewListenerBase_31(SwigDirectorOnAudioStreamClose);
    // Uses the same platform rule as the constructor and Dispose.
    if (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess) {
      LansaNix_NativePINVOKE_x64.ViewListenerBase_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24, swigDelegate25, swigDelegate26, swigDelegate27, swigDelegate28, swigDelegate29, swigDelegate30, swigDelegate31);
    } else {
      LansaNix_NativePINVOKE_x86.ViewListenerBase_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24, swigDelegate25, swigDelegate26, swigDelegate27, swigDelegate28, swigDelegate29, swigDelegate30, swigDelegate31);
    }
  }

  /// <summary>
  /// Looks up the method on the runtime type by name and exact parameter types, public or not,
  /// instance members only. It counts as overridden when its declaring type is a subclass of
  /// ViewListenerBase, and returns false when ViewListenerBase itself declares it. For example, a
  /// subclass that overrides CreateSurface yields a MethodInfo declared by that subclass, so the
  /// result is true.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ViewListenerBase));
    return hasDerivedMethod;
  }

  /// <summary>
  /// The private SwigDirector methods are the delegate targets. Each one adapts the native
  /// arguments and forwards to the virtual method, so overrides in derived classes receive the
  /// calls.
  /// </summary>
  private void SwigDirectorRelease() {
    Release();
  }

  private int SwigDirectorGetViewListenerType() {
    return (int)GetViewListenerType();
  }

  /// <summary>
  /// A zero view pointer reaches the handler as null. Any other pointer is wrapped in a new View
  /// with false as the ownership argument.
  /// </summary>
  private void SwigDirectorOnViewCreated(IntPtr view) {
    OnViewCreated(view == IntPtr.Zero ? null : new View(view, false));
  }

  /// <summary>
  /// Unlike most pointer arguments, the handle is wrapped without a zero check, so the handler
  /// always receives a CoherentHandle object.
  /// </summary>
  private void SwigDirectorOnDraw(IntPtr handle, bool usesSharedMemory, int width, int height) {
    OnDraw(new CoherentHandle(handle, false), usesSharedMemory, width, height);
  }

  /// <summary>
  /// The headers go through GetHeaders, so the handler receives null when the native side reports
  /// none.
  /// </summary>
  private void SwigDirectorOnFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, IntPtr headers) {
    OnFinishLoad(frameId, validatedPath, isMainFrame, statusCode, GetHeaders(headers));
  }

  private void SwigDirectorOnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) {
    OnFailLoad(frameId, validatedPath, isMainFrame, error);
  }

  private void SwigDirectorOnURLRequest(IntPtr request) {
    OnURLRequest(request == IntPtr.Zero ? null : new URLRequest(request, false));
  }

  private void SwigDirectorOnReadyForBindings(int frameId, string path, bool isMainFrame) {
    OnReadyForBindings(frameId, path, isMainFrame);
  }

  private void SwigDirectorOnBindingsReleased(int frameId, string path, bool isMainFrame) {
    OnBindingsReleased(frameId, path, isMainFrame);
  }

  private void SwigDirectorOnStartLoading() {
    OnStartLoading();
  }

  private void SwigDirectorOnStopLoading() {
    OnStopLoading();
  }

  private void SwigDirectorOnNavigateTo(string path) {
    OnNavigateTo(path);
  }

  /// <summary>
  /// The error pointer is wrapped without a zero check, so OnError never receives null.
  /// </summary>
  private void SwigDirectorOnError(IntPtr error) {
    OnError(new ViewError(error, false));
  }

  /// <summary>
  /// The cast has no range check: an int outside 0 to 3 becomes an unnamed MessageLevel value
  /// instead of raising an error.
  /// </summary>
  private void SwigDirectorOnScriptMessage(int level, string message, string sourceId, int line) {
    OnScriptMessage((MessageLevel)level, message, sourceId, line);
  }

  private void SwigDirectorOnCursorChanged(int cursor) {
    OnCursorChanged((CursorTypes)cursor);
  }

  /// <summary>
  /// The arguments pointer is passed to CallbackArguments without a zero check and without an
  /// ownership argument.
  /// </summary>
  private void SwigDirectorOnCallback(string eventName, IntPtr arguments) {
    OnCallback(eventName, new LansaNix.Binding.CallbackArguments(arguments));
  }

  private void SwigDirectorOnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) {
    OnJavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
  }

  private void SwigDirectorOnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) {
    OnGetAuthCredentials(isProxy, host, port, realm, scheme);
  }

  /// <summary>
  /// A zero response pointer reaches CreateSurface as null.
  /// </summary>
  private void SwigDirectorCreateSurface(bool sharedMemory, uint width, uint height, IntPtr response) {
    CreateSurface(sharedMemory, width, height, response == IntPtr.Zero ? null : new SurfaceResponse(response, false));
  }

  private void SwigDirectorDestroySurface(IntPtr surface, bool usesSharedMemory) {
    DestroySurface(new CoherentHandle(surface, false), usesSharedMemory);
  }

  /// <summary>
  /// The certificate and response pointers are null-checked separately, so either one can reach the
  /// handler as null. The status is cast to CertificateStatus without a range check.
  /// </summary>
  private void SwigDirectorOnCertificateError(string url, int status, IntPtr certificate, IntPtr response) {
    OnCertificateError(url, (CertificateStatus)status, certificate == IntPtr.Zero ? null : new Certificate(certificate, false), response == IntPtr.Zero ? null : new CertificateErrorResponse(response, false));
  }

  private void SwigDirectorOnClientCertificateRequested(string url, IntPtr response) {
    OnClientCertificateRequested(url, response == IntPtr.Zero ? null : new ClientCertificateResponse(response, false));
  }

  private void SwigDirectorOnRequestMediaStream(IntPtr request) {
    OnRequestMediaStream(request == IntPtr.Zero ? null : new MediaStreamRequest(request, false));
  }

  private void SwigDirectorOnTextInputTypeChanged(int type, bool canComposeInline) {
    OnTextInputTypeChanged((TextInputControlType)type, canComposeInline);
  }

  private void SwigDirectorOnCaretRectChanged(uint x, uint y, uint width, uint height) {
    OnCaretRectChanged(x, y, width, height);
  }

  private void SwigDirectorOnIMEShouldCancelComposition() {
    OnIMEShouldCancelComposition();
  }

  /// <summary>
  /// The child view info is wrapped without a zero check. The bool the override returns goes
  /// straight back to the native caller.
  /// </summary>
  private bool SwigDirectorOnCanCreateChildWindow(string openerUrl, string targetUrl, IntPtr childViewInfo) {
    return OnCanCreateChildWindow(openerUrl, targetUrl, new ChildViewInfo(childViewInfo, false));
  }

  private void SwigDirectorOnFileSelectRequest(IntPtr request) {
    OnFileSelectRequest(request == IntPtr.Zero ? null : new FileSelectRequest(request, false));
  }

  private void SwigDirectorOnAudioStreamCreated(int streamId, int channels, int bitDepth, int frequency) {
    OnAudioStreamCreated(streamId, channels, bitDepth, frequency);
  }

  private void SwigDirectorOnAudioStreamPlay(int streamId) {
    OnAudioStreamPlay(streamId);
  }

  private void SwigDirectorOnAudioStreamPause(int streamId) {
    OnAudioStreamPause(streamId);
  }

  private void SwigDirectorOnAudioStreamClose(int streamId) {
    OnAudioStreamClose(streamId);
  }

  /// <summary>
  /// Parameter-type lists for callbacks 0 to 31. Each list matches the managed signature of the
  /// virtual method with the same index, and SwigDerivedClassHasMethod uses them to find that exact
  /// overload.
  /// </summary>
  private static Type[] swigMethodTypes0 = new Type[] {  };
  private static Type[] swigMethodTypes1 = new Type[] {  };
  private static Type[] swigMethodTypes2 = new Type[] { typeof(View) };
  private static Type[] swigMethodTypes3 = new Type[] { typeof(CoherentHandle), typeof(bool), typeof(int), typeof(int) };
  private static Type[] swigMethodTypes4 = new Type[] { typeof(int), typeof(string), typeof(bool), typeof(int), typeof(HTTPHeader[]) };
  private static Type[] swigMethodTypes5 = new Type[] { typeof(int), typeof(string), typeof(bool), typeof(string) };
  private static Type[] swigMethodTypes6 = new Type[] { typeof(URLRequest) };
  private static Type[] swigMethodTypes7 = new Type[] { typeof(int), typeof(string), typeof(bool) };
  private static Type[] swigMethodTypes8 = new Type[] { typeof(int), typeof(string), typeof(bool) };
  private static Type[] swigMethodTypes9 = new Type[] {  };
  private static Type[] swigMethodTypes10 = new Type[] {  };
  private static Type[] swigMethodTypes11 = new Type[] { typeof(string) };
  private static Type[] swigMethodTypes12 = new Type[] { typeof(ViewError) };
  private static Type[] swigMethodTypes13 = new Type[] { typeof(MessageLevel), typeof(string), typeof(string), typeof(int) };
  private static Type[] swigMethodTypes14 = new Type[] { typeof(CursorTypes) };
  private static Type[] swigMethodTypes15 = new Type[] { typeof(string), typeof(LansaNix.Binding.CallbackArguments) };
  private static Type[] swigMethodTypes16 = new Type[] { typeof(string), typeof(string), typeof(string), typeof(int) };
  private static Type[] swigMethodTypes17 = new Type[] { typeof(bool), typeof(string), typeof(uint), typeof(string), typeof(string) };
  private static Type[] swigMethodTypes18 = new Type[] { typeof(bool), typeof(uint), typeof(uint), typeof(SurfaceResponse) };
  private static Type[] swigMethodTypes19 = new Type[] { typeof(CoherentHandle), typeof(bool) };
  private static Type[] swigMethodTypes20 = new Type[] { typeof(string), typeof(CertificateStatus), typeof(Certificate), typeof(CertificateErrorResponse) };
  private static Type[] swigMethodTypes21 = new Type[] { typeof(string), typeof(ClientCertificateResponse) };
  private static Type[] swigMethodTypes22 = new Type[] { typeof(MediaStreamRequest) };
  private static Type[] swigMethodTypes23 = new Type[] { typeof(TextInputControlType), typeof(bool) };
  private static Type[] swigMethodTypes24 = new Type[] { typeof(uint), typeof(uint), typeof(uint), typeof(uint) };
  private static Type[] swigMethodTypes25 = new Type[] {  };
  private static Type[] swigMethodTypes26 = new Type[] { typeof(string), typeof(string), typeof(ChildViewInfo) };
  private static Type[] swigMethodTypes27 = new Type[] { typeof(FileSelectRequest) };
  private static Type[] swigMethodTypes28 = new Type[] { typeof(int), typeof(int), typeof(int), typeof(int) };
  private static Type[] swigMethodTypes29 = new Type[] { typeof(int) };
  private static Type[] swigMethodTypes30 = new Type[] { typeof(int) };
  private static Type[] swigMethodTypes31 = new Type[] { typeof(int) };
  /// <summary>
  /// Native-facing signatures, matching the callbacks index for index. Objects arrive as IntPtr and
  /// enums as int, and the SwigDirector methods convert them before calling the virtual handlers.
  /// </summary>
  internal delegate void SwigDelegateViewListenerBase_0();
  internal delegate int SwigDelegateViewListenerBase_1();
  internal delegate void SwigDelegateViewListenerBase_2(IntPtr view);
  internal delegate void SwigDelegateViewListenerBase_3(IntPtr handle, bool usesSharedMemory, int width, int height);
  internal delegate void SwigDelegateViewListenerBase_4(int frameId, string validatedPath, bool isMainFrame, int statusCode, IntPtr headers);
  internal delegate void SwigDelegateViewListenerBase_5(int frameId, string validatedPath, bool isMainFrame, string error);
  internal delegate void SwigDelegateViewListenerBase_6(IntPtr request);
  internal delegate void SwigDelegateViewListenerBase_7(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateViewListenerBase_8(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateViewListenerBase_9();
  internal delegate void SwigDelegateViewListenerBase_10();
  internal delegate void SwigDelegateViewListenerBase_11(string path);
  internal delegate void SwigDelegateViewListenerBase_12(IntPtr error);
  internal delegate void SwigDelegateViewListenerBase_13(int level, string message, string sourceId, int line);
  internal delegate void SwigDelegateViewListenerBase_14(int cursor);
  internal delegate void SwigDelegateViewListenerBase_15(string eventName, IntPtr arguments);
  internal delegate void SwigDelegateViewListenerBase_16(string message, string defaultPrompt, string frameUrl, int messageType);
  internal delegate void SwigDelegateViewListenerBase_17(bool isProxy, string host, uint port, string realm, string scheme);
  internal delegate void SwigDelegateViewListenerBase_18(bool sharedMemory, uint width, uint height, IntPtr response);
  internal delegate void SwigDelegateViewListenerBase_19(IntPtr surface, bool usesSharedMemory);
  internal delegate void SwigDelegateViewListenerBase_20(string url, int status, IntPtr certificate, IntPtr response);
  internal delegate void SwigDelegateViewListenerBase_21(string url, IntPtr response);
  internal delegate void SwigDelegateViewListenerBase_22(IntPtr request);
  internal delegate void SwigDelegateViewListenerBase_23(int type, bool canComposeInline);
  internal delegate void SwigDelegateViewListenerBase_24(uint x, uint y, uint width, uint height);
  internal delegate void SwigDelegateViewListenerBase_25();
  internal delegate bool SwigDelegateViewListenerBase_26(string openerUrl, string targetUrl, IntPtr childViewInfo);
  internal delegate void SwigDelegateViewListenerBase_27(IntPtr request);
  internal delegate void SwigDelegateViewListenerBase_28(int streamId, int channels, int bitDepth, int frequency);
  internal delegate void SwigDelegateViewListenerBase_29(int streamId);
  internal delegate void SwigDelegateViewListenerBase_30(int streamId);
  internal delegate void SwigDelegateViewListenerBase_31(int streamId);
}

}
