/*
 * Maps managed calls onto the exports of the native library LansaNix64_Native, so wrapper classes
 * can create, query and free native views, listeners, contexts, settings, input events, downloads,
 * certificates and resource objects. Native objects come back as bare IntPtr addresses from the
 * new_ and factory entries, and later calls pass them back inside HandleRef arguments. Three
 * nested helper classes register managed callbacks with the library while this class's statics are
 * initialized, letting native code raise a managed exception and build managed strings from narrow
 * or UTF-16 pointers. Listener and handler types give the library one delegate per overridable
 * method through their director_connect entries.
 */
namespace LansaNix {

using System;
using System.Runtime.InteropServices;

partial class LansaNix_NativePINVOKE_x64 {

  /// <summary>
  /// Holds the callback the library uses to report errors. Its static constructor registers the
  /// delegate once per application domain. The instance created in the outer class's static field
  /// exists only to make that constructor run, since the class has no instance members of its own.
  /// </summary>
  protected class SWIGExceptionHelper {

    /// <summary>
    /// Native code calls through this signature with one message. Because the declaring import sets
    /// no character set, the string parameter uses default ANSI marshaling, so the library must
    /// pass a null-terminated narrow string.
    /// </summary>
    public delegate void SWIGStringDelegate(string message);
    /// <summary>
    /// Kept in a static field so the delegate stays reachable for as long as the type is loaded.
    /// The library stores only a function pointer, and a function pointer does not keep its
    /// delegate alive; once the delegate was collected, a later error report would jump into freed
    /// code. Static field initializers run before the static constructor body, so this field is
    /// already set when the constructor registers it.
    /// </summary>
    static SWIGStringDelegate applicationDelegate = new SWIGStringDelegate(SetPendingApplicationException);

    /// <summary>
    /// Passes the error delegate to the library. The marshaler turns the delegate into an unmanaged
    /// function pointer that is valid only while the delegate object is reachable, a condition the
    /// static field above keeps for the life of the type.
    /// </summary>
    [DllImport("LansaNix64_Native", EntryPoint="SWIGRegisterExceptionCallbacks_LansaNix_Native")]
    public static extern void SWIGRegisterExceptionCallbacks_LansaNix_Native(SWIGStringDelegate applicationDelegate);

    /// <summary>
    /// Raises the error at once rather than storing it for later: the result is an
    /// ApplicationException whose message is the fixed prefix followed by the native text. For a
    /// native message of "bad handle" the managed message reads "Error occured in SWIG+++. bad
    /// handle". The exception starts on whatever thread invoked the callback.
    /// </summary>
    static void SetPendingApplicationException(string message) {
	    throw new System.ApplicationException("Error occured in SWIG+++. " + message);
    }

    /// <summary>
    /// Runs once, the first time the nested class is used. Creating the instance in the outer
    /// class's static field is that first use, so registration happens as part of initializing the
    /// outer class's statics, after the delegate field has been filled.
    /// </summary>
    static SWIGExceptionHelper() {
      SWIGRegisterExceptionCallbacks_LansaNix_Native(LansaNix_NativePINVOKE_x64.SWIGExceptionHelper.applicationDelegate);
    }
  }

  /// <summary>
  /// Exists only for its side effect: constructing the helper runs the nested static constructor
  /// that registers the error callback. Removing this field, or creating the helper lazily, would
  /// leave the library without a managed error callback until something else touched the nested
  /// class.
  /// </summary>
  protected static SWIGExceptionHelper swigExceptionHelper = new SWIGExceptionHelper();

  /// <summary>
  /// Lets the library build managed strings from narrow C strings by calling back into managed
  /// code. It repeats the pattern of the error helper: a delegate rooted in a static field, a
  /// static constructor that registers it, and an outer static instance whose creation triggers
  /// that constructor.
  /// </summary>
  protected class SWIGStringHelper {

    /// <summary>
    /// The library passes a pointer and gets a managed string back. As the return value of a
    /// callback, that string is marshaled back to native code as a new ANSI buffer allocated with
    /// CoTaskMemAlloc, so freeing that buffer falls to the native side.
    /// </summary>
    public delegate string SWIGStringDelegate(IntPtr str);
    /// <summary>
    /// Rooted in a static field for the same reason as the error delegate: the function pointer
    /// handed to the library does not keep this delegate alive by itself.
    /// </summary>
    static SWIGStringDelegate stringDelegate = new SWIGStringDelegate(CreateString);

    /// <summary>
    /// Registers the narrow-string factory. Until this call has run, the library has no managed
    /// callback through which to create narrow strings.
    /// </summary>
    [DllImport("LansaNix64_Native", EntryPoint="SWIGRegisterStringCallback_LansaNix_Native")]
    public static extern void SWIGRegisterStringCallback_LansaNix_Native(SWIGStringDelegate stringDelegate);

    /// <summary>
    /// Reads bytes up to the first null byte and decodes them with the system's default ANSI code
    /// page, so the same bytes can decode differently on machines with different locale settings. A
    /// zero pointer yields null rather than an exception.
    /// </summary>
    static string CreateString(IntPtr cString) {
      return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(cString);
    }

    /// <summary>
    /// Registers the narrow-string factory once, when the nested class is first used through the
    /// outer static field below.
    /// </summary>
    static SWIGStringHelper() {
      SWIGRegisterStringCallback_LansaNix_Native(stringDelegate);
    }
  }

  /// <summary>
  /// Like the error helper's field, this instance exists only to force the nested static
  /// constructor to run while the outer class's statics are initialized.
  /// </summary>
  protected static SWIGStringHelper swigStringHelper = new SWIGStringHelper();

  /// <summary>
  /// Counterpart of the narrow-string helper for wide strings: the callback receives a pointer plus
  /// an explicit character count instead of relying on a terminator.
  /// </summary>
  protected class SWIGWStringHelper {

    public delegate string SWIGWStringDelegate(IntPtr wstr, int length);
    /// <summary>
    /// Held in a static field so the function pointer registered below always has a live delegate
    /// behind it, for the same reason as the other two helper delegates.
    /// </summary>
    static SWIGWStringDelegate wstringDelegate = new SWIGWStringDelegate(CreateWString);

    /// <summary>
    /// Wide-string registration is separate from narrow-string registration. Each helper's static
    /// constructor has to run for its own conversion to be available to the library.
    /// </summary>
    [DllImport("LansaNix64_Native", EntryPoint="SWIGRegisterWStringCallback_LansaNix_Native")]
    public static extern void SWIGRegisterWStringCallback_LansaNix_Native(SWIGWStringDelegate wstringDelegate);

    /// <summary>
    /// Native code passes a UTF-16 pointer and a length in characters. Exactly that many characters
    /// are copied, embedded nulls included. A zero pointer makes the conversion throw
    /// ArgumentNullException.
    /// </summary>
    static string CreateWString(IntPtr cWString, int length) {
      return System.Runtime.InteropServices.Marshal.PtrToStringUni(cWString, length);
    }

    /// <summary>
    /// Registers the wide-string factory once per application domain, on first use of the nested
    /// class.
    /// </summary>
    static SWIGWStringHelper() {
      SWIGRegisterWStringCallback_LansaNix_Native(wstringDelegate);
    }
  }

  /// <summary>
  /// Last of the three trigger instances. Once all three static fields are initialized, the error,
  /// narrow-string and wide-string callbacks have all been registered with the library.
  /// </summary>
  protected static SWIGWStringHelper swigWStringHelper = new SWIGWStringHelper();

  
  /// <summary>
  /// Every declaration in this class names the native library LansaNix64_Native. If the library
  /// cannot be loaded, the first call throws DllNotFoundException. An export the library lacks
  /// throws EntryPointNotFoundException only when that particular method is first called, not at
  /// startup. Strings without a MarshalAs attribute use the default ANSI marshaling, while those
  /// marked LPWStr travel as UTF-16, so each kind must follow the native parameter type exactly.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_InitializeLansaNix")]
  public static extern IntPtr InitializeLansaNix(int jarg1, string jarg2, HandleRef jarg3, HandleRef jarg4, int jarg5, HandleRef jarg6);

  /// <summary>
  /// Frees the native log-handler object. The HandleRef keeps the managed wrapper reachable until
  /// the call returns, so a finalizer on that wrapper cannot run while native code still uses the
  /// pointer.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ILogHandler")]
  public static extern void delete_ILogHandler(HandleRef jarg1);

  /// <summary>
  /// The message crosses as a default ANSI string. Characters that the current ANSI code page
  /// cannot represent are replaced, by best-fit mapping or with '?', before native code sees them.
  /// The int and uint arguments pass by value with no range check.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ILogHandler_WriteLog")]
  public static extern void ILogHandler_WriteLog(HandleRef jarg1, int jarg2, string jarg3, uint jarg4);

  /// <summary>
  /// The assertion text is also narrow ANSI. What the library does on receiving it is decided
  /// entirely on the native side.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ILogHandler_Assert")]
  public static extern void ILogHandler_Assert(HandleRef jarg1, string jarg2);

  /// <summary>
  /// Returns the address of a new native object with no ownership wrapper attached. The caller is
  /// responsible for it until delete_ILogHandler receives a HandleRef around that address; a zero
  /// result comes back unchecked.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ILogHandler")]
  public static extern IntPtr new_ILogHandler();

  /// <summary>
  /// Gives the native object two managed delegates, one per overridable method, so native virtual
  /// calls can reach managed overrides. The function pointers made for them stay valid only while
  /// the delegates are reachable, so the caller has to hold both delegates for as long as the
  /// native object can call them.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ILogHandler_director_connect")]
  public static extern void ILogHandler_director_connect(HandleRef jarg1, ILogHandler.SwigDelegateILogHandler_0 delegate0, ILogHandler.SwigDelegateILogHandler_1 delegate1);

  
  /// <summary>
  /// Five constructor entries, suffixed _SWIG_0 to _SWIG_4, stand in for overloads because exported
  /// C symbols cannot share a name. In order they take nothing, an int, a raw pointer, an ANSI
  /// string, and an int plus an ANSI string; each returns a new native object to be freed later
  /// through delete_CoherentHandle.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_CoherentHandle__SWIG_0")]
  public static extern IntPtr new_CoherentHandle__SWIG_0();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_CoherentHandle__SWIG_1")]
  public static extern IntPtr new_CoherentHandle__SWIG_1(int jarg1);

  /// <summary>
  /// The IntPtr passes through untouched: the runtime neither marshals what it points to nor
  /// manages that memory's lifetime.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_CoherentHandle__SWIG_2")]
  public static extern IntPtr new_CoherentHandle__SWIG_2(IntPtr jarg1);

  /// <summary>
  /// A null managed string marshals as a null pointer; how the native constructor treats a null
  /// name is decided in the library.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_CoherentHandle__SWIG_3")]
  public static extern IntPtr new_CoherentHandle__SWIG_3(string jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_CoherentHandle__SWIG_4")]
  public static extern IntPtr new_CoherentHandle__SWIG_4(int jarg1, string jarg2);

  /// <summary>
  /// The field accessors write and read the native object directly. Each get or set is a separate
  /// native call, and nothing is cached on the managed side, so reading the same field twice
  /// crosses the boundary twice.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CoherentHandle_HandleValue_set")]
  public static extern void CoherentHandle_HandleValue_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CoherentHandle_HandleValue_get")]
  public static extern int CoherentHandle_HandleValue_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CoherentHandle_SharedMemoryName_set")]
  public static extern void CoherentHandle_SharedMemoryName_set(HandleRef jarg1, string jarg2);

  /// <summary>
  /// A string return value makes the marshaler copy the native ANSI text into a new managed string
  /// and then free the native buffer with CoTaskMemFree, so the library must return memory it
  /// allocated with CoTaskMemAlloc. Getters declared returning IntPtr, such as
  /// View_GetCurentViewPath, skip that copy and free, leaving conversion and lifetime to the
  /// caller.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CoherentHandle_SharedMemoryName_get")]
  public static extern string CoherentHandle_SharedMemoryName_get(HandleRef jarg1);

  /// <summary>
  /// Frees the native handle object. The HandleRef keeps the owning wrapper alive for the duration
  /// of the call.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_CoherentHandle")]
  public static extern void delete_CoherentHandle(HandleRef jarg1);

  
  /// <summary>
  /// ViewError, ContextError and SubscriptionError share one shape: an int code and an ANSI
  /// message, each read or written through its own call, plus new_ and delete_ entries.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewError_ErrorCode_set")]
  public static extern void ViewError_ErrorCode_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewError_ErrorCode_get")]
  public static extern int ViewError_ErrorCode_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewError_Error_set")]
  public static extern void ViewError_Error_set(HandleRef jarg1, string jarg2);

  /// <summary>
  /// Each read produces a new managed string and frees the native copy, so comparing two reads
  /// compares values, not references.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewError_Error_get")]
  public static extern string ViewError_Error_get(HandleRef jarg1);

  /// <summary>
  /// Returns a bare address; the matching free is delete_ViewError.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ViewError")]
  public static extern IntPtr new_ViewError();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ViewError")]
  public static extern void delete_ViewError(HandleRef jarg1);

  
  /// <summary>
  /// Same layout as ViewError: an int code and a narrow message, accessed field by field.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextError_ErrorCode_set")]
  public static extern void ContextError_ErrorCode_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextError_ErrorCode_get")]
  public static extern int ContextError_ErrorCode_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextError_Error_set")]
  public static extern void ContextError_Error_set(HandleRef jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextError_Error_get")]
  public static extern string ContextError_Error_get(HandleRef jarg1);

  /// <summary>
  /// Returns a bare address; the matching free is delete_ContextError.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ContextError")]
  public static extern IntPtr new_ContextError();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ContextError")]
  public static extern void delete_ContextError(HandleRef jarg1);

  
  /// <summary>
  /// Same layout again for subscription errors, with the same string-return behaviour for the
  /// message.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_SubscriptionError_ErrorCode_set")]
  public static extern void SubscriptionError_ErrorCode_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_SubscriptionError_ErrorCode_get")]
  public static extern int SubscriptionError_ErrorCode_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_SubscriptionError_Error_set")]
  public static extern void SubscriptionError_Error_set(HandleRef jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_SubscriptionError_Error_get")]
  public static extern string SubscriptionError_Error_get(HandleRef jarg1);

  /// <summary>
  /// Returns a bare address; the matching free is delete_SubscriptionError.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_SubscriptionError")]
  public static extern IntPtr new_SubscriptionError();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_SubscriptionError")]
  public static extern void delete_SubscriptionError(HandleRef jarg1);

  
  /// <summary>
  /// Holds six modifier flags, each with its own setter and getter: Shift, Ctrl, Alt, Meta, NumLock
  /// and Caps. A managed bool marshals as a four-byte Win32 BOOL by default, so the native
  /// accessors must exchange a four-byte value, and any nonzero value read back counts as true.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_EventModifiersState")]
  public static extern IntPtr new_EventModifiersState();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsShiftDown_set")]
  public static extern void EventModifiersState_IsShiftDown_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsShiftDown_get")]
  public static extern bool EventModifiersState_IsShiftDown_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsCtrlDown_set")]
  public static extern void EventModifiersState_IsCtrlDown_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsCtrlDown_get")]
  public static extern bool EventModifiersState_IsCtrlDown_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsAltDown_set")]
  public static extern void EventModifiersState_IsAltDown_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsAltDown_get")]
  public static extern bool EventModifiersState_IsAltDown_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsMetaDown_set")]
  public static extern void EventModifiersState_IsMetaDown_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsMetaDown_get")]
  public static extern bool EventModifiersState_IsMetaDown_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsNumLockOn_set")]
  public static extern void EventModifiersState_IsNumLockOn_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsNumLockOn_get")]
  public static extern bool EventModifiersState_IsNumLockOn_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsCapsOn_set")]
  public static extern void EventModifiersState_IsCapsOn_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventModifiersState_IsCapsOn_get")]
  public static extern bool EventModifiersState_IsCapsOn_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_EventModifiersState")]
  public static extern void delete_EventModifiersState(HandleRef jarg1);

  
  /// <summary>
  /// Holds three mouse-button flags, left, middle and right, with the same four-byte bool
  /// marshaling as the keyboard modifiers.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_EventMouseModifiersState")]
  public static extern IntPtr new_EventMouseModifiersState();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventMouseModifiersState_IsLeftButtonDown_set")]
  public static extern void EventMouseModifiersState_IsLeftButtonDown_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventMouseModifiersState_IsLeftButtonDown_get")]
  public static extern bool EventMouseModifiersState_IsLeftButtonDown_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventMouseModifiersState_IsMiddleButtonDown_set")]
  public static extern void EventMouseModifiersState_IsMiddleButtonDown_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventMouseModifiersState_IsMiddleButtonDown_get")]
  public static extern bool EventMouseModifiersState_IsMiddleButtonDown_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventMouseModifiersState_IsRightButtonDown_set")]
  public static extern void EventMouseModifiersState_IsRightButtonDown_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_EventMouseModifiersState_IsRightButtonDown_get")]
  public static extern bool EventMouseModifiersState_IsRightButtonDown_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_EventMouseModifiersState")]
  public static extern void delete_EventMouseModifiersState(HandleRef jarg1);

  
  /// <summary>
  /// Key code and event type travel as plain ints; nothing here checks them against a range, so any
  /// int value reaches native code unchanged.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_KeyEventData")]
  public static extern IntPtr new_KeyEventData();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_KeyCode_set")]
  public static extern void KeyEventData_KeyCode_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_KeyCode_get")]
  public static extern int KeyEventData_KeyCode_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_Type_set")]
  public static extern void KeyEventData_Type_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_Type_get")]
  public static extern int KeyEventData_Type_get(HandleRef jarg1);

  /// <summary>
  /// The setter takes a handle to an EventModifiersState, while the getter returns a bare IntPtr
  /// that carries no ownership of its own.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_Modifiers_set")]
  public static extern void KeyEventData_Modifiers_set(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_Modifiers_get")]
  public static extern IntPtr KeyEventData_Modifiers_get(HandleRef jarg1);

  /// <summary>
  /// Auto-repeat and numeric-keypad flags use the same four-byte bool marshaling as the modifier
  /// flags.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_IsAutoRepeat_set")]
  public static extern void KeyEventData_IsAutoRepeat_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_IsAutoRepeat_get")]
  public static extern bool KeyEventData_IsAutoRepeat_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_IsNumPad_set")]
  public static extern void KeyEventData_IsNumPad_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_KeyEventData_IsNumPad_get")]
  public static extern bool KeyEventData_IsNumPad_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_KeyEventData")]
  public static extern void delete_KeyEventData(HandleRef jarg1);

  
  /// <summary>
  /// Position travels as int and the wheel deltas as float, so a fractional wheel step such as 0.5
  /// survives the crossing, while X and Y are whole numbers only.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_MouseEventData")]
  public static extern IntPtr new_MouseEventData();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_Type_set")]
  public static extern void MouseEventData_Type_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_Type_get")]
  public static extern int MouseEventData_Type_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_Button_set")]
  public static extern void MouseEventData_Button_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_Button_get")]
  public static extern int MouseEventData_Button_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_X_set")]
  public static extern void MouseEventData_X_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_X_get")]
  public static extern int MouseEventData_X_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_Y_set")]
  public static extern void MouseEventData_Y_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_Y_get")]
  public static extern int MouseEventData_Y_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_WheelX_set")]
  public static extern void MouseEventData_WheelX_set(HandleRef jarg1, float jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_WheelX_get")]
  public static extern float MouseEventData_WheelX_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_WheelY_set")]
  public static extern void MouseEventData_WheelY_set(HandleRef jarg1, float jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_WheelY_get")]
  public static extern float MouseEventData_WheelY_get(HandleRef jarg1);

  /// <summary>
  /// Keyboard modifiers and mouse-button modifiers are separate embedded values, each with a
  /// handle-taking setter and an address-returning getter.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_Modifiers_set")]
  public static extern void MouseEventData_Modifiers_set(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_Modifiers_get")]
  public static extern IntPtr MouseEventData_Modifiers_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_MouseModifiers_set")]
  public static extern void MouseEventData_MouseModifiers_set(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MouseEventData_MouseModifiers_get")]
  public static extern IntPtr MouseEventData_MouseModifiers_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_MouseEventData")]
  public static extern void delete_MouseEventData(HandleRef jarg1);

  
  /// <summary>
  /// Id and the two radius fields are unsigned 32-bit values. A caller converting from int must
  /// avoid negatives: an unchecked cast of -1 arrives as 4294967295.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_X_set")]
  public static extern void TouchEventData_X_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_X_get")]
  public static extern int TouchEventData_X_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_Y_set")]
  public static extern void TouchEventData_Y_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_Y_get")]
  public static extern int TouchEventData_Y_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_Id_set")]
  public static extern void TouchEventData_Id_set(HandleRef jarg1, uint jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_Id_get")]
  public static extern uint TouchEventData_Id_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_Type_set")]
  public static extern void TouchEventData_Type_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_Type_get")]
  public static extern int TouchEventData_Type_get(HandleRef jarg1);

  /// <summary>
  /// The radius flag and the radius values are separate fields, read and written through separate
  /// calls.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_HasRadiusInformation_set")]
  public static extern void TouchEventData_HasRadiusInformation_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_HasRadiusInformation_get")]
  public static extern bool TouchEventData_HasRadiusInformation_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_RadiusX_set")]
  public static extern void TouchEventData_RadiusX_set(HandleRef jarg1, uint jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_RadiusX_get")]
  public static extern uint TouchEventData_RadiusX_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_RadiusY_set")]
  public static extern void TouchEventData_RadiusY_set(HandleRef jarg1, uint jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_TouchEventData_RadiusY_get")]
  public static extern uint TouchEventData_RadiusY_get(HandleRef jarg1);

  /// <summary>
  /// Returns a bare address; delete_TouchEventData is the matching free.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_TouchEventData")]
  public static extern IntPtr new_TouchEventData();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_TouchEventData")]
  public static extern void delete_TouchEventData(HandleRef jarg1);

  
  /// <summary>
  /// ResourceResponse has a delete_ entry but no new_ entry here, so instances reach managed code
  /// already created by the library.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ResourceResponse")]
  public static extern void delete_ResourceResponse(HandleRef jarg1);

  /// <summary>
  /// Returns a raw pointer for the uint argument supplied. Managed code writing through it gets no
  /// bounds checking from the runtime.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ResourceResponse_GetBuffer")]
  public static extern IntPtr ResourceResponse_GetBuffer(HandleRef jarg1, uint jarg2);

  /// <summary>
  /// Success and failure are separate calls without arguments; nothing in these declarations ties
  /// one to the other.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ResourceResponse_SignalSuccess")]
  public static extern void ResourceResponse_SignalSuccess(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ResourceResponse_SignalFailure")]
  public static extern void ResourceResponse_SignalFailure(HandleRef jarg1);

  /// <summary>
  /// Header name and value both go as ANSI strings, with the same character replacement for text
  /// outside the code page.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ResourceResponse_SetResponseHeader")]
  public static extern void ResourceResponse_SetResponseHeader(HandleRef jarg1, string jarg2, string jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ResourceResponse_SetStatus")]
  public static extern void ResourceResponse_SetStatus(HandleRef jarg1, int jarg2);

  
  /// <summary>
  /// Like ResourceResponse, ResourceData is freed here but never created here.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ResourceData")]
  public static extern void delete_ResourceData(HandleRef jarg1);

  /// <summary>
  /// Address and size come from separate calls. A reader that copies GetSize bytes from GetBuffer's
  /// address copies nothing when the size is 0.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ResourceData_GetBuffer")]
  public static extern IntPtr ResourceData_GetBuffer(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ResourceData_GetSize")]
  public static extern uint ResourceData_GetSize(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ResourceData_SignalSuccess")]
  public static extern void ResourceData_SignalSuccess(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ResourceData_SignalFailure")]
  public static extern void ResourceData_SignalFailure(HandleRef jarg1);

  
  /// <summary>
  /// Frees the native file-handler object created through new_FileHandler.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_FileHandler")]
  public static extern void delete_FileHandler(HandleRef jarg1);

  /// <summary>
  /// The path is marshaled as UTF-16, so it keeps characters that ANSI marshaling would replace;
  /// the two trailing handles keep their wrappers alive for the call.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileHandler_ReadFile")]
  public static extern void FileHandler_ReadFile(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, HandleRef jarg3, HandleRef jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileHandler_WriteFile")]
  public static extern void FileHandler_WriteFile(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, HandleRef jarg3);

  /// <summary>
  /// Returns a bare address; director_connect below attaches the managed overrides.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_FileHandler")]
  public static extern IntPtr new_FileHandler();

  /// <summary>
  /// Attaches two delegates, one per overridable method; the same reachability rule as for
  /// ILogHandler applies.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileHandler_director_connect")]
  public static extern void FileHandler_director_connect(HandleRef jarg1, FileHandler.SwigDelegateFileHandler_0 delegate0, FileHandler.SwigDelegateFileHandler_1 delegate1);

  
  /// <summary>
  /// Both header parts go as ANSI strings; the result is a new native object freed through
  /// delete_HTTPHeader.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_HTTPHeader")]
  public static extern IntPtr new_HTTPHeader(string jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_HTTPHeader_Field_get")]
  public static extern string HTTPHeader_Field_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_HTTPHeader_Content_get")]
  public static extern string HTTPHeader_Content_get(HandleRef jarg1);

  /// <summary>
  /// Takes only an int and no object handle, so it is a lookup independent of any HTTPHeader
  /// instance. Its string result is copied and then freed by the marshaler like other string
  /// returns.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_HTTPHeader_GetHeaderField")]
  public static extern string HTTPHeader_GetHeaderField(int jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_HTTPHeader")]
  public static extern void delete_HTTPHeader(HandleRef jarg1);

  
  /// <summary>
  /// URL and referrer come back as IntPtr, left for the caller to convert, while method and
  /// extra-header values come back as strings that the marshaler copies and frees.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequestBase_GetURL")]
  public static extern IntPtr URLRequestBase_GetURL(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequestBase_GetMethod")]
  public static extern string URLRequestBase_GetMethod(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequestBase_GetReferrer")]
  public static extern IntPtr URLRequestBase_GetReferrer(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequestBase_GetExtraHeader")]
  public static extern string URLRequestBase_GetExtraHeader(HandleRef jarg1, string jarg2);

  /// <summary>
  /// Looking up a header by name returns an int index, a bool presence flag or the value itself,
  /// each through a separate export.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequestBase_GetExtraHeaderIndex")]
  public static extern int URLRequestBase_GetExtraHeaderIndex(HandleRef jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequestBase_HasExtraHeader")]
  public static extern bool URLRequestBase_HasExtraHeader(HandleRef jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequestBase_GetExtraHeadersCount")]
  public static extern uint URLRequestBase_GetExtraHeadersCount(HandleRef jarg1);

  /// <summary>
  /// Count and array address come from separate calls. A reader walking the array stops at the
  /// count; for a count of 3 the valid indexes are 0, 1 and 2.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequestBase_GetExtraHeadersPointer")]
  public static extern IntPtr URLRequestBase_GetExtraHeadersPointer(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_URLRequestBase")]
  public static extern void delete_URLRequestBase(HandleRef jarg1);

  
  /// <summary>
  /// URL and referrer go as UTF-16, but method, header names and header values go as ANSI, so
  /// header text outside the machine's ANSI code page is altered before the library sees it.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequest_SetURL")]
  public static extern void URLRequest_SetURL(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequest_SetMethod")]
  public static extern void URLRequest_SetMethod(HandleRef jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequest_SetReferrer")]
  public static extern void URLRequest_SetReferrer(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequest_SetExtraHeader")]
  public static extern void URLRequest_SetExtraHeader(HandleRef jarg1, string jarg2, string jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequest_AppendExtraHeaderValue")]
  public static extern void URLRequest_AppendExtraHeaderValue(HandleRef jarg1, string jarg2, string jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequest_RemoveExtraHeader")]
  public static extern void URLRequest_RemoveExtraHeader(HandleRef jarg1, string jarg2);

  /// <summary>
  /// Deny takes no arguments beyond the request handle.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequest_Deny")]
  public static extern void URLRequest_Deny(HandleRef jarg1);

  /// <summary>
  /// Sends the array as an array of narrow char pointers, with a separate int count. The marshaler
  /// builds those pointers for this call only and frees them afterwards, so native code must copy
  /// any text it keeps. The count is not derived from the array: passing 4 with a 3-element array
  /// lets native code read one pointer past the end.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequest_SetExtraHeadersNet")]
  public static extern void URLRequest_SetExtraHeadersNet(HandleRef jarg1, [In] [MarshalAs(UnmanagedType.LPArray)] string[] jarg2, int jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_URLRequest")]
  public static extern void delete_URLRequest(HandleRef jarg1);

  /// <summary>
  /// Converts a URLRequest address into the address of its base-class part, computed natively,
  /// because a C++ upcast can shift the pointer under multiple inheritance. Reusing the derived
  /// address where a base is expected is wrong whenever that shift is nonzero.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_URLRequest_SWIGUpcast")]
  public static extern IntPtr URLRequest_SWIGUpcast(IntPtr jarg1);

  
  /// <summary>
  /// Creation parameters kept in a native object. Each field is read or written through its own
  /// call, so setting several fields costs one native call each.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ViewInfo")]
  public static extern IntPtr new_ViewInfo();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_Width_set")]
  public static extern void ViewInfo_Width_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_Width_get")]
  public static extern int ViewInfo_Width_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_Height_set")]
  public static extern void ViewInfo_Height_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_Height_get")]
  public static extern int ViewInfo_Height_get(HandleRef jarg1);

  /// <summary>
  /// Shared-memory and click-through flags use four-byte bool marshaling like the other flags.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_UsesSharedMemory_set")]
  public static extern void ViewInfo_UsesSharedMemory_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_UsesSharedMemory_get")]
  public static extern bool ViewInfo_UsesSharedMemory_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_SupportClickThrough_set")]
  public static extern void ViewInfo_SupportClickThrough_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_SupportClickThrough_get")]
  public static extern bool ViewInfo_SupportClickThrough_get(HandleRef jarg1);

  /// <summary>
  /// The threshold is a float passed by value; no range is enforced here.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_ClickThroughAlphaThreshold_set")]
  public static extern void ViewInfo_ClickThroughAlphaThreshold_set(HandleRef jarg1, float jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_ClickThroughAlphaThreshold_get")]
  public static extern float ViewInfo_ClickThroughAlphaThreshold_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_IsTransparent_set")]
  public static extern void ViewInfo_IsTransparent_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_IsTransparent_get")]
  public static extern bool ViewInfo_IsTransparent_get(HandleRef jarg1);

  /// <summary>
  /// Frame rate is a plain int; zero or negative values pass unchanged.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_TargetFrameRate_set")]
  public static extern void ViewInfo_TargetFrameRate_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_TargetFrameRate_get")]
  public static extern int ViewInfo_TargetFrameRate_get(HandleRef jarg1);

  /// <summary>
  /// On-demand, time-control and software-rendering flags are independent fields, each with its own
  /// setter and getter.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_IsOnDemand_set")]
  public static extern void ViewInfo_IsOnDemand_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_IsOnDemand_get")]
  public static extern bool ViewInfo_IsOnDemand_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_ControlTimeOnDemand_set")]
  public static extern void ViewInfo_ControlTimeOnDemand_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_ControlTimeOnDemand_get")]
  public static extern bool ViewInfo_ControlTimeOnDemand_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_ForceSoftwareRendering_set")]
  public static extern void ViewInfo_ForceSoftwareRendering_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewInfo_ForceSoftwareRendering_get")]
  public static extern bool ViewInfo_ForceSoftwareRendering_get(HandleRef jarg1);

  /// <summary>
  /// Frees the native ViewInfo created through new_ViewInfo.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ViewInfo")]
  public static extern void delete_ViewInfo(HandleRef jarg1);

  
  /// <summary>
  /// Returns the view's context as a bare address with no ownership attached. Every View entry
  /// takes the view itself as its first HandleRef argument.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetContext")]
  public static extern IntPtr View_GetContext(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetViewType")]
  public static extern int View_GetViewType(HandleRef jarg1);

  /// <summary>
  /// Destroy, DeleteNativeInstance and delete_View are three distinct exports. Which of them
  /// releases native memory is decided inside the library, so a wrapper cannot treat them as
  /// interchangeable.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_Destroy")]
  public static extern void View_Destroy(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_SetFocus")]
  public static extern void View_SetFocus(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_KillFocus")]
  public static extern void View_KillFocus(HandleRef jarg1);

  /// <summary>
  /// Mouse and key events go over as handles to native event objects, keeping their wrappers alive
  /// for the call.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_MouseEvent")]
  public static extern void View_MouseEvent(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_KeyEvent")]
  public static extern void View_KeyEvent(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// The trailing uint passes by value alongside the touch-event handle.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_TouchEvent")]
  public static extern void View_TouchEvent(HandleRef jarg1, HandleRef jarg2, uint jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_MouseActivate")]
  public static extern void View_MouseActivate(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetWidth")]
  public static extern int View_GetWidth(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetHeight")]
  public static extern int View_GetHeight(HandleRef jarg1);

  /// <summary>
  /// Width and height are unsigned here, while GetWidth and GetHeight return int. An unchecked
  /// conversion of -1 arrives as 4294967295.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_Resize")]
  public static extern void View_Resize(HandleRef jarg1, uint jarg2, uint jarg3);

  /// <summary>
  /// The mouse-on-UI query is split across IssueMouseOnUIQuery, HasMouseQueryFinished,
  /// FetchMouseOnUIQuery and IsMouseOnView. Nothing on the managed side enforces their order, and
  /// HasMouseQueryFinished reports through an int rather than a bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_IssueMouseOnUIQuery")]
  public static extern void View_IssueMouseOnUIQuery(HandleRef jarg1, float jarg2, float jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_HasMouseQueryFinished")]
  public static extern int View_HasMouseQueryFinished(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_FetchMouseOnUIQuery")]
  public static extern void View_FetchMouseOnUIQuery(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_IsMouseOnView")]
  public static extern bool View_IsMouseOnView(HandleRef jarg1);

  /// <summary>
  /// The click-through threshold can be set and read on a live view, separately from the value
  /// given in ViewInfo.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_SetClickThroughAlphaThreshold")]
  public static extern void View_SetClickThroughAlphaThreshold(HandleRef jarg1, float jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetClickThroughAlphaThreshold")]
  public static extern float View_GetClickThroughAlphaThreshold(HandleRef jarg1);

  /// <summary>
  /// The frame-rate setter and getter use int, matching the ViewInfo field.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_SetTargetFramerate")]
  public static extern void View_SetTargetFramerate(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetTargetFramerate")]
  public static extern int View_GetTargetFramerate(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_IsOnDemand")]
  public static extern bool View_IsOnDemand(HandleRef jarg1);

  /// <summary>
  /// Two RequestFrame overloads map to separate exports, one without arguments and one taking a
  /// double; both report through an int.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_RequestFrame__SWIG_0")]
  public static extern int View_RequestFrame__SWIG_0(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_RequestFrame__SWIG_1")]
  public static extern int View_RequestFrame__SWIG_1(HandleRef jarg1, double jarg2);

  /// <summary>
  /// Frame readiness, surface fetch and surface draw each return an int status.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_PeekFrameReady")]
  public static extern int View_PeekFrameReady(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_FetchSurface")]
  public static extern int View_FetchSurface(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_DrawSurface")]
  public static extern int View_DrawSurface(HandleRef jarg1);

  /// <summary>
  /// Shared-memory use, transparency and click-through support are read back as four-byte bools.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_UsesSharedMemory")]
  public static extern bool View_UsesSharedMemory(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_IsTransparent")]
  public static extern bool View_IsTransparent(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_SupportsClickThrough")]
  public static extern bool View_SupportsClickThrough(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_Redraw")]
  public static extern void View_Redraw(HandleRef jarg1);

  /// <summary>
  /// Download and load URLs go as UTF-16, unlike the ANSI script text below.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_DownloadUrl")]
  public static extern void View_DownloadUrl(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_Load")]
  public static extern void View_Load(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  /// <summary>
  /// Reload takes a single bool flag.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_Reload")]
  public static extern void View_Reload(HandleRef jarg1, bool jarg2);

  /// <summary>
  /// Paths come back as bare IntPtr values for the caller to convert. The EntryPoint string must
  /// match the exported symbol character for character; the managed method name can differ from it
  /// without effect.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetCurentViewPath")]
  public static extern IntPtr View_GetCurentViewPath(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetLastRequestedPath")]
  public static extern IntPtr View_GetLastRequestedPath(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetLastLoadedPath")]
  public static extern IntPtr View_GetLastLoadedPath(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetLastFailedPath")]
  public static extern IntPtr View_GetLastFailedPath(HandleRef jarg1);

  /// <summary>
  /// Take a raw IntPtr, the same type View_BindCallImpl and View_RegisterForEventImpl return; the
  /// value passes untouched.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_UnregisterFromEvent")]
  public static extern void View_UnregisterFromEvent(HandleRef jarg1, IntPtr jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_UnbindCall")]
  public static extern void View_UnbindCall(HandleRef jarg1, IntPtr jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_UnbindObject")]
  public static extern void View_UnbindObject(HandleRef jarg1, IntPtr jarg2);

  /// <summary>
  /// The view id is an unsigned 32-bit value.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetId")]
  public static extern uint View_GetId(HandleRef jarg1);

  /// <summary>
  /// Script text goes as ANSI, unlike the UTF-16 URLs used by Load, so characters outside the ANSI
  /// code page are replaced before native code sees the script.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_ExecuteScript")]
  public static extern void View_ExecuteScript(HandleRef jarg1, string jarg2);

  /// <summary>
  /// Event text is also ANSI and undergoes the same replacement.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_TriggerEvent")]
  public static extern void View_TriggerEvent(HandleRef jarg1, string jarg2);

  /// <summary>
  /// The reply is ANSI even though the listeners' OnJavaScriptMessage entries receive their strings
  /// as UTF-16.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_ReplyToJavaScriptMessage")]
  public static extern void View_ReplyToJavaScriptMessage(HandleRef jarg1, bool jarg2, string jarg3);

  /// <summary>
  /// Both credential strings go as UTF-16, followed by a four-byte bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_AuthCredentialsResponse")]
  public static extern void View_AuthCredentialsResponse(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  /// <summary>
  /// An int code and an ANSI message, in that order.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_SetScriptError")]
  public static extern void View_SetScriptError(HandleRef jarg1, int jarg2, string jarg3);

  /// <summary>
  /// One bool switches interception of URL requests for this view.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_InterceptURLRequests")]
  public static extern void View_InterceptURLRequests(HandleRef jarg1, bool jarg2);

  /// <summary>
  /// Activation takes a bool; activity is read back as a bool through a separate export.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_IMEActivate")]
  public static extern void View_IMEActivate(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_IMEIsActive")]
  public static extern bool View_IMEIsActive(HandleRef jarg1);

  /// <summary>
  /// Composition text goes as UTF-16; the three uints pass through unchanged. Set, confirm and
  /// cancel composition all return a bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_IMESetComposition")]
  public static extern bool View_IMESetComposition(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, uint jarg3, uint jarg4, uint jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_IMEConfirmComposition")]
  public static extern bool View_IMEConfirmComposition(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_IMECancelComposition")]
  public static extern bool View_IMECancelComposition(HandleRef jarg1);

  /// <summary>
  /// Takes an ANSI name, two ints, a raw IntPtr and a bool; the result is a bare native address
  /// with no ownership attached.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_CreateImageData")]
  public static extern IntPtr View_CreateImageData(HandleRef jarg1, string jarg2, int jarg3, int jarg4, IntPtr jarg5, bool jarg6);

  /// <summary>
  /// The IntPtr argument is raw memory handed over as is; the runtime checks nothing about its size
  /// against the int arguments.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetAudioData")]
  public static extern int View_GetAudioData(HandleRef jarg1, int jarg2, IntPtr jarg3, int jarg4, int jarg5);

  /// <summary>
  /// Zoom level and master volume are doubles with no range check on the managed side.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_SetZoomLevel")]
  public static extern void View_SetZoomLevel(HandleRef jarg1, double jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_SetMasterVolume")]
  public static extern void View_SetMasterVolume(HandleRef jarg1, double jarg2);

  /// <summary>
  /// The binder comes back as a bare address.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_GetBinder")]
  public static extern IntPtr View_GetBinder(HandleRef jarg1);

  /// <summary>
  /// Passes a ManagedCallback delegate into native code. The function pointer made for it is valid
  /// only while the delegate is reachable, so the caller must keep a reference for as long as the
  /// binding can fire.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_BindCallImpl")]
  public static extern IntPtr View_BindCallImpl(HandleRef jarg1, string jarg2, LansaNix.Binding.ManagedCallback jarg3, int jarg4);

  /// <summary>
  /// Same delegate-lifetime rule as View_BindCallImpl: the delegate has to outlive every native
  /// call made through it.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_RegisterForEventImpl")]
  public static extern IntPtr View_RegisterForEventImpl(HandleRef jarg1, string jarg2, LansaNix.Binding.ManagedCallback jarg3, int jarg4);

  /// <summary>
  /// One of the three teardown exports for View, alongside View_Destroy and delete_View.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_View_DeleteNativeInstance")]
  public static extern void View_DeleteNativeInstance(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_View")]
  public static extern void delete_View(HandleRef jarg1);

  
  /// <summary>
  /// Download objects have no new_ entry here; instances arrive from the library.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_Destroy")]
  public static extern void Download_Destroy(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_GetId")]
  public static extern uint Download_GetId(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_Cancel")]
  public static extern bool Download_Cancel(HandleRef jarg1);

  /// <summary>
  /// URL, file name and referrer come back as bare IntPtr values.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_GetURL")]
  public static extern IntPtr Download_GetURL(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_GetFilename")]
  public static extern IntPtr Download_GetFilename(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_GetReferrer")]
  public static extern IntPtr Download_GetReferrer(HandleRef jarg1);

  /// <summary>
  /// Byte counts are unsigned 32-bit values, so the largest value they can report is 4294967295,
  /// just under 4 GiB.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_GetTotalBytes")]
  public static extern uint Download_GetTotalBytes(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_GetDownloadedBytesSoFar")]
  public static extern uint Download_GetDownloadedBytesSoFar(HandleRef jarg1);

  /// <summary>
  /// Each status flag is read by a separate call, so a check combining complete, cancelled and
  /// failed reads them at different moments.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_IsComplete")]
  public static extern bool Download_IsComplete(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_IsCancelled")]
  public static extern bool Download_IsCancelled(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Download_HasFailed")]
  public static extern bool Download_HasFailed(HandleRef jarg1);

  
  /// <summary>
  /// Navigation and history requests take only the browser-view handle; GetHistory returns nothing
  /// directly.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserView_GetViewType")]
  public static extern int BrowserView_GetViewType(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserView_GoBack")]
  public static extern void BrowserView_GoBack(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserView_GoForward")]
  public static extern void BrowserView_GoForward(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserView_GetHistory")]
  public static extern void BrowserView_GetHistory(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_BrowserView")]
  public static extern void delete_BrowserView(HandleRef jarg1);

  
  /// <summary>
  /// Signal takes the response handle and a second handle, both kept alive for the call.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_SurfaceResponse_Signal")]
  public static extern void SurfaceResponse_Signal(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_SurfaceResponse")]
  public static extern void delete_SurfaceResponse(HandleRef jarg1);

  /// <summary>
  /// ChildViewInfo setters take handles, while the getters return bare addresses.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ChildViewInfo_NewViewInfo_set")]
  public static extern void ChildViewInfo_NewViewInfo_set(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ChildViewInfo_NewViewInfo_get")]
  public static extern IntPtr ChildViewInfo_NewViewInfo_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ChildViewInfo_Listener_set")]
  public static extern void ChildViewInfo_Listener_set(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ChildViewInfo_Listener_get")]
  public static extern IntPtr ChildViewInfo_Listener_get(HandleRef jarg1);

  /// <summary>
  /// Returns a bare address; delete_ChildViewInfo is the matching free.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ChildViewInfo")]
  public static extern IntPtr new_ChildViewInfo();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ChildViewInfo")]
  public static extern void delete_ChildViewInfo(HandleRef jarg1);

  
  /// <summary>
  /// ViewListenerBase reaches each listener method through a single entry, with no SwigExplicit
  /// twins, and its director_connect takes 32 delegates.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ViewListenerBase")]
  public static extern void delete_ViewListenerBase(HandleRef jarg1);

  /// <summary>
  /// Release and the listener-type query take only the listener handle; the type comes back as an
  /// int.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_Release")]
  public static extern void ViewListenerBase_Release(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_GetViewListenerType")]
  public static extern int ViewListenerBase_GetViewListenerType(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnViewCreated")]
  public static extern void ViewListenerBase_OnViewCreated(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// The draw notification carries a handle, a bool and two ints.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnDraw")]
  public static extern void ViewListenerBase_OnDraw(HandleRef jarg1, HandleRef jarg2, bool jarg3, int jarg4, int jarg5);

  /// <summary>
  /// Mixes a UTF-16 string with ints, a bool, a handle and a uint; each argument must keep its
  /// marshaling to match the native signature.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnFinishLoad")]
  public static extern void ViewListenerBase_OnFinishLoad(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, int jarg5, HandleRef jarg6, uint jarg7);

  /// <summary>
  /// The third argument is UTF-16 and the fifth ANSI within the same call; changing the marshaling
  /// of either garbles its text.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnFailLoad")]
  public static extern void ViewListenerBase_OnFailLoad(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, string jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnURLRequest")]
  public static extern void ViewListenerBase_OnURLRequest(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// Ready-for-bindings and bindings-released share one argument list: an int, a UTF-16 string and
  /// a bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnReadyForBindings")]
  public static extern void ViewListenerBase_OnReadyForBindings(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnBindingsReleased")]
  public static extern void ViewListenerBase_OnBindingsReleased(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnStartLoading")]
  public static extern void ViewListenerBase_OnStartLoading(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnStopLoading")]
  public static extern void ViewListenerBase_OnStopLoading(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnNavigateTo")]
  public static extern void ViewListenerBase_OnNavigateTo(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnError")]
  public static extern void ViewListenerBase_OnError(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// Script messages carry two UTF-16 strings between two ints.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnScriptMessage")]
  public static extern void ViewListenerBase_OnScriptMessage(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnCursorChanged")]
  public static extern void ViewListenerBase_OnCursorChanged(HandleRef jarg1, int jarg2);

  /// <summary>
  /// The callback name goes as ANSI, and the IntPtr passes untouched.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnCallback")]
  public static extern void ViewListenerBase_OnCallback(HandleRef jarg1, string jarg2, IntPtr jarg3);

  /// <summary>
  /// JavaScript messages carry three UTF-16 strings and an int.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnJavaScriptMessage")]
  public static extern void ViewListenerBase_OnJavaScriptMessage(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  /// <summary>
  /// Three UTF-16 strings, a leading bool and a uint, in a fixed order matching the native
  /// parameters.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnGetAuthCredentials")]
  public static extern void ViewListenerBase_OnGetAuthCredentials(HandleRef jarg1, bool jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, uint jarg4, [MarshalAs(UnmanagedType.LPWStr)] string jarg5, [MarshalAs(UnmanagedType.LPWStr)] string jarg6);

  /// <summary>
  /// Surface creation passes a bool, two unsigned sizes and a handle; destruction passes a handle
  /// and a bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_CreateSurface")]
  public static extern void ViewListenerBase_CreateSurface(HandleRef jarg1, bool jarg2, uint jarg3, uint jarg4, HandleRef jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_DestroySurface")]
  public static extern void ViewListenerBase_DestroySurface(HandleRef jarg1, HandleRef jarg2, bool jarg3);

  /// <summary>
  /// Certificate errors carry a UTF-16 URL, an int and two handles.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnCertificateError")]
  public static extern void ViewListenerBase_OnCertificateError(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, int jarg3, HandleRef jarg4, HandleRef jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnClientCertificateRequested")]
  public static extern void ViewListenerBase_OnClientCertificateRequested(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, HandleRef jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnRequestMediaStream")]
  public static extern void ViewListenerBase_OnRequestMediaStream(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// Text-input type and caret rectangle arrive as plain ints and uints with no range check.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnTextInputTypeChanged")]
  public static extern void ViewListenerBase_OnTextInputTypeChanged(HandleRef jarg1, int jarg2, bool jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnCaretRectChanged")]
  public static extern void ViewListenerBase_OnCaretRectChanged(HandleRef jarg1, uint jarg2, uint jarg3, uint jarg4, uint jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnIMEShouldCancelComposition")]
  public static extern void ViewListenerBase_OnIMEShouldCancelComposition(HandleRef jarg1);

  /// <summary>
  /// The only listener entry here that returns a value, a four-byte bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnCanCreateChildWindow")]
  public static extern bool ViewListenerBase_OnCanCreateChildWindow(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, HandleRef jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnFileSelectRequest")]
  public static extern void ViewListenerBase_OnFileSelectRequest(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// Audio streams are identified by an int in every play, pause and close call; creation passes
  /// four ints.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnAudioStreamCreated")]
  public static extern void ViewListenerBase_OnAudioStreamCreated(HandleRef jarg1, int jarg2, int jarg3, int jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnAudioStreamPlay")]
  public static extern void ViewListenerBase_OnAudioStreamPlay(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnAudioStreamPause")]
  public static extern void ViewListenerBase_OnAudioStreamPause(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_OnAudioStreamClose")]
  public static extern void ViewListenerBase_OnAudioStreamClose(HandleRef jarg1, int jarg2);

  /// <summary>
  /// Returns a bare address; director_connect attaches the managed overrides.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ViewListenerBase")]
  public static extern IntPtr new_ViewListenerBase();

  /// <summary>
  /// Hands over 32 delegates, numbered 0 to 31, by position. Reordering or dropping one routes
  /// native callbacks to the wrong managed method, and every delegate must stay reachable while the
  /// native listener can call it.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListenerBase_director_connect")]
  public static extern void ViewListenerBase_director_connect(HandleRef jarg1, ViewListenerBase.SwigDelegateViewListenerBase_0 delegate0, ViewListenerBase.SwigDelegateViewListenerBase_1 delegate1, ViewListenerBase.SwigDelegateViewListenerBase_2 delegate2, ViewListenerBase.SwigDelegateViewListenerBase_3 delegate3, ViewListenerBase.SwigDelegateViewListenerBase_4 delegate4, ViewListenerBase.SwigDelegateViewListenerBase_5 delegate5, ViewListenerBase.SwigDelegateViewListenerBase_6 delegate6, ViewListenerBase.SwigDelegateViewListenerBase_7 delegate7, ViewListenerBase.SwigDelegateViewListenerBase_8 delegate8, ViewListenerBase.SwigDelegateViewListenerBase_9 delegate9, ViewListenerBase.SwigDelegateViewListenerBase_10 delegate10, ViewListenerBase.SwigDelegateViewListenerBase_11 delegate11, ViewListenerBase.SwigDelegateViewListenerBase_12 delegate12, ViewListenerBase.SwigDelegateViewListenerBase_13 delegate13, ViewListenerBase.SwigDelegateViewListenerBase_14 delegate14, ViewListenerBase.SwigDelegateViewListenerBase_15 delegate15, ViewListenerBase.SwigDelegateViewListenerBase_16 delegate16, ViewListenerBase.SwigDelegateViewListenerBase_17 delegate17, ViewListenerBase.SwigDelegateViewListenerBase_18 delegate18, ViewListenerBase.SwigDelegateViewListenerBase_19 delegate19, ViewListenerBase.SwigDelegateViewListenerBase_20 delegate20, ViewListenerBase.SwigDelegateViewListenerBase_21 delegate21, ViewListenerBase.SwigDelegateViewListenerBase_22 delegate22, ViewListenerBase.SwigDelegateViewListenerBase_23 delegate23, ViewListenerBase.SwigDelegateViewListenerBase_24 delegate24, ViewListenerBase.SwigDelegateViewListenerBase_25 delegate25, ViewListenerBase.SwigDelegateViewListenerBase_26 delegate26, ViewListenerBase.SwigDelegateViewListenerBase_27 delegate27, ViewListenerBase.SwigDelegateViewListenerBase_28 delegate28, ViewListenerBase.SwigDelegateViewListenerBase_29 delegate29, ViewListenerBase.SwigDelegateViewListenerBase_30 delegate30, ViewListenerBase.SwigDelegateViewListenerBase_31 delegate31);

  
  /// <summary>
  /// Frees the native ViewListener object.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ViewListener")]
  public static extern void delete_ViewListener(HandleRef jarg1);

  /// <summary>
  /// In SWIG's director scheme, the plain entry dispatches virtually and can land in a managed
  /// override, while the ...SwigExplicitViewListener entry runs the native class's own
  /// implementation. A managed override that wants base behaviour must use the explicit entry, or
  /// the call comes back to itself without end.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_Release")]
  public static extern void ViewListener_Release(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_ReleaseSwigExplicitViewListener")]
  public static extern void ViewListener_ReleaseSwigExplicitViewListener(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_GetViewListenerType")]
  public static extern int ViewListener_GetViewListenerType(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_GetViewListenerTypeSwigExplicitViewListener")]
  public static extern int ViewListener_GetViewListenerTypeSwigExplicitViewListener(HandleRef jarg1);

  /// <summary>
  /// OnViewCreated, CreateSurface and DestroySurface have no explicit twin here, so only the
  /// virtual entry exists for them.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnViewCreated")]
  public static extern void ViewListener_OnViewCreated(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnDraw")]
  public static extern void ViewListener_OnDraw(HandleRef jarg1, HandleRef jarg2, bool jarg3, int jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnDrawSwigExplicitViewListener")]
  public static extern void ViewListener_OnDrawSwigExplicitViewListener(HandleRef jarg1, HandleRef jarg2, bool jarg3, int jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnFinishLoad")]
  public static extern void ViewListener_OnFinishLoad(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, int jarg5, HandleRef jarg6, uint jarg7);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnFinishLoadSwigExplicitViewListener")]
  public static extern void ViewListener_OnFinishLoadSwigExplicitViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, int jarg5, HandleRef jarg6, uint jarg7);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnFailLoad")]
  public static extern void ViewListener_OnFailLoad(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, string jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnFailLoadSwigExplicitViewListener")]
  public static extern void ViewListener_OnFailLoadSwigExplicitViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, string jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnURLRequest")]
  public static extern void ViewListener_OnURLRequest(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnURLRequestSwigExplicitViewListener")]
  public static extern void ViewListener_OnURLRequestSwigExplicitViewListener(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnReadyForBindings")]
  public static extern void ViewListener_OnReadyForBindings(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnReadyForBindingsSwigExplicitViewListener")]
  public static extern void ViewListener_OnReadyForBindingsSwigExplicitViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnBindingsReleased")]
  public static extern void ViewListener_OnBindingsReleased(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnBindingsReleasedSwigExplicitViewListener")]
  public static extern void ViewListener_OnBindingsReleasedSwigExplicitViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnStartLoading")]
  public static extern void ViewListener_OnStartLoading(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnStartLoadingSwigExplicitViewListener")]
  public static extern void ViewListener_OnStartLoadingSwigExplicitViewListener(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnStopLoading")]
  public static extern void ViewListener_OnStopLoading(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnStopLoadingSwigExplicitViewListener")]
  public static extern void ViewListener_OnStopLoadingSwigExplicitViewListener(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnNavigateTo")]
  public static extern void ViewListener_OnNavigateTo(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnNavigateToSwigExplicitViewListener")]
  public static extern void ViewListener_OnNavigateToSwigExplicitViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnError")]
  public static extern void ViewListener_OnError(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnErrorSwigExplicitViewListener")]
  public static extern void ViewListener_OnErrorSwigExplicitViewListener(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnScriptMessage")]
  public static extern void ViewListener_OnScriptMessage(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnScriptMessageSwigExplicitViewListener")]
  public static extern void ViewListener_OnScriptMessageSwigExplicitViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCursorChanged")]
  public static extern void ViewListener_OnCursorChanged(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCursorChangedSwigExplicitViewListener")]
  public static extern void ViewListener_OnCursorChangedSwigExplicitViewListener(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCallback")]
  public static extern void ViewListener_OnCallback(HandleRef jarg1, string jarg2, IntPtr jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCallbackSwigExplicitViewListener")]
  public static extern void ViewListener_OnCallbackSwigExplicitViewListener(HandleRef jarg1, string jarg2, IntPtr jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnJavaScriptMessage")]
  public static extern void ViewListener_OnJavaScriptMessage(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnJavaScriptMessageSwigExplicitViewListener")]
  public static extern void ViewListener_OnJavaScriptMessageSwigExplicitViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnGetAuthCredentials")]
  public static extern void ViewListener_OnGetAuthCredentials(HandleRef jarg1, bool jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, uint jarg4, [MarshalAs(UnmanagedType.LPWStr)] string jarg5, [MarshalAs(UnmanagedType.LPWStr)] string jarg6);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnGetAuthCredentialsSwigExplicitViewListener")]
  public static extern void ViewListener_OnGetAuthCredentialsSwigExplicitViewListener(HandleRef jarg1, bool jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, uint jarg4, [MarshalAs(UnmanagedType.LPWStr)] string jarg5, [MarshalAs(UnmanagedType.LPWStr)] string jarg6);

  /// <summary>
  /// Like OnViewCreated, the surface entries have only the virtual form.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_CreateSurface")]
  public static extern void ViewListener_CreateSurface(HandleRef jarg1, bool jarg2, uint jarg3, uint jarg4, HandleRef jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_DestroySurface")]
  public static extern void ViewListener_DestroySurface(HandleRef jarg1, HandleRef jarg2, bool jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCertificateError")]
  public static extern void ViewListener_OnCertificateError(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, int jarg3, HandleRef jarg4, HandleRef jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCertificateErrorSwigExplicitViewListener")]
  public static extern void ViewListener_OnCertificateErrorSwigExplicitViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, int jarg3, HandleRef jarg4, HandleRef jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnClientCertificateRequested")]
  public static extern void ViewListener_OnClientCertificateRequested(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, HandleRef jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnClientCertificateRequestedSwigExplicitViewListener")]
  public static extern void ViewListener_OnClientCertificateRequestedSwigExplicitViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, HandleRef jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnRequestMediaStream")]
  public static extern void ViewListener_OnRequestMediaStream(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnRequestMediaStreamSwigExplicitViewListener")]
  public static extern void ViewListener_OnRequestMediaStreamSwigExplicitViewListener(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnTextInputTypeChanged")]
  public static extern void ViewListener_OnTextInputTypeChanged(HandleRef jarg1, int jarg2, bool jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnTextInputTypeChangedSwigExplicitViewListener")]
  public static extern void ViewListener_OnTextInputTypeChangedSwigExplicitViewListener(HandleRef jarg1, int jarg2, bool jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCaretRectChanged")]
  public static extern void ViewListener_OnCaretRectChanged(HandleRef jarg1, uint jarg2, uint jarg3, uint jarg4, uint jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCaretRectChangedSwigExplicitViewListener")]
  public static extern void ViewListener_OnCaretRectChangedSwigExplicitViewListener(HandleRef jarg1, uint jarg2, uint jarg3, uint jarg4, uint jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnIMEShouldCancelComposition")]
  public static extern void ViewListener_OnIMEShouldCancelComposition(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnIMEShouldCancelCompositionSwigExplicitViewListener")]
  public static extern void ViewListener_OnIMEShouldCancelCompositionSwigExplicitViewListener(HandleRef jarg1);

  /// <summary>
  /// Both forms return a four-byte bool, unlike the other listener entries.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCanCreateChildWindow")]
  public static extern bool ViewListener_OnCanCreateChildWindow(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, HandleRef jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnCanCreateChildWindowSwigExplicitViewListener")]
  public static extern bool ViewListener_OnCanCreateChildWindowSwigExplicitViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, HandleRef jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnFileSelectRequest")]
  public static extern void ViewListener_OnFileSelectRequest(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnFileSelectRequestSwigExplicitViewListener")]
  public static extern void ViewListener_OnFileSelectRequestSwigExplicitViewListener(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnAudioStreamCreated")]
  public static extern void ViewListener_OnAudioStreamCreated(HandleRef jarg1, int jarg2, int jarg3, int jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnAudioStreamCreatedSwigExplicitViewListener")]
  public static extern void ViewListener_OnAudioStreamCreatedSwigExplicitViewListener(HandleRef jarg1, int jarg2, int jarg3, int jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnAudioStreamPlay")]
  public static extern void ViewListener_OnAudioStreamPlay(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnAudioStreamPlaySwigExplicitViewListener")]
  public static extern void ViewListener_OnAudioStreamPlaySwigExplicitViewListener(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnAudioStreamPause")]
  public static extern void ViewListener_OnAudioStreamPause(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnAudioStreamPauseSwigExplicitViewListener")]
  public static extern void ViewListener_OnAudioStreamPauseSwigExplicitViewListener(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnAudioStreamClose")]
  public static extern void ViewListener_OnAudioStreamClose(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_OnAudioStreamCloseSwigExplicitViewListener")]
  public static extern void ViewListener_OnAudioStreamCloseSwigExplicitViewListener(HandleRef jarg1, int jarg2);

  /// <summary>
  /// Returns a bare address for a new native listener.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ViewListener")]
  public static extern IntPtr new_ViewListener();

  /// <summary>
  /// Also takes 32 delegates by position, with the same ordering and lifetime rules as
  /// ViewListenerBase.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_director_connect")]
  public static extern void ViewListener_director_connect(HandleRef jarg1, ViewListener.SwigDelegateViewListener_0 delegate0, ViewListener.SwigDelegateViewListener_1 delegate1, ViewListener.SwigDelegateViewListener_2 delegate2, ViewListener.SwigDelegateViewListener_3 delegate3, ViewListener.SwigDelegateViewListener_4 delegate4, ViewListener.SwigDelegateViewListener_5 delegate5, ViewListener.SwigDelegateViewListener_6 delegate6, ViewListener.SwigDelegateViewListener_7 delegate7, ViewListener.SwigDelegateViewListener_8 delegate8, ViewListener.SwigDelegateViewListener_9 delegate9, ViewListener.SwigDelegateViewListener_10 delegate10, ViewListener.SwigDelegateViewListener_11 delegate11, ViewListener.SwigDelegateViewListener_12 delegate12, ViewListener.SwigDelegateViewListener_13 delegate13, ViewListener.SwigDelegateViewListener_14 delegate14, ViewListener.SwigDelegateViewListener_15 delegate15, ViewListener.SwigDelegateViewListener_16 delegate16, ViewListener.SwigDelegateViewListener_17 delegate17, ViewListener.SwigDelegateViewListener_18 delegate18, ViewListener.SwigDelegateViewListener_19 delegate19, ViewListener.SwigDelegateViewListener_20 delegate20, ViewListener.SwigDelegateViewListener_21 delegate21, ViewListener.SwigDelegateViewListener_22 delegate22, ViewListener.SwigDelegateViewListener_23 delegate23, ViewListener.SwigDelegateViewListener_24 delegate24, ViewListener.SwigDelegateViewListener_25 delegate25, ViewListener.SwigDelegateViewListener_26 delegate26, ViewListener.SwigDelegateViewListener_27 delegate27, ViewListener.SwigDelegateViewListener_28 delegate28, ViewListener.SwigDelegateViewListener_29 delegate29, ViewListener.SwigDelegateViewListener_30 delegate30, ViewListener.SwigDelegateViewListener_31 delegate31);

  
  /// <summary>
  /// Two raw pointers, each followed by its own uint count parameter. The marshaler copies neither,
  /// so the memory behind them is read in place.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListenerBase_OnHistoryObtained")]
  public static extern void BrowserViewListenerBase_OnHistoryObtained(HandleRef jarg1, System.IntPtr jarg2, uint jarg2Length, System.IntPtr jarg4, uint jarg4Length);

  /// <summary>
  /// Returns a bare address; delete_BrowserViewListenerBase is the matching free.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_BrowserViewListenerBase")]
  public static extern IntPtr new_BrowserViewListenerBase();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_BrowserViewListenerBase")]
  public static extern void delete_BrowserViewListenerBase(HandleRef jarg1);

  /// <summary>
  /// Takes 33 delegates, numbered 0 to 32, one more than the view-listener bases. Position decides
  /// which managed method each native callback reaches.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListenerBase_director_connect")]
  public static extern void BrowserViewListenerBase_director_connect(HandleRef jarg1, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_0 delegate0, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_1 delegate1, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_2 delegate2, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_3 delegate3, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_4 delegate4, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_5 delegate5, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_6 delegate6, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_7 delegate7, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_8 delegate8, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_9 delegate9, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_10 delegate10, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_11 delegate11, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_12 delegate12, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_13 delegate13, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_14 delegate14, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_15 delegate15, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_16 delegate16, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_17 delegate17, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_18 delegate18, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_19 delegate19, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_20 delegate20, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_21 delegate21, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_22 delegate22, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_23 delegate23, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_24 delegate24, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_25 delegate25, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_26 delegate26, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_27 delegate27, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_28 delegate28, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_29 delegate29, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_30 delegate30, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_31 delegate31, BrowserViewListenerBase.SwigDelegateBrowserViewListenerBase_32 delegate32);

  
  /// <summary>
  /// Frees the native BrowserViewListener.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_BrowserViewListener")]
  public static extern void delete_BrowserViewListener(HandleRef jarg1);

  /// <summary>
  /// Most BrowserViewListener methods again come in pairs: a virtual entry and a
  /// ...SwigExplicitBrowserViewListener entry that runs the native implementation directly.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_GetViewListenerType")]
  public static extern int BrowserViewListener_GetViewListenerType(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_GetViewListenerTypeSwigExplicitBrowserViewListener")]
  public static extern int BrowserViewListener_GetViewListenerTypeSwigExplicitBrowserViewListener(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_Release")]
  public static extern void BrowserViewListener_Release(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_ReleaseSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_ReleaseSwigExplicitBrowserViewListener(HandleRef jarg1);

  /// <summary>
  /// OnViewCreated has no explicit twin, as in ViewListener.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnViewCreated")]
  public static extern void BrowserViewListener_OnViewCreated(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnDraw")]
  public static extern void BrowserViewListener_OnDraw(HandleRef jarg1, HandleRef jarg2, bool jarg3, int jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnDrawSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnDrawSwigExplicitBrowserViewListener(HandleRef jarg1, HandleRef jarg2, bool jarg3, int jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnFinishLoad")]
  public static extern void BrowserViewListener_OnFinishLoad(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, int jarg5, HandleRef jarg6, uint jarg7);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnFinishLoadSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnFinishLoadSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, int jarg5, HandleRef jarg6, uint jarg7);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnFailLoad")]
  public static extern void BrowserViewListener_OnFailLoad(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, string jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnFailLoadSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnFailLoadSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4, string jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnURLRequest")]
  public static extern void BrowserViewListener_OnURLRequest(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnURLRequestSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnURLRequestSwigExplicitBrowserViewListener(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnReadyForBindings")]
  public static extern void BrowserViewListener_OnReadyForBindings(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnReadyForBindingsSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnReadyForBindingsSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnBindingsReleased")]
  public static extern void BrowserViewListener_OnBindingsReleased(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnBindingsReleasedSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnBindingsReleasedSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, bool jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnStartLoading")]
  public static extern void BrowserViewListener_OnStartLoading(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnStartLoadingSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnStartLoadingSwigExplicitBrowserViewListener(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnStopLoading")]
  public static extern void BrowserViewListener_OnStopLoading(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnStopLoadingSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnStopLoadingSwigExplicitBrowserViewListener(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnNavigateTo")]
  public static extern void BrowserViewListener_OnNavigateTo(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnNavigateToSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnNavigateToSwigExplicitBrowserViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnError")]
  public static extern void BrowserViewListener_OnError(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnErrorSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnErrorSwigExplicitBrowserViewListener(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnScriptMessage")]
  public static extern void BrowserViewListener_OnScriptMessage(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnScriptMessageSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnScriptMessageSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCursorChanged")]
  public static extern void BrowserViewListener_OnCursorChanged(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCursorChangedSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnCursorChangedSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCallback")]
  public static extern void BrowserViewListener_OnCallback(HandleRef jarg1, string jarg2, IntPtr jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCallbackSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnCallbackSwigExplicitBrowserViewListener(HandleRef jarg1, string jarg2, IntPtr jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnJavaScriptMessage")]
  public static extern void BrowserViewListener_OnJavaScriptMessage(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnJavaScriptMessageSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnJavaScriptMessageSwigExplicitBrowserViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnGetAuthCredentials")]
  public static extern void BrowserViewListener_OnGetAuthCredentials(HandleRef jarg1, bool jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, uint jarg4, [MarshalAs(UnmanagedType.LPWStr)] string jarg5, [MarshalAs(UnmanagedType.LPWStr)] string jarg6);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnGetAuthCredentialsSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnGetAuthCredentialsSwigExplicitBrowserViewListener(HandleRef jarg1, bool jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, uint jarg4, [MarshalAs(UnmanagedType.LPWStr)] string jarg5, [MarshalAs(UnmanagedType.LPWStr)] string jarg6);

  /// <summary>
  /// CreateSurface and DestroySurface have only the virtual form here too.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_CreateSurface")]
  public static extern void BrowserViewListener_CreateSurface(HandleRef jarg1, bool jarg2, uint jarg3, uint jarg4, HandleRef jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_DestroySurface")]
  public static extern void BrowserViewListener_DestroySurface(HandleRef jarg1, HandleRef jarg2, bool jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCertificateError")]
  public static extern void BrowserViewListener_OnCertificateError(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, int jarg3, HandleRef jarg4, HandleRef jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCertificateErrorSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnCertificateErrorSwigExplicitBrowserViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, int jarg3, HandleRef jarg4, HandleRef jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnRequestMediaStream")]
  public static extern void BrowserViewListener_OnRequestMediaStream(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnRequestMediaStreamSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnRequestMediaStreamSwigExplicitBrowserViewListener(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnClientCertificateRequested")]
  public static extern void BrowserViewListener_OnClientCertificateRequested(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, HandleRef jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnClientCertificateRequestedSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnClientCertificateRequestedSwigExplicitBrowserViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, HandleRef jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnTextInputTypeChanged")]
  public static extern void BrowserViewListener_OnTextInputTypeChanged(HandleRef jarg1, int jarg2, bool jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnTextInputTypeChangedSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnTextInputTypeChangedSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2, bool jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCaretRectChanged")]
  public static extern void BrowserViewListener_OnCaretRectChanged(HandleRef jarg1, uint jarg2, uint jarg3, uint jarg4, uint jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCaretRectChangedSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnCaretRectChangedSwigExplicitBrowserViewListener(HandleRef jarg1, uint jarg2, uint jarg3, uint jarg4, uint jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnIMEShouldCancelComposition")]
  public static extern void BrowserViewListener_OnIMEShouldCancelComposition(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnIMEShouldCancelCompositionSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnIMEShouldCancelCompositionSwigExplicitBrowserViewListener(HandleRef jarg1);

  /// <summary>
  /// History arrives as two pointer-and-count pairs, in both the virtual and the explicit form.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnHistoryObtained")]
  public static extern void BrowserViewListener_OnHistoryObtained(HandleRef jarg1, System.IntPtr jarg2, uint jarg2Length, System.IntPtr jarg4, uint jarg4Length);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnHistoryObtainedSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnHistoryObtainedSwigExplicitBrowserViewListener(HandleRef jarg1, System.IntPtr jarg2, uint jarg2Length, System.IntPtr jarg4, uint jarg4Length);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnFileSelectRequest")]
  public static extern void BrowserViewListener_OnFileSelectRequest(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnFileSelectRequestSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnFileSelectRequestSwigExplicitBrowserViewListener(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCanCreateChildWindow")]
  public static extern bool BrowserViewListener_OnCanCreateChildWindow(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, HandleRef jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnCanCreateChildWindowSwigExplicitBrowserViewListener")]
  public static extern bool BrowserViewListener_OnCanCreateChildWindowSwigExplicitBrowserViewListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, HandleRef jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnAudioStreamCreated")]
  public static extern void BrowserViewListener_OnAudioStreamCreated(HandleRef jarg1, int jarg2, int jarg3, int jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnAudioStreamCreatedSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnAudioStreamCreatedSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2, int jarg3, int jarg4, int jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnAudioStreamPlay")]
  public static extern void BrowserViewListener_OnAudioStreamPlay(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnAudioStreamPlaySwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnAudioStreamPlaySwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnAudioStreamPause")]
  public static extern void BrowserViewListener_OnAudioStreamPause(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnAudioStreamPauseSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnAudioStreamPauseSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnAudioStreamClose")]
  public static extern void BrowserViewListener_OnAudioStreamClose(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_OnAudioStreamCloseSwigExplicitBrowserViewListener")]
  public static extern void BrowserViewListener_OnAudioStreamCloseSwigExplicitBrowserViewListener(HandleRef jarg1, int jarg2);

  /// <summary>
  /// Returns a bare address for a new native browser listener.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_BrowserViewListener")]
  public static extern IntPtr new_BrowserViewListener();

  /// <summary>
  /// Takes 33 delegates by position; all of them must stay reachable while the native listener can
  /// call back.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_director_connect")]
  public static extern void BrowserViewListener_director_connect(HandleRef jarg1, BrowserViewListener.SwigDelegateBrowserViewListener_0 delegate0, BrowserViewListener.SwigDelegateBrowserViewListener_1 delegate1, BrowserViewListener.SwigDelegateBrowserViewListener_2 delegate2, BrowserViewListener.SwigDelegateBrowserViewListener_3 delegate3, BrowserViewListener.SwigDelegateBrowserViewListener_4 delegate4, BrowserViewListener.SwigDelegateBrowserViewListener_5 delegate5, BrowserViewListener.SwigDelegateBrowserViewListener_6 delegate6, BrowserViewListener.SwigDelegateBrowserViewListener_7 delegate7, BrowserViewListener.SwigDelegateBrowserViewListener_8 delegate8, BrowserViewListener.SwigDelegateBrowserViewListener_9 delegate9, BrowserViewListener.SwigDelegateBrowserViewListener_10 delegate10, BrowserViewListener.SwigDelegateBrowserViewListener_11 delegate11, BrowserViewListener.SwigDelegateBrowserViewListener_12 delegate12, BrowserViewListener.SwigDelegateBrowserViewListener_13 delegate13, BrowserViewListener.SwigDelegateBrowserViewListener_14 delegate14, BrowserViewListener.SwigDelegateBrowserViewListener_15 delegate15, BrowserViewListener.SwigDelegateBrowserViewListener_16 delegate16, BrowserViewListener.SwigDelegateBrowserViewListener_17 delegate17, BrowserViewListener.SwigDelegateBrowserViewListener_18 delegate18, BrowserViewListener.SwigDelegateBrowserViewListener_19 delegate19, BrowserViewListener.SwigDelegateBrowserViewListener_20 delegate20, BrowserViewListener.SwigDelegateBrowserViewListener_21 delegate21, BrowserViewListener.SwigDelegateBrowserViewListener_22 delegate22, BrowserViewListener.SwigDelegateBrowserViewListener_23 delegate23, BrowserViewListener.SwigDelegateBrowserViewListener_24 delegate24, BrowserViewListener.SwigDelegateBrowserViewListener_25 delegate25, BrowserViewListener.SwigDelegateBrowserViewListener_26 delegate26, BrowserViewListener.SwigDelegateBrowserViewListener_27 delegate27, BrowserViewListener.SwigDelegateBrowserViewListener_28 delegate28, BrowserViewListener.SwigDelegateBrowserViewListener_29 delegate29, BrowserViewListener.SwigDelegateBrowserViewListener_30 delegate30, BrowserViewListener.SwigDelegateBrowserViewListener_31 delegate31, BrowserViewListener.SwigDelegateBrowserViewListener_32 delegate32);

  
  /// <summary>
  /// ContextReady has only a virtual entry, while the other ContextListener methods are paired with
  /// ...SwigExplicitContextListener entries.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_ContextReady")]
  public static extern void ContextListener_ContextReady(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnError")]
  public static extern void ContextListener_OnError(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnErrorSwigExplicitContextListener")]
  public static extern void ContextListener_OnErrorSwigExplicitContextListener(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// Download start reports back a four-byte bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnDownloadStarted")]
  public static extern bool ContextListener_OnDownloadStarted(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnDownloadStartedSwigExplicitContextListener")]
  public static extern bool ContextListener_OnDownloadStartedSwigExplicitContextListener(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// Completion passes a raw pointer and a uint alongside the download handle; the runtime copies
  /// nothing behind the pointer.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnDownloadComplete")]
  public static extern void ContextListener_OnDownloadComplete(HandleRef jarg1, HandleRef jarg2, IntPtr jarg3, uint jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnDownloadCompleteSwigExplicitContextListener")]
  public static extern void ContextListener_OnDownloadCompleteSwigExplicitContextListener(HandleRef jarg1, HandleRef jarg2, IntPtr jarg3, uint jarg4);

  /// <summary>
  /// Failure carries an int alongside the download handle.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnDownloadFailed")]
  public static extern void ContextListener_OnDownloadFailed(HandleRef jarg1, HandleRef jarg2, int jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnDownloadFailedSwigExplicitContextListener")]
  public static extern void ContextListener_OnDownloadFailedSwigExplicitContextListener(HandleRef jarg1, HandleRef jarg2, int jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnSubscriptionCheckDone")]
  public static extern void ContextListener_OnSubscriptionCheckDone(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnSubscriptionCheckDoneSwigExplicitContextListener")]
  public static extern void ContextListener_OnSubscriptionCheckDoneSwigExplicitContextListener(HandleRef jarg1, HandleRef jarg2);

  /// <summary>
  /// The saved-cookies location arrives as UTF-16.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnCookiesSaved")]
  public static extern void ContextListener_OnCookiesSaved(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_OnCookiesSavedSwigExplicitContextListener")]
  public static extern void ContextListener_OnCookiesSavedSwigExplicitContextListener(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  /// <summary>
  /// Returns a bare address; delete_ContextListener is the matching free.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ContextListener")]
  public static extern IntPtr new_ContextListener();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ContextListener")]
  public static extern void delete_ContextListener(HandleRef jarg1);

  /// <summary>
  /// Takes 7 delegates, numbered 0 to 6, by position, under the same lifetime rule as the other
  /// director connections.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextListener_director_connect")]
  public static extern void ContextListener_director_connect(HandleRef jarg1, ContextListener.SwigDelegateContextListener_0 delegate0, ContextListener.SwigDelegateContextListener_1 delegate1, ContextListener.SwigDelegateContextListener_2 delegate2, ContextListener.SwigDelegateContextListener_3 delegate3, ContextListener.SwigDelegateContextListener_4 delegate4, ContextListener.SwigDelegateContextListener_5 delegate5, ContextListener.SwigDelegateContextListener_6 delegate6);

  
  /// <summary>
  /// Paths such as the cookies resource, cache, local storage and additional host options are set
  /// as UTF-16 and read back as bare IntPtr values, while the custom user-agent and subscription
  /// fields are ANSI strings that the marshaler copies and frees on return.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ContextSettingsBase")]
  public static extern IntPtr new_ContextSettingsBase();

  /// <summary>
  /// Proxy and cookie switches are four-byte bools.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_EnableProxy_set")]
  public static extern void ContextSettingsBase_EnableProxy_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_EnableProxy_get")]
  public static extern bool ContextSettingsBase_EnableProxy_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_AllowCookies_set")]
  public static extern void ContextSettingsBase_AllowCookies_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_AllowCookies_get")]
  public static extern bool ContextSettingsBase_AllowCookies_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_CookiesResource_set")]
  public static extern void ContextSettingsBase_CookiesResource_set(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_CookiesResource_get")]
  public static extern IntPtr ContextSettingsBase_CookiesResource_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_CachePath_set")]
  public static extern void ContextSettingsBase_CachePath_set(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_CachePath_get")]
  public static extern IntPtr ContextSettingsBase_CachePath_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_HTML5LocalStoragePath_set")]
  public static extern void ContextSettingsBase_HTML5LocalStoragePath_set(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_HTML5LocalStoragePath_get")]
  public static extern IntPtr ContextSettingsBase_HTML5LocalStoragePath_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_ForceDisablePluginFullscreen_set")]
  public static extern void ContextSettingsBase_ForceDisablePluginFullscreen_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_ForceDisablePluginFullscreen_get")]
  public static extern bool ContextSettingsBase_ForceDisablePluginFullscreen_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_DisableWebSecurity_set")]
  public static extern void ContextSettingsBase_DisableWebSecurity_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_DisableWebSecurity_get")]
  public static extern bool ContextSettingsBase_DisableWebSecurity_get(HandleRef jarg1);

  /// <summary>
  /// The debugger port is a plain int; a value outside 0 to 65535 passes unchanged.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_DebuggerPort_set")]
  public static extern void ContextSettingsBase_DebuggerPort_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_DebuggerPort_get")]
  public static extern int ContextSettingsBase_DebuggerPort_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_EnableClientAudioPlayback_set")]
  public static extern void ContextSettingsBase_EnableClientAudioPlayback_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_EnableClientAudioPlayback_get")]
  public static extern bool ContextSettingsBase_EnableClientAudioPlayback_get(HandleRef jarg1);

  /// <summary>
  /// The user-agent selector is an int, separate from the custom user-agent string below.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_UserAgent_set")]
  public static extern void ContextSettingsBase_UserAgent_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_UserAgent_get")]
  public static extern int ContextSettingsBase_UserAgent_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_CustomUserAgentString_set")]
  public static extern void ContextSettingsBase_CustomUserAgentString_set(HandleRef jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_CustomUserAgentString_get")]
  public static extern string ContextSettingsBase_CustomUserAgentString_get(HandleRef jarg1);

  /// <summary>
  /// Subscription email and key go as ANSI and come back as freshly copied managed strings.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_SubscriptionEmail_set")]
  public static extern void ContextSettingsBase_SubscriptionEmail_set(HandleRef jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_SubscriptionEmail_get")]
  public static extern string ContextSettingsBase_SubscriptionEmail_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_SubscriptionKey_set")]
  public static extern void ContextSettingsBase_SubscriptionKey_set(HandleRef jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_SubscriptionKey_get")]
  public static extern string ContextSettingsBase_SubscriptionKey_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_AdditionalHostOptions_set")]
  public static extern void ContextSettingsBase_AdditionalHostOptions_set(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_AdditionalHostOptions_get")]
  public static extern IntPtr ContextSettingsBase_AdditionalHostOptions_get(HandleRef jarg1);

  /// <summary>
  /// The display adapter id is an unsigned 32-bit value.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_DisplayAdapterID_set")]
  public static extern void ContextSettingsBase_DisplayAdapterID_set(HandleRef jarg1, uint jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettingsBase_DisplayAdapterID_get")]
  public static extern uint ContextSettingsBase_DisplayAdapterID_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ContextSettingsBase")]
  public static extern void delete_ContextSettingsBase(HandleRef jarg1);

  
  /// <summary>
  /// Host directory and minidump folder are set as UTF-16 and read back as bare IntPtr values; the
  /// app group name is an ANSI string.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_FactorySettingsBase")]
  public static extern IntPtr new_FactorySettingsBase();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_HostDirectory_set")]
  public static extern void FactorySettingsBase_HostDirectory_set(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_HostDirectory_get")]
  public static extern IntPtr FactorySettingsBase_HostDirectory_get(HandleRef jarg1);

  /// <summary>
  /// The minidump and codec switches are four-byte bools.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_WriteMinidumps_set")]
  public static extern void FactorySettingsBase_WriteMinidumps_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_WriteMinidumps_get")]
  public static extern bool FactorySettingsBase_WriteMinidumps_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_MinidumpFolder_set")]
  public static extern void FactorySettingsBase_MinidumpFolder_set(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_MinidumpFolder_get")]
  public static extern IntPtr FactorySettingsBase_MinidumpFolder_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_EnableSupportForProprietaryCodecs_set")]
  public static extern void FactorySettingsBase_EnableSupportForProprietaryCodecs_set(HandleRef jarg1, bool jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_EnableSupportForProprietaryCodecs_get")]
  public static extern bool FactorySettingsBase_EnableSupportForProprietaryCodecs_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_AppGroupName_set")]
  public static extern void FactorySettingsBase_AppGroupName_set(HandleRef jarg1, string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettingsBase_AppGroupName_get")]
  public static extern string FactorySettingsBase_AppGroupName_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_FactorySettingsBase")]
  public static extern void delete_FactorySettingsBase(HandleRef jarg1);

  
  /// <summary>
  /// The interface type is an int, while the focus window and the D3D object are raw IntPtr values
  /// whose lifetime the runtime does not track.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_RenderingParameters")]
  public static extern IntPtr new_RenderingParameters();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_RenderingParameters_D3DInterfaceType_set")]
  public static extern void RenderingParameters_D3DInterfaceType_set(HandleRef jarg1, int jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_RenderingParameters_D3DInterfaceType_get")]
  public static extern int RenderingParameters_D3DInterfaceType_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_RenderingParameters_SetFocusWindow")]
  public static extern void RenderingParameters_SetFocusWindow(HandleRef jarg1, IntPtr jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_RenderingParameters_SetD3DObject")]
  public static extern void RenderingParameters_SetD3DObject(HandleRef jarg1, IntPtr jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_RenderingParameters")]
  public static extern void delete_RenderingParameters(HandleRef jarg1);

  
  /// <summary>
  /// Uninitialize reports back a four-byte bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContext_Uninitialize")]
  public static extern bool ViewContext_Uninitialize(HandleRef jarg1);

  /// <summary>
  /// Update and FetchSurfaces take only the context handle.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContext_Update")]
  public static extern void ViewContext_Update(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContext_FetchSurfaces")]
  public static extern void ViewContext_FetchSurfaces(HandleRef jarg1);

  /// <summary>
  /// Two CreateView overloads map to separate exports; the second adds a trailing UTF-16 string.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContext_CreateView__SWIG_0")]
  public static extern void ViewContext_CreateView__SWIG_0(HandleRef jarg1, HandleRef jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, HandleRef jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContext_CreateView__SWIG_1")]
  public static extern void ViewContext_CreateView__SWIG_1(HandleRef jarg1, HandleRef jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, HandleRef jarg4, [MarshalAs(UnmanagedType.LPWStr)] string jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContext_SaveCookies")]
  public static extern bool ViewContext_SaveCookies(HandleRef jarg1);

  /// <summary>
  /// Add and Remove take the same argument list: three UTF-16 strings and a bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContext_AddCrossOriginWhitelistEntry")]
  public static extern void ViewContext_AddCrossOriginWhitelistEntry(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, bool jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContext_RemoveCrossOriginWhitelistEntry")]
  public static extern void ViewContext_RemoveCrossOriginWhitelistEntry(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4, bool jarg5);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContext_ClearCrossOriginWhitelist")]
  public static extern void ViewContext_ClearCrossOriginWhitelist(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ViewContext")]
  public static extern void delete_ViewContext(HandleRef jarg1);

  
  /// <summary>
  /// Four CreateViewContext overloads take three, two, one or no extra handles after the factory
  /// handle, and each returns a bare address.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContextFactory_CreateViewContext__SWIG_0")]
  public static extern IntPtr ViewContextFactory_CreateViewContext__SWIG_0(HandleRef jarg1, HandleRef jarg2, HandleRef jarg3, HandleRef jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContextFactory_CreateViewContext__SWIG_1")]
  public static extern IntPtr ViewContextFactory_CreateViewContext__SWIG_1(HandleRef jarg1, HandleRef jarg2, HandleRef jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContextFactory_CreateViewContext__SWIG_2")]
  public static extern IntPtr ViewContextFactory_CreateViewContext__SWIG_2(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContextFactory_CreateViewContext__SWIG_3")]
  public static extern IntPtr ViewContextFactory_CreateViewContext__SWIG_3(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContextFactory_Destroy")]
  public static extern void ViewContextFactory_Destroy(HandleRef jarg1);

  /// <summary>
  /// Returns two raw addresses: one as the result and one written through the out parameter into
  /// the caller's variable.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContextFactory_CreateSharedTexture")]
  public static extern IntPtr ViewContextFactory_CreateSharedTexture(HandleRef jarg1, uint jarg2, uint jarg3, out IntPtr jarg4);

  /// <summary>
  /// Destroying a shared texture and copying a shared surface both report a four-byte bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContextFactory_DestroySharedTexture")]
  public static extern bool ViewContextFactory_DestroySharedTexture(HandleRef jarg1, HandleRef jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewContextFactory_CopySharedSurface")]
  public static extern bool ViewContextFactory_CopySharedSurface(HandleRef jarg1, HandleRef jarg2, IntPtr jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ViewContextFactory")]
  public static extern void delete_ViewContextFactory(HandleRef jarg1);

  
  /// <summary>
  /// Static checks taking a single int and returning a bool; Exact and Compatible are separate
  /// exports.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CheckUISDKVersionExact")]
  public static extern bool CheckUISDKVersionExact(int jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CheckUISDKVersionCompatible")]
  public static extern bool CheckUISDKVersionCompatible(int jarg1);

  /// <summary>
  /// Returns a bare address; delete_ContextSettings is the matching free.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_ContextSettings")]
  public static extern IntPtr new_ContextSettings();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ContextSettings")]
  public static extern void delete_ContextSettings(HandleRef jarg1);

  /// <summary>
  /// Cookie, cache and storage paths go as UTF-16; the custom user-agent string goes as ANSI.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettings_SetCookiesResource")]
  public static extern void ContextSettings_SetCookiesResource(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettings_SetCachePath")]
  public static extern void ContextSettings_SetCachePath(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettings_SetHTML5LocalStoragePath")]
  public static extern void ContextSettings_SetHTML5LocalStoragePath(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettings_SetCustomUserAgentString")]
  public static extern void ContextSettings_SetCustomUserAgentString(HandleRef jarg1, string jarg2);

  /// <summary>
  /// Protocol names go as an array of narrow char pointers, valid only during the call, with a
  /// separate int count that is not derived from the array.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettings_SetProtocolNames")]
  public static extern void ContextSettings_SetProtocolNames(HandleRef jarg1, string[] jarg2, int jarg3);

  /// <summary>
  /// The array is kept available for this call only, but the addresses inside it are raw, so the
  /// objects they name must stay alive for as long as native code uses them.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettings_SetFileHandlers")]
  public static extern void ContextSettings_SetFileHandlers(HandleRef jarg1, IntPtr[] jarg2, int jarg3);

  /// <summary>
  /// Returns the base-class address of a ContextSettings object, computed natively.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ContextSettings_SWIGUpcast")]
  public static extern IntPtr ContextSettings_SWIGUpcast(IntPtr jarg1);

  /// <summary>
  /// Returns a bare address; delete_FactorySettings is the matching free.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_FactorySettings")]
  public static extern IntPtr new_FactorySettings();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_FactorySettings")]
  public static extern void delete_FactorySettings(HandleRef jarg1);

  /// <summary>
  /// Host directory and minidump folder go as UTF-16; the app group name goes as ANSI.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettings_SetHostDirectory")]
  public static extern void FactorySettings_SetHostDirectory(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettings_SetMinidumpFolder")]
  public static extern void FactorySettings_SetMinidumpFolder(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettings_SetAppGroupName")]
  public static extern void FactorySettings_SetAppGroupName(HandleRef jarg1, string jarg2);

  /// <summary>
  /// Returns the base-class address of a FactorySettings object, computed natively.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FactorySettings_SWIGUpcast")]
  public static extern IntPtr FactorySettings_SWIGUpcast(IntPtr jarg1);

  /// <summary>
  /// Sends an ANSI name, two uints and a byte array. The array carries no length of its own across
  /// the boundary, so native code learns its size only from another argument, and the bytes are
  /// available only for the duration of the call.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_DotNetBinder_RawEvent")]
  public static extern void DotNetBinder_RawEvent(HandleRef jarg1, string jarg2, uint jarg3, uint jarg4, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] jarg5);

  /// <summary>
  /// Same byte-array rule: the contents are available only during the call.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_DotNetBinder_RawResult")]
  public static extern void DotNetBinder_RawResult(HandleRef jarg1, uint jarg2, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] jarg3);

  /// <summary>
  /// The callback delegate must stay reachable while the binder can still call it; the trailing
  /// uint passes by value.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_DotNetBinder_SetBindingsReadyCallback")]
  public static extern void DotNetBinder_SetBindingsReadyCallback(HandleRef jarg1, DotNetBinder.BindingsCallback jarg2, uint jarg3);

  /// <summary>
  /// Same delegate-lifetime rule for the bindings-released callback.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_DotNetBinder_SetBindingsReleasedCallback")]
  public static extern void DotNetBinder_SetBindingsReleasedCallback(HandleRef jarg1, DotNetBinder.BindingsCallback jarg2, uint jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_DotNetBinder")]
  public static extern void delete_DotNetBinder(HandleRef jarg1);

  
  /// <summary>
  /// Principal name fields come back as bare IntPtr values.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_CommonName_get")]
  public static extern IntPtr CertificatePrincipal_CommonName_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_LocalityName_get")]
  public static extern IntPtr CertificatePrincipal_LocalityName_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_StateOrProvinceName_get")]
  public static extern IntPtr CertificatePrincipal_StateOrProvinceName_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_CountryName_get")]
  public static extern IntPtr CertificatePrincipal_CountryName_get(HandleRef jarg1);

  /// <summary>
  /// The count fields have setters while the array getters do not. Changing a count from managed
  /// code changes how far a reader relying on it walks the array, with no matching change to the
  /// array itself.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_StreetAddressesCount_set")]
  public static extern void CertificatePrincipal_StreetAddressesCount_set(HandleRef jarg1, uint jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_StreetAddressesCount_get")]
  public static extern uint CertificatePrincipal_StreetAddressesCount_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_OrganizationNamesCount_set")]
  public static extern void CertificatePrincipal_OrganizationNamesCount_set(HandleRef jarg1, uint jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_OrganizationNamesCount_get")]
  public static extern uint CertificatePrincipal_OrganizationNamesCount_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_OrganizationUnitNamesCount_set")]
  public static extern void CertificatePrincipal_OrganizationUnitNamesCount_set(HandleRef jarg1, uint jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_OrganizationUnitNamesCount_get")]
  public static extern uint CertificatePrincipal_OrganizationUnitNamesCount_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_DomainComponentsCount_set")]
  public static extern void CertificatePrincipal_DomainComponentsCount_set(HandleRef jarg1, uint jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_DomainComponentsCount_get")]
  public static extern uint CertificatePrincipal_DomainComponentsCount_get(HandleRef jarg1);

  /// <summary>
  /// Each array comes back as a bare address; its element count is read through the matching
  /// _Count_get call.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_GetStreetAddresses")]
  public static extern IntPtr CertificatePrincipal_GetStreetAddresses(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_GetOrganizationNames")]
  public static extern IntPtr CertificatePrincipal_GetOrganizationNames(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_GetOrganizationUnitNames")]
  public static extern IntPtr CertificatePrincipal_GetOrganizationUnitNames(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificatePrincipal_GetDomainComponents")]
  public static extern IntPtr CertificatePrincipal_GetDomainComponents(HandleRef jarg1);

  
  /// <summary>
  /// The serial-number length and the serial-number address come from separate calls.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Certificate_SerialNumberLength_get")]
  public static extern uint Certificate_SerialNumberLength_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Certificate_Subject_get")]
  public static extern IntPtr Certificate_Subject_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Certificate_Issuer_get")]
  public static extern IntPtr Certificate_Issuer_get(HandleRef jarg1);

  /// <summary>
  /// Validity bounds are unsigned 32-bit values passed back as they are.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Certificate_ValidStart_get")]
  public static extern uint Certificate_ValidStart_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Certificate_ValidEnd_get")]
  public static extern uint Certificate_ValidEnd_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Certificate_GetSerialNumber")]
  public static extern IntPtr Certificate_GetSerialNumber(HandleRef jarg1);

  /// <summary>
  /// Both fingerprints come back as bare addresses.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Certificate_GetFingerprint")]
  public static extern IntPtr Certificate_GetFingerprint(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_Certificate_GetFingerprintCA")]
  public static extern IntPtr Certificate_GetFingerprintCA(HandleRef jarg1);

  
  /// <summary>
  /// Continue and cancel are separate calls on the same response handle.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificateErrorResponse_ContinueRequest")]
  public static extern void CertificateErrorResponse_ContinueRequest(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_CertificateErrorResponse_CancelRequest")]
  public static extern void CertificateErrorResponse_CancelRequest(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_CertificateErrorResponse")]
  public static extern void delete_CertificateErrorResponse(HandleRef jarg1);

  
  /// <summary>
  /// Continuing passes three UTF-16 strings.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ClientCertificateResponse_ContinueRequest")]
  public static extern void ClientCertificateResponse_ContinueRequest(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2, [MarshalAs(UnmanagedType.LPWStr)] string jarg3, [MarshalAs(UnmanagedType.LPWStr)] string jarg4);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ClientCertificateResponse_CancelRequest")]
  public static extern void ClientCertificateResponse_CancelRequest(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ClientCertificateResponse")]
  public static extern void delete_ClientCertificateResponse(HandleRef jarg1);

  
  /// <summary>
  /// Device type is an int; id and name are ANSI strings that the marshaler copies and frees.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MediaStreamDevice_Type_get")]
  public static extern int MediaStreamDevice_Type_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MediaStreamDevice_DeviceId_get")]
  public static extern string MediaStreamDevice_DeviceId_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MediaStreamDevice_Name_get")]
  public static extern string MediaStreamDevice_Name_get(HandleRef jarg1);

  
  /// <summary>
  /// Devices are fetched by an unsigned index, so for a count of 2 the valid indexes are 0 and 1;
  /// nothing here checks the index.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MediaStreamRequest_GetDevicesCount")]
  public static extern uint MediaStreamRequest_GetDevicesCount(HandleRef jarg1);

  /// <summary>
  /// The selection goes as a uint array with a separate uint count, available only during the call.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MediaStreamRequest_Respond")]
  public static extern void MediaStreamRequest_Respond(HandleRef jarg1, [In] [MarshalAs(UnmanagedType.LPArray)] uint[] jarg2, uint jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_MediaStreamRequest_GetDevicePtr")]
  public static extern IntPtr MediaStreamRequest_GetDevicePtr(HandleRef jarg1, uint jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_MediaStreamRequest")]
  public static extern void delete_MediaStreamRequest(HandleRef jarg1);

  
  /// <summary>
  /// Mode is an int; title and default file name come back as bare IntPtr values.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileSelectionParams_Mode_get")]
  public static extern int FileSelectionParams_Mode_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileSelectionParams_DialogTitle_set")]
  public static extern void FileSelectionParams_DialogTitle_set(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileSelectionParams_DialogTitle_get")]
  public static extern IntPtr FileSelectionParams_DialogTitle_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileSelectionParams_DefaultFileName_get")]
  public static extern IntPtr FileSelectionParams_DefaultFileName_get(HandleRef jarg1);

  /// <summary>
  /// The MIME-type count and the array address come from separate calls.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileSelectionParams_AcceptedMIMETypesCount_get")]
  public static extern uint FileSelectionParams_AcceptedMIMETypesCount_get(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileSelectionParams_GetAcceptedMIMETypes")]
  public static extern IntPtr FileSelectionParams_GetAcceptedMIMETypes(HandleRef jarg1);

  /// <summary>
  /// Returns a bare address; delete_FileSelectionParams is the matching free.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_new_FileSelectionParams")]
  public static extern IntPtr new_FileSelectionParams();

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_FileSelectionParams")]
  public static extern void delete_FileSelectionParams(HandleRef jarg1);

  
  /// <summary>
  /// Selected paths are added one at a time as UTF-16 strings, followed by a separate Finish call.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileSelectRequest_GetFileSelectionParams")]
  public static extern IntPtr FileSelectRequest_GetFileSelectionParams(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileSelectRequest_Add")]
  public static extern void FileSelectRequest_Add(HandleRef jarg1, [MarshalAs(UnmanagedType.LPWStr)] string jarg2);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_FileSelectRequest_Finish")]
  public static extern void FileSelectRequest_Finish(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_FileSelectRequest")]
  public static extern void delete_FileSelectRequest(HandleRef jarg1);

  
  /// <summary>
  /// delete_ImageData and ImageData_Destroy are distinct exports; Update passes a raw pointer and a
  /// bool.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_delete_ImageData")]
  public static extern void delete_ImageData(HandleRef jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ImageData_Update")]
  public static extern void ImageData_Update(HandleRef jarg1, IntPtr jarg2, bool jarg3);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ImageData_Destroy")]
  public static extern void ImageData_Destroy(HandleRef jarg1);

  
  /// <summary>
  /// Returns the base-class address of a BrowserView, computed natively rather than by reusing the
  /// derived address.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserView_SWIGUpcast")]
  public static extern IntPtr BrowserView_SWIGUpcast(IntPtr jarg1);

  
  /// <summary>
  /// Each upcast entry converts one class's address to that of its base; a derived wrapper has to
  /// use the entry for its own class.
  /// </summary>
  [DllImport("LansaNix64_Native", EntryPoint="CSharp_ViewListener_SWIGUpcast")]
  public static extern IntPtr ViewListener_SWIGUpcast(IntPtr jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListenerBase_SWIGUpcast")]
  public static extern IntPtr BrowserViewListenerBase_SWIGUpcast(IntPtr jarg1);

  [DllImport("LansaNix64_Native", EntryPoint="CSharp_BrowserViewListener_SWIGUpcast")]
  public static extern IntPtr BrowserViewListener_SWIGUpcast(IntPtr jarg1);
}

}
