/*
 * Hosts an offscreen browser view in a WPF UserControl: on Loaded it asks the context's listener
 * to create a view, and frames are drawn into a shared Direct3D surface behind a D3DImage or into
 * a WriteableBitmap, as chosen by CanUseD3DImageBackingStore and mirrored in the view's
 * UsesSharedMemory flag. Key, text, wheel and button input becomes KeyEventData or MouseEventData
 * for the view, with positions mapped to view pixels in scaled mode. Native callbacks enter
 * through the internal Fire methods, which raise the public events, and a popup request can build
 * a child control that skips its own view creation. Dispose runs on dispatcher shutdown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.IO;
using System.Windows.Threading;
using LansaNix;
using System.Runtime.InteropServices;

namespace LansaNix.Windows.Controls
{
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for BrowserViewControlWpf.xaml
    /// </summary>
    public partial class BrowserViewControl : UserControl
    {
        #region Fields

        #region Private Fields

        /// <summary>
        /// Backing field for PreferD3DImageBackingStore; its setter only accepts changes while
        /// IsBrowserViewInitialized is still false.
        /// </summary>
        private bool m_PreferD3DImageBackingStore;

        /// <summary>
        /// Each of these delegate fields holds the handlers of one public event; the event
        /// accessors below combine into them, and the matching Fire method invokes the field
        /// directly when it is non-null.
        /// </summary>
        private ViewListener.LansaNix_OnViewCreated m_ViewCreated;
        private ViewListener.LansaNix_OnFinishLoad m_FinishLoad;
        private ViewListener.LansaNix_OnFailLoad m_FailLoad;
        private ViewListener.LansaNix_OnURLRequest m_URLRequest;
        private ViewListener.LansaNix_OnReadyForBindings m_ReadyForBindings;
        private ViewListener.LansaNix_OnBindingsReleased m_BindingsReleased;
        private ViewListener.LansaNix_OnStartLoading m_StartLoading;
        private ViewListener.LansaNix_OnStopLoading m_StopLoading;
        private ViewListener.LansaNix_OnNavigateTo m_NavigateTo;
        private ViewListener.LansaNix_OnError m_Error;
        private ViewListener.LansaNix_OnScriptMessage m_ScriptMessage;
        private ViewListener.LansaNix_OnCursorChanged m_CursorChanged;
        private ViewListener.LansaNix_OnCallback m_Callback;
        private ViewListener.LansaNix_OnJavaScriptMessage m_JavaScriptMessage;
        private ViewListener.LansaNix_OnGetAuthCredentials m_GetAuthCredentials;
        private ViewListener.LansaNix_OnCertificateError m_CertificateError;
        private ViewListener.LansaNix_OnClientCertificateRequested m_ClientCertificateRequested;
        private ViewListener.LansaNix_OnRequestMediaStream m_RequestMediaStream;
        private ViewListener.LansaNix_OnFileSelectRequest m_FileSelectRequested;
        private ViewListener.LansaNix_OnCaretRectChanged m_CaretRectChanged;
        private BrowserViewListener.LansaNix_OnHistoryObtained m_HistoryObtained;
        /// <summary>
        /// Handlers for DrawMemory, invoked by FireDrawMemory with a pixel array and its width and
        /// height.
        /// </summary>
        private BrowserViewControl.OnDrawMemory m_DrawMemory;
        /// <summary>
        /// Holds at most one handler, because the public PopupWindowRequested add accessor throws
        /// once this field is non-null.
        /// </summary>
        private PopupWindowRequestHandler m_PopupWindowRequested;

        /// <summary>
        /// Owns the native view for this control; set by CreateBrowserView or by
        /// InitializeChildWindowWithListener, read by BrowserView and the input methods, and
        /// cleared to null at the end of Dispose.
        /// </summary>
        private DefaultViewListener m_ViewListener;
        /// <summary>
        /// Created once per control in the constructor and fed focus changes, caret rectangles and
        /// text input type changes.
        /// </summary>
        private IMEHelper m_IMEHelper;

        /// <summary>
        /// Replaced only by a non-empty value through InitialUrl, so it can never become null or
        /// empty.
        /// </summary>
        private string m_InitialUrl = "http://www.google.com";
        private string m_InitialScript = "";
        /// <summary>
        /// Field initializers skip the clamping in ViewWidth and ViewHeight, so these defaults must
        /// stay within 1 to 8192 themselves.
        /// </summary>
        private int m_ViewWidth = 640;
        private int m_ViewHeight = 480;
        /// <summary>
        /// Passed as TargetFrameRate both when this control creates its view and when a popup
        /// child's settings are copied.
        /// </summary>
        private int m_MaxFramerate = 60;
        /// <summary>
        /// Unscaled keeps the texture at ViewWidth by ViewHeight; Scaled makes CreateTexture size
        /// the texture from the control's actual size and makes GetViewPosition rescale mouse
        /// coordinates.
        /// </summary>
        private DisplayModes m_DisplayMode = DisplayModes.Unscaled;
        /// <summary>
        /// When true, OnMouseDown captures the mouse and OnMouseUp releases the capture.
        /// </summary>
        private bool m_AutoCaptureMouse = true;

        // Virtual key codes queried through GetKeyState.
        private const int VK_SHIFT = 0x10;
        private const int VK_CONTROL = 0x11;
        private const int VK_MENU = 0x12;
        private const int VK_CAPITAL = 0x14;
        private const int VK_NUMLOCK = 0x90;
        /// <summary>
        /// The right Alt key is read separately so GetEventModifiersState can tell AltGr from a
        /// plain Alt press.
        /// </summary>
        private const int VK_RMENU = 0xA5;

        #endregion

        #region Design Time Display

        // In order to display the design-mode rendering in the WPF XAML designer, we need to use
        // this image since the views are not initialized.
        static BitmapImage s_CoherentImage;
        #endregion

        #endregion

        /// <summary>
        /// Static constructor which gets called before any instances of the Browser control are created.
        /// For the purpose of design mode rendering, load a static image to be used instead.
        /// </summary>
        static BrowserViewControl()
        {
            // If we are in design mode..
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Load up our little static image.
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The stream is looked up by manifest resource name, so the embedded image must
                // keep this exact name; the BitmapImage decodes it between BeginInit and EndInit.
                Stream stream = assembly.GetManifestResourceStream("LansaNix.Controls.StaticImage.jpg");
                s_CoherentImage = new BitmapImage();
                s_CoherentImage.BeginInit();
                s_CoherentImage.StreamSource = stream;
                s_CoherentImage.EndInit();
            }
        }

        #region Public Methods

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BrowserViewControl()
        {
            // Creates the elements declared in XAML, among them m_Image, which CreateTexture and
            // the DisplayMode setter use, so it must come before anything touches m_Image.
            InitializeComponent();

            // Ties cleanup to dispatcher shutdown; Dispose detaches this handler again, and
            // removing a newly built EventHandler works because delegates compare equal by target
            // and method.
            Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);

            // Starting false lets the Loaded handler create the view, unless
            // InitializeChildWindowWithListener runs first and sets it true.
            IsBrowserViewInitialized = false;

            // Loaded can fire more than once for the same control, and the
            // IsBrowserViewInitialized check in the handler stops a second view from being
            // created.
            Loaded += ViewControlWpf_Loaded;

            m_IMEHelper = new IMEHelper(this);
        }

        /// <summary>
        /// Fires once after CreateBrowserView subscribes it, so the view gets the control's real
        /// layout size instead of the configured ViewWidth and ViewHeight.
        /// </summary>
        private void BrowserViewControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResizeContentToActualSize();
            // Unregister from the size changed handler as we want to resize the view only once.
            SizeChanged -= BrowserViewControl_SizeChanged;
        }

        /// <summary>
        /// Don't create the BrowserView in Loaded if this is a child window - the parent will
        /// initialize it through InitializeChildWindowWithListener
        /// </summary>
        internal void InitializeChildWindowWithListener(DefaultViewListener listener)
        {
            // Width and Height are doubles and the casts truncate; the ViewWidth and ViewHeight
            // setters then clamp to 1 through 8192, so a zero width becomes 1.
            ViewWidth = (int)Width;
            ViewHeight = (int)Height;
            // The listener is supplied by the opener, since the native side creates the child view
            // and reports it through this listener.
            m_ViewListener = listener;

            // Builds the texture at once instead of waiting for Loaded; this assumes the backing
            // store preference was already set, which PopupWindowResponse.Allow does first.
            CreateTexture();

            // Marking the control initialized makes the Loaded handler skip CreateBrowserView and
            // locks PreferD3DImageBackingStore against later changes.
            IsBrowserViewInitialized = true;
        }

        /// <summary>
        /// Creates the view through the context's listener with the configured settings.
        /// </summary>
        private void CreateBrowserView()
        {
            // A control with no Context shares the library's default context; a popup child
            // inherits its opener's Context through PopupWindowResponse.Allow.
            if (Context == null)
            {
                Context = LansaNixLibrary.DefaultViewContext;
            }

            // The listener is created before the view exists and receives it when the context
            // creates the view, so BrowserView stays null until then.
            m_ViewListener = new DefaultViewListener(this);

            ViewInfo viewInfo = new ViewInfo();
            viewInfo.Width = ViewWidth;
            viewInfo.Height = ViewHeight;
            viewInfo.IsTransparent = IsTransparent;
            // Must agree with CreateTexture: a D3DImage backing store means no shared memory, and
            // a WriteableBitmap means the view delivers frames through shared memory.
            viewInfo.UsesSharedMemory = !CanUseD3DImageBackingStore;
            viewInfo.ForceSoftwareRendering = ForceSoftwareRendering;
            viewInfo.TargetFrameRate = MaxFramerate;

            // The view is requested with the settings gathered above; in this method no texture is
            // built, unlike InitializeChildWindowWithListener.
            Context.ViewContextListener.CreateView(viewInfo, this);

            // Set right after the request, so a second Loaded event cannot issue a second
            // CreateView.
            IsBrowserViewInitialized = true;

            // Resize the view once the control gets its actual size.
            SizeChanged += BrowserViewControl_SizeChanged;
        }

        /// <summary>
        /// Creates the image source the view is rendered into.
        /// </summary>
        internal void CreateTexture()
        {
            // In scaled mode the texture matches the control's current layout size, for example
            // 800 by 600, and is stretched by m_Image; otherwise the stored ViewWidth and
            // ViewHeight are used unchanged.
            if (DisplayMode == DisplayModes.Scaled)
            {
                ViewWidth = (int)ActualWidth;
                ViewHeight = (int)ActualHeight;
            }

            // Read on every call, so the branch taken here matches the view's UsesSharedMemory
            // only while ForceSoftwareRendering and PreferD3DImageBackingStore keep their values
            // from creation.
            if (CanUseD3DImageBackingStore)
            {
                Texture = new D3DImage();
                D3DImage d3dImage = Texture as D3DImage;
                // WPF raises this when the Direct3D front buffer is lost or restored, and the
                // handler below drops or rebuilds the shared surface to match.
                d3dImage.IsFrontBufferAvailableChanged += D3DImage_IsFrontBufferAvailableChanged;
                // Creates and attaches the shared surface now if the front buffer is already
                // available; otherwise the availability handler does it later.
                D3DImage_StartRendering();
            }
            else
            {
                // Four bytes per pixel at 96 DPI in BGRA order; the default 640 by 480 view gives
                // a back buffer of 1,228,800 bytes.
                Texture = new WriteableBitmap(ViewWidth, ViewHeight, 96, 96, PixelFormats.Bgra32, null);
            }

            // Shows the new texture; RecreateTexture clears the source first on the D3DImage path
            // so the old surface is detached before it is destroyed.
            m_Image.Source = Texture;
        }

        /// <summary>
        /// Toggles the shared surface with front buffer availability; the false argument to
        /// D3DImage_StopRendering keeps the back buffer call out, since the buffer is already gone.
        /// </summary>
        private void D3DImage_IsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            D3DImage d3dImage = Texture as D3DImage;
            if (d3dImage.IsFrontBufferAvailable)
            {
                D3DImage_StartRendering();
            }
            else
            {
                D3DImage_StopRendering(false);
            }
        }

        /// <summary>
        /// Does nothing while the front buffer is unavailable, leaving TextureSurfaceD3DImage at
        /// zero until the availability handler calls again.
        /// </summary>
        private void D3DImage_StartRendering()
        {
            D3DImage d3dImage = Texture as D3DImage;
            if (d3dImage.IsFrontBufferAvailable)
            {
                IntPtr surface = IntPtr.Zero;
                // The native factory returns a handle kept for DestroySharedTexture and, through
                // the out parameter, the Direct3D 9 surface pointer that backs the D3DImage.
                TextureHandleD3DImage = LansaNix.Factory.CreateSharedTexture((uint)ViewWidth, (uint)ViewHeight, out surface);

                // A zero surface means the factory failed; the exception then propagates out of
                // CreateTexture or the availability handler.
                if (surface == IntPtr.Zero)
                {
                    throw new ApplicationException("Could not create backing store for D3DImage! Please check the log for details.");
                }

                TextureSurfaceD3DImage = surface;

                // D3DImage requires Lock and Unlock around SetBackBuffer, which binds the shared
                // IDirect3DSurface9 as the image's back buffer.
                d3dImage.Lock();
                d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, TextureSurfaceD3DImage);
                d3dImage.Unlock();
            }
        }

        /// <summary>
        /// releaseBuffer decides whether the D3DImage back buffer is first set to a zero pointer;
        /// in every case the shared texture is destroyed and the stored handle and surface are
        /// reset.
        /// </summary>
        private void D3DImage_StopRendering(bool releaseBuffer)
        {
            if (releaseBuffer)
            {
                // Detaches the surface from the D3DImage before the native texture is destroyed
                // below.
                D3DImage d3dImage = Texture as D3DImage;
                d3dImage.Lock();
                d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                d3dImage.Unlock();
            }

            try
            {
                // Exceptions from the destroy call are swallowed so Dispose and RecreateTexture
                // still reset the handle and surface below.
                LansaNix.Factory.DestroySharedTexture(TextureHandleD3DImage);
            }
            catch
            {
            }

            // Zeroing both makes Dispose see no live surface, so a later Dispose does not destroy
            // the same texture again.
            TextureHandleD3DImage.HandleValue = 0;
            TextureSurfaceD3DImage = IntPtr.Zero;
        }

        /// <summary>
        /// Entry point for normal controls: outside the designer, it creates the view the first
        /// time Loaded arrives and the control is not already initialized.
        /// </summary>
        private void ViewControlWpf_Loaded(object sender, RoutedEventArgs e)
        {
            // In design mode only the static image is shown.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Stretches the design-time image over the whole control, since no view or texture
                // exists in the designer.
                m_Image.Stretch = Stretch.Fill;
                m_Image.Source = s_CoherentImage;
                return;
            }

            if (!IsBrowserViewInitialized)
            {
                CreateBrowserView();
            }
        }

        /// <summary>
        /// Runs Dispose on the UI dispatcher as it shuts down, so the texture and view are released
        /// with the application.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Releases the backing texture and destroys the view.
        /// </summary>
        public void Dispose()
        {
            // A non-zero surface exists only while a D3DImage back buffer is bound, so the
            // WriteableBitmap path skips this step.
            if (TextureSurfaceD3DImage != IntPtr.Zero)
            { 
                D3DImage_StopRendering(true);
            }

 
            // With a disposed context the view is torn down directly: its native instance is
            // deleted and it is marked destroyed before Dispose, and the listener's Destroy is not
            // called.
            if (Context != null && Context.IsDisposed)
            {
                if (m_ViewListener != null && m_ViewListener.View != null )
                {
                    m_ViewListener.View.DeleteNativeInstance();
                    m_ViewListener.View.MarkAsDestroyed();
                    m_ViewListener.View.Dispose();
                }
            }
            else
            {
                if (m_ViewListener != null)
                {
                    // With a live context the listener's Destroy runs first; the view and listener
                    // are disposed only when a view was created.
                    m_ViewListener.Destroy();

                    if (m_ViewListener.View != null)
                    {
                        m_ViewListener.View.Dispose();
                        m_ViewListener.Dispose();
                    }
                }
            }

            Dispatcher.ShutdownStarted -= new EventHandler(Dispatcher_ShutdownStarted);

            // Clearing both references makes BrowserView return null and turns every later input
            // method into a no-op.
            Context = null;
            m_ViewListener = null;
        }

        /// <summary>
        /// GetKeyState sets the high-order bit of its 16-bit result while a key is held; the cast
        /// to ushort keeps that bit, so a negative short such as 0xFF80 tests true.
        /// </summary>
        private static bool IsKeyDown(int virtualKey)
        {
            return ((ushort)GetKeyState(virtualKey) & 0x8000) != 0;
        }

        /// <summary>
        /// The low-order bit of GetKeyState is the toggle state, used here for Caps Lock and Num
        /// Lock.
        /// </summary>
        private static bool IsKeyToggled(int virtualKey)
        {
            return ((ushort)GetKeyState(virtualKey) & 0x1) != 0;
        }

        /// <summary>
        /// Builds the modifier state from the live keyboard through GetKeyState, not from the WPF
        /// event, so every key and mouse event reports the modifiers held when it is processed.
        /// </summary>
        private EventModifiersState GetEventModifiersState()
        {
            EventModifiersState modifiers = new EventModifiersState();

            modifiers.IsCtrlDown = IsKeyDown(VK_CONTROL);

            // With an AltGr keyboard layout, AltGr is reported as Ctrl + right Alt and must not count as Alt.
            bool isAltGrDown = false;
            // Only a context with HasAltGr suppresses Alt; without a context every Alt press
            // counts as Alt.
            if (Context != null && Context.HasAltGr)
            {
                // Either Ctrl or right Alt is treated as AltGr here, so with HasAltGr a press of
                // Ctrl plus left Alt reports Ctrl but no Alt.
                if (modifiers.IsCtrlDown || IsKeyDown(VK_RMENU))
                {
                    isAltGrDown = true;
                }
            }

            modifiers.IsAltDown = IsKeyDown(VK_MENU) && !isAltGrDown;
            modifiers.IsShiftDown = IsKeyDown(VK_SHIFT);
            modifiers.IsCapsOn = IsKeyToggled(VK_CAPITAL);
            modifiers.IsNumLockOn = IsKeyToggled(VK_NUMLOCK);

            return modifiers;
        }

        /// <summary>
        /// Reports each held mouse button independently, so several buttons can be down at once,
        /// unlike the single Button field.
        /// </summary>
        private EventMouseModifiersState GetMouseModifiersState(MouseEventArgs e)
        {
            EventMouseModifiersState mouseModifiers = new EventMouseModifiersState();
            mouseModifiers.IsLeftButtonDown = e.LeftButton == MouseButtonState.Pressed;
            mouseModifiers.IsMiddleButtonDown = e.MiddleButton == MouseButtonState.Pressed;
            mouseModifiers.IsRightButtonDown = e.RightButton == MouseButtonState.Pressed;
            return mouseModifiers;
        }

        /// <summary>
        /// Gets the mouse position in view coordinates.
        /// </summary>
        private void GetViewPosition(MouseEventArgs e, out int x, out int y)
        {
            System.Windows.Point position = e.GetPosition(this);
            x = (int)position.X;
            y = (int)position.Y;

            // The texture is stretched over the control, so map control coordinates to the view.
            if (DisplayMode == DisplayModes.Scaled)
            {
                // For example x of 100 in a control 200 wide with ViewWidth 640 gives 100 / 200 *
                // 640 = 320; float division keeps the fraction before the final truncation.
                x = (int)(x / (float)ActualWidth * ViewWidth);
                y = (int)(y / (float)ActualHeight * ViewHeight);
            }
        }

        /// <summary>
        /// Picks a single button with a fixed priority of left, then middle, then right, so holding
        /// left and right together reports ButtonLeft.
        /// </summary>
        private static MouseEventData.MouseButton GetPressedButton(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                return MouseEventData.MouseButton.ButtonLeft;
            }
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                return MouseEventData.MouseButton.ButtonMiddle;
            }
            if (e.RightButton == MouseButtonState.Pressed)
            {
                return MouseEventData.MouseButton.ButtonRight;
            }
            return MouseEventData.MouseButton.ButtonNone;
        }

        private MouseEventData GetMouseEventDataFromMouseEventArgs(MouseEventArgs e)
        {
            MouseEventData mouseEventData = new MouseEventData();

            mouseEventData.Modifiers = GetEventModifiersState();
            mouseEventData.MouseModifiers = GetMouseModifiersState(e);
            // Wheel deltas stay zero for move events; only the wheel variant fills them.
            mouseEventData.WheelX = 0;
            mouseEventData.WheelY = 0;

            int x, y;
            GetViewPosition(e, out x, out y);
            mouseEventData.X = x;
            mouseEventData.Y = y;

            mouseEventData.Button = GetPressedButton(e);

            return mouseEventData;
        }

        /// <summary>
        /// Shares the modifier, position and button steps with the move variant but also converts
        /// the wheel delta into whole notches on one axis.
        /// </summary>
        private MouseEventData GetMouseEventDataFromMouseWheelEventArgs(MouseWheelEventArgs e)
        {
            MouseEventData mouseEventData = new MouseEventData();

            mouseEventData.Modifiers = GetEventModifiersState();
            mouseEventData.MouseModifiers = GetMouseModifiersState(e);

            // Holding Shift scrolls horizontally.
            if (mouseEventData.Modifiers.IsShiftDown)
            {
                // Integer division by the standard 120 units per notch: a Delta of 240 gives 2,
                // -120 gives -1, and a high-resolution delta of 60 truncates to 0.
                mouseEventData.WheelX = e.Delta / 120;
                mouseEventData.WheelY = 0;
            }
            else
            {
                mouseEventData.WheelX = 0;
                mouseEventData.WheelY = e.Delta / 120;
            }

            int x, y;
            GetViewPosition(e, out x, out y);
            mouseEventData.X = x;
            mouseEventData.Y = y;

            mouseEventData.Button = GetPressedButton(e);

            return mouseEventData;
        }

        /// <summary>
        /// For button events the reported button is the one that changed, from ChangedButton, not
        /// the highest-priority held button that GetPressedButton would choose.
        /// </summary>
        private MouseEventData GetMouseEventDataFromMouseButtonEventArgs(MouseButtonEventArgs e)
        {
            MouseEventData mouseEventData = new MouseEventData();

            mouseEventData.Modifiers = GetEventModifiersState();
            mouseEventData.MouseModifiers = GetMouseModifiersState(e);
            mouseEventData.WheelX = 0;
            mouseEventData.WheelY = 0;

            int x, y;
            GetViewPosition(e, out x, out y);
            mouseEventData.X = x;
            mouseEventData.Y = y;

            switch (e.ChangedButton)
            {
                case System.Windows.Input.MouseButton.Left:
                    mouseEventData.Button = MouseEventData.MouseButton.ButtonLeft;
                    break;
                case System.Windows.Input.MouseButton.Middle:
                    mouseEventData.Button = MouseEventData.MouseButton.ButtonMiddle;
                    break;
                case System.Windows.Input.MouseButton.Right:
                    mouseEventData.Button = MouseEventData.MouseButton.ButtonRight;
                    break;
                // Extra buttons such as XButton1 and XButton2 map to ButtonNone.
                default:
                    mouseEventData.Button = MouseEventData.MouseButton.ButtonNone;
                    break;
            }

            return mouseEventData;
        }

        /// <summary>
        /// Public so that a host can forward key presses itself; the OnKeyDown override also calls
        /// it. The event is dropped when no view exists yet.
        /// </summary>
        public void ProcessKeyDown(KeyEventArgs e)
        {
            KeyEventData keyData = new KeyEventData();

            keyData.Modifiers = GetEventModifiersState();

            // Converts the WPF Key into a Win32 virtual-key code, the code space GetKeyState and
            // the VK constants use.
            keyData.KeyCode = System.Windows.Input.KeyInterop.VirtualKeyFromKey(e.Key);
            // Key events are always reported as not on the numeric keypad.
            keyData.IsNumPad = false;
            keyData.IsAutoRepeat = e.IsRepeat;
            keyData.Type = KeyEventData.EventType.KeyDown;

            if (m_ViewListener != null && m_ViewListener.View != null)
            {
                m_ViewListener.View.KeyEvent(keyData);
            }
        }

        public void ProcessKeyUp(KeyEventArgs e)
        {
            KeyEventData keyData = new KeyEventData();

            keyData.Modifiers = GetEventModifiersState();

            keyData.KeyCode = System.Windows.Input.KeyInterop.VirtualKeyFromKey(e.Key);
            keyData.IsNumPad = false;
            keyData.IsAutoRepeat = e.IsRepeat;
            keyData.Type = KeyEventData.EventType.KeyUp;

            if (m_ViewListener != null && m_ViewListener.View != null)
            {
                m_ViewListener.View.KeyEvent(keyData);
            }
        }

        /// <summary>
        /// Forwards composed text as a Char event; any text that is not exactly one UTF-16 unit,
        /// such as an empty string, a surrogate pair or a multi-character composition, is logged to
        /// standard error and dropped.
        /// </summary>
        public void ProcessKeyPress(TextCompositionEventArgs e)
        {
            if (e.Text.Length != 1)
            {
                Console.Error.WriteLine("Input text of length {0} is not supported", e.Text.Length);
                return;
            }

            KeyEventData keyData = new KeyEventData();

            keyData.Modifiers = GetEventModifiersState();

            // The character itself is sent as the key code, unlike KeyDown and KeyUp, which send
            // virtual-key codes.
            keyData.KeyCode = e.Text[0];
            keyData.IsNumPad = false;
            keyData.IsAutoRepeat = false;
            keyData.Type = KeyEventData.EventType.Char; // We register as two separate types due to discrepancy in key codes of various API

            if (m_ViewListener != null && m_ViewListener.View != null)
            {
                m_ViewListener.View.KeyEvent(keyData);
            }
        }

        /// <summary>
        /// Like the other Process methods, builds the event data even when no view exists and sends
        /// it only when the listener has a view.
        /// </summary>
        public void ProcessMouseWheel(MouseWheelEventArgs e)
        {
            MouseEventData mouseEventData = GetMouseEventDataFromMouseWheelEventArgs(e);
            mouseEventData.Type = MouseEventData.EventType.MouseWheel;

            if (m_ViewListener != null && m_ViewListener.View != null)
            {
                m_ViewListener.View.MouseEvent(mouseEventData);
            }
        }

        public void ProcessMouseDown(MouseButtonEventArgs e)
        {
            MouseEventData mouseEventData = GetMouseEventDataFromMouseButtonEventArgs(e);
            mouseEventData.Type = MouseEventData.EventType.MouseDown;

            if (m_ViewListener != null && m_ViewListener.View != null)
            {
                m_ViewListener.View.MouseEvent(mouseEventData);
            }
        }

        public void ProcessMouseUp(MouseButtonEventArgs e)
        {
            MouseEventData mouseEventData = GetMouseEventDataFromMouseButtonEventArgs(e);
            mouseEventData.Type = MouseEventData.EventType.MouseUp;

            if (m_ViewListener != null && m_ViewListener.View != null)
            {
                m_ViewListener.View.MouseEvent(mouseEventData);
            }
        }

        public void ProcessMouseMove(MouseEventArgs e)
        {
            MouseEventData mouseEventData = GetMouseEventDataFromMouseEventArgs(e);
            mouseEventData.Type = MouseEventData.EventType.MouseMove;

            if (m_ViewListener != null && m_ViewListener.View != null)
            {
                m_ViewListener.View.MouseEvent(mouseEventData);
            }
        }

        /// <summary>
        /// Resizes the control and its view to the given size.
        /// </summary>
        public void Resize(uint width, uint height)
        {
            // Sets the control's layout size as well as the view size, so a later layout pass does
            // not undo the new size.
            Width = width;
            Height = height;
            DoResize((int)width, (int)height);
        }

        /// <summary>
        /// Resizes the view to the actual size of the control.
        /// </summary>
        public void ResizeContentToActualSize()
        {
            // ActualWidth and ActualHeight are truncated; the ViewWidth and ViewHeight setters
            // then clamp them, so a collapsed control sends a 1 by 1 size.
            DoResize((int)ActualWidth, (int)ActualHeight);
        }

        /// <summary>
        /// Does nothing before the view exists; otherwise it stores the clamped size, marks the
        /// texture stale and asks the view to resize.
        /// </summary>
        private void DoResize(int width, int height)
        {
            if (BrowserView != null)
            {
                ViewWidth = width;
                ViewHeight = height;

                // The texture is recreated once the view reports the new size.
                PendingTextureRecreation = true;
                // Reads the fields after the setters ran, so a request of 10000 by 0 reaches the
                // view as 8192 by 1.
                BrowserView.Resize((uint)m_ViewWidth, (uint)m_ViewHeight);

                // Forces a full garbage collection on every resize, which blocks the calling
                // thread for its duration.
                GC.Collect();
            }
        }

        /// <summary>
        /// True from DoResize until RecreateTexture completes, telling other code that the current
        /// texture still has the old size.
        /// </summary>
        internal bool PendingTextureRecreation { get; private set; }

        /// <summary>
        /// Rebuilds the texture at the current ViewWidth and ViewHeight; on the D3DImage path the
        /// image source is cleared and the old shared surface destroyed before a new one is made.
        /// </summary>
        internal void RecreateTexture()
        {
            if (CanUseD3DImageBackingStore)
            {
                m_Image.Source = null;
                D3DImage_StopRendering(true);
            }

            CreateTexture();
            PendingTextureRecreation = false;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The overrides below forward the input to the view first and then let the base class
        /// raise the routed event.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            ProcessKeyDown(e);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            ProcessKeyUp(e);
            base.OnKeyUp(e);
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            ProcessKeyPress(e);
            base.OnTextInput(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            ProcessMouseWheel(e);
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Capture keeps mouse moves and the button release coming to this control after the
        /// pointer leaves it, so a drag started in the page ends inside it.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            ProcessMouseDown(e);
            base.OnMouseDown(e);

            if (AutoCaptureMouse)
            {
                CaptureMouse();
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            ProcessMouseUp(e);
            base.OnMouseUp(e);

            // Checks IsMouseCaptured so a release is only attempted when the capture is still
            // held.
            if (AutoCaptureMouse && IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            ProcessMouseMove(e);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// The base class runs first here, the reverse of the input overrides, before the IME
        /// helper reacts to the focus change.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            m_IMEHelper.OnGotKeyboardFocus(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            m_IMEHelper.OnLostKeyboardFocus(e);
        }

        #endregion

        #region Methods

        #region Events

        #region View
        /// <summary>
        /// Called when the view is created. Allows the user to get a reference to the view and call methods on it.
        /// </summary>
        public event ViewListener.LansaNix_OnViewCreated ViewCreated
        {
            // Every event accessor in this region follows the same pattern, combining or removing
            // delegates on its private field with Delegate.Combine and Delegate.Remove, which
            // return null once the last handler is removed.
            add { this.m_ViewCreated = (ViewListener.LansaNix_OnViewCreated)System.Delegate.Combine(this.m_ViewCreated, value); }
            remove { this.m_ViewCreated = (ViewListener.LansaNix_OnViewCreated)System.Delegate.Remove(this.m_ViewCreated, value); }
        }

        /// <summary>
        /// Called when a page finishes loading.
        /// </summary>
        public event ViewListener.LansaNix_OnFinishLoad FinishLoad
        {
            add { this.m_FinishLoad = (ViewListener.LansaNix_OnFinishLoad)System.Delegate.Combine(this.m_FinishLoad, value); }
            remove { this.m_FinishLoad = (ViewListener.LansaNix_OnFinishLoad)System.Delegate.Remove(this.m_FinishLoad, value); }
        }

        /// <summary>
        /// Called when the page fails to load.
        /// </summary>
        public event ViewListener.LansaNix_OnFailLoad FailLoad
        {
            add { this.m_FailLoad = (ViewListener.LansaNix_OnFailLoad)System.Delegate.Combine(this.m_FailLoad, value); }
            remove { this.m_FailLoad = (ViewListener.LansaNix_OnFailLoad)System.Delegate.Remove(this.m_FailLoad, value); }
        }

        /// <summary>
        /// Used when a URL is requested. Listen for this event if you need to intercept URL requests.
        /// </summary>
        public event ViewListener.LansaNix_OnURLRequest URLRequest
        {
            add { this.m_URLRequest = (ViewListener.LansaNix_OnURLRequest)System.Delegate.Combine(this.m_URLRequest, value); }
            remove { this.m_URLRequest = (ViewListener.LansaNix_OnURLRequest)System.Delegate.Remove(this.m_URLRequest, value); }
        }

        /// <summary>
        /// Called when all given bindings are executed in the JavaScript engine.
        /// </summary>
        public event ViewListener.LansaNix_OnReadyForBindings ReadyForBindings
        {
            add { this.m_ReadyForBindings = (ViewListener.LansaNix_OnReadyForBindings)System.Delegate.Combine(this.m_ReadyForBindings, value); }
            remove { this.m_ReadyForBindings = (ViewListener.LansaNix_OnReadyForBindings)System.Delegate.Remove(this.m_ReadyForBindings, value); }
        }

        /// <summary>
        /// Called when all given bindings are released in the JavaScript engine.
        /// </summary>
        public event ViewListener.LansaNix_OnBindingsReleased BindingsReleased
        {
            add { this.m_BindingsReleased = (ViewListener.LansaNix_OnBindingsReleased)System.Delegate.Combine(this.m_BindingsReleased, value); }
            remove { this.m_BindingsReleased = (ViewListener.LansaNix_OnBindingsReleased)System.Delegate.Remove(this.m_BindingsReleased, value); }
        }

        /// <summary>
        /// Called when the Chromium renderer thread starts loading.
        /// </summary>
        public event ViewListener.LansaNix_OnStartLoading StartLoading
        {
            add { this.m_StartLoading = (ViewListener.LansaNix_OnStartLoading)System.Delegate.Combine(this.m_StartLoading, value); }
            remove { this.m_StartLoading = (ViewListener.LansaNix_OnStartLoading)System.Delegate.Remove(this.m_StartLoading, value); }
        }

        /// <summary>
        /// Called when the Chromium renderer thread stops loading.
        /// </summary>
        public event ViewListener.LansaNix_OnStopLoading StopLoading
        {
            add { this.m_StopLoading = (ViewListener.LansaNix_OnStopLoading)System.Delegate.Combine(this.m_StopLoading, value); }
            remove { this.m_StopLoading = (ViewListener.LansaNix_OnStopLoading)System.Delegate.Remove(this.m_StopLoading, value); }
        }

        /// <summary>
        /// Called when a navigation occurs and specifies the new target URL.
        /// </summary>
        public event ViewListener.LansaNix_OnNavigateTo NavigateTo
        {
            add { this.m_NavigateTo = (ViewListener.LansaNix_OnNavigateTo)System.Delegate.Combine(this.m_NavigateTo, value); }
            remove { this.m_NavigateTo = (ViewListener.LansaNix_OnNavigateTo)System.Delegate.Remove(this.m_NavigateTo, value); }
        }

        /// <summary>
        /// Called when an error occurs.
        /// </summary>
        public event ViewListener.LansaNix_OnError Error
        {
            add { this.m_Error = (ViewListener.LansaNix_OnError)System.Delegate.Combine(this.m_Error, value); }
            remove { this.m_Error = (ViewListener.LansaNix_OnError)System.Delegate.Remove(this.m_Error, value); }
        }

        /// <summary>
        /// Called when a script message is outputted to the console.
        /// </summary>
        public event ViewListener.LansaNix_OnScriptMessage ScriptMessage
        {
            add { this.m_ScriptMessage = (ViewListener.LansaNix_OnScriptMessage)System.Delegate.Combine(this.m_ScriptMessage, value); }
            remove { this.m_ScriptMessage = (ViewListener.LansaNix_OnScriptMessage)System.Delegate.Remove(this.m_ScriptMessage, value); }
        }

        /// <summary>
        /// Called when the cursor changes inside of a view.
        /// </summary>
        public event ViewListener.LansaNix_OnCursorChanged CursorChanged
        {
            add { this.m_CursorChanged = (ViewListener.LansaNix_OnCursorChanged)System.Delegate.Combine(this.m_CursorChanged, value); }
            remove { this.m_CursorChanged = (ViewListener.LansaNix_OnCursorChanged)System.Delegate.Remove(this.m_CursorChanged, value); }
        }

        /// <summary>
        /// Called when JavaScript code called the Callback method.
        /// </summary>
        public event ViewListener.LansaNix_OnCallback Callback
        {
            add { this.m_Callback = (ViewListener.LansaNix_OnCallback)System.Delegate.Combine(this.m_Callback, value); }
            remove { this.m_Callback = (ViewListener.LansaNix_OnCallback)System.Delegate.Remove(this.m_Callback, value); }
        }

        /// <summary>
        /// Called when a JavaScript message is outputted to the console.
        /// </summary>
        public event ViewListener.LansaNix_OnJavaScriptMessage JavaScriptMessage
        {
            add { this.m_JavaScriptMessage = (ViewListener.LansaNix_OnJavaScriptMessage)System.Delegate.Combine(this.m_JavaScriptMessage, value); }
            remove { this.m_JavaScriptMessage = (ViewListener.LansaNix_OnJavaScriptMessage)System.Delegate.Remove(this.m_JavaScriptMessage, value); }
        }

        /// <summary>
        /// Called when the site needs to be authenticated.
        /// </summary>
        public event ViewListener.LansaNix_OnGetAuthCredentials GetAuthCredentials
        {
            add { this.m_GetAuthCredentials = (ViewListener.LansaNix_OnGetAuthCredentials)System.Delegate.Combine(this.m_GetAuthCredentials, value); }
            remove { this.m_GetAuthCredentials = (ViewListener.LansaNix_OnGetAuthCredentials)System.Delegate.Remove(this.m_GetAuthCredentials, value); }
        }

        /// <summary>
        /// Called when the certificate of the page needs to be validated.
        /// </summary>
        public event ViewListener.LansaNix_OnCertificateError CertificateError
        {
            add { this.m_CertificateError = (ViewListener.LansaNix_OnCertificateError)System.Delegate.Combine(this.m_CertificateError, value); }
            remove { this.m_CertificateError = (ViewListener.LansaNix_OnCertificateError)System.Delegate.Remove(this.m_CertificateError, value); }
        }

        /// <summary>
        /// Called when the client certificate of the user needs to be supplied for authentication.
        /// </summary>
        public event ViewListener.LansaNix_OnClientCertificateRequested ClientCertificateRequested
        {
            add { this.m_ClientCertificateRequested = (ViewListener.LansaNix_OnClientCertificateRequested)System.Delegate.Combine(this.m_ClientCertificateRequested, value); }
            remove { this.m_ClientCertificateRequested = (ViewListener.LansaNix_OnClientCertificateRequested)System.Delegate.Remove(this.m_ClientCertificateRequested, value); }
        }

        /// <summary>
        /// Called when the page requests to acquire microphone or webcam data.
        /// </summary>
        public event ViewListener.LansaNix_OnRequestMediaStream RequestMediaStream
        {
            add { this.m_RequestMediaStream = (ViewListener.LansaNix_OnRequestMediaStream)System.Delegate.Combine(this.m_RequestMediaStream, value); }
            remove { this.m_RequestMediaStream = (ViewListener.LansaNix_OnRequestMediaStream)System.Delegate.Remove(this.m_RequestMediaStream, value); }
        }

        /// <summary>
        /// Called when the page requests file selection dialog (when an input
        /// with type='file' is clicked).
        /// </summary>
        public event ViewListener.LansaNix_OnFileSelectRequest FileSelectRequested
        {
            add { this.m_FileSelectRequested = (ViewListener.LansaNix_OnFileSelectRequest)System.Delegate.Combine(this.m_FileSelectRequested, value); }
            remove { this.m_FileSelectRequested = (ViewListener.LansaNix_OnFileSelectRequest)System.Delegate.Remove(this.m_FileSelectRequested, value); }
        }

        /// <summary>
        /// Called when the rect of the input caret is changed (when the user is
        /// typing in an editable HTML field).
        /// </summary>
        public event ViewListener.LansaNix_OnCaretRectChanged CaretRectChanged
        {
            add { this.m_CaretRectChanged = (ViewListener.LansaNix_OnCaretRectChanged)System.Delegate.Combine(this.m_CaretRectChanged, value); }
            remove { this.m_CaretRectChanged = (ViewListener.LansaNix_OnCaretRectChanged)System.Delegate.Remove(this.m_CaretRectChanged, value); }
        }
        #endregion

        #region BrowserView

        /// <summary>
        /// Called when the view's history is obtained via Gather History.
        /// </summary>
        public event BrowserViewListener.LansaNix_OnHistoryObtained HistoryObtained
        {
            add { this.m_HistoryObtained = (BrowserViewListener.LansaNix_OnHistoryObtained)System.Delegate.Combine(this.m_HistoryObtained, value); }
            remove { this.m_HistoryObtained = (BrowserViewListener.LansaNix_OnHistoryObtained)System.Delegate.Remove(this.m_HistoryObtained, value); }
        }

        #endregion

        /// <summary>
        /// Receives the frame pixels as int values, together with the frame width and height in
        /// pixels.
        /// </summary>
        public delegate void OnDrawMemory(int[] pixels, int width, int height);
        public event BrowserViewControl.OnDrawMemory DrawMemory
        {
            add { this.m_DrawMemory = (BrowserViewControl.OnDrawMemory)System.Delegate.Combine(this.m_DrawMemory, value); }
            remove { this.m_DrawMemory = (BrowserViewControl.OnDrawMemory)System.Delegate.Remove(this.m_DrawMemory, value); }
        }

        /// <summary>
        /// Passed to PopupWindowRequested handlers; a handler calls Allow to accept the popup, and
        /// a response without Allow leaves IsPopupAllowed false and NewControl null.
        /// </summary>
        public class PopupWindowResponse
        {
            private BrowserViewControl m_Opener;

            internal bool IsPopupAllowed { get; private set; }

            internal BrowserViewControl NewControl { get; private set; }

            internal PopupWindowResponse(BrowserViewControl opener)
            {
                m_Opener = opener;
                IsPopupAllowed = false;
            }

            /// <summary>
            /// Builds the child control with the opener's actual size, Context and backing store
            /// preference, then initializes it with its own listener and returns it for the handler
            /// to place in the UI.
            /// </summary>
            public BrowserViewControl Allow()
            {
                NewControl = new BrowserViewControl();
                NewControl.Width = m_Opener.ActualWidth;
                NewControl.Height = m_Opener.ActualHeight;
                NewControl.Context = m_Opener.Context;
                // Must come before InitializeChildWindowWithListener, because the setter throws
                // once the new control counts as initialized.
                NewControl.PreferD3DImageBackingStore = m_Opener.PreferD3DImageBackingStore;

                DefaultViewListener newListener = new DefaultViewListener(NewControl);
                NewControl.InitializeChildWindowWithListener(newListener);

                IsPopupAllowed = true;

                return NewControl;
            }
        }

        /// <summary>
        /// Handler signature for popup requests: the opener's URL, the requested target URL and the
        /// response the handler fills in.
        /// </summary>
        public delegate void PopupWindowRequestHandler(string openerUrl, string targetUrl, PopupWindowResponse response);

        public event PopupWindowRequestHandler PopupWindowRequested
        {
            add
            {
                // Allows only one handler: a second subscription throws, and a new one can be
                // added only after the first has been removed.
                if (m_PopupWindowRequested != null)
                {
                    throw new System.ApplicationException(
                        "This version of LansaNix for .NET does not currently " +
                        "support multiple instances of |BrowserViewControl|, so a new control cannot be created. " +
                        "Use a single |BrowserView| on the native side.");
                }

                PopupWindowRequestedInternal += value;
            }

            remove
            {
                PopupWindowRequestedInternal -= value;
            }
        }

        private event PopupWindowRequestHandler PopupWindowRequestedInternal
        {
            add { this.m_PopupWindowRequested = (PopupWindowRequestHandler)System.Delegate.Combine(this.m_PopupWindowRequested, value); }
            remove { this.m_PopupWindowRequested = (PopupWindowRequestHandler)System.Delegate.Remove(this.m_PopupWindowRequested, value); }
        }

        /// <summary>
        /// Called from the native popup path; it asks the single handler for a decision and, when
        /// Allow ran, copies the child's settings and listener into childViewInfo. With no handler,
        /// or a handler that never calls Allow, it returns false.
        /// </summary>
        internal bool FirePopupWindowRequested(string openerUrl, string targetUrl, ChildViewInfo childViewInfo)
        {
            PopupWindowResponse response = new PopupWindowResponse(this);
            if (m_PopupWindowRequested != null)
            {
                m_PopupWindowRequested(openerUrl, targetUrl, response);

                if (response.NewControl != null)
                {
                    // Takes the child's ViewWidth and ViewHeight, which
                    // InitializeChildWindowWithListener set from the opener's size or
                    // CreateTexture reset in scaled mode.
                    childViewInfo.NewViewInfo.Width = response.NewControl.ViewWidth;
                    childViewInfo.NewViewInfo.Height = response.NewControl.ViewHeight;
                    childViewInfo.NewViewInfo.IsTransparent = response.NewControl.IsTransparent;
                    // Uses the child's own backing store decision, which matches the texture type
                    // built in its CreateTexture.
                    childViewInfo.NewViewInfo.UsesSharedMemory = !response.NewControl.CanUseD3DImageBackingStore;
                    childViewInfo.NewViewInfo.TargetFrameRate = response.NewControl.MaxFramerate;
                    // Hands the child's listener to the native side so the popup's view and
                    // callbacks go to the new control.
                    childViewInfo.Listener = response.NewControl.ViewListener;
                }
            }
            return response.IsPopupAllowed;
        }

        #endregion

        #endregion

        #region Internal Methods

        /// <summary>
        /// Win32 GetKeyState returns a short whose high bit marks a held key and whose low bit
        /// marks a toggled key.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern short GetKeyState(int keyCode);

        /// <summary>
        /// Each Fire method below invokes its event's handlers synchronously on the calling thread,
        /// and does nothing when no handler is attached.
        /// </summary>
        internal void FireViewCreated(View view)
        {
            if (m_ViewCreated != null)
            {
                m_ViewCreated(view);
            }
        }

        internal void FireDrawMemory(int[] pixels, int width, int height)
        {
            if (m_DrawMemory != null)
            {
                m_DrawMemory(pixels, width, height);
            }
        }

        internal void FireFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, HTTPHeader[] headers)
        {
            if (m_FinishLoad != null)
            {
                m_FinishLoad(frameId, validatedPath, isMainFrame, statusCode, headers);
            }
        }

        internal void FireFailLoad(int frameId, string validatedPath, bool isMainFrame, string error)
        {
            if (m_FailLoad != null)
            {
                m_FailLoad(frameId, validatedPath, isMainFrame, error);
            }
        }
        internal void FireURLRequest( URLRequest request )
        {
            if ( m_URLRequest != null )
            {
                m_URLRequest(request);
            }
        }

        internal void FireReadyForBindings(int frameId, string path, bool isMainFrame)
        {
            if (m_ReadyForBindings != null)
            {
                m_ReadyForBindings(frameId, path, isMainFrame);
            }
        }

        internal void FireBindingsReleased(int frameId, string path, bool isMainFrame)
        {
            if (m_BindingsReleased != null)
            {
                m_BindingsReleased(frameId, path, isMainFrame);
            }
        }

        internal void FireStartLoading()
        {
            if (m_StartLoading != null)
            {
                m_StartLoading();
            }
        }

        internal void FireStopLoading()
        {
            if (m_StopLoading != null)
            {
                m_StopLoading();
            }
        }

        internal void FireNavigateTo(string path)
        {
            if (m_NavigateTo != null)
            {
                m_NavigateTo(path);
            }
        }

        internal void FireError(ViewError error)
        {
            if (m_Error != null)
            {
                m_Error(error);
            }
        }

        internal void FireScriptMessage(ViewListenerBase.MessageLevel level, string message, string sourceId, int line)
        {
            if (m_ScriptMessage != null)
            {
                m_ScriptMessage(level, message, sourceId, line);
            }
        }

        internal void FireCursorChanged(CursorTypes cursor)
        {
            if (m_CursorChanged != null)
            {
                m_CursorChanged(cursor);
            }
        }

        internal void FireCallback(string eventName, Binding.CallbackArguments arguments)
        {
            if (m_Callback != null)
            {
                m_Callback(eventName, arguments);
            }
        }

        internal void FireJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType)
        {
            if (m_JavaScriptMessage != null)
            {
                m_JavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
            }
        }

        internal void FireGetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme)
        {
            if (m_GetAuthCredentials != null)
            {
                m_GetAuthCredentials(isProxy, host, port, realm, scheme);
            }
        }

        internal void FireHistoryObtained(string[] previous, string[] next)
        {
            if (m_HistoryObtained != null)
            {
                m_HistoryObtained(previous, next);
            }
        }

        internal void FireClientCertificateRequested(string url, ClientCertificateResponse response)
        {
            if (m_ClientCertificateRequested != null)
            {
                m_ClientCertificateRequested(url, response);
            }
        }

        internal void FireCertificateError(string url, CertificateStatus status, Certificate certificate, CertificateErrorResponse response)
        {
            if (m_CertificateError != null)
            {
                m_CertificateError(url, status, certificate, response);
            }
        }

        internal void FireRequestMediaStream(MediaStreamRequest request)
        {
            if (m_RequestMediaStream != null)
            {
                m_RequestMediaStream(request);
            }
        }

        internal void FireFileSelectRequested(FileSelectRequest request)
        {
            if (m_FileSelectRequested != null)
            {
                m_FileSelectRequested(request);
            }
        }

        /// <summary>
        /// Raises CaretRectChanged when handled, and in every case passes the caret rectangle to
        /// the IME helper so the composition window follows the caret.
        /// </summary>
        internal void FireCaretRectChanged(UInt32 x, UInt32 y, UInt32 width, UInt32 height)
        {
            if (m_CaretRectChanged != null)
            {
                m_CaretRectChanged(x, y, width, height);
            }

            // Runs even with no subscribers, because IME positioning does not depend on the public
            // event.
            m_IMEHelper.SetCaretRect(new Rect(x, y, width , height));
        }

        /// <summary>
        /// Turns the focused element's input type into a single on or off switch for the operating
        /// system IME; canComposeInline is not used in this method.
        /// </summary>
        internal void FireTextInputTypeChanged(TextInputControlType type, bool canComposeInline)
        {
            // HTML password inputs are not considered text inputs. Input elements with
            // unrecognized types are handled as text inputs.
            bool isTextInput = type != TextInputControlType.TICT_None &&
                type != TextInputControlType.TICT_Password;

            m_IMEHelper.UpdateOSIMEState(isTextInput);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the listener to PopupWindowResponse and FirePopupWindowRequested; it is null
        /// before creation and after Dispose.
        /// </summary>
        internal DefaultViewListener ViewListener
        {
            get
            {
                return m_ViewListener;
            }
        }

        /// <summary>
        /// Either the D3DImage or the WriteableBitmap created by CreateTexture, and the same object
        /// shown in m_Image.
        /// </summary>
        internal ImageSource Texture { get; private set; }

        /// <summary>
        /// Handle returned by the native factory for the shared texture; zeroed by
        /// D3DImage_StopRendering.
        /// </summary>
        internal CoherentHandle TextureHandleD3DImage { get; private set; }
        /// <summary>
        /// Direct3D surface pointer bound to the D3DImage back buffer; zero whenever no shared
        /// surface exists, which Dispose relies on.
        /// </summary>
        internal IntPtr TextureSurfaceD3DImage { get; private set; }


        #region Public Properties

        #region Configurable

        /// <summary>
        /// Get or set the width of the view. Defaults to 640. Used only on creation.
        /// </summary>
        [Description("The width of the view texture."),
        Category("View"),
        DefaultValue(640)]
        public int ViewWidth
        {
            get
            {
                return m_ViewWidth;
            }
            // Clamps rather than rejects: 0 and -5 become 1, 8192 stays, 10000 becomes 8192.
            set
            {
                if (value > 0 && value <= 8192)
                    m_ViewWidth = value;
                else
                    m_ViewWidth = value <= 0 ? 1 : 8192;
            }
        }

        /// <summary>
        /// Get or set the height of the view. Defaults to 480. Used only on creation.
        /// </summary>
        [Description("The height of the view texture."),
        Category("View"),
        DefaultValue(480)]
        public int ViewHeight
        {
            get
            {
                return m_ViewHeight;
            }
            // Uses the same 1 to 8192 clamp as ViewWidth, so 0 becomes 1 and 9000 becomes 8192.
            set
            {
                if (value > 0 && value <= 8192)
                    m_ViewHeight = value;
                else
                    m_ViewHeight = value <= 0 ? 1 : 8192;
            }
        }

        /// <summary>
        /// The initial URL loaded in the browser. Used only on creation.
        /// </summary>
        [Description("The initial URL to be loaded."),
        Category("View"),
        DefaultValue("http://www.google.com")]
        public string InitialUrl
        {
            get
            {
                return m_InitialUrl;
            }
            // Null and empty values are ignored, leaving the previous URL in place.
            set
            {
                if (!string.IsNullOrEmpty(value))
                    m_InitialUrl = value;
            }
        }

        /// <summary>
        /// The initial JavaScript code to be executed when the JavaScript engine is created.
        /// </summary>
        [Description("The initial JavaScript code to be executed when the view JavaScript engine is created"),
        Category("View"),
        DefaultValue("")]
        public string InitialScript
        {
            get
            {
                return m_InitialScript;
            }
            set
            {
                m_InitialScript = value;
            }
        }

        /// <summary>
        /// The mode in which the page is rendered - either scaled or auto-scrolled.
        /// Used only on creation.
        /// </summary>
        [Description("Specifies the display mode for the view."),
        Category("View")]
        public DisplayModes DisplayMode
        {
            get
            {
                return m_DisplayMode;
            }
            // The Stretch change is skipped in the designer, where the Loaded handler sets Fill
            // for the static image; values other than Scaled and Unscaled leave Stretch unchanged.
            set
            {
                m_DisplayMode = value;

                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    if (value == DisplayModes.Scaled)
                        m_Image.Stretch = Stretch.Fill;
                    else if (value == DisplayModes.Unscaled)
                        m_Image.Stretch = Stretch.None;
                }
            }
        }

        /// <summary>
        /// Gets the actual view instance.
        /// </summary>
        public BrowserView BrowserView
        {
            // Returns null before the listener exists, after Dispose, and while the listener has
            // not yet received its view.
            get
            {
                if ( m_ViewListener == null )
                    return null;
                
                return m_ViewListener.View;
            }
        }

        /// <summary>
        /// Specifies whether the view uses software rendering. Used only on creation.
        /// </summary>
        [Description("Specifies whether the view uses software rendering"),
        Category("View"),
        DefaultValue(false)]
        public bool ForceSoftwareRendering { get; set; }

        /// <summary>
        /// The maximum framerate the view will achieve. Used only on creation.
        /// </summary>
        [Description("Specifies the maximum framerate the view will achieve"),
        Category("View"),
        DefaultValue(60)]
        public int MaxFramerate
        {
            // Stored as given; no range check is done here.
            get
            {
                return m_MaxFramerate;
            }
            set
            {
                m_MaxFramerate = value;
            }
        }

        /// Specifies whether the view supports transparency. Used only on creation.
        [Description("Specifies whether the view supports transparency."),
        Category("View"),
        DefaultValue(false)]
        public bool IsTransparent { get; set; }

        /// <summary>
        /// Specifies whether the mouse is captured on mouse down.
        /// </summary>
        [Description("Specifies whether the mouse is captured on mouse down."),
        Category("View"),
        DefaultValue(true)]
        public bool AutoCaptureMouse
        {
            get
            {
                return m_AutoCaptureMouse;
            }
            set
            {
                m_AutoCaptureMouse = value;
            }
        }

        /// <summary>
        /// The browser context to be used. When not specified, the default context is used.
        /// </summary>
        [Description("Specifies which view context should be used by the view control"),
        Category("View"),
        DefaultValue(null)]
        public BrowserViewContext Context { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Reads the running Windows version: 6.0 with a build below 6002 gives false, 6.0 build
        /// 6002 and 6.1 give true, and any major version below 6, such as 5.1, gives false.
        /// </summary>
        private static bool IsVistaSP2OrHigher()
        {
            OperatingSystem system = Environment.OSVersion;
            Version osVer = system.Version;
            int majorVer = osVer.Major;
            int minorVer = osVer.Minor;
            bool isAtLeastVista = (majorVer >= 0x06) && (minorVer >= 0);
            if (isAtLeastVista)
            {
                // Vista builds below 6002 lack the second service pack.
                if (minorVer == 0 && osVer.Build < 6002)
                    return false;
                else
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Can we use the faster D3DImage backing store?
        /// </summary>
        private bool CanUseD3DImageBackingStore
        {
            // All three conditions must hold: ForceSoftwareRendering true or
            // PreferD3DImageBackingStore false always selects the WriteableBitmap path, whatever
            // the operating system version.
            get
            {
                return !ForceSoftwareRendering && PreferD3DImageBackingStore && IsVistaSP2OrHigher();
            }
        }
        #endregion

        #region Runtime Configuration
        /// <summary>
        /// Specifies whether using a shared Direct3D texture should be used when transferring
        /// surfaces between the client and the browser host.
        /// 
        /// Usually yields performance improvements. Available on Vista SP2 and later.
        /// </summary>
        [Description("Specifies whether using a shared Direct3D texture should be used when" +
            " transferring surfaces between the client and Lumen Browser Host. Usually" +
            " yields performance improvements." +
            " Available on Vista SP2 and later."),
        Category("View")]
        public bool PreferD3DImageBackingStore
        {
            get
            {
                return m_PreferD3DImageBackingStore;
            }
            // Changes are accepted only before the view or child texture is created; after that
            // the setter throws, because the texture type and the view's UsesSharedMemory flag are
            // already fixed.
            set
            {
                if ( !IsBrowserViewInitialized )
                {
                    m_PreferD3DImageBackingStore = value;
                }
                else
                {
                    throw new System.ApplicationException("The |PreferD3DImageBackingStore| property can"
                        + " only be set before the control is initialized!");
                }
            }
        }
        #endregion

        #endregion

        #region Private Properties

        /// <summary>
        /// Get whether the view control is initialized.
        /// </summary>
        private bool IsBrowserViewInitialized { get; set; }
        #endregion

        #endregion
    }
}
