/*
 * A listener that receives the browser engine's callbacks for one WPF BrowserViewControl. It
 * passes each one to the matching Fire method on that control. It also keeps the view the engine
 * created so that Destroy can release it later. OnDraw moves each frame into the control's
 * texture. First it recreates the texture if a recreation is pending and the frame has the view's
 * size. Then it either marks a D3DImage fully dirty or copies shared-memory pixels into a
 * WriteableBitmap.
 */
namespace LansaNix.Windows.Controls {

using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

// Routes the view's notifications to the control's events and draws its frames into the texture.
internal class DefaultViewListener : BrowserViewListener {
  /// <summary>
  /// Set once in the constructor, so a listener stays bound to a single control for its whole life.
  /// </summary>
  private readonly BrowserViewControl m_Control;

  public DefaultViewListener(BrowserViewControl control) {
    m_Control = control;
  }

  /// <summary>
  /// Stays null until OnViewCreated runs, so Destroy does nothing before then.
  /// </summary>
  public BrowserView View { get; private set; }

  public void Destroy() {
    if (View != null) {
      View.Destroy();
    }
  }

  public override void OnViewCreated(View view) {
    // The view is stored before the event fires, so code reached through FireViewCreated can
    // already use View. A view that is not a BrowserView makes this cast throw.
    View = (BrowserView)view;
    m_Control.FireViewCreated(view);
  }

  // With a D3DImage the engine has drawn into the shared surface; otherwise the frame is
  // width x height 32-bit pixels in the shared memory the handle names.
  public override void OnDraw(CoherentHandle handle, bool usesSharedMemory, int width, int height) {
    // Recreation waits for a frame of the control's current size. A frame still drawn at an old
    // size, e.g. 800x600 while the view is 1024x768, leaves the request pending.
    if (m_Control.PendingTextureRecreation && width == m_Control.ViewWidth && height == m_Control.ViewHeight) {
      m_Control.RecreateTexture();
    }
    // On this path no pixels are copied. The whole surface is marked dirty between Lock and Unlock
    // so that WPF presents what the engine drew. Without a front buffer the code falls through,
    // the WriteableBitmap cast below yields null, and the frame is dropped.
    D3DImage surface = m_Control.Texture as D3DImage;
    if (surface != null && surface.IsFrontBufferAvailable) {
      surface.Lock();
      surface.AddDirtyRect(new Int32Rect(0, 0, surface.PixelWidth, surface.PixelHeight));
      surface.Unlock();
      return;
    }
    WriteableBitmap bitmap = m_Control.Texture as WriteableBitmap;
    // Frames outside shared memory, or of a size other than the bitmap's, are dropped. For
    // example, a 1024x768 frame is never written onto an 800x600 bitmap.
    if (!usesSharedMemory || bitmap == null || bitmap.PixelWidth != width || bitmap.PixelHeight != height) {
      return;
    }
    // There is one int per pixel, so the stride is width*4 bytes, e.g. 3200 for a width of 800.
    int[] pixels = handle.ReadPixels(width * height);
    bitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, width * 4, 0);
    // Handlers receive the same array that was just written into the bitmap.
    m_Control.FireDrawMemory(pixels, width, height);
  }

  /// <summary>
  /// These overrides pass their arguments unchanged to the control. OnCanCreateChildWindow returns
  /// the control's answer from FirePopupWindowRequested to the engine.
  /// </summary>
  public override void OnFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, HTTPHeader[] headers) { m_Control.FireFinishLoad(frameId, validatedPath, isMainFrame, statusCode, headers); }
  public override void OnFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) { m_Control.FireFailLoad(frameId, validatedPath, isMainFrame, error); }
  public override void OnURLRequest(URLRequest request) { m_Control.FireURLRequest(request); }
  public override void OnReadyForBindings(int frameId, string path, bool isMainFrame) { m_Control.FireReadyForBindings(frameId, path, isMainFrame); }
  public override void OnBindingsReleased(int frameId, string path, bool isMainFrame) { m_Control.FireBindingsReleased(frameId, path, isMainFrame); }
  public override void OnStartLoading() { m_Control.FireStartLoading(); }
  public override void OnStopLoading() { m_Control.FireStopLoading(); }
  public override void OnNavigateTo(string path) { m_Control.FireNavigateTo(path); }
  public override void OnError(ViewError error) { m_Control.FireError(error); }
  public override void OnScriptMessage(MessageLevel level, string message, string sourceId, int line) { m_Control.FireScriptMessage(level, message, sourceId, line); }
  public override void OnCursorChanged(CursorTypes cursor) { m_Control.FireCursorChanged(cursor); }
  public override void OnCallback(string eventName, LansaNix.Binding.CallbackArguments arguments) { m_Control.FireCallback(eventName, arguments); }
  public override void OnJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) { m_Control.FireJavaScriptMessage(message, defaultPrompt, frameUrl, messageType); }
  public override void OnGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme) { m_Control.FireGetAuthCredentials(isProxy, host, port, realm, scheme); }
  public override void OnHistoryObtained(string[] previous, string[] next) { m_Control.FireHistoryObtained(previous, next); }
  public override void OnCertificateError(string url, CertificateStatus status, Certificate certificate, CertificateErrorResponse response) { m_Control.FireCertificateError(url, status, certificate, response); }
  public override void OnClientCertificateRequested(string url, ClientCertificateResponse response) { m_Control.FireClientCertificateRequested(url, response); }
  public override void OnRequestMediaStream(MediaStreamRequest request) { m_Control.FireRequestMediaStream(request); }
  public override void OnFileSelectRequest(FileSelectRequest request) { m_Control.FireFileSelectRequested(request); }
  public override void OnCaretRectChanged(uint x, uint y, uint width, uint height) { m_Control.FireCaretRectChanged(x, y, width, height); }
  public override void OnTextInputTypeChanged(TextInputControlType type, bool canComposeInline) { m_Control.FireTextInputTypeChanged(type, canComposeInline); }
  public override bool OnCanCreateChildWindow(string openerUrl, string targetUrl, ChildViewInfo childViewInfo) { return m_Control.FirePopupWindowRequested(openerUrl, targetUrl, childViewInfo); }
}

// IME composition is left to the system's default handling: nothing here calls imm32.
internal class IMEHelper {
  /// <summary>
  /// Keeps no reference to the control, and each method returns without effect, so the caret
  /// rectangles and focus changes passed in are discarded.
  /// </summary>
  public IMEHelper(BrowserViewControl control) { }
  public void SetCaretRect(Rect rect) { }
  public void UpdateOSIMEState(bool enabled) { }
  public void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e) { }
  public void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e) { }
}

}
