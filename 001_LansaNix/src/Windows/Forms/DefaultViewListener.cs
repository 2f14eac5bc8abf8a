/*
 * A listener that receives the browser engine's callbacks for one Windows Forms
 * BrowserViewControl. It passes each one to the matching Fire method on that control and keeps the
 * created view for Destroy. OnDraw copies each shared-memory frame into the control's Bitmap, then
 * notifies handlers and invalidates the control so that it repaints. Before that, it recreates the
 * texture when a recreation is pending and the frame has the view's size.
 */
namespace LansaNix.Windows.Forms {

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// Routes the view's notifications to the control's events and draws its frames into the texture.
internal class DefaultViewListener : BrowserViewListener {
  /// <summary>
  /// Set once in the constructor; every notification goes to this control.
  /// </summary>
  private readonly BrowserViewControl m_Control;

  public DefaultViewListener(BrowserViewControl control) {
    m_Control = control;
  }

  /// <summary>
  /// Stays null until OnViewCreated, so Destroy does nothing before a view exists.
  /// </summary>
  public BrowserView View { get; private set; }

  public void Destroy() {
    if (View != null) {
      View.Destroy();
    }
  }

  public override void OnViewCreated(LansaNix.View view) {
    // Stored before the event fires, so code reached through FireViewCreated can use View. A view
    // of another type makes the cast throw.
    View = (BrowserView)view;
    m_Control.FireViewCreated(view);
  }

  // A frame is width x height 32-bit pixels in the shared memory the handle names.
  public override void OnDraw(CoherentHandle handle, bool usesSharedMemory, int width, int height) {
    // Recreation happens only on a frame of the current view size. A frame at a stale size leaves
    // the request pending and then fails the size check below.
    if (m_Control.PendingTextureRecreation && width == m_Control.ViewWidth && height == m_Control.ViewHeight) {
      m_Control.RecreateTexture();
    }
    Bitmap texture = m_Control.Texture;
    // Frames outside shared memory, with no texture, or with a size unequal to the bitmap's are
    // dropped without a repaint.
    if (!usesSharedMemory || texture == null || texture.Width != width || texture.Height != height) {
      return;
    }
    // width*height ints, one per 32-bit pixel, e.g. 480000 for 800x600.
    int[] pixels = handle.ReadPixels(width * height);
    // The lock covers the whole bitmap in 32bpp ARGB. UnlockBits must follow the copy, or the
    // bitmap stays locked when the control next paints it.
    BitmapData data = texture.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
    Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
    texture.UnlockBits(data);
    m_Control.FireDrawMemory(pixels, width, height);
    // Comes last so that the repaint shows the pixels just copied.
    m_Control.Invalidate();
  }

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
  /// Keeps no reference to the control. Every method returns without effect, and IMEWndProc returns
  /// false for every message.
  /// </summary>
  public IMEHelper(BrowserViewControl control) { }
  public void SetCaretRect(Rectangle rect) { }
  public void UpdateOSIMEState(bool enabled) { }
  public void OnLostFocus(EventArgs e) { }
  public bool IMEWndProc(ref Message m) { return false; }
}

}
