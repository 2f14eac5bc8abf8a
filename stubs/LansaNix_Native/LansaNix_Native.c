/* Stand-in for the native browser engine LansaNix_Native: keeps the values it is given, draws nothing, refuses every licence key. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define API __attribute__((visibility("default")))

/* Every native object is a row of numbered fields. Plain strings are UTF-8, wide strings UTF-16. */
typedef union { long i; float f; void *p; } Field;
typedef struct { Field f[40]; } Obj;
typedef void (*Fn)();

static void *make(void) { return calloc(1, sizeof(Obj)); }
static char *dup8(const char *s) { return s ? strdup(s) : NULL; }
static uint16_t *dup16(const uint16_t *s) {
  size_t n = 0;
  if (!s) return NULL;
  while (s[n]) n++;
  return memcpy(malloc((n + 1) * 2), s, (n + 1) * 2);
}
static void put(Obj *o, int i, void *v) { free(o->f[i].p); o->f[i].p = v; }

#define NEW(T) API void *CSharp_new_##T(void) { return make(); }
#define DEL(T) API void CSharp_delete_##T(Obj *o) { free(o); }
#define UPCAST(T) API void *CSharp_##T##_SWIGUpcast(void *p) { return p; }
#define SETI(T, F, n) API void CSharp_##T##_##F##_set(Obj *o, int v) { o->f[n].i = v; }
#define GETI(T, F, n) API int CSharp_##T##_##F##_get(Obj *o) { return (int)o->f[n].i; }
#define SETF(T, F, n) API void CSharp_##T##_##F##_set(Obj *o, float v) { o->f[n].f = v; }
#define P8(a) void *a##0, void *a##1, void *a##2, void *a##3, void *a##4, void *a##5, void *a##6, void *a##7
#define A8(a) a##0, a##1, a##2, a##3, a##4, a##5, a##6, a##7

/* Callbacks the managed side registers: errors are reported through the first one. */
static Fn s_error, s_string, s_wstring;
API void SWIGRegisterExceptionCallbacks_LansaNix_Native(Fn f) { s_error = f; }
API void SWIGRegisterStringCallback_LansaNix_Native(Fn f) { s_string = f; }
API void SWIGRegisterWStringCallback_LansaNix_Native(Fn f) { s_wstring = f; }
static void fail(const char *message) { if (s_error) ((void (*)(const char *))s_error)(message); }

/* The engine start: no key is valid, so there is never a factory, a context or a view. */
API void *CSharp_InitializeLansaNix(int version, const char *key, void *settings, void *rendering, int severity, void *log) { return NULL; }

/* Listeners: fields 0..32 the managed callbacks in slot order, 33 the listener type. */
#define LISTENER(T, type) \
  API void *CSharp_new_##T(void) { Obj *o = make(); o->f[33].i = type; return o; } \
  DEL(T)
LISTENER(ViewListenerBase, 0)
LISTENER(BrowserViewListenerBase, 1)
LISTENER(BrowserViewListener, 1)
UPCAST(BrowserViewListenerBase)
UPCAST(BrowserViewListener)
API void CSharp_ViewListenerBase_director_connect(Obj *o, P8(a), P8(b), P8(c), P8(d)) {
  void *d[] = { A8(a), A8(b), A8(c), A8(d) };
  memcpy(o->f, d, sizeof d);
}
API void CSharp_BrowserViewListenerBase_director_connect(Obj *o, P8(a), P8(b), P8(c), P8(d), void *e0) {
  void *d[] = { A8(a), A8(b), A8(c), A8(d), e0 };
  memcpy(o->f, d, sizeof d);
}
API void CSharp_BrowserViewListener_director_connect(Obj *o, P8(a), P8(b), P8(c), P8(d), void *e0) {
  void *d[] = { A8(a), A8(b), A8(c), A8(d), e0 };
  memcpy(o->f, d, sizeof d);
}
/* Slot 1 answers the type when a managed override is connected. */
static int listener_type(Obj *o) { return o->f[1].p ? ((int (*)(void))o->f[1].p)() : (int)o->f[33].i; }
API int CSharp_ViewListenerBase_GetViewListenerType(Obj *o) { return listener_type(o); }
API int CSharp_BrowserViewListener_GetViewListenerType(Obj *o) { return listener_type(o); }
API int CSharp_BrowserViewListener_GetViewListenerTypeSwigExplicitBrowserViewListener(Obj *o) { return (int)o->f[33].i; }
/* Surfaces: a handle numbered in creation order; the response keeps it. */
API void CSharp_BrowserViewListener_CreateSurface(Obj *o, int sharedMemory, unsigned width, unsigned height, Obj *response) {
  static long next;
  Obj *handle = make();
  handle->f[0].i = ++next;
  if (response) response->f[0].p = handle;
}
API void CSharp_BrowserViewListener_DestroySurface(Obj *o, Obj *surface, int usesSharedMemory) {
  if (!surface) { fail("DestroySurface: null surface"); return; }
  surface->f[0].i = 0;
}

/* Settings: kept field by field. */
NEW(FactorySettings) DEL(FactorySettings) UPCAST(FactorySettings)
API void CSharp_FactorySettings_SetHostDirectory(Obj *o, const uint16_t *dir) { put(o, 0, dup16(dir)); }
NEW(RenderingParameters) DEL(RenderingParameters)
NEW(ContextSettings) DEL(ContextSettings) UPCAST(ContextSettings)
SETI(ContextSettingsBase, EnableProxy, 0) SETI(ContextSettingsBase, AllowCookies, 1)
SETI(ContextSettingsBase, UserAgent, 2) SETI(ContextSettingsBase, DebuggerPort, 3)
API void CSharp_ContextSettings_SetCachePath(Obj *o, const uint16_t *path) { put(o, 4, dup16(path)); }
API void CSharp_ContextSettings_SetCustomUserAgentString(Obj *o, const char *agent) { put(o, 5, dup8(agent)); }

/* Contexts come only from a factory, and no key gives one: past this point nothing is ever called with an
   object, so these keep nothing and answer empty. */
API void *CSharp_ViewContextFactory_CreateViewContext__SWIG_2(void *factory, Obj *settings) { return NULL; }
API void *CSharp_ViewContextFactory_CreateSharedTexture(void *factory, unsigned width, unsigned height, void **surface) { *surface = NULL; return NULL; }
API int CSharp_ViewContextFactory_DestroySharedTexture(void *factory, Obj *handle) { return 0; }
API void CSharp_ViewContext_Update(Obj *o) { }
API void CSharp_ViewContext_FetchSurfaces(Obj *o) { }
API int CSharp_ViewContext_Uninitialize(Obj *o) { return 0; }
API void CSharp_ViewContext_CreateView__SWIG_1(Obj *context, Obj *info, const uint16_t *url, Obj *listener, const char *script) { }
UPCAST(BrowserView)
API int CSharp_View_GetWidth(Obj *o) { return 0; }
API int CSharp_View_GetHeight(Obj *o) { return 0; }
API void CSharp_View_Resize(Obj *o, unsigned width, unsigned height) { }
API void CSharp_View_Load(Obj *o, const uint16_t *url) { }
API void CSharp_View_Reload(Obj *o, int ignoreCache) { }
API void CSharp_View_ExecuteScript(Obj *o, const char *script) { }
API void CSharp_View_InterceptURLRequests(Obj *o, int intercept) { }
API void CSharp_View_ReplyToJavaScriptMessage(Obj *o, int success, const char *result) { }
API void CSharp_View_AuthCredentialsResponse(Obj *o, const uint16_t *user, const uint16_t *password, int proceed) { }
API void CSharp_View_KeyEvent(Obj *o, Obj *data) { }
API void CSharp_View_MouseEvent(Obj *o, Obj *data) { }
API void CSharp_BrowserView_GoBack(Obj *o) { }
API void CSharp_BrowserView_GoForward(Obj *o) { }
API void CSharp_View_Destroy(Obj *o) { }
API void CSharp_View_DeleteNativeInstance(Obj *o) { }
API void *CSharp_View_GetBinder(Obj *o) { return NULL; }
API void CSharp_DotNetBinder_RawEvent(Obj *o, const char *name, unsigned count, unsigned length, const uint8_t *data) { }
API void *CSharp_View_BindCallImpl(Obj *o, const char *name, void *callback, int count) { return NULL; }
API void CSharp_View_UnbindCall(Obj *o, Obj *bound) { }

/* Value objects. ViewInfo: 0 width, 1 height, 2 rate, 3 transparent, 4 shared memory, 5 software. */
NEW(ViewInfo) DEL(ViewInfo)
SETI(ViewInfo, Width, 0) SETI(ViewInfo, Height, 1) SETI(ViewInfo, TargetFrameRate, 2)
SETI(ViewInfo, IsTransparent, 3) SETI(ViewInfo, UsesSharedMemory, 4) SETI(ViewInfo, ForceSoftwareRendering, 5)
API void *CSharp_ChildViewInfo_NewViewInfo_get(Obj *o) { return o->f[0].p; }
API void CSharp_ChildViewInfo_Listener_set(Obj *o, void *listener) { o->f[1].p = listener; }
NEW(EventModifiersState) DEL(EventModifiersState)
SETI(EventModifiersState, IsCtrlDown, 0) GETI(EventModifiersState, IsCtrlDown, 0)
SETI(EventModifiersState, IsShiftDown, 1) GETI(EventModifiersState, IsShiftDown, 1)
SETI(EventModifiersState, IsAltDown, 2) SETI(EventModifiersState, IsCapsOn, 3) SETI(EventModifiersState, IsNumLockOn, 4)
NEW(EventMouseModifiersState) DEL(EventMouseModifiersState)
SETI(EventMouseModifiersState, IsLeftButtonDown, 0) SETI(EventMouseModifiersState, IsMiddleButtonDown, 1)
SETI(EventMouseModifiersState, IsRightButtonDown, 2)
/* Mouse and key data hold copies of their modifier states in fields 8 and 9. */
#define INPUT(T) \
  API void *CSharp_new_##T(void) { Obj *o = make(); o->f[8].p = make(); o->f[9].p = make(); return o; } \
  API void CSharp_delete_##T(Obj *o) { free(o->f[8].p); free(o->f[9].p); free(o); } \
  API void CSharp_##T##_Modifiers_set(Obj *o, Obj *v) { memcpy(o->f[8].p, v, sizeof(Obj)); }
INPUT(MouseEventData) INPUT(KeyEventData)
API void *CSharp_MouseEventData_Modifiers_get(Obj *o) { return o->f[8].p; }
API void CSharp_MouseEventData_MouseModifiers_set(Obj *o, Obj *v) { memcpy(o->f[9].p, v, sizeof(Obj)); }
SETI(MouseEventData, Type, 0) SETI(MouseEventData, Button, 1) SETI(MouseEventData, X, 2) SETI(MouseEventData, Y, 3)
SETF(MouseEventData, WheelX, 4) SETF(MouseEventData, WheelY, 5)
SETI(KeyEventData, Type, 0) SETI(KeyEventData, KeyCode, 1) SETI(KeyEventData, IsNumPad, 2) SETI(KeyEventData, IsAutoRepeat, 3)

/* What the engine hands to the listeners. */
SETI(CoherentHandle, HandleValue, 0) GETI(CoherentHandle, HandleValue, 0)
API char *CSharp_CoherentHandle_SharedMemoryName_get(Obj *o) { return dup8(o->f[1].p ? o->f[1].p : ""); }
UPCAST(URLRequest)
API void *CSharp_URLRequestBase_GetURL(Obj *o) { return o->f[0].p; }
API void CSharp_CertificateErrorResponse_ContinueRequest(Obj *o) { o->f[0].i = 1; }
API void CSharp_CertificateErrorResponse_CancelRequest(Obj *o) { o->f[0].i = 2; }
API void CSharp_ClientCertificateResponse_ContinueRequest(Obj *o, const uint16_t *store, const uint16_t *subject, const uint16_t *thumbprint) {
  put(o, 0, dup16(store));
  put(o, 1, dup16(subject));
  put(o, 2, dup16(thumbprint));
}
/* FileSelectRequest: 0 parameters, 1 chosen files, 2 their count, 3 finished.
   FileSelectionParams: 0 mode, 1 title, 2 MIME type count, 3 MIME types. */
API void *CSharp_FileSelectRequest_GetFileSelectionParams(Obj *o) { return o->f[0].p; }
API void CSharp_FileSelectRequest_Add(Obj *o, const uint16_t *path) {
  o->f[1].p = realloc(o->f[1].p, (o->f[2].i + 1) * sizeof(void *));
  ((uint16_t **)o->f[1].p)[o->f[2].i++] = dup16(path);
}
API void CSharp_FileSelectRequest_Finish(Obj *o) { o->f[3].i = 1; }
GETI(FileSelectionParams, Mode, 0)
API void *CSharp_FileSelectionParams_DialogTitle_get(Obj *o) { return o->f[1].p; }
API unsigned CSharp_FileSelectionParams_AcceptedMIMETypesCount_get(Obj *o) { return (unsigned)o->f[2].i; }
API void *CSharp_FileSelectionParams_GetAcceptedMIMETypes(Obj *o) { return o->f[3].p; }

/* Stand-in for user32's GetKeyState, mapped in by LansaNix.dll.config off Windows: key state is not
   tracked here, so every key reads as up and untoggled. */
API short GetKeyState(int keyCode) { return 0; }
