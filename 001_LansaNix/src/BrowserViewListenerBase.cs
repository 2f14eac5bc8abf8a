/*
 * Wraps a native browser-view listener object and routes its callbacks into overridable C#
 * methods. Building one from C# creates the native object and then connects one delegate per
 * callback slot. When native code invokes a slot, it reaches a private SwigDirector trampoline.
 * The trampoline turns raw pointers, integers and wide-character arrays into managed wrappers,
 * enums or string arrays, then calls the matching virtual method. Every native call goes to the
 * x64 P/Invoke class on 64-bit Windows and to the x86 class otherwise. The native pointer is kept
 * in swigCPtr, and Dispose deletes the native object only when this instance owns it.
 */
namespace LansaNix {

using System;
using System.Runtime.InteropServices;
/// <summary>
/// Extends ViewListenerBase, so the native object is seen both as this type, through swigCPtr, and
/// as its base type, through the upcast pointer handed to the base constructor.
/// </summary>
public class BrowserViewListenerBase : ViewListenerBase {
  /// <summary>
  /// Pointer to the native object as this derived type, paired with this instance so the object
  /// stays reachable while the handle is in use; it is zeroed in Dispose once released.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Each delegate field holds the marshaled callback passed to native code, and keeping it in a
  /// field stops the garbage collector from collecting a delegate whose function pointer native
  /// code may still call. Field n is bound to callback slot n in SwigDirectorConnect.
  /// </summary>
  private SwigDelegateBrowserViewListenerBase_0 swigDelegate0;
  private SwigDelegateBrowserViewListenerBase_1 swigDelegate1;
  private SwigDelegateBrowserViewListenerBase_2 swigDelegate2;
  private SwigDelegateBrowserViewListenerBase_3 swigDelegate3;
  private SwigDelegateBrowserViewListenerBase_4 swigDelegate4;
  private SwigDelegateBrowserViewListenerBase_5 swigDelegate5;
  private SwigDelegateBrowserViewListenerBase_6 swigDelegate6;
  private SwigDelegateBrowserViewListenerBase_7 swigDelegate7;
  private SwigDelegateBrowserViewListenerBase_8 swigDelegate8;
  private SwigDelegateBrowserViewListenerBase_9 swigDelegate9;
  private SwigDelegateBrowserViewListenerBase_10 swigDelegate10;
  private SwigDelegateBrowserViewListenerBase_11 swigDelegate11;
  private SwigDelegateBrowserViewListenerBase_12 swigDelegate12;
  private SwigDelegateBrowserViewListenerBase_13 swigDelegate13;
  private SwigDelegateBrowserViewListenerBase_14 swigDelegate14;
  private SwigDelegateBrowserViewListenerBase_15 swigDelegate15;
  private SwigDelegateBrowserViewListenerBase_16 swigDelegate16;
  private SwigDelegateBrowserViewListenerBase_17 swigDelegate17;
  private SwigDelegateBrowserViewListenerBase_18 swigDelegate18;
  private SwigDelegateBrowserViewListenerBase_19 swigDelegate19;
  private SwigDelegateBrowserViewListenerBase_20 swigDelegate20;
  private SwigDelegateBrowserViewListenerBase_21 swigDelegate21;
  private SwigDelegateBrowserViewListenerBase_22 swigDelegate22;
  private SwigDelegateBrowserViewListenerBase_23 swigDelegate23;
  private SwigDelegateBrowserViewListenerBase_24 swigDelegate24;
  private SwigDelegateBrowserViewListenerBase_25 swigDelegate25;
  private SwigDelegateBrowserViewListenerBase_26 swigDelegate26;
  private SwigDelegateBrowserViewListenerBase_27 swigDelegate27;
  private SwigDelegateBrowserViewListenerBase_28 swigDelegate28;
  private SwigDelegateBrowserViewListenerBase_29 swigDelegate29;
  private SwigDelegateBrowserViewListenerBase_30 swigDelegate30;
  private SwigDelegateBrowserViewListenerBase_31 swigDelegate31;
  private SwigDelegateBrowserViewListenerBase_32 swigDelegate32;

  /// <summary>
  /// Hands the base class the upcast pointer and keeps the original pointer here. cMemoryOwn is
  /// stored by the base as swigCMemOwn and decides whether Dispose deletes the native object.
  /// </summary>
  internal BrowserViewListenerBase(IntPtr cPtr, bool cMemoryOwn) : base(PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.BrowserViewListenerBase_SWIGUpcast(cPtr) : LansaNix_NativePINVOKE_x86.BrowserViewListenerBase_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so native calls receive a null pointer instead of a C#
  /// null reference.
  /// </summary>
  internal static HandleRef getCPtr(BrowserViewListenerBase obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer reuses Dispose; Dispose calls GC.SuppressFinalize, so after an explicit Dispose
  /// the finalizer does not run again.
  /// </summary>
  ~BrowserViewListenerBase() {
    Dispose();
  }

  /// <summary>
  /// Releases the native object under a lock on this instance, then continues with the base class
  /// Dispose.
  /// </summary>
  public override void Dispose() {
    // Removes the handle from the UnmanagedReference registry that the public constructor added it
    // to.
    UnmanagedReference.Unregister(swigCPtr);
    lock(this) {
      // A zero handle means an earlier Dispose already ran, so a second call skips the deletion
      // and only repeats the suppress and base steps.
      if(swigCPtr.Handle != IntPtr.Zero) {
        // Only an owning wrapper deletes the native object. Clearing the flag before the delete
        // means a later call cannot delete it twice.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          if (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess)
            LansaNix_NativePINVOKE_x64.delete_BrowserViewListenerBase(swigCPtr);
          else
            LansaNix_NativePINVOKE_x86.delete_BrowserViewListenerBase(swigCPtr);
        }
        // The handle is zeroed even for non-owning wrappers, so this instance no longer points at
        // native memory it may not outlive.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Finalization is suppressed inside the same lock, before the base Dispose runs.
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

    /// <summary>
    /// Does nothing by default; a subclass overrides it to receive the back and forward history
    /// lists, already converted to string arrays by SwigDirectorOnHistoryObtained.
    /// </summary>
    public virtual void OnHistoryObtained(string [] previous, string [] next) {}

    /// <summary>
    /// Creates a new native listener that this wrapper owns. The chained constructor sets swigCPtr
    /// first, which SwigDirectorConnect then needs, and only after that is the handle registered.
    /// </summary>
    public BrowserViewListenerBase() : this(PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.new_BrowserViewListenerBase() : LansaNix_NativePINVOKE_x86.new_BrowserViewListenerBase(), true) {
      SwigDirectorConnect();
      UnmanagedReference.Register(swigCPtr);
    }

  /// <summary>
  /// Builds delegates for all 33 slots and passes them to native code in one call. The argument
  /// order must match the slot order expected by director_connect.
  /// </summary>
  private void SwigDirectorConnect() {
    // Slot 0 is always connected, so native code can reach Release.
    swigDelegate0 = new SwigDelegateBrowserViewListenerBase_0(SwigDirectorRelease);
    // Slot 1 is connected only if a subclass declares GetViewListenerType with this exact
    // signature; otherwise swigDelegate1 stays null and null is passed for that slot.
    if (SwigDerivedClassHasMethod("GetViewListenerType", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateBrowserViewListenerBase_1(SwigDirectorGetViewListenerType);
    swigDelegate2 = new SwigDelegateBrowserViewListenerBase_2(SwigDirectorOnViewCreated);
    swigDelegate3 = new SwigDelegateBrowserViewListenerBase_3(SwigDirectorOnDraw);
    swigDelegate4 = new SwigDelegateBrowserViewListenerBase_4(SwigDirectorOnFinishLoad);
    swigDelegate5 = new SwigDelegateBrowserViewListenerBase_5(SwigDirectorOnFailLoad);
    swigDelegate6 = new SwigDelegateBrowserViewListenerBase_6(SwigDirectorOnURLRequest);
    swigDelegate7 = new SwigDelegateBrowserViewListenerBase_7(SwigDirectorOnReadyForBindings);
    swigDelegate8 = new SwigDelegateBrowserViewListenerBase_8(SwigDirectorOnBindingsReleased);
    swigDelegate9 = new SwigDelegateBrowserViewListenerBase_9(SwigDirectorOnStartLoading);
    swigDelegate10 = new SwigDelegateBrowserViewListenerBase_10(SwigDirectorOnStopLoading);
    swigDelegate11 = new SwigDelegateBrowserViewListenerBase_11(SwigDirectorOnNavigateTo);
    swigDelegate12 = new SwigDelegateBrowserViewListenerBase_12(SwigDirectorOnError);
    swigDelegate13 = new SwigDelegateBrowserViewListenerBase_13(SwigDirectorOnScriptMessage);
    swigDelegate14 = new SwigDelegateBrowserViewListenerBase_14(SwigDirectorOnCursorChanged);
    swigDelegate15 = new SwigDelegateBrowserViewListenerBase_15(SwigDirectorOnCallback);
    swigDelegate16 = new SwigDelegateBrowserViewListenerBase_16(SwigDirectorOnJavaScriptMessage);
    swigDelegate17 = new SwigDelegateBrowserViewListenerBase_17(SwigDirectorOnGetAuthCredentials);
    // Slots 18 and 19, the surface callbacks, follow the same rule as slot 1 and stay null unless
    // a subclass overrides the method.
    if (SwigDerivedClassHasMethod("CreateSurface", swigMethodTypes18))
      swigDelegate18 = new SwigDelegateBrowserViewListenerBase_18(SwigDirectorCreateSurface);
    if (SwigDerivedClassHasMethod("DestroySurface", swigMethodTypes19))
      swigDelegate19 = new SwigDelegateBrowserViewListenerBase_19(SwigDirectorDestroySurface);
    swigDelegate20 = new SwigDelegateBrowserViewListenerBase_20(SwigDirectorOnCertificateError);
    swigDelegate21 = new SwigDelegateBrowserViewListenerBase_21(SwigDirectorOnClientCertificateRequested);
    swigDelegate22 = new SwigDelegateBrowserViewListenerBase_22(SwigDirectorOnRequestMediaStream);
    swigDelegate23 = new SwigDelegateBrowserViewListenerBase_23(SwigDirectorOnTextInputTypeChanged);
    swigDelegate24 = new SwigDelegateBrowserViewListenerBase_24(SwigDirectorOnCaretRectChanged);
    swigDelegate25 = new SwigDelegateBrowserViewListenerBase_25(SwigDirectorOnIMEShouldCancelComposition);
    swigDelegate26 = new SwigDelegateBrowserViewListenerBase_26(SwigDirectorOnCanCreateChildWindow);
    swigDelegate27 = new SwigDelegateBrowserViewListenerBase_27(SwigDirectorOnFileSelectRequest);
    swigDelegate28 = new SwigDelegateBrowserViewListenerBase_28(SwigDirectorOnAudioStreamCreated);
    swigDelegate29 = new SwigDelegateBrowserViewListenerBase_29(SwigDirectorOnAudioStreamPlay);
    swigDelegate30 = new SwigDelegateBrowserViewListenerBase_30(SwigDirectorOnAudioStreamPause);
    swigDelegate31 = new SwigDelegateBrowserViewListenerBase_31(SwigDirectorOnAudioStreamClose);
    swigDelegate32 = new SwigDelegateBrowserViewListenerBase_32(SwigDirectorOnHistoryObtained);
    // The same delegate list goes to whichever P/Invoke class matches the process; the x86 branch
    // covers 32-bit Windows and every non-Windows platform.
    if (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess)
      LansaNix_NativePINVOKE_x64.BrowserViewListenerBase_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24, swigDelegate25, swigDelegate26, swigDelegate27, swigDelegate28, swigDelegate29, swigDelegate30, swigDelegate31, swigDelegate32);
    else
      LansaNix_NativePINVOKE_x86.BrowserViewListenerBase_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24, swigDelegate25, swigDelegate26, swigDelegate27, swigDelegate28, swigDelegate29, swigDelegate30, swigDelegate31, swigDelegate32);
  }

  /// <summary>
  /// Looks up an instance method, public or not, by name and exact parameter types, and checks
  /// whether its declaring type is a strict subclass of this class. For example, a subclass that
  /// overrides CreateSurface(bool, uint, uint, SurfaceResponse) gets a MethodInfo declared by that
  /// subclass, so the result is true. A plain BrowserViewListenerBase finds the method on this
  /// class or an ancestor, so the result is false.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(BrowserViewListenerBase));
    return hasDerivedMethod;
  }

  /// <summary>
  /// Trampoline for slot 0; each SwigDirector method below is the target of one delegate and
  /// forwards to the virtual method of the same purpose.
  /// </summary>
  private void SwigDirectorRelease() {
    Release();
  }

  /// <summary>
  /// The enum result is cast to int because the native slot returns an integer.
  /// </summary>
  private int SwigDirectorGetViewListenerType() {
    return (int) GetViewListenerType();
  }

  /// <summary>
  /// A zero pointer becomes null. Otherwise the view is wrapped with the ownership flag false, the
  /// same flag that in this class tells Dispose whether to delete the native object.
  /// </summary>
  private void SwigDirectorOnViewCreated(IntPtr view) {
    OnViewCreated((view == IntPtr.Zero) ? null : new BrowserView(view, false));
  }

  /// <summary>
  /// The handle is wrapped without a zero check, unlike the object pointers in most other
  /// trampolines, and passed with the ownership flag false.
  /// </summary>
  private void SwigDirectorOnDraw(IntPtr handle, bool usesSharedMemory, int width, int height) {
    OnDraw(new CoherentHandle(handle, false), usesSharedMemory, width, height);
  }

  private void SwigDirectorOnFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, IntPtr headers) {
    // The native header pointer is turned into managed headers by ViewListenerBase.GetHeaders
    // before the override sees them.
    OnFinishLoad(frameId, validatedPath, isMainFrame, statusCode, ViewListenerBase.GetHeaders(headers));
  }

  private void SwigDirectorOnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) {
    OnFailLoad(frameId, validatedPath, isMainFrame, error);
  }

  private void SwigDirectorOnURLRequest(IntPtr request) {
    // Same null-or-non-owning wrap as OnViewCreated, applied to the request object.
    OnURLRequest((request == IntPtr.Zero) ? null : new URLRequest(request, false));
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

  private void SwigDirectorOnError(IntPtr error) {
    // The error pointer is always wrapped, with no zero check, using the ownership flag false.
    OnError(new ViewError(error, false));
  }

  private void SwigDirectorOnScriptMessage(int level, string message, string sourceId, int line) {
    // The integer level is cast straight to MessageLevel, so the native and managed numeric values
    // must line up; an unknown value reaches the override as an unnamed enum value.
    OnScriptMessage((LansaNix.ViewListenerBase.MessageLevel)level, message, sourceId, line);
  }

  private void SwigDirectorOnCursorChanged(int cursor) {
    // Same direct integer-to-enum cast for the cursor type.
    OnCursorChanged((CursorTypes)cursor);
  }

  private void SwigDirectorOnCallback(string eventName, IntPtr arguments) {
    // The argument pointer goes straight to CallbackArguments without a zero check and without an
    // ownership flag.
    OnCallback(eventName, new LansaNix.Binding.CallbackArguments(arguments));
  }

  private void SwigDirectorOnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) {
    OnJavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
  }

  private void SwigDirectorOnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) {
    OnGetAuthCredentials(isProxy, host, port, realm, scheme);
  }

  private void SwigDirectorCreateSurface(bool sharedMemory, uint width, uint height, IntPtr response) {
    // The response object is wrapped only when non-zero. An override gets null when native code
    // passes no response.
    CreateSurface(sharedMemory, width, height, (response == IntPtr.Zero) ? null : new SurfaceResponse(response, false));
  }

  private void SwigDirectorDestroySurface(IntPtr surface, bool usesSharedMemory) {
    // The surface pointer is wrapped like the OnDraw handle: no zero check, ownership flag false.
    DestroySurface(new CoherentHandle(surface, false), usesSharedMemory);
  }

  private void SwigDirectorOnCertificateError(string url, int status, IntPtr certificate, IntPtr response) {
    // The status integer is cast to CertificateStatus. The certificate and the response are
    // checked for zero separately, so either one can reach the override as null while the other is
    // wrapped.
    OnCertificateError(url, (LansaNix.CertificateStatus)status, (certificate == IntPtr.Zero) ? null : new Certificate(certificate, false), (response == IntPtr.Zero) ? null : new CertificateErrorResponse(response, false));
  }

  private void SwigDirectorOnClientCertificateRequested(string url, IntPtr response) {
    // Null-or-non-owning wrap of the client certificate response.
    OnClientCertificateRequested(url, (response == IntPtr.Zero) ? null : new ClientCertificateResponse(response, false));
  }

  private void SwigDirectorOnRequestMediaStream(IntPtr request) {
    OnRequestMediaStream((request == IntPtr.Zero) ? null : new MediaStreamRequest(request, false));
  }

  private void SwigDirectorOnTextInputTypeChanged(int type, bool canComposeInline) {
    // The integer input type is cast to TextInputControlType, like the other enum slots.
    OnTextInputTypeChanged((LansaNix.TextInputControlType)type, canComposeInline);
  }

  private void SwigDirectorOnCaretRectChanged(uint x, uint y, uint width, uint height) {
    OnCaretRectChanged(x, y, width, height);
  }

  private void SwigDirectorOnIMEShouldCancelComposition() {
    OnIMEShouldCancelComposition();
  }

  private bool SwigDirectorOnCanCreateChildWindow(string openerUrl, string targetUrl, IntPtr childViewInfo) {
    // The override's bool is returned to native code, so this slot decides whether the child
    // window is allowed. The child info is always wrapped, with no zero check.
    return OnCanCreateChildWindow(openerUrl, targetUrl, new ChildViewInfo(childViewInfo, false));
  }

  private void SwigDirectorOnFileSelectRequest(IntPtr request) {
    // Null-or-non-owning wrap of the file select request.
    OnFileSelectRequest((request == IntPtr.Zero) ? null : new FileSelectRequest(request, false));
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
  /// Each wide-character array pointer is converted with its own length, which is cast from uint to
  /// int. For example, previousLength 3 and nextLength 0 give a three-element previous array and
  /// whatever the helper returns for a zero-length next array.
  /// </summary>
  private void SwigDirectorOnHistoryObtained(IntPtr previous, uint previousLength, IntPtr next, uint nextLength) {
    OnHistoryObtained((PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.CoherentWCharArrayToStringArrayHelper.Convert(previous, (int)previousLength) : LansaNix_NativePINVOKE_x86.CoherentWCharArrayToStringArrayHelper.Convert(previous, (int)previousLength)), (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.CoherentWCharArrayToStringArrayHelper.Convert(next, (int)nextLength) : LansaNix_NativePINVOKE_x86.CoherentWCharArrayToStringArrayHelper.Convert(next, (int)nextLength)));
  }

  /// <summary>
  /// Parameter type lists indexed by slot. Entry n matches the managed signature of the virtual
  /// method behind slot n, because SwigDerivedClassHasMethod needs the exact types to find an
  /// override.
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
  private static Type[] swigMethodTypes32 = new Type[] { typeof(string[]), typeof(string[]) };
  /// <summary>
  /// Native-facing signatures, also indexed by slot. Object arguments come in as IntPtr and enums
  /// as int, and the SwigDirector trampolines convert them before calling the managed virtual
  /// methods.
  /// </summary>
  internal delegate void SwigDelegateBrowserViewListenerBase_0();
  internal delegate int SwigDelegateBrowserViewListenerBase_1();
  internal delegate void SwigDelegateBrowserViewListenerBase_2(IntPtr view);
  internal delegate void SwigDelegateBrowserViewListenerBase_3(IntPtr handle, bool usesSharedMemory, int width, int height);
  internal delegate void SwigDelegateBrowserViewListenerBase_4(int frameId, string validatedPath, bool isMainFrame, int statusCode, IntPtr headers);
  internal delegate void SwigDelegateBrowserViewListenerBase_5(int frameId, string validatedPath, bool isMainFrame, string error);
  internal delegate void SwigDelegateBrowserViewListenerBase_6(IntPtr request);
  internal delegate void SwigDelegateBrowserViewListenerBase_7(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListenerBase_8(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListenerBase_9();
  internal delegate void SwigDelegateBrowserViewListenerBase_10();
  internal delegate void SwigDelegateBrowserViewListenerBase_11(string path);
  internal delegate void SwigDelegateBrowserViewListenerBase_12(IntPtr error);
  internal delegate void SwigDelegateBrowserViewListenerBase_13(int level, string message, string sourceId, int line);
  internal delegate void SwigDelegateBrowserViewListenerBase_14(int cursor);
  internal delegate void SwigDelegateBrowserViewListenerBase_15(string eventName, IntPtr arguments);
  internal delegate void SwigDelegateBrowserViewListenerBase_16(string message, string defaultPrompt, string frameUrl, int messageType);
  internal delegate void SwigDelegateBrowserViewListenerBase_17(bool isProxy, string host, uint port, string realm, string scheme);
  internal delegate void SwigDelegateBrowserViewListenerBase_18(bool sharedMemory, uint width, uint height, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListenerBase_19(IntPtr surface, bool usesSharedMemory);
  internal delegate void SwigDelegateBrowserViewListenerBase_20(string url, int status, IntPtr certificate, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListenerBase_21(string url, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListenerBase_22(IntPtr request);
  internal delegate void SwigDelegateBrowserViewListenerBase_23(int type, bool canComposeInline);
  internal delegate void SwigDelegateBrowserViewListenerBase_24(uint x, uint y, uint width, uint height);
  internal delegate void SwigDelegateBrowserViewListenerBase_25();
  /// <summary>
  /// The only non-void slot besides slot 1; its bool result flows back to native code.
  /// </summary>
  internal delegate bool SwigDelegateBrowserViewListenerBase_26(string openerUrl, string targetUrl, IntPtr childViewInfo);
  internal delegate void SwigDelegateBrowserViewListenerBase_27(IntPtr request);
  internal delegate void SwigDelegateBrowserViewListenerBase_28(int streamId, int channels, int bitDepth, int frequency);
  internal delegate void SwigDelegateBrowserViewListenerBase_29(int streamId);
  internal delegate void SwigDelegateBrowserViewListenerBase_30(int streamId);
  internal delegate void SwigDelegateBrowserViewListenerBase_31(int streamId);
  /// <summary>
  /// History arrives as two pointer and length pairs and is converted into two string arrays by
  /// SwigDirectorOnHistoryObtained.
  /// </summary>
  internal delegate void SwigDelegateBrowserViewListenerBase_32(IntPtr previous, uint previousLength, IntPtr next, uint nextLength);
}

}
