/*
 * Bridges a native browser-view listener to .NET events: native code calls back through the
 * delegates wired in SwigDirectorConnect, each private thunk wraps raw pointers and ints into
 * managed types, and the matching virtual On... method raises a multicast event that application
 * code subscribes to. Every native call uses the x64 entry points on 64-bit Windows and the x86
 * ones in every other case. The public constructor creates and owns the native object, stores its
 * pointer, connects the callbacks and then registers the handle; Dispose undoes this, deleting the
 * native object at most once. Subscribing and unsubscribing use lock-free compare-and-swap loops.
 * Reflection checks whether a subclass overrides GetViewListenerType, CreateSurface or
 * DestroySurface, and only then are those three callbacks handed to native code.
 */
namespace LansaNix {

using System;
using System.Runtime.InteropServices;
using System.Reflection;

/// <summary>
/// Wraps one native listener object; the base class receives the upcast pointer, while this class
/// keeps its own typed handle for the listener-specific native calls.
/// </summary>
public class BrowserViewListener : BrowserViewListenerBase {
  /// <summary>
  /// Native pointer paired with this wrapper, so the wrapper stays reachable for the length of each
  /// P/Invoke call that passes it. Dispose resets it to a zero handle, and getCPtr hands it to
  /// other wrappers.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// Backing field for ReleaseEvent; null means no subscribers. Every event in this class has a
  /// field like this, and the event accessors replace it atomically.
  /// </summary>
  private LansaNix_Release onRelease = null;

  /// <summary>
  /// Callback delegates passed to native code in SwigDirectorConnect. They are kept in fields so
  /// they stay reachable as long as the wrapper does, which matters because native code holds only
  /// function pointers to them. Delegates 1, 18 and 19 stay null unless a subclass overrides the
  /// matching method.
  /// </summary>
  private SwigDelegateBrowserViewListener_0 swigDelegate0;

  private SwigDelegateBrowserViewListener_1 swigDelegate1;

  private LansaNix_OnViewCreated onViewCreated = null;

  private SwigDelegateBrowserViewListener_2 swigDelegate2;

  private LansaNix_OnDraw onDraw = null;

  private SwigDelegateBrowserViewListener_3 swigDelegate3;

  private LansaNix_OnFinishLoad onFinishLoad = null;

  private SwigDelegateBrowserViewListener_4 swigDelegate4;

  private LansaNix_OnFailLoad onFailLoad = null;

  private SwigDelegateBrowserViewListener_5 swigDelegate5;

  private LansaNix_OnURLRequest onURLRequest = null;

  private SwigDelegateBrowserViewListener_6 swigDelegate6;

  private LansaNix_OnReadyForBindings onReadyForBindings = null;

  private SwigDelegateBrowserViewListener_7 swigDelegate7;

  private LansaNix_OnBindingsReleased onBindingsReleased = null;

  private SwigDelegateBrowserViewListener_8 swigDelegate8;

  private LansaNix_OnStartLoading onStartLoading = null;

  private SwigDelegateBrowserViewListener_9 swigDelegate9;

  private LansaNix_OnStopLoading onStopLoading = null;

  private SwigDelegateBrowserViewListener_10 swigDelegate10;

  private LansaNix_OnNavigateTo onNavigateTo = null;

  private SwigDelegateBrowserViewListener_11 swigDelegate11;

  private LansaNix_OnError onError = null;

  private SwigDelegateBrowserViewListener_12 swigDelegate12;

  private LansaNix_OnScriptMessage onScriptMessage = null;

  private SwigDelegateBrowserViewListener_13 swigDelegate13;

  private LansaNix_OnCursorChanged onCursorChanged = null;

  private SwigDelegateBrowserViewListener_14 swigDelegate14;

  private LansaNix_OnCallback onCallback = null;

  private SwigDelegateBrowserViewListener_15 swigDelegate15;

  private LansaNix_OnJavaScriptMessage onJavaScriptMessage = null;

  private SwigDelegateBrowserViewListener_16 swigDelegate16;

  private LansaNix_OnGetAuthCredentials onGetAuthCredentials = null;

  /// <summary>
  /// Receives the CreateSurface thunk, but only when a derived class declares its own
  /// CreateSurface.
  /// </summary>
  private SwigDelegateBrowserViewListener_17 swigDelegate17;

  /// <summary>
  /// Receives the DestroySurface thunk, under the same derived-override condition as
  /// swigDelegate18.
  /// </summary>
  private SwigDelegateBrowserViewListener_18 swigDelegate18;

  private SwigDelegateBrowserViewListener_19 swigDelegate19;

  private LansaNix_OnCertificateError onCertificateError = null;

  private SwigDelegateBrowserViewListener_20 swigDelegate20;

  private LansaNix_OnClientCertificateRequested onClientCertificateRequested = null;

  private SwigDelegateBrowserViewListener_21 swigDelegate21;

  private LansaNix_OnRequestMediaStream onRequestMediaStream = null;

  private SwigDelegateBrowserViewListener_22 swigDelegate22;

  private LansaNix_OnTextInputTypeChanged onTextInputTypeChanged = null;

  private SwigDelegateBrowserViewListener_23 swigDelegate23;

  private LansaNix_OnCaretRectChanged onCaretRectChanged = null;

  private SwigDelegateBrowserViewListener_24 swigDelegate24;

  private LansaNix_OnIMEShouldCancelComposition onIMEShouldCancelComposition = null;

  private SwigDelegateBrowserViewListener_25 swigDelegate25;

  /// <summary>
  /// Bound to the OnCanCreateChildWindow thunk; no event backs this callback, so its answer comes
  /// only from the virtual method.
  /// </summary>
  private SwigDelegateBrowserViewListener_26 swigDelegate26;

  private LansaNix_OnFileSelectRequest onFileSelectRequest = null;

  private SwigDelegateBrowserViewListener_27 swigDelegate27;

  private LansaNix_OnAudioStreamCreated onAudioStreamCreated = null;

  private SwigDelegateBrowserViewListener_28 swigDelegate28;

  private LansaNix_OnAudioStreamPlay onAudioStreamPlay = null;

  private SwigDelegateBrowserViewListener_29 swigDelegate29;

  private LansaNix_OnAudioStreamPause onAudioStreamPause = null;

  private SwigDelegateBrowserViewListener_30 swigDelegate30;

  private LansaNix_OnAudioStreamClose onAudioStreamClose = null;

  private SwigDelegateBrowserViewListener_31 swigDelegate31;

  private LansaNix_OnHistoryObtained onHistoryObtained = null;

  private SwigDelegateBrowserViewListener_32 swigDelegate32;

  /// <summary>
  /// Wraps an existing native pointer. The base class gets the pointer after the native upcast to
  /// the base type, while swigCPtr keeps the original. cMemoryOwn decides whether Dispose deletes
  /// the native object: the callback thunks pass false, so wrappers built for them never free
  /// native memory.
  /// </summary>
  internal BrowserViewListener(IntPtr cPtr, bool cMemoryOwn) : base(PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.BrowserViewListener_SWIGUpcast(cPtr) : LansaNix_NativePINVOKE_x86.BrowserViewListener_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Returns an empty handle for a null wrapper, so callers can pass a missing listener to native
  /// code as a zero pointer without checking for null first.
  /// </summary>
  internal static HandleRef getCPtr(BrowserViewListener obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer runs the same path as an explicit Dispose. Dispose then suppresses finalization,
  /// so an object disposed by hand is not finalized again.
  /// </summary>
  ~BrowserViewListener() {
    Dispose();
  }

  /// <summary>
  /// Unregisters first, then under a lock on this object deletes the native listener only when the
  /// pointer is non-zero and still owned. Clearing swigCMemOwn before the delete means a second
  /// Dispose, or the finalizer after a manual Dispose, finds nothing to delete. The handle is then
  /// zeroed and the base class is disposed as well.
  /// </summary>
  public override void Dispose() {
    UnmanagedReference.Unregister(swigCPtr);
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero && swigCMemOwn) {
        swigCMemOwn = false;
        if (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess) {
          LansaNix_NativePINVOKE_x64.delete_BrowserViewListener(swigCPtr);
        } else { 
          LansaNix_NativePINVOKE_x86.delete_BrowserViewListener(swigCPtr);
        }
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  /// <summary>
  /// Counts the handlers attached to GetAuthCredentials by the length of the invocation list, or 0
  /// when no handler is attached. A handler added twice counts twice: adding h1, h1 and h2 gives 3,
  /// and removing h1 once gives 2.
  /// </summary>
  public int AuthSubscribersCount() {
    return onGetAuthCredentials == null ? 0 : onGetAuthCredentials.GetInvocationList().Length;
  }

  /// <summary>
  /// When a subclass declares its own GetViewListenerType, the explicit native entry point is
  /// called; otherwise the ordinary one is. Either way the native int is cast to ViewType. The
  /// reflection check runs again on every call.
  /// </summary>
  public override ViewType GetViewListenerType() {
    ViewType ret = (ViewType)(SwigDerivedClassHasMethod("GetViewListenerType", swigMethodTypes1) ? (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.BrowserViewListener_GetViewListenerTypeSwigExplicitBrowserViewListener(swigCPtr) : LansaNix_NativePINVOKE_x86.BrowserViewListener_GetViewListenerTypeSwigExplicitBrowserViewListener(swigCPtr)) : (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.BrowserViewListener_GetViewListenerType(swigCPtr) : LansaNix_NativePINVOKE_x86.BrowserViewListener_GetViewListenerType(swigCPtr)));
    return ret;
  }

  /// <summary>
  /// The callback shape for the native release notification; ReleaseEvent carries no arguments.
  /// </summary>
  public delegate void LansaNix_Release();

  /// <summary>
  /// Every event in this class uses this same add/remove pattern over its backing field.
  /// </summary>
  public event LansaNix_Release ReleaseEvent {
    add {
      LansaNix_Release current = onRelease;
      LansaNix_Release expected;
      // Compare-and-swap loop: Delegate.Combine builds a new invocation list from the snapshot in
      // expected, and CompareExchange stores it only if the field still holds that snapshot. If
      // another thread changed the field meanwhile, current returns the newer list and the loop
      // retries, so no concurrent subscription is lost.
      do {
        expected = current;
        LansaNix_Release updated = (LansaNix_Release)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onRelease, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_Release current = onRelease;
      LansaNix_Release expected;
      // Same retry loop for removal. Delegate.Remove drops the last occurrence of the handler,
      // leaves the list unchanged when the handler is absent, and yields null when the last
      // handler goes. That null restores the no-subscriber state the raise methods check.
      do {
        expected = current;
        LansaNix_Release updated = (LansaNix_Release)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onRelease, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Runs the release subscribers in the order they subscribed, on whatever thread makes the call.
  /// An exception from one handler stops the ones after it and propagates to the caller. With no
  /// subscribers it does nothing.
  /// </summary>
  public override void Release() {
    if (onRelease != null)
      onRelease();
  }

  /// <summary>
  /// Handlers receive the created view, or null when the native side passed a zero pointer.
  /// </summary>
  public delegate void LansaNix_OnViewCreated(View view);

  public event LansaNix_OnViewCreated ViewCreated {
    add {
      LansaNix_OnViewCreated current = onViewCreated;
      LansaNix_OnViewCreated expected;
      do {
        expected = current;
        LansaNix_OnViewCreated updated = (LansaNix_OnViewCreated)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onViewCreated, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnViewCreated current = onViewCreated;
      LansaNix_OnViewCreated expected;
      do {
        expected = current;
        LansaNix_OnViewCreated updated = (LansaNix_OnViewCreated)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onViewCreated, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised through SwigDirectorOnViewCreated, which wraps the native view as a BrowserView that
  /// does not own the native object.
  /// </summary>
  public override void OnViewCreated(View view) {
    if (onViewCreated != null)
      onViewCreated(view);
  }

  /// <summary>
  /// The surface handle comes wrapped without ownership; width and height arrive as signed ints as
  /// the native side sends them.
  /// </summary>
  public delegate void LansaNix_OnDraw(CoherentHandle handle, bool usesSharedMemory, int width, int height);

  /// <summary>
  /// Subscribers to Draw receive every native draw notification for this listener.
  /// </summary>
  public event LansaNix_OnDraw Draw {
    add {
      LansaNix_OnDraw current = onDraw;
      LansaNix_OnDraw expected;
      do {
        expected = current;
        LansaNix_OnDraw updated = (LansaNix_OnDraw)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onDraw, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnDraw current = onDraw;
      LansaNix_OnDraw expected;
      do {
        expected = current;
        LansaNix_OnDraw updated = (LansaNix_OnDraw)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onDraw, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Forwards the four draw arguments unchanged to every subscriber, in subscription order.
  /// </summary>
  public override void OnDraw(CoherentHandle handle, bool usesSharedMemory, int width, int height) {
    if (onDraw != null)
      onDraw(handle, usesSharedMemory, width, height);
  }

  /// <summary>
  /// headers is the array that GetHeaders builds from the native header pointer before this event
  /// is raised.
  /// </summary>
  public delegate void LansaNix_OnFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, HTTPHeader[] headers);

  /// <summary>
  /// Subscribers to FinishLoad get the frame id, the path, the main-frame flag, the status code and
  /// the headers of a completed load.
  /// </summary>
  public event LansaNix_OnFinishLoad FinishLoad {
    add {
      LansaNix_OnFinishLoad current = onFinishLoad;
      LansaNix_OnFinishLoad expected;
      do {
        expected = current;
        LansaNix_OnFinishLoad updated = (LansaNix_OnFinishLoad)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onFinishLoad, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnFinishLoad current = onFinishLoad;
      LansaNix_OnFinishLoad expected;
      do {
        expected = current;
        LansaNix_OnFinishLoad updated = (LansaNix_OnFinishLoad)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onFinishLoad, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Called from SwigDirectorOnFinishLoad once the header pointer has been turned into an
  /// HTTPHeader array.
  /// </summary>
  public override void OnFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, HTTPHeader[] headers) {
    if (onFinishLoad != null)
      onFinishLoad(frameId, validatedPath, isMainFrame, statusCode, headers);
  }

  /// <summary>
  /// Unlike FinishLoad, the failure reason arrives as a plain string and there is no status code or
  /// header array.
  /// </summary>
  public delegate void LansaNix_OnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error);

  /// <summary>
  /// Subscribers to FailLoad are notified of failed frame loads, using the same frame id and
  /// main-frame flag as FinishLoad.
  /// </summary>
  public event LansaNix_OnFailLoad FailLoad {
    add {
      LansaNix_OnFailLoad current = onFailLoad;
      LansaNix_OnFailLoad expected;
      do {
        expected = current;
        LansaNix_OnFailLoad updated = (LansaNix_OnFailLoad)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onFailLoad, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnFailLoad current = onFailLoad;
      LansaNix_OnFailLoad expected;
      do {
        expected = current;
        LansaNix_OnFailLoad updated = (LansaNix_OnFailLoad)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onFailLoad, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Its thunk forwards every argument untouched, because all of them are already managed types.
  /// </summary>
  public override void OnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) {
    if (onFailLoad != null)
      onFailLoad(frameId, validatedPath, isMainFrame, error);
  }

  /// <summary>
  /// The request argument is null when native code passes a zero pointer; otherwise it is a
  /// URLRequest wrapper that does not own the native request.
  /// </summary>
  public delegate void LansaNix_OnURLRequest(URLRequest request);

  /// <summary>
  /// The event shares its name with the URLRequest type; inside this class the bare name in
  /// parameter and constructor positions still refers to the type.
  /// </summary>
  public event LansaNix_OnURLRequest URLRequest {
    add {
      LansaNix_OnURLRequest current = onURLRequest;
      LansaNix_OnURLRequest expected;
      do {
        expected = current;
        LansaNix_OnURLRequest updated = (LansaNix_OnURLRequest)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onURLRequest, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnURLRequest current = onURLRequest;
      LansaNix_OnURLRequest expected;
      do {
        expected = current;
        LansaNix_OnURLRequest updated = (LansaNix_OnURLRequest)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onURLRequest, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Handlers that act on the request do so through the non-owning wrapper, so the native request
  /// object outlives this call only as long as native code keeps it.
  /// </summary>
  public override void OnURLRequest(URLRequest request) {
    if (onURLRequest != null)
      onURLRequest(request);
  }

  /// <summary>
  /// Has the same shape as LansaNix_OnBindingsReleased; the two are told apart only by which native
  /// callback slot fires them.
  /// </summary>
  public delegate void LansaNix_OnReadyForBindings(int frameId, string path, bool isMainFrame);

  /// <summary>
  /// Subscribers to ReadyForBindings get the frame id, the path and whether the frame is the main
  /// frame.
  /// </summary>
  public event LansaNix_OnReadyForBindings ReadyForBindings {
    add {
      LansaNix_OnReadyForBindings current = onReadyForBindings;
      LansaNix_OnReadyForBindings expected;
      do {
        expected = current;
        LansaNix_OnReadyForBindings updated = (LansaNix_OnReadyForBindings)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onReadyForBindings, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnReadyForBindings current = onReadyForBindings;
      LansaNix_OnReadyForBindings expected;
      do {
        expected = current;
        LansaNix_OnReadyForBindings updated = (LansaNix_OnReadyForBindings)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onReadyForBindings, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised through SwigDirectorOnReadyForBindings with its arguments unchanged.
  /// </summary>
  public override void OnReadyForBindings(int frameId, string path, bool isMainFrame) {
    if (onReadyForBindings != null)
      onReadyForBindings(frameId, path, isMainFrame);
  }

  /// <summary>
  /// Mirrors LansaNix_OnReadyForBindings with the same frame id, path and main-frame flag.
  /// </summary>
  public delegate void LansaNix_OnBindingsReleased(int frameId, string path, bool isMainFrame);

  /// <summary>
  /// Subscribers to BindingsReleased are notified through delegate slot 8.
  /// </summary>
  public event LansaNix_OnBindingsReleased BindingsReleased {
    add {
      LansaNix_OnBindingsReleased current = onBindingsReleased;
      LansaNix_OnBindingsReleased expected;
      do {
        expected = current;
        LansaNix_OnBindingsReleased updated = (LansaNix_OnBindingsReleased)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onBindingsReleased, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnBindingsReleased current = onBindingsReleased;
      LansaNix_OnBindingsReleased expected;
      do {
        expected = current;
        LansaNix_OnBindingsReleased updated = (LansaNix_OnBindingsReleased)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onBindingsReleased, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Forwards the same three values that the native callback supplies.
  /// </summary>
  public override void OnBindingsReleased(int frameId, string path, bool isMainFrame) {
    if (onBindingsReleased != null)
      onBindingsReleased(frameId, path, isMainFrame);
  }

  /// <summary>
  /// A notification without arguments; subscribers learn only that loading started.
  /// </summary>
  public delegate void LansaNix_OnStartLoading();

  /// <summary>
  /// Subscribers to StartLoading are paired with StopLoading, which uses the same argument-free
  /// shape.
  /// </summary>
  public event LansaNix_OnStartLoading StartLoading {
    add {
      LansaNix_OnStartLoading current = onStartLoading;
      LansaNix_OnStartLoading expected;
      do {
        expected = current;
        LansaNix_OnStartLoading updated = (LansaNix_OnStartLoading)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onStartLoading, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnStartLoading current = onStartLoading;
      LansaNix_OnStartLoading expected;
      do {
        expected = current;
        LansaNix_OnStartLoading updated = (LansaNix_OnStartLoading)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onStartLoading, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 9.
  /// </summary>
  public override void OnStartLoading() {
    if (onStartLoading != null)
      onStartLoading();
  }

  /// <summary>
  /// Also argument-free, like StartLoading.
  /// </summary>
  public delegate void LansaNix_OnStopLoading();

  /// <summary>
  /// Subscribers to StopLoading receive no details about why loading stopped.
  /// </summary>
  public event LansaNix_OnStopLoading StopLoading {
    add {
      LansaNix_OnStopLoading current = onStopLoading;
      LansaNix_OnStopLoading expected;
      do {
        expected = current;
        LansaNix_OnStopLoading updated = (LansaNix_OnStopLoading)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onStopLoading, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnStopLoading current = onStopLoading;
      LansaNix_OnStopLoading expected;
      do {
        expected = current;
        LansaNix_OnStopLoading updated = (LansaNix_OnStopLoading)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onStopLoading, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 10.
  /// </summary>
  public override void OnStopLoading() {
    if (onStopLoading != null)
      onStopLoading();
  }

  /// <summary>
  /// Carries only the target path as a string.
  /// </summary>
  public delegate void LansaNix_OnNavigateTo(string path);

  /// <summary>
  /// Subscribers to NavigateTo receive the path string exactly as the native side passes it.
  /// </summary>
  public event LansaNix_OnNavigateTo NavigateTo {
    add {
      LansaNix_OnNavigateTo current = onNavigateTo;
      LansaNix_OnNavigateTo expected;
      do {
        expected = current;
        LansaNix_OnNavigateTo updated = (LansaNix_OnNavigateTo)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onNavigateTo, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnNavigateTo current = onNavigateTo;
      LansaNix_OnNavigateTo expected;
      do {
        expected = current;
        LansaNix_OnNavigateTo updated = (LansaNix_OnNavigateTo)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onNavigateTo, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 11 without any conversion.
  /// </summary>
  public override void OnNavigateTo(string path) {
    if (onNavigateTo != null)
      onNavigateTo(path);
  }

  /// <summary>
  /// The error arrives as a ViewError wrapper, which the thunk builds even when the native pointer
  /// is zero.
  /// </summary>
  public delegate void LansaNix_OnError(ViewError error);

  /// <summary>
  /// Subscribers to Error receive a wrapper that does not own the native error object.
  /// </summary>
  public event LansaNix_OnError Error {
    add {
      LansaNix_OnError current = onError;
      LansaNix_OnError expected;
      do {
        expected = current;
        LansaNix_OnError updated = (LansaNix_OnError)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onError, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnError current = onError;
      LansaNix_OnError expected;
      do {
        expected = current;
        LansaNix_OnError updated = (LansaNix_OnError)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onError, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised through SwigDirectorOnError.
  /// </summary>
  public override void OnError(ViewError error) {
    if (onError != null)
      onError(error);
  }

  /// <summary>
  /// level is cast from the native int. A value outside the enum's named members still passes
  /// through as an unnamed MessageLevel value.
  /// </summary>
  public delegate void LansaNix_OnScriptMessage(ViewListenerBase.MessageLevel level, string message, string sourceId, int line);

  /// <summary>
  /// Subscribers to ScriptMessage get the message text, its source id and the line number.
  /// </summary>
  public event LansaNix_OnScriptMessage ScriptMessage {
    add {
      LansaNix_OnScriptMessage current = onScriptMessage;
      LansaNix_OnScriptMessage expected;
      do {
        expected = current;
        LansaNix_OnScriptMessage updated = (LansaNix_OnScriptMessage)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onScriptMessage, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnScriptMessage current = onScriptMessage;
      LansaNix_OnScriptMessage expected;
      do {
        expected = current;
        LansaNix_OnScriptMessage updated = (LansaNix_OnScriptMessage)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onScriptMessage, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised through SwigDirectorOnScriptMessage after the int level has been cast.
  /// </summary>
  public override void OnScriptMessage(ViewListenerBase.MessageLevel level, string message, string sourceId, int line) {
    if (onScriptMessage != null)
      onScriptMessage(level, message, sourceId, line);
  }

  /// <summary>
  /// The cursor arrives as a native int cast to CursorTypes, with no range check.
  /// </summary>
  public delegate void LansaNix_OnCursorChanged(CursorTypes cursor);

  /// <summary>
  /// Subscribers to CursorChanged get one enum value per change.
  /// </summary>
  public event LansaNix_OnCursorChanged CursorChanged {
    add {
      LansaNix_OnCursorChanged current = onCursorChanged;
      LansaNix_OnCursorChanged expected;
      do {
        expected = current;
        LansaNix_OnCursorChanged updated = (LansaNix_OnCursorChanged)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onCursorChanged, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnCursorChanged current = onCursorChanged;
      LansaNix_OnCursorChanged expected;
      do {
        expected = current;
        LansaNix_OnCursorChanged updated = (LansaNix_OnCursorChanged)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onCursorChanged, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 14.
  /// </summary>
  public override void OnCursorChanged(CursorTypes cursor) {
    if (onCursorChanged != null)
      onCursorChanged(cursor);
  }

  /// <summary>
  /// arguments is always a fresh CallbackArguments built from the native pointer; it is never null,
  /// even for a zero pointer.
  /// </summary>
  public delegate void LansaNix_OnCallback(string eventName, LansaNix.Binding.CallbackArguments arguments);

  /// <summary>
  /// Subscribers to Callback receive the event name together with its wrapped arguments.
  /// </summary>
  public event LansaNix_OnCallback Callback {
    add {
      LansaNix_OnCallback current = onCallback;
      LansaNix_OnCallback expected;
      do {
        expected = current;
        LansaNix_OnCallback updated = (LansaNix_OnCallback)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onCallback, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnCallback current = onCallback;
      LansaNix_OnCallback expected;
      do {
        expected = current;
        LansaNix_OnCallback updated = (LansaNix_OnCallback)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onCallback, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 15.
  /// </summary>
  public override void OnCallback(string eventName, LansaNix.Binding.CallbackArguments arguments) {
    if (onCallback != null)
      onCallback(eventName, arguments);
  }

  /// <summary>
  /// messageType is forwarded as a raw int, not as an enum.
  /// </summary>
  public delegate void LansaNix_OnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType);

  /// <summary>
  /// Subscribers to JavaScriptMessage receive the message, the default prompt text and the URL of
  /// the frame that sent it.
  /// </summary>
  public event LansaNix_OnJavaScriptMessage JavaScriptMessage {
    add {
      LansaNix_OnJavaScriptMessage current = onJavaScriptMessage;
      LansaNix_OnJavaScriptMessage expected;
      do {
        expected = current;
        LansaNix_OnJavaScriptMessage updated = (LansaNix_OnJavaScriptMessage)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onJavaScriptMessage, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnJavaScriptMessage current = onJavaScriptMessage;
      LansaNix_OnJavaScriptMessage expected;
      do {
        expected = current;
        LansaNix_OnJavaScriptMessage updated = (LansaNix_OnJavaScriptMessage)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onJavaScriptMessage, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 16 with all four values unchanged.
  /// </summary>
  public override void OnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) {
    if (onJavaScriptMessage != null)
      onJavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
  }

  /// <summary>
  /// port arrives as a uint; isProxy tells proxy challenges apart from host challenges.
  /// </summary>
  public delegate void LansaNix_OnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme);

  /// <summary>
  /// Subscribers are counted by AuthSubscribersCount, which reads the same backing field that these
  /// accessors replace.
  /// </summary>
  public event LansaNix_OnGetAuthCredentials GetAuthCredentials {
    add {
      LansaNix_OnGetAuthCredentials current = onGetAuthCredentials;
      LansaNix_OnGetAuthCredentials expected;
      do {
        expected = current;
        LansaNix_OnGetAuthCredentials updated = (LansaNix_OnGetAuthCredentials)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onGetAuthCredentials, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnGetAuthCredentials current = onGetAuthCredentials;
      LansaNix_OnGetAuthCredentials expected;
      do {
        expected = current;
        LansaNix_OnGetAuthCredentials updated = (LansaNix_OnGetAuthCredentials)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onGetAuthCredentials, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 17. Handlers return nothing, so any reply has to go through other
  /// members.
  /// </summary>
  public override void OnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) {
    if (onGetAuthCredentials != null)
      onGetAuthCredentials(isProxy, host, port, realm, scheme);
  }

  /// <summary>
  /// Forwards the request to the native implementation, passing the response object's native
  /// handle. The SwigDirectorCreateSurface thunk only calls back into managed code when a subclass
  /// overrides this method, since delegate 18 is wired only then.
  /// </summary>
  public override void CreateSurface(bool sharedMemory, uint width, uint height, SurfaceResponse response) {
    if (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess) {
      LansaNix_NativePINVOKE_x64.BrowserViewListener_CreateSurface(swigCPtr, sharedMemory, width, height, SurfaceResponse.getCPtr(response));
    } else {
      LansaNix_NativePINVOKE_x86.BrowserViewListener_CreateSurface(swigCPtr, sharedMemory, width, height, SurfaceResponse.getCPtr(response));
    }
  }

  /// <summary>
  /// Calls the native implementation, then checks for an exception that native code may have left
  /// pending and rethrows it here, so a native failure surfaces as a .NET exception on this call.
  /// </summary>
  public override void DestroySurface(CoherentHandle surface, bool usesSharedMemory) {
    if (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess) {
      LansaNix_NativePINVOKE_x64.BrowserViewListener_DestroySurface(swigCPtr, CoherentHandle.getCPtr(surface), usesSharedMemory);
      if (LansaNix_NativePINVOKE_x64.SWIGPendingException.Pending) throw LansaNix_NativePINVOKE_x64.SWIGPendingException.Retrieve();
    } else {
      LansaNix_NativePINVOKE_x86.BrowserViewListener_DestroySurface(swigCPtr, CoherentHandle.getCPtr(surface), usesSharedMemory);
      if (LansaNix_NativePINVOKE_x86.SWIGPendingException.Pending) throw LansaNix_NativePINVOKE_x86.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// certificate and response are each null when the native side passes a zero pointer; otherwise
  /// they are non-owning wrappers.
  /// </summary>
  public delegate void LansaNix_OnCertificateError(string url, CertificateStatus status, Certificate certificate, CertificateErrorResponse response);

  /// <summary>
  /// Subscribers to CertificateError receive the URL, the status cast from an int, and a response
  /// object they can act on.
  /// </summary>
  public event LansaNix_OnCertificateError CertificateError {
    add {
      LansaNix_OnCertificateError current = onCertificateError;
      LansaNix_OnCertificateError expected;
      do {
        expected = current;
        LansaNix_OnCertificateError updated = (LansaNix_OnCertificateError)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onCertificateError, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnCertificateError current = onCertificateError;
      LansaNix_OnCertificateError expected;
      do {
        expected = current;
        LansaNix_OnCertificateError updated = (LansaNix_OnCertificateError)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onCertificateError, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised through SwigDirectorOnCertificateError.
  /// </summary>
  public override void OnCertificateError(string url, CertificateStatus status, Certificate certificate, CertificateErrorResponse response) {
    if (onCertificateError != null)
      onCertificateError(url, status, certificate, response);
  }

  /// <summary>
  /// The response is null when the native pointer is zero.
  /// </summary>
  public delegate void LansaNix_OnClientCertificateRequested(string url, ClientCertificateResponse response);

  /// <summary>
  /// Subscribers to ClientCertificateRequested receive the URL and a non-owning response wrapper.
  /// </summary>
  public event LansaNix_OnClientCertificateRequested ClientCertificateRequested {
    add {
      LansaNix_OnClientCertificateRequested current = onClientCertificateRequested;
      LansaNix_OnClientCertificateRequested expected;
      do {
        expected = current;
        LansaNix_OnClientCertificateRequested updated = (LansaNix_OnClientCertificateRequested)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onClientCertificateRequested, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnClientCertificateRequested current = onClientCertificateRequested;
      LansaNix_OnClientCertificateRequested expected;
      do {
        expected = current;
        LansaNix_OnClientCertificateRequested updated = (LansaNix_OnClientCertificateRequested)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onClientCertificateRequested, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 21.
  /// </summary>
  public override void OnClientCertificateRequested(string url, ClientCertificateResponse response) {
    if (onClientCertificateRequested != null)
      onClientCertificateRequested(url, response);
  }

  /// <summary>
  /// The request is null for a zero native pointer, or else a MediaStreamRequest that does not own
  /// the native object.
  /// </summary>
  public delegate void LansaNix_OnRequestMediaStream(MediaStreamRequest request);

  /// <summary>
  /// Subscribers to RequestMediaStream each receive the same request wrapper, in subscription
  /// order.
  /// </summary>
  public event LansaNix_OnRequestMediaStream RequestMediaStream {
    add {
      LansaNix_OnRequestMediaStream current = onRequestMediaStream;
      LansaNix_OnRequestMediaStream expected;
      do {
        expected = current;
        LansaNix_OnRequestMediaStream updated = (LansaNix_OnRequestMediaStream)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onRequestMediaStream, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnRequestMediaStream current = onRequestMediaStream;
      LansaNix_OnRequestMediaStream expected;
      do {
        expected = current;
        LansaNix_OnRequestMediaStream updated = (LansaNix_OnRequestMediaStream)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onRequestMediaStream, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 22.
  /// </summary>
  public override void OnRequestMediaStream(MediaStreamRequest request) {
    if (onRequestMediaStream != null)
      onRequestMediaStream(request);
  }

  /// <summary>
  /// type is cast from the native int; canComposeInline is passed through as it arrives.
  /// </summary>
  public delegate void LansaNix_OnTextInputTypeChanged(TextInputControlType type, bool canComposeInline);

  /// <summary>
  /// Subscribers to TextInputTypeChanged are notified whenever the native side reports a new input
  /// control type.
  /// </summary>
  public event LansaNix_OnTextInputTypeChanged TextInputTypeChanged {
    add {
      LansaNix_OnTextInputTypeChanged current = onTextInputTypeChanged;
      LansaNix_OnTextInputTypeChanged expected;
      do {
        expected = current;
        LansaNix_OnTextInputTypeChanged updated = (LansaNix_OnTextInputTypeChanged)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onTextInputTypeChanged, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnTextInputTypeChanged current = onTextInputTypeChanged;
      LansaNix_OnTextInputTypeChanged expected;
      do {
        expected = current;
        LansaNix_OnTextInputTypeChanged updated = (LansaNix_OnTextInputTypeChanged)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onTextInputTypeChanged, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 23.
  /// </summary>
  public override void OnTextInputTypeChanged(TextInputControlType type, bool canComposeInline) {
    if (onTextInputTypeChanged != null)
      onTextInputTypeChanged(type, canComposeInline);
  }

  /// <summary>
  /// The caret rectangle arrives as four unsigned values.
  /// </summary>
  public delegate void LansaNix_OnCaretRectChanged(uint x, uint y, uint width, uint height);

  /// <summary>
  /// Subscribers to CaretRectChanged receive x, y, width and height in that order.
  /// </summary>
  public event LansaNix_OnCaretRectChanged CaretRectChanged {
    add {
      LansaNix_OnCaretRectChanged current = onCaretRectChanged;
      LansaNix_OnCaretRectChanged expected;
      do {
        expected = current;
        LansaNix_OnCaretRectChanged updated = (LansaNix_OnCaretRectChanged)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onCaretRectChanged, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnCaretRectChanged current = onCaretRectChanged;
      LansaNix_OnCaretRectChanged expected;
      do {
        expected = current;
        LansaNix_OnCaretRectChanged updated = (LansaNix_OnCaretRectChanged)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onCaretRectChanged, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 24 without conversion.
  /// </summary>
  public override void OnCaretRectChanged(uint x, uint y, uint width, uint height) {
    if (onCaretRectChanged != null)
      onCaretRectChanged(x, y, width, height);
  }

  /// <summary>
  /// An argument-free notification.
  /// </summary>
  public delegate void LansaNix_OnIMEShouldCancelComposition();

  /// <summary>
  /// Subscribers to IMEShouldCancelComposition are told only that the cancellation happened.
  /// </summary>
  public event LansaNix_OnIMEShouldCancelComposition IMEShouldCancelComposition {
    add {
      LansaNix_OnIMEShouldCancelComposition current = onIMEShouldCancelComposition;
      LansaNix_OnIMEShouldCancelComposition expected;
      do {
        expected = current;
        LansaNix_OnIMEShouldCancelComposition updated = (LansaNix_OnIMEShouldCancelComposition)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onIMEShouldCancelComposition, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnIMEShouldCancelComposition current = onIMEShouldCancelComposition;
      LansaNix_OnIMEShouldCancelComposition expected;
      do {
        expected = current;
        LansaNix_OnIMEShouldCancelComposition updated = (LansaNix_OnIMEShouldCancelComposition)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onIMEShouldCancelComposition, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 25.
  /// </summary>
  public override void OnIMEShouldCancelComposition() {
    if (onIMEShouldCancelComposition != null)
      onIMEShouldCancelComposition();
  }

  /// <summary>
  /// previous and next are managed string arrays converted from native arrays by
  /// SwigDirectorOnHistoryObtained.
  /// </summary>
  public delegate void LansaNix_OnHistoryObtained(string[] previous, string[] next);

  /// <summary>
  /// Subscribers to HistoryObtained receive both lists in a single call.
  /// </summary>
  public event LansaNix_OnHistoryObtained HistoryObtained {
    add {
      LansaNix_OnHistoryObtained current = onHistoryObtained;
      LansaNix_OnHistoryObtained expected;
      do {
        expected = current;
        LansaNix_OnHistoryObtained updated = (LansaNix_OnHistoryObtained)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onHistoryObtained, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnHistoryObtained current = onHistoryObtained;
      LansaNix_OnHistoryObtained expected;
      do {
        expected = current;
        LansaNix_OnHistoryObtained updated = (LansaNix_OnHistoryObtained)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onHistoryObtained, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 32.
  /// </summary>
  public override void OnHistoryObtained(string[] previous, string[] next) {
    if (onHistoryObtained != null)
      onHistoryObtained(previous, next);
  }

  /// <summary>
  /// The request is null for a zero native pointer.
  /// </summary>
  public delegate void LansaNix_OnFileSelectRequest(FileSelectRequest request);

  /// <summary>
  /// Subscribers to FileSelectRequest receive a non-owning request wrapper.
  /// </summary>
  public event LansaNix_OnFileSelectRequest FileSelectRequest {
    add {
      LansaNix_OnFileSelectRequest current = onFileSelectRequest;
      LansaNix_OnFileSelectRequest expected;
      do {
        expected = current;
        LansaNix_OnFileSelectRequest updated = (LansaNix_OnFileSelectRequest)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onFileSelectRequest, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnFileSelectRequest current = onFileSelectRequest;
      LansaNix_OnFileSelectRequest expected;
      do {
        expected = current;
        LansaNix_OnFileSelectRequest updated = (LansaNix_OnFileSelectRequest)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onFileSelectRequest, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 27.
  /// </summary>
  public override void OnFileSelectRequest(FileSelectRequest request) {
    if (onFileSelectRequest != null)
      onFileSelectRequest(request);
  }

  /// <summary>
  /// No event backs this decision, so the base listener always answers false; only a subclass
  /// override can return true. The thunk for slot 26 relays whatever this method returns to native
  /// code.
  /// </summary>
  public override bool OnCanCreateChildWindow(string openerUrl, string targetUrl, ChildViewInfo childViewInfo) {
    return false;
  }

  /// <summary>
  /// Describes a new stream by its id, channel count, bit depth and frequency, all as ints.
  /// </summary>
  public delegate void LansaNix_OnAudioStreamCreated(int streamId, int channels, int bitDepth, int frequency);

  /// <summary>
  /// Subscribers to AudioStreamCreated can use streamId to match the later AudioStreamPlay,
  /// AudioStreamPause and AudioStreamClose events.
  /// </summary>
  public event LansaNix_OnAudioStreamCreated AudioStreamCreated {
    add {
      LansaNix_OnAudioStreamCreated current = onAudioStreamCreated;
      LansaNix_OnAudioStreamCreated expected;
      do {
        expected = current;
        LansaNix_OnAudioStreamCreated updated = (LansaNix_OnAudioStreamCreated)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onAudioStreamCreated, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnAudioStreamCreated current = onAudioStreamCreated;
      LansaNix_OnAudioStreamCreated expected;
      do {
        expected = current;
        LansaNix_OnAudioStreamCreated updated = (LansaNix_OnAudioStreamCreated)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onAudioStreamCreated, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 28.
  /// </summary>
  public override void OnAudioStreamCreated(int streamId, int channels, int bitDepth, int frequency) {
    if (onAudioStreamCreated != null)
      onAudioStreamCreated(streamId, channels, bitDepth, frequency);
  }

  /// <summary>
  /// Carries only the stream id given earlier by AudioStreamCreated.
  /// </summary>
  public delegate void LansaNix_OnAudioStreamPlay(int streamId);

  /// <summary>
  /// Subscribers to AudioStreamPlay receive just that id.
  /// </summary>
  public event LansaNix_OnAudioStreamPlay AudioStreamPlay {
    add {
      LansaNix_OnAudioStreamPlay current = onAudioStreamPlay;
      LansaNix_OnAudioStreamPlay expected;
      do {
        expected = current;
        LansaNix_OnAudioStreamPlay updated = (LansaNix_OnAudioStreamPlay)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onAudioStreamPlay, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnAudioStreamPlay current = onAudioStreamPlay;
      LansaNix_OnAudioStreamPlay expected;
      do {
        expected = current;
        LansaNix_OnAudioStreamPlay updated = (LansaNix_OnAudioStreamPlay)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onAudioStreamPlay, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 29.
  /// </summary>
  public override void OnAudioStreamPlay(int streamId) {
    if (onAudioStreamPlay != null)
      onAudioStreamPlay(streamId);
  }

  /// <summary>
  /// Same single-id shape as the play and close notifications.
  /// </summary>
  public delegate void LansaNix_OnAudioStreamPause(int streamId);

  /// <summary>
  /// Subscribers to AudioStreamPause receive the stream id.
  /// </summary>
  public event LansaNix_OnAudioStreamPause AudioStreamPause {
    add {
      LansaNix_OnAudioStreamPause current = onAudioStreamPause;
      LansaNix_OnAudioStreamPause expected;
      do {
        expected = current;
        LansaNix_OnAudioStreamPause updated = (LansaNix_OnAudioStreamPause)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onAudioStreamPause, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnAudioStreamPause current = onAudioStreamPause;
      LansaNix_OnAudioStreamPause expected;
      do {
        expected = current;
        LansaNix_OnAudioStreamPause updated = (LansaNix_OnAudioStreamPause)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onAudioStreamPause, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 30.
  /// </summary>
  public override void OnAudioStreamPause(int streamId) {
    if (onAudioStreamPause != null)
      onAudioStreamPause(streamId);
  }

  /// <summary>
  /// Same single-id shape as the play and pause notifications.
  /// </summary>
  public delegate void LansaNix_OnAudioStreamClose(int streamId);

  /// <summary>
  /// Subscribers to AudioStreamClose receive the id of the stream that ended.
  /// </summary>
  public event LansaNix_OnAudioStreamClose AudioStreamClose {
    add {
      LansaNix_OnAudioStreamClose current = onAudioStreamClose;
      LansaNix_OnAudioStreamClose expected;
      do {
        expected = current;
        LansaNix_OnAudioStreamClose updated = (LansaNix_OnAudioStreamClose)System.Delegate.Combine(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onAudioStreamClose, updated, expected);
      } while (current != expected);
    }
    remove {
      LansaNix_OnAudioStreamClose current = onAudioStreamClose;
      LansaNix_OnAudioStreamClose expected;
      do {
        expected = current;
        LansaNix_OnAudioStreamClose updated = (LansaNix_OnAudioStreamClose)System.Delegate.Remove(expected, value);
        current = System.Threading.Interlocked.CompareExchange (ref onAudioStreamClose, updated, expected);
      } while (current != expected);
    }
  }

  /// <summary>
  /// Raised from delegate slot 31.
  /// </summary>
  public override void OnAudioStreamClose(int streamId) {
    if (onAudioStreamClose != null)
      onAudioStreamClose(streamId);
  }

  /// <summary>
  /// Creates a native listener that this wrapper owns (cMemoryOwn is true). The chained constructor
  /// stores swigCPtr first, so connecting the callbacks and registering the handle can then use it.
  /// Wrappers built through the internal constructor skip both steps.
  /// </summary>
  public BrowserViewListener() : this(PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.new_BrowserViewListener() : LansaNix_NativePINVOKE_x86.new_BrowserViewListener(), true) {
    SwigDirectorConnect();
    UnmanagedReference.Register(swigCPtr);
  }

  /// <summary>
  /// Builds the thunk delegates and hands all 33 slots to native code in one call. Slots 1, 18 and
  /// 19 are filled only when a subclass declares its own GetViewListenerType, CreateSurface or
  /// DestroySurface; otherwise null goes in their place. Every other slot is always filled.
  /// </summary>
  private void SwigDirectorConnect() {
    swigDelegate0 = new SwigDelegateBrowserViewListener_0(SwigDirectorRelease);

    if (SwigDerivedClassHasMethod("GetViewListenerType", swigMethodTypes1)) {
      swigDelegate1 = new SwigDelegateBrowserViewListener_1(SwigDirectorGetViewListenerType);
    }

    swigDelegate2 = new SwigDelegateBrowserViewListener_2(SwigDirectorOnViewCreated);

    swigDelegate3 = new SwigDelegateBrowserViewListener_3(SwigDirectorOnDraw);

    swigDelegate4 = new SwigDelegateBrowserViewListener_4(SwigDirectorOnFinishLoad);

    swigDelegate5 = new SwigDelegateBrowserViewListener_5(SwigDirectorOnFailLoad);

    swigDelegate6 = new SwigDelegateBrowserViewListener_6(SwigDirectorOnURLRequest);

    swigDelegate7 = new SwigDelegateBrowserViewListener_7(SwigDirectorOnReadyForBindings);

    swigDelegate8 = new SwigDelegateBrowserViewListener_8(SwigDirectorOnBindingsReleased);

    swigDelegate9 = new SwigDelegateBrowserViewListener_9(SwigDirectorOnStartLoading);

    swigDelegate10 = new SwigDelegateBrowserViewListener_10(SwigDirectorOnStopLoading);

    swigDelegate11 = new SwigDelegateBrowserViewListener_11(SwigDirectorOnNavigateTo);

    swigDelegate12 = new SwigDelegateBrowserViewListener_12(SwigDirectorOnError);

    swigDelegate13 = new SwigDelegateBrowserViewListener_13(SwigDirectorOnScriptMessage);

    swigDelegate14 = new SwigDelegateBrowserViewListener_14(SwigDirectorOnCursorChanged);

    swigDelegate15 = new SwigDelegateBrowserViewListener_15(SwigDirectorOnCallback);

    swigDelegate16 = new SwigDelegateBrowserViewListener_16(SwigDirectorOnJavaScriptMessage);

    swigDelegate17 = new SwigDelegateBrowserViewListener_17(SwigDirectorOnGetAuthCredentials);

    if (SwigDerivedClassHasMethod("CreateSurface", swigMethodTypes18)) {
      swigDelegate18 = new SwigDelegateBrowserViewListener_18(SwigDirectorCreateSurface);
    }

    if (SwigDerivedClassHasMethod("DestroySurface", swigMethodTypes19)) {
      swigDelegate19 = new SwigDelegateBrowserViewListener_19(SwigDirectorDestroySurface);
    }

    swigDelegate20 = new SwigDelegateBrowserViewListener_20(SwigDirectorOnCertificateError);

    swigDelegate21 = new SwigDelegateBrowserViewListener_21(SwigDirectorOnClientCertificateRequested);

    swigDelegate22 = new SwigDelegateBrowserViewListener_22(SwigDirectorOnRequestMediaStream);

    swigDelegate23 = new SwigDelegateBrowserViewListener_23(SwigDirectorOnTextInputTypeChanged);

    swigDelegate24 = new SwigDelegateBrowserViewListener_24(SwigDirectorOnCaretRectChanged);

    swigDelegate25 = new SwigDelegateBrowserViewListener_25(SwigDirectorOnIMEShouldCancelComposition);

    swigDelegate26 = new SwigDelegateBrowserViewListener_26(SwigDirectorOnCanCreateChildWindow);

    swigDelegate27 = new SwigDelegateBrowserViewListener_27(SwigDirectorOnFileSelectRequest);

    swigDelegate28 = new SwigDelegateBrowserViewListener_28(SwigDirectorOnAudioStreamCreated);

    swigDelegate29 = new SwigDelegateBrowserViewListener_29(SwigDirectorOnAudioStreamPlay);

    swigDelegate30 = new SwigDelegateBrowserViewListener_30(SwigDirectorOnAudioStreamPause);

    swigDelegate31 = new SwigDelegateBrowserViewListener_31(SwigDirectorOnAudioStreamClose);

    swigDelegate32 = new SwigDelegateBrowserViewListener_32(SwigDirectorOnHistoryObtained);

    // The same field values go to whichever native library the platform check selects, so the
    // fields must all be set before this point.
    if (PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess) {
      LansaNix_NativePINVOKE_x64.BrowserViewListener_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24, swigDelegate25, swigDelegate26, swigDelegate27, swigDelegate28, swigDelegate29, swigDelegate30, swigDelegate31, swigDelegate32);
    } else {
      LansaNix_NativePINVOKE_x86.BrowserViewListener_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24, swigDelegate25, swigDelegate26, swigDelegate27, swigDelegate28, swigDelegate29, swigDelegate30, swigDelegate31, swigDelegate32);
    }
  }

  /// <summary>
  /// Looks up the instance method with exactly the given parameter types on the runtime type, and
  /// reports whether the class declaring it derives from BrowserViewListener. A method declared
  /// here returns false, because IsSubclassOf excludes the type itself; an override in a subclass
  /// returns true.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    MethodInfo methodInfo = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(BrowserViewListener));
    return hasDerivedMethod;
  }

  /// <summary>
  /// Thunk for slot 0: native code calls it, and it routes to the virtual Release, so overrides and
  /// event subscribers both see the call.
  /// </summary>
  private void SwigDirectorRelease() {
    Release();
  }

  /// <summary>
  /// Converts the enum result to an int for the native side. This thunk is wired only when a
  /// subclass overrides GetViewListenerType.
  /// </summary>
  private int SwigDirectorGetViewListenerType() {
    return (int) GetViewListenerType();
  }

  /// <summary>
  /// A zero pointer becomes null; any other pointer becomes a BrowserView that does not own the
  /// native view.
  /// </summary>
  private void SwigDirectorOnViewCreated(global::System.IntPtr view) {
    OnViewCreated(view == global::System.IntPtr.Zero ? null : new BrowserView(view, false));
  }

  /// <summary>
  /// Always wraps the handle, even when it is zero, and never takes ownership.
  /// </summary>
  private void SwigDirectorOnDraw(global::System.IntPtr handle, bool usesSharedMemory, int width, int height) {
    OnDraw(new CoherentHandle(handle, false), usesSharedMemory, width, height);
  }

  /// <summary>
  /// GetHeaders turns the native header pointer into the managed array before the virtual method
  /// runs.
  /// </summary>
  private void SwigDirectorOnFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, global::System.IntPtr headers) {
    OnFinishLoad(frameId, validatedPath, isMainFrame, statusCode, GetHeaders(headers));
  }

  /// <summary>
  /// All arguments are already managed, so they pass straight through.
  /// </summary>
  private void SwigDirectorOnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) {
    OnFailLoad(frameId, validatedPath, isMainFrame, error);
  }

  /// <summary>
  /// A zero pointer becomes null; any other pointer becomes a non-owning URLRequest.
  /// </summary>
  private void SwigDirectorOnURLRequest(global::System.IntPtr request) {
    OnURLRequest(request == global::System.IntPtr.Zero ? null : new URLRequest(request, false));
  }

  /// <summary>
  /// A pass-through thunk for slot 7.
  /// </summary>
  private void SwigDirectorOnReadyForBindings(int frameId, string path, bool isMainFrame) {
    OnReadyForBindings(frameId, path, isMainFrame);
  }

  /// <summary>
  /// A pass-through thunk for slot 8.
  /// </summary>
  private void SwigDirectorOnBindingsReleased(int frameId, string path, bool isMainFrame) {
    OnBindingsReleased(frameId, path, isMainFrame);
  }

  /// <summary>
  /// A pass-through thunk for slot 9.
  /// </summary>
  private void SwigDirectorOnStartLoading() {
    OnStartLoading();
  }

  /// <summary>
  /// A pass-through thunk for slot 10.
  /// </summary>
  private void SwigDirectorOnStopLoading() {
    OnStopLoading();
  }

  /// <summary>
  /// A pass-through thunk for slot 11.
  /// </summary>
  private void SwigDirectorOnNavigateTo(string path) {
    OnNavigateTo(path);
  }

  /// <summary>
  /// Always builds a non-owning ViewError, with no check for a zero pointer.
  /// </summary>
  private void SwigDirectorOnError(global::System.IntPtr error) {
    OnError(new ViewError(error, false));
  }

  /// <summary>
  /// Casts the native int to MessageLevel without validating it.
  /// </summary>
  private void SwigDirectorOnScriptMessage(int level, string message, string sourceId, int line) {
    OnScriptMessage((MessageLevel)level, message, sourceId, line);
  }

  /// <summary>
  /// Casts the native int to CursorTypes without validating it.
  /// </summary>
  private void SwigDirectorOnCursorChanged(int cursor) {
    OnCursorChanged((CursorTypes)cursor);
  }

  /// <summary>
  /// Uses the single-argument CallbackArguments constructor and builds the wrapper whatever the
  /// pointer value.
  /// </summary>
  private void SwigDirectorOnCallback(string eventName, global::System.IntPtr arguments) {
    OnCallback(eventName, new LansaNix.Binding.CallbackArguments(arguments));
  }

  /// <summary>
  /// A pass-through thunk for slot 16.
  /// </summary>
  private void SwigDirectorOnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) {
    OnJavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
  }

  /// <summary>
  /// A pass-through thunk for slot 17.
  /// </summary>
  private void SwigDirectorOnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) {
    OnGetAuthCredentials(isProxy, host, port, realm, scheme);
  }

  /// <summary>
  /// Wired only for subclasses that override CreateSurface. A zero response pointer becomes null
  /// before the override is called.
  /// </summary>
  private void SwigDirectorCreateSurface(bool sharedMemory, uint width, uint height, global::System.IntPtr response) {
    CreateSurface(sharedMemory, width, height, response == global::System.IntPtr.Zero ? null : new SurfaceResponse(response, false));
  }

  /// <summary>
  /// Wired only for subclasses that override DestroySurface; the surface is always wrapped without
  /// ownership.
  /// </summary>
  private void SwigDirectorDestroySurface(global::System.IntPtr surface, bool usesSharedMemory) {
    DestroySurface(new CoherentHandle(surface, false), usesSharedMemory);
  }

  /// <summary>
  /// Casts status from an int, and replaces either pointer with null when it is zero, independently
  /// of the other.
  /// </summary>
  private void SwigDirectorOnCertificateError(string url, int status, global::System.IntPtr certificate, global::System.IntPtr response) {
    OnCertificateError(url, (CertificateStatus)status, certificate == global::System.IntPtr.Zero ? null : new Certificate(certificate, false), response == global::System.IntPtr.Zero ? null : new CertificateErrorResponse(response, false));
  }

  /// <summary>
  /// A zero response pointer becomes null; otherwise it becomes a non-owning wrapper.
  /// </summary>
  private void SwigDirectorOnClientCertificateRequested(string url, global::System.IntPtr response) {
    OnClientCertificateRequested(url, response == global::System.IntPtr.Zero ? null : new ClientCertificateResponse(response, false));
  }

  /// <summary>
  /// A zero request pointer becomes null.
  /// </summary>
  private void SwigDirectorOnRequestMediaStream(global::System.IntPtr request) {
    OnRequestMediaStream(request == global::System.IntPtr.Zero ? null : new MediaStreamRequest(request, false));
  }

  /// <summary>
  /// Casts the input type from an int without validation.
  /// </summary>
  private void SwigDirectorOnTextInputTypeChanged(int type, bool canComposeInline) {
    OnTextInputTypeChanged((TextInputControlType)type, canComposeInline);
  }

  /// <summary>
  /// A pass-through thunk for slot 24.
  /// </summary>
  private void SwigDirectorOnCaretRectChanged(uint x, uint y, uint width, uint height) {
    OnCaretRectChanged(x, y, width, height);
  }

  /// <summary>
  /// A pass-through thunk for slot 25.
  /// </summary>
  private void SwigDirectorOnIMEShouldCancelComposition() {
    OnIMEShouldCancelComposition();
  }

  /// <summary>
  /// The only thunk that returns a value: the bool from OnCanCreateChildWindow goes back to native
  /// code. It is false unless a subclass overrides that method.
  /// </summary>
  private bool SwigDirectorOnCanCreateChildWindow(string openerUrl, string targetUrl, global::System.IntPtr childViewInfo) {
    return OnCanCreateChildWindow(openerUrl, targetUrl, new ChildViewInfo(childViewInfo, false));
  }

  /// <summary>
  /// A zero request pointer becomes null.
  /// </summary>
  private void SwigDirectorOnFileSelectRequest(global::System.IntPtr request) {
    OnFileSelectRequest(request == global::System.IntPtr.Zero ? null : new FileSelectRequest(request, false));
  }

  /// <summary>
  /// A pass-through thunk for slot 28.
  /// </summary>
  private void SwigDirectorOnAudioStreamCreated(int streamId, int channels, int bitDepth, int frequency) {
    OnAudioStreamCreated(streamId, channels, bitDepth, frequency);
  }

  /// <summary>
  /// A pass-through thunk for slot 29.
  /// </summary>
  private void SwigDirectorOnAudioStreamPlay(int streamId) {
    OnAudioStreamPlay(streamId);
  }

  /// <summary>
  /// A pass-through thunk for slot 30.
  /// </summary>
  private void SwigDirectorOnAudioStreamPause(int streamId) {
    OnAudioStreamPause(streamId);
  }

  /// <summary>
  /// A pass-through thunk for slot 31.
  /// </summary>
  private void SwigDirectorOnAudioStreamClose(int streamId) {
    OnAudioStreamClose(streamId);
  }

  /// <summary>
  /// Converts each native array together with its own length, cast from uint to int. For example,
  /// previousLength 3 and nextLength 0 give a three-element previous list and whatever Convert
  /// returns for length 0 as next. The platform-specific helper is chosen separately for each
  /// array.
  /// </summary>
  private void SwigDirectorOnHistoryObtained(global::System.IntPtr previous, uint previousLength, global::System.IntPtr next, uint nextLength) {
    OnHistoryObtained(PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.CoherentWCharArrayToStringArrayHelper.Convert(previous, (int)previousLength) : LansaNix_NativePINVOKE_x86.CoherentWCharArrayToStringArrayHelper.Convert(previous, (int)previousLength), PlatformDetector.IsWindowsOS && PlatformDetector.Is64BitProcess ? LansaNix_NativePINVOKE_x64.CoherentWCharArrayToStringArrayHelper.Convert(next, (int)nextLength) : LansaNix_NativePINVOKE_x86.CoherentWCharArrayToStringArrayHelper.Convert(next, (int)nextLength));
  }

  /// <summary>
  /// Parameter-type lists for the reflection lookups, indexed to match the delegate slots.
  /// SwigDerivedClassHasMethod needs the exact types to pick the right overload, so they have to
  /// track any change to a method's signature.
  /// </summary>
  private static Type[] swigMethodTypes0 = new Type[]{  };
  /// <summary>
  /// Empty because GetViewListenerType takes no parameters; used both in the constructor's wiring
  /// check and on every GetViewListenerType call.
  /// </summary>
  private static Type[] swigMethodTypes1 = new Type[]{  };
  private static Type[] swigMethodTypes2 = new Type[]{ typeof(View) };
  private static Type[] swigMethodTypes3 = new Type[]{ typeof(CoherentHandle), typeof(bool), typeof(int), typeof(int) };
  private static Type[] swigMethodTypes4 = new Type[]{ typeof(int), typeof(string), typeof(bool), typeof(int), typeof(HTTPHeader[]) };
  private static Type[] swigMethodTypes5 = new Type[]{ typeof(int), typeof(string), typeof(bool), typeof(string) };
  private static Type[] swigMethodTypes6 = new Type[]{ typeof(URLRequest) };
  private static Type[] swigMethodTypes7 = new Type[]{ typeof(int), typeof(string), typeof(bool) };
  private static Type[] swigMethodTypes8 = new Type[]{ typeof(int), typeof(string), typeof(bool) };
  private static Type[] swigMethodTypes9 = new Type[]{  };
  private static Type[] swigMethodTypes10 = new Type[]{  };
  private static Type[] swigMethodTypes11 = new Type[]{ typeof(string) };
  private static Type[] swigMethodTypes12 = new Type[]{ typeof(ViewError) };
  private static Type[] swigMethodTypes13 = new Type[]{ typeof(BrowserViewListenerBase.MessageLevel), typeof(string), typeof(string), typeof(int) };
  private static Type[] swigMethodTypes14 = new Type[]{ typeof(CursorTypes) };
  private static Type[] swigMethodTypes15 = new Type[]{ typeof(string), typeof(LansaNix.Binding.CallbackArguments) };
  private static Type[] swigMethodTypes16 = new Type[]{ typeof(string), typeof(string), typeof(string), typeof(int) };
  private static Type[] swigMethodTypes17 = new Type[]{ typeof(bool), typeof(string), typeof(uint), typeof(string), typeof(string) };
  /// <summary>
  /// Must match CreateSurface's parameters exactly, or the override check would not find that
  /// method.
  /// </summary>
  private static Type[] swigMethodTypes18 = new Type[]{ typeof(bool), typeof(uint), typeof(uint), typeof(SurfaceResponse) };
  /// <summary>
  /// Must match DestroySurface's parameters exactly for the same reason.
  /// </summary>
  private static Type[] swigMethodTypes19 = new Type[]{ typeof(CoherentHandle), typeof(bool) };
  private static Type[] swigMethodTypes20 = new Type[]{ typeof(string), typeof(CertificateStatus), typeof(Certificate), typeof(CertificateErrorResponse) };
  private static Type[] swigMethodTypes21 = new Type[]{ typeof(string), typeof(ClientCertificateResponse) };
  private static Type[] swigMethodTypes22 = new Type[]{ typeof(MediaStreamRequest) };
  private static Type[] swigMethodTypes23 = new Type[]{ typeof(TextInputControlType), typeof(bool) };
  private static Type[] swigMethodTypes24 = new Type[]{ typeof(uint), typeof(uint), typeof(uint), typeof(uint) };
  private static Type[] swigMethodTypes25 = new Type[]{  };
  private static Type[] swigMethodTypes26 = new Type[]{ typeof(string), typeof(string), typeof(ChildViewInfo) };
  private static Type[] swigMethodTypes27 = new Type[]{ typeof(FileSelectRequest) };
  private static Type[] swigMethodTypes28 = new Type[]{ typeof(int), typeof(int), typeof(int), typeof(int) };
  private static Type[] swigMethodTypes29 = new Type[]{ typeof(int) };
  private static Type[] swigMethodTypes30 = new Type[]{ typeof(int) };
  private static Type[] swigMethodTypes31 = new Type[]{ typeof(int) };
  private static Type[] swigMethodTypes32 = new Type[]{ typeof(string[]), typeof(string[]) };

  /// <summary>
  /// Native-facing callback signatures, one per slot. Wrapper objects appear as IntPtr and enums as
  /// int; the thunks convert these before calling the public virtual methods.
  /// </summary>
  internal delegate void SwigDelegateBrowserViewListener_0();
  internal delegate int SwigDelegateBrowserViewListener_1();
  internal delegate void SwigDelegateBrowserViewListener_2(IntPtr view);
  internal delegate void SwigDelegateBrowserViewListener_3(IntPtr handle, bool usesSharedMemory, int width, int height);
  internal delegate void SwigDelegateBrowserViewListener_4(int frameId, string validatedPath, bool isMainFrame, int statusCode, IntPtr headers);
  internal delegate void SwigDelegateBrowserViewListener_5(int frameId, string validatedPath, bool isMainFrame, string error);
  internal delegate void SwigDelegateBrowserViewListener_6(IntPtr request);
  internal delegate void SwigDelegateBrowserViewListener_7(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListener_8(int frameId, string path, bool isMainFrame);
  internal delegate void SwigDelegateBrowserViewListener_9();
  internal delegate void SwigDelegateBrowserViewListener_10();
  internal delegate void SwigDelegateBrowserViewListener_11(string path);
  internal delegate void SwigDelegateBrowserViewListener_12(IntPtr error);
  internal delegate void SwigDelegateBrowserViewListener_13(int level, string message, string sourceId, int line);
  internal delegate void SwigDelegateBrowserViewListener_14(int cursor);
  internal delegate void SwigDelegateBrowserViewListener_15(string eventName, IntPtr arguments);
  internal delegate void SwigDelegateBrowserViewListener_16(string message, string defaultPrompt, string frameUrl, int messageType);
  internal delegate void SwigDelegateBrowserViewListener_17(bool isProxy, string host, uint port, string realm, string scheme);
  internal delegate void SwigDelegateBrowserViewListener_18(bool sharedMemory, uint width, uint height, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListener_19(IntPtr surface, bool usesSharedMemory);
  internal delegate void SwigDelegateBrowserViewListener_20(string url, int status, IntPtr certificate, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListener_21(string url, IntPtr response);
  internal delegate void SwigDelegateBrowserViewListener_22(IntPtr request);
  internal delegate void SwigDelegateBrowserViewListener_23(int type, bool canComposeInline);
  internal delegate void SwigDelegateBrowserViewListener_24(uint x, uint y, uint width, uint height);
  internal delegate void SwigDelegateBrowserViewListener_25();
  /// <summary>
  /// The only callback with a return value, which carries the child-window decision back to native
  /// code.
  /// </summary>
  internal delegate bool SwigDelegateBrowserViewListener_26(string openerUrl, string targetUrl, IntPtr childViewInfo);
  internal delegate void SwigDelegateBrowserViewListener_27(IntPtr request);
  internal delegate void SwigDelegateBrowserViewListener_28(int streamId, int channels, int bitDepth, int frequency);
  internal delegate void SwigDelegateBrowserViewListener_29(int streamId);
  internal delegate void SwigDelegateBrowserViewListener_30(int streamId);
  internal delegate void SwigDelegateBrowserViewListener_31(int streamId);
  /// <summary>
  /// Each array pointer travels with its own element count; SwigDirectorOnHistoryObtained pairs
  /// them when it converts the arrays.
  /// </summary>
  internal delegate void SwigDelegateBrowserViewListener_32(IntPtr previous, uint previousLength, IntPtr next, uint nextLength);
}

}
