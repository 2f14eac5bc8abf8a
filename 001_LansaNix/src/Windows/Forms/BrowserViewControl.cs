/*
 * Hosts a browser view inside a Windows Forms PictureBox. CreateBrowserView asks a view context to
 * create a view sized from the control's properties, and OnPaint draws a bitmap texture either
 * pixel-for-pixel or stretched. Mouse and keyboard input is translated into view events. A
 * DefaultViewListener holds the view, and the internal Fire methods re-raise view callbacks as
 * public events; popup requests can attach a new control through PopupWindowResponse.Allow. A 250
 * ms timer, Resize or a ViewCreated size mismatch push the control size to the view, and one
 * cleanup handler releases everything on disposal, application exit or context teardown.
 */
namespace LansaNix.Windows.Forms {
    using System;
    using System.Runtime.InteropServices;
    using System.Drawing;

    using System.Windows.Forms;

    /// <summary>
    /// A view control for .NET Windows Forms that uses our .NET framework.
    /// </summary>
    public class BrowserViewControl : PictureBox {

        #region Properties
        /// <summary>
        /// Gets the texture for which the browser view is going to draw
        /// </summary>
        internal Bitmap Texture {
            get;
            private set;
        }

        /// <summary>
        /// Size of the view in pixels.
        /// </summary>
        [System.ComponentModel.Description("The width of the view texture.")]
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.DefaultValue(640)]
        public int ViewWidth {
            get {
                return this.m_ViewWidth;
            }
            // Clamps into 1..8192 instead of rejecting, e.g. -5 becomes 1 and 10000 becomes 8192.
            // ResizeToControlSize relies on reading the value back to detect a control size the
            // view cannot take.
            set {
                if (value > 0 && value <= 8192) {
                    this.m_ViewWidth = value;
                } else {
                    this.m_ViewWidth = (value <= 0) ? 1 : 8192;
                }
            }
        }
        private int m_ViewWidth = 640;

        /// <summary>
        /// Size of the view in pixels.
        /// </summary>
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.Description("The height of the view texture.")]
        [System.ComponentModel.DefaultValue(480)]
        public int ViewHeight {
            get {
                return this.m_ViewHeight;
            }
            // Same clamping as ViewWidth: 0 becomes 1 and 9000 becomes 8192.
            set {
                if (value > 0 && value <= 8192) {
                    this.m_ViewHeight = value;
                } else {
                    this.m_ViewHeight = (value <= 0) ? 1 : 8192;
                }
            }
        }
        private int m_ViewHeight = 480;

        [System.ComponentModel.DefaultValue("http://www.google.com")]
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.Description("The initial URL to be loaded.")]
        public string InitialUrl {
            get {
                return m_InitialUrl;
            }
            // Null or empty assignments are ignored, so the property keeps its last non-empty
            // value and is never empty.
            set {
                if (!String.IsNullOrEmpty(value)) {
                    m_InitialUrl = value;
                }
            }
        }
        private string m_InitialUrl = "http://www.google.com";

        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.Description("The initial JavaScript code to be executed when the view JavaScript engine is created")]
        public string InitialScript {
            get {
                return m_InitialScript;
            }
            set {
                m_InitialScript = value;
            }
        }
        private string m_InitialScript = "";

        /// <summary>
        /// The display mode for the browser view.
        /// This is used to control how the view is placed inside the .NET Control.
        /// </summary>
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.Description("Specifies the display mode for the view.")]
        public DisplayModes DisplayMode {
            get;
            set;
        }

        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.Description("Specifies whether the view will auto-resize when the control itself resizes")]
        public bool AutoResize {
            get {
                return m_IsAutoResize;
            }
            set {
                m_IsAutoResize = value;
            }
        }
        private bool m_IsAutoResize = true;

        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.Description("Specifies whether the view uses software rendering.")]
        public bool ForceSoftwareRendering {
            get;
            set;
        }

        [System.ComponentModel.DefaultValue(60)]
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.Description("Specifies the maximum framerate for the view.")]
        public int MaxFramerate {
            get {
                return m_MaxFramerate;
            }
            set {
                m_MaxFramerate = value;
            }
        }
        private int m_MaxFramerate = 60;

        /// <summary>
        /// Indicates if the view supports transparency.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.Description("Specifies whether the view supports transparency.")]
        public bool IsTransparent {
            get;
            set;
        }
        #endregion

        #region BrowserView properties
        /// <summary>
        /// Underlying browser view 
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public BrowserView BrowserView {
            // Reads through the listener, which is assigned by CreateBrowserView or
            // InitializeChildWindowWithListener and set to null by cleanup, so read it only
            // between those points.
            get {
                return m_ViewListener.View;
            }
        }

        /// <summary>
        /// The underlying ViewListener.
        /// </summary>
        internal DefaultViewListener ViewListener {
            // Lets FirePopupWindowRequested hand a child control's listener to the child view
            // description.
            get {
                return m_ViewListener;
            }
        }
        #endregion

        #region Coherent view events
        [System.ComponentModel.Description("A view was created after a CreateView request.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnViewCreated ViewCreated;

        /// <summary>
        /// Handlers receive the pixel array together with its width and height, forwarded unchanged
        /// by FireDrawMemory.
        /// </summary>
        [System.ComponentModel.Description("In-memory array of pixels is ready for drawing.")]
        [System.ComponentModel.Category("View")]
        public delegate void OnDrawMemory(int[] pixels, int width, int height);

        /// <summary>
        /// Backing delegate for DrawMemory; the custom add/remove accessors combine handlers into
        /// it and FireDrawMemory invokes it.
        /// </summary>
        private BrowserViewControl.OnDrawMemory OnDrawMemoryInternal;
        public event OnDrawMemory DrawMemory {
            add {
                OnDrawMemoryInternal += value;
            }
            remove {
                OnDrawMemoryInternal -= value;
            }
        }

        [System.ComponentModel.Description("A frame was successfully loaded.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnFinishLoad FinishLoad;

        [System.ComponentModel.Description("A frame failed loading.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnFailLoad FailLoad;

        [System.ComponentModel.Description("Called before an URL request is made.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnURLRequest URLRequest;

        [System.ComponentModel.Description("The frame is ready for bindings.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnReadyForBindings ReadyForBindings;

        [System.ComponentModel.Description("The bindings for the frame were released.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnBindingsReleased BindingsReleased;

        [System.ComponentModel.Description("A new path has started loading.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnStartLoading StartLoading;

        [System.ComponentModel.Description("All loading operations were completed.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnStopLoading StopLoading;

        [System.ComponentModel.Description("The view started navigation to a new path.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnNavigateTo NavigateTo;

        [System.ComponentModel.Description("An error within the view occurred.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnError Error;

        [System.ComponentModel.Description("A message was sent from a script running in this specific View.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnScriptMessage ScriptMessage;

        [System.ComponentModel.Description("The cursor was changed internally in the View. Can be used to allow the user to change the shown cursor if needed - for instance when hovering a text field etc.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnCursorChanged UICursorChanged;

        [System.ComponentModel.Description("Called by the UI when there is no registered handler for this event.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnCallback Callback;

        [System.ComponentModel.Description("A javascript message(alert/prompt/confirm dialog) was received.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnJavaScriptMessage JavaScriptMessage;

        [System.ComponentModel.Description("A view has requested authorization.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnGetAuthCredentials GetAuthCredentials;

        [System.ComponentModel.Description("File selection requested.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnFileSelectRequest FileSelectRequested;

        [System.ComponentModel.Description("IME Caret rectangle changed.")]
        [System.ComponentModel.Category("View")]
        public event ViewListener.LansaNix_OnCaretRectChanged CaretRectChanged;

        [System.ComponentModel.Description("History for the view was received.")]
        [System.ComponentModel.Category("View")]
        public event BrowserViewListener.LansaNix_OnHistoryObtained HistoryObtained;

        [System.ComponentModel.Description("A certificate error occured.")]
        [System.ComponentModel.Category("View")]
        public event BrowserViewListener.LansaNix_OnCertificateError CertificateError;

        [System.ComponentModel.Description("A client certificate is required for authentication.")]
        [System.ComponentModel.Category("View")]
        public event BrowserViewListener.LansaNix_OnClientCertificateRequested ClientCertificateRequested;

        [System.ComponentModel.Description("Media stream requested.")]
        [System.ComponentModel.Category("View")]
        public event BrowserViewListener.LansaNix_OnRequestMediaStream RequestMediaStream;


        /// <summary>
        /// A handler accepts the popup by calling response.Allow(); if it never calls it,
        /// IsPopupAllowed stays false and the popup is refused.
        /// </summary>
        public delegate void PopupWindowRequestHandler(string openerUrl, string targetUrl, PopupWindowResponse response);

        /// <summary>
        /// Carries one handler's decision back to FirePopupWindowRequested; IsPopupAllowed and
        /// NewControl change only through Allow.
        /// </summary>
        public class PopupWindowResponse {
            /// <summary>
            /// The requesting control, whose current size and context the popup control inherits.
            /// </summary>
            private BrowserViewControl m_Opener;

            internal bool IsPopupAllowed {
                get;
                private set;
            }

            internal BrowserViewControl NewControl {
                get;
                private set;
            }

            internal PopupWindowResponse(BrowserViewControl opener) {
                m_Opener = opener;
                IsPopupAllowed = false;
            }

            /// <summary>
            /// Builds the child with the opener's Width, Height and Context and attaches a fresh
            /// listener. The child is not added to any parent here. Calling Allow twice replaces
            /// NewControl with another new control.
            /// </summary>
            public BrowserViewControl Allow() {
                NewControl = new BrowserViewControl();

                NewControl.Width = m_Opener.Width;
                NewControl.Height = m_Opener.Height;
                NewControl.Context = m_Opener.Context;

                DefaultViewListener listener = new DefaultViewListener(NewControl);
                // Sizes the child's view from the Width/Height just copied and marks it
                // initialized, so its OnCreateControl will not send a second CreateView.
                NewControl.InitializeChildWindowWithListener(listener);
                // Set last, after the child is ready; FirePopupWindowRequested returns this flag
                // as its answer.
                IsPopupAllowed = true;

                return NewControl;
            }
        }


        [System.ComponentModel.Description("A request to open a popup window was received.")]
        [System.ComponentModel.Category("View")]
        public event PopupWindowRequestHandler PopupWindowRequested {
            // At most one handler may be attached, since one response object carries one decision;
            // a second add while a handler is present throws ApplicationException.
            add {
                if (PopupWindowRequestedInternal != null) {
                    throw new System.ApplicationException("");
                }
                PopupWindowRequestedInternal += value;
            }
            remove {
                PopupWindowRequestedInternal -= value;
            }
        }

        private PopupWindowRequestHandler PopupWindowRequestedInternal;


        #endregion

        #region Coherent browser view event firers

        /// <summary>
        /// Returns false when no handler is attached or the handler does not call Allow. When a
        /// control was created, the child view is described with this opener's
        /// ViewWidth/ViewHeight, as opaque and using shared memory, and is given the new control's
        /// listener.
        /// </summary>
        internal bool FirePopupWindowRequested(string openerUrl, string targetUrl, ChildViewInfo childViewInfo) {

            PopupWindowResponse response = new PopupWindowResponse(this);
            if (PopupWindowRequestedInternal != null) {
                PopupWindowRequestedInternal(openerUrl, targetUrl, response);
                if (response.NewControl != null) {
                    childViewInfo.NewViewInfo.Width = ViewWidth;
                    childViewInfo.NewViewInfo.Height = ViewHeight;
                    childViewInfo.NewViewInfo.IsTransparent = false;
                    childViewInfo.NewViewInfo.UsesSharedMemory = true;
                    childViewInfo.Listener = response.NewControl.ViewListener;
                }
            }
            return response.IsPopupAllowed;
        }


        /// <summary>
        /// Each Fire method raises its event only when a subscriber exists, so a missing handler is
        /// a no-op rather than a NullReferenceException.
        /// </summary>
        internal void FireViewCreated(LansaNix.View view) {
            if (ViewCreated != null) {
                ViewCreated(view);
            }
        }

        /// <summary>
        /// Arguments are forwarded unchanged; nothing here writes the pixels into Texture.
        /// </summary>
        internal void FireDrawMemory(Int32[] pixels, int width, int height) {
            if (OnDrawMemoryInternal != null) {
                OnDrawMemoryInternal(pixels, width, height);
            }
        }

        internal void FireFinishLoad(int frameId, string validatedPath, bool isMainFrame, int statusCode, HTTPHeader[] headers) {
            if (FinishLoad != null) {
                FinishLoad(frameId, validatedPath, isMainFrame, statusCode, headers);
            }
        }

        internal void FireFailLoad(int frameId, string validatedPath, bool isMainFrame, string error) {
            if (FailLoad != null) {
                FailLoad(frameId, validatedPath, isMainFrame, error);
            }
        }

        internal void FireURLRequest(URLRequest request) {
            if (URLRequest != null) {
                URLRequest(request);
            }
        }

        internal void FireReadyForBindings(int frameId, string path, bool isMainFrame) {
            if (ReadyForBindings != null) {
                ReadyForBindings(frameId, path, isMainFrame);
            }
        }

        internal void FireBindingsReleased(int frameId, string path, bool isMainFrame) {
            if (BindingsReleased != null) {
                BindingsReleased(frameId, path, isMainFrame);
            }
        }

        internal void FireStartLoading() {
            if (StartLoading != null) {
                StartLoading();
            }
        }

        internal void FireStopLoading() {
            if (StopLoading != null) {
                StopLoading();
            }
        }

        internal void FireNavigateTo(string path) {
            if (NavigateTo != null) {
                NavigateTo(path);
            }
        }

        internal void FireError(ViewError error) {
            if (Error != null) {
                Error(error);
            }
        }

        internal void FireScriptMessage(ViewListenerBase.MessageLevel level, string message, string sourceId, Int32 line) {
            if (ScriptMessage != null) {
                ScriptMessage(level, message, sourceId, line);
            }
        }

        internal void FireCursorChanged(CursorTypes cursor) {
            if (UICursorChanged != null) {
                UICursorChanged(cursor);
            }
        }

        internal void FireCallback(string eventName, LansaNix.Binding.CallbackArguments arguments) {
            if (Callback != null) {
                Callback(eventName, arguments);
            }
        }

        internal void FireJavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType) {
            if (JavaScriptMessage != null) {
                JavaScriptMessage(message, defaultPrompt, frameUrl, messageType);
            }
        }

        internal void FireGetAuthCredentials(bool isProxy, string host, UInt32 port, string realm, string scheme) {
            if (GetAuthCredentials != null) {
                GetAuthCredentials(isProxy, host, port, realm, scheme);
            }
        }

        internal void FireHistoryObtained(string[] previous, string[] next) {
            if (HistoryObtained != null) {
                HistoryObtained(previous, next);
            }
        }
        internal void FireCertificateError(string url, CertificateStatus status, Certificate certificate, CertificateErrorResponse response) {
            if (CertificateError != null) {
                CertificateError(url, status, certificate, response);
            }
        }

        internal void FireClientCertificateRequested(string url, ClientCertificateResponse response) {
            if (ClientCertificateRequested != null) {
                ClientCertificateRequested(url, response);
            }
        }

        internal void FireRequestMediaStream(MediaStreamRequest request) {
            if (RequestMediaStream != null) {
                RequestMediaStream(request);
            }
        }

        internal void FireFileSelectRequested(FileSelectRequest request) {
            if (FileSelectRequested != null) {
                FileSelectRequested(request);
            }
        }

        /// <summary>
        /// Subscribers are notified first, then the IME helper receives the caret rectangle whether
        /// or not anyone handles the event; the unsigned values are cast to int for Rectangle.
        /// </summary>
        internal void FireCaretRectChanged(UInt32 x, UInt32 y, UInt32 width, UInt32 height) {
            if (CaretRectChanged != null) {
                CaretRectChanged(x, y, width, height);
            }
            m_IMEHelper.SetCaretRect(new Rectangle((int)x, (int)y, (int)width, (int)height));
        }

        /// <summary>
        /// Inline composition is allowed for every input type except none and password, and that
        /// value, derived from type alone, is what the IME helper receives.
        /// </summary>
        internal void FireTextInputTypeChanged(TextInputControlType type, bool canComposeInline) {
            canComposeInline = type != TextInputControlType.TICT_None && type != TextInputControlType.TICT_Password;
            m_IMEHelper.UpdateOSIMEState(canComposeInline);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Loads the embedded placeholder image only under a designer, so at runtime the static
        /// image field stays null; OnPaint uses it only in DesignMode.
        /// </summary>
        static BrowserViewControl() {
            if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime) {
                System.Reflection.Assembly imageAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.IO.Stream stream = imageAssembly.GetManifestResourceStream("LansaNix.Controls.StaticImage.jpg");
                s_CoherentImage = System.Drawing.Image.FromStream(stream);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BrowserViewControl() {
            // Double buffering avoids flicker when the texture is redrawn, and ResizeRedraw
            // repaints the whole control whenever its size changes.
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            this.IsBrowserViewInitialized = false;

            this.Disposed += BrowserViewControl_Disposed;

            // Registered in the constructor, so this size check runs before handlers added later,
            // as multicast delegates invoke in subscription order.
            this.ViewCreated += BrowserViewControl_ViewCreated;

            // Cleanup also runs at application exit in case the control is never disposed; the
            // cleanup handler removes this subscription again.
            Application.ApplicationExit += BrowserViewControl_Disposed;
            m_IMEHelper=new IMEHelper(this);
        }

        /// <summary>
        /// If the created view's size differs from the request, the control adopts it and then
        /// pushes its own size back. For example, requesting 800x600 but receiving 640x480 sets
        /// ViewWidth to 640, and ResizeToControlSize then requests a resize if the control is not
        /// 640x480.
        /// </summary>
        void BrowserViewControl_ViewCreated(LansaNix.View view) {
            if (ViewWidth != view.GetWidth() || ViewHeight != view.GetHeight()) {
                ViewWidth = (int)view.GetWidth();
                ViewHeight = (int)view.GetHeight();
                ResizeToControlSize();
            }
        }

        /// <summary>
        /// The IME helper reacts to focus loss after the base class has raised LostFocus.
        /// </summary>
        protected override void OnLostFocus(EventArgs e) {
            base.OnLostFocus(e);
            m_IMEHelper.OnLostFocus(e);
        }

        /// <summary>
        /// Shared cleanup for Disposed, Application.ApplicationExit and context teardown. The
        /// fields are nulled at the end, so a repeated call finds no timer, context or listener and
        /// does nothing more.
        /// </summary>
        void BrowserViewControl_Disposed(object sender, EventArgs e) {
            if (m_Timer != null) {
                m_Timer.Stop();
                m_Timer.Dispose();
                m_Timer = null;
            }

            // Certain special cases are:
            // 1. Context is disposed: Then we should clean ourselves manually because for us we can send Destroy request, because we know it's waiting for Shutdown and we don't want it to leak. We mark us as Destroyed.
            // 2. Context is not disposed: We don't delete ourselves, we just do it in the Context and ensure out Destroy is processed first.
            if (Context != null && Context.IsDisposed) {
                if (m_ViewListener != null && m_ViewListener.View != null) {
                    m_ViewListener.View.DeleteNativeInstance();
                    m_ViewListener.View.MarkAsDestroyed();
                    m_ViewListener.View.Dispose();
                }
            } else if (m_ViewListener != null) {
                // Remember if we had view
                bool hadView = m_ViewListener.View != null;
                // With a live context, only a Destroy request is issued so the context processes
                // it; the listener itself is disposed only when a view existed before that call.
                m_ViewListener.Destroy();
                if (hadView) {
                    m_ViewListener.Dispose();
                }
            }

            Application.ApplicationExit -= BrowserViewControl_Disposed;
            // With the listener gone, every Process method drops its input and BrowserView can no
            // longer be read.
            Context = null;
            m_ViewListener = null;
        }

        /// <summary>
        /// Constructor by container 
        /// </summary>
        /// <param name="container"></param>
        public BrowserViewControl(System.ComponentModel.IContainer container) : this() {
            // Adding to the container makes the container's Dispose dispose this control, which
            // runs the same cleanup handler.
            container.Add(this);
        }

        /// <summary>
        /// Used for popup children: no CreateView request is sent. It only adopts the listener,
        /// sizes the view to the control, allocates the texture and sets the flag that keeps
        /// OnCreateControl from calling CreateBrowserView.
        /// </summary>
        internal void InitializeChildWindowWithListener(DefaultViewListener listener) {
            m_ViewListener = listener;
            ViewWidth = this.Width;
            ViewHeight = this.Height;
            Texture = new Bitmap(ViewWidth, ViewHeight);
            IsBrowserViewInitialized = true;
        }

        #endregion

        #region BrowserView methods

        [System.ComponentModel.TypeConverter(typeof(BrowserViewContextConverter))]
        [System.ComponentModel.Category("View")]
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("Specifies which view context should be used by the view control")]
        public BrowserViewContext Context { get; set; }   

        /// <summary>
        /// Creates the underlying BrowserView.
        /// </summary>
        public void CreateBrowserView() {
            // The texture comes first so that ViewWidth/ViewHeight are final (the control size in
            // Unscaled mode) before they are copied into ViewInfo.
            CreateTexture();

            if (Context == null) {
                Context = LansaNixLibrary.DefaultViewContext;
            }
            // A new listener replaces any previous one; BrowserView and all input methods read the
            // view from it.
            m_ViewListener = new DefaultViewListener(this);

            ViewInfo viewInfo = new ViewInfo();
            viewInfo.Width = ViewWidth;
            viewInfo.Height = ViewHeight;
            viewInfo.IsTransparent = IsTransparent;
            viewInfo.UsesSharedMemory = true;
            viewInfo.ForceSoftwareRendering = ForceSoftwareRendering;
            viewInfo.TargetFrameRate = MaxFramerate;
            // ViewInfo carries every creation-time setting, so later changes to IsTransparent,
            // ForceSoftwareRendering or MaxFramerate do not affect this view.
            Context.ViewContextListener.CreateView(viewInfo, this);

            // Lets the control release its view when the context is torn down before the control
            // itself.
            Context.ContextBeingDestroyed += OnContextDestroy;
            // Prevents OnCreateControl from creating a second view when CreateBrowserView was
            // already called manually.
            IsBrowserViewInitialized = true;
        }

        void CreateTexture() {
            // Only Unscaled ties the view size to the control; other modes keep the configured
            // size, e.g. a 640x480 view drawn stretched into a 320x240 control.
            if (DisplayMode == DisplayModes.Unscaled) {
                ViewWidth = this.Width;
                ViewHeight = this.Height;
            }

            // The clamping setters keep both sizes at least 1, so Bitmap never receives a zero
            // dimension.
            Texture = new Bitmap(ViewWidth, ViewHeight);
        }

        /// <summary>
        /// Runs the full cleanup when the context announces its destruction.
        /// </summary>
        void OnContextDestroy(object sender, EventArgs e) {
            BrowserViewControl_Disposed(sender, e);
            if (Context != null) {
                Context.ContextBeingDestroyed -= OnContextDestroy;
            }
        }

        #endregion

        #region Painting methods
        /// <summary>
        /// Drawing always starts at the control's origin, and the clip rectangle's size bounds the
        /// drawn area.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            if (Texture != null) {
                // Normal, unscaled, do not paint outside the texture
                if (DisplayMode == DisplayModes.Unscaled) {
                    // Taking the smaller of the texture and clip sizes keeps the copy inside both,
                    // e.g. a 640x480 texture with a 500x600 clip draws 500x480.
                    int usedWidth = Texture.Width < e.ClipRectangle.Width ? Texture.Width : e.ClipRectangle.Width;
                    int usedHeight = Texture.Height < e.ClipRectangle.Height ? Texture.Height : e.ClipRectangle.Height;
                    e.Graphics.DrawImageUnscaledAndClipped(Texture, new Rectangle(0, 0, usedWidth, usedHeight));
                } else {
                    // Stretched modes scale the whole texture into the clip rectangle's width and
                    // height.
                    e.Graphics.DrawImage(Texture, new Rectangle(0, 0, e.ClipRectangle.Width, e.ClipRectangle.Height));
                }

            } else if (this.DesignMode) {
                // If there is no texture and we are in design mode just draw the coherent logo
                e.Graphics.DrawImage(s_CoherentImage, new Rectangle(0, 0, e.ClipRectangle.Width, e.ClipRectangle.Height));
            } else if (Context == null && m_ViewListener == null) {
                // if there is no texture and we are not in design mode, we require Context. 
                e.Graphics.DrawString("No view context is set for this view", System.Drawing.SystemFonts.DefaultFont, System.Drawing.Brushes.Black, new System.Drawing.PointF(10.0f, 10.0f));
            }
        }

        protected override void OnCreateControl() {

            // In the designer no view is created and no timer started, so the control only paints
            // the placeholder image.
            if (DesignMode) {
                return;
            }

            if (!IsBrowserViewInitialized) {
                CreateBrowserView();
            }

            if (AutoResize) {
                // Polls instead of handling Resize events: every 250 ms ResizeToControlSize
                // compares sizes and returns early when nothing changed.
                m_Timer = new Timer();
                m_Timer.Interval = 250;
                m_Timer.Tick += Timer_Tick;
                m_Timer.Start();
            }
            base.OnCreateControl();
        }

        void Timer_Tick(object sender, EventArgs e) {
            ResizeToControlSize();
        }

        /// <summary>
        /// Resizes the view to the specified size
        /// </summary>
        /// <param name="w">New width</param>
        /// <param name="h">New height</param>
        public void Resize(int w, int h) {
            // The Windows Forms Control is resized. This will trigger the resize in the Browser View Control as well
            this.Width = w;
            this.Height = h;
            // Pushes the new size to the view at once instead of waiting for a timer tick, and
            // works even when AutoResize is false.
            ResizeToControlSize();
        }
        #endregion

        #region Keyboard & Mouse handling
        /// <summary>
        /// The high bit (0x8000) of the result means the key is down, and the low bit (0x0001)
        /// means a toggle key such as Caps Lock or Num Lock is on.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern short GetKeyState(int keyCode);

        /// <summary>
        /// The IME helper sees each message first; when it returns true the message counts as
        /// handled and the base window procedure is not run.
        /// </summary>
        protected override void WndProc(ref Message m) {
            if (!m_IMEHelper.IMEWndProc(ref m)) {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Reads live keyboard state at call time rather than from event arguments, so key and
        /// mouse events share one modifier encoding.
        /// </summary>
        EventModifiersState GetEventModifiersState() {
            EventModifiersState state = new EventModifiersState();

            // NOTE - for Alt-Gr and Ctrl detection

            state.IsCtrlDown = (GetKeyState((int)Keys.ControlKey) & 0x8000) != 0;

            // In this case it's likely Alt-Gr which is equal to LCtrl + RAlt
            bool isAltGrPressed = false;

            // Only when the context reports AltGr support does Ctrl plus right Alt clear the Alt
            // flag; Ctrl itself still reads as down.
            if (Context != null && Context.HasAltGr) {
                if (state.IsCtrlDown && (GetKeyState((int)Keys.RMenu) & 0x8000) != 0) {
                    isAltGrPressed = true;
                }
            }
            state.IsAltDown = (GetKeyState((int)Keys.Menu) & 0x8000) != 0 && !isAltGrPressed;
            state.IsShiftDown = (GetKeyState((int)Keys.ShiftKey) & 0x8000) != 0;
            state.IsCapsOn = (GetKeyState((int)Keys.CapsLock) & 0x0001) != 0;
            state.IsNumLockOn = (GetKeyState((int)Keys.NumLock) & 0x0001) != 0;

            return state;
        }

        /// <summary>
        /// Builds the shared mouse payload; each caller sets Type afterwards.
        /// </summary>
        private MouseEventData GetMouseEventDataFromMouseEventArgs(MouseEventArgs e) {
            MouseEventData data = new MouseEventData();

            EventMouseModifiersState mouseState = new EventMouseModifiersState();
            mouseState.IsLeftButtonDown = (e.Button & System.Windows.Forms.MouseButtons.Left) != 0;
            mouseState.IsMiddleButtonDown = (e.Button & System.Windows.Forms.MouseButtons.Middle) != 0;
            mouseState.IsRightButtonDown = (e.Button & System.Windows.Forms.MouseButtons.Right) != 0;
            data.Modifiers = GetEventModifiersState();
            data.MouseModifiers = mouseState;

            // One wheel notch is 120 units, so a Delta of 240 gives 2.0 and -120 gives -1.0;
            // holding Shift turns vertical wheel motion into horizontal scrolling.
            if (data.Modifiers.IsShiftDown) {
                data.WheelX = ((float)e.Delta) / 120;
                data.WheelY = 0.0f;
            } else {
                data.WheelX = 0.0f;
                data.WheelY = ((float)e.Delta) / 120;
            }
            data.X = e.X;
            data.Y = e.Y;

            // Maps control coordinates to view coordinates. For example, x=100 in a 200-pixel-wide
            // control with ViewWidth 640 gives 320. Unscaled mode passes the control coordinates
            // through unchanged.
            if (DisplayMode != DisplayModes.Unscaled) {
                // Proportional mapping, e.g. y=50 in a 100-pixel-high control with ViewHeight 480
                // gives 240.
                data.X = (int)(((float)e.X) / this.Width * ViewWidth);
                data.Y = (int)(((float)e.Y) / this.Height * ViewHeight);
            }

            // When several buttons are down, only one is reported, in the order Left, Middle,
            // Right; MouseModifiers still records all of them.
            data.Button = MouseEventData.MouseButton.ButtonNone;
            if ((e.Button & System.Windows.Forms.MouseButtons.Left) != 0) {
                data.Button = MouseEventData.MouseButton.ButtonLeft;
            } else if ((e.Button & System.Windows.Forms.MouseButtons.Middle) != 0) {
                data.Button = MouseEventData.MouseButton.ButtonMiddle;
            } else if ((e.Button & System.Windows.Forms.MouseButtons.Right) != 0) {
                data.Button = MouseEventData.MouseButton.ButtonRight;
            }

            return data;
        }

        /// <summary>
        /// Returning true makes Windows Forms pass the key to OnKeyDown instead of using it for
        /// dialog navigation; a Keys.Help bitmask test is ORed with the base decision.
        /// </summary>
        protected override bool IsInputKey(Keys keyData) {

            bool isHelpKeyPressed = (keyData & Keys.Help) != 0;

            return isHelpKeyPressed || base.IsInputKey(keyData);
        }

        public void ProcessKeyDown(KeyEventArgs e) {
            KeyEventData data = new KeyEventData();

            data.Modifiers = GetEventModifiersState();

            // KeyValue is the Windows virtual-key code; numpad and auto-repeat are always reported
            // as false.
            data.KeyCode = (int)e.KeyValue;
            data.IsNumPad = false;
            data.IsAutoRepeat = false;
            data.Type = KeyEventData.EventType.KeyDown;

            // Being public, this can also receive keys from another control; without a listener or
            // view the event is dropped silently.
            if (m_ViewListener == null || m_ViewListener.View == null) {
                return;
            }

            m_ViewListener.View.KeyEvent(data);
        }


        public void ProcessKeyUp(KeyEventArgs e) {
            KeyEventData data = new KeyEventData();

            data.Modifiers = GetEventModifiersState();
            data.KeyCode = (int)e.KeyValue;
            data.IsNumPad = false;
            data.IsAutoRepeat = false;
            data.Type = KeyEventData.EventType.KeyUp;

            if (m_ViewListener == null || m_ViewListener.View == null) {
                return;
            }
            m_ViewListener.View.KeyEvent(data);
        }


        public void ProcessKeyPress(KeyPressEventArgs e) {
            KeyEventData data = new KeyEventData();

            data.Modifiers = GetEventModifiersState();

            // Sends the translated character from KeyChar as a Char event, separate from the
            // KeyDown/KeyUp virtual-key events of the same keystroke.
            data.KeyCode = (int)e.KeyChar;
            data.IsNumPad = false;
            data.IsAutoRepeat = false;
            data.Type = KeyEventData.EventType.Char;

            if (m_ViewListener == null || m_ViewListener.View == null) {
                return;
            }
            m_ViewListener.View.KeyEvent(data);
        }


        public void ProcessMouseWheel(MouseEventArgs e) {
            // The payload, including live modifier state, is built before the view check, so it is
            // computed even when the event is then dropped.
            MouseEventData data = GetMouseEventDataFromMouseEventArgs(e);
            data.Type = MouseEventData.EventType.MouseWheel;
            if (m_ViewListener == null || m_ViewListener.View == null) {
                return;
            }
            m_ViewListener.View.MouseEvent(data);
        }




        public void ProcessMouseDown(MouseEventArgs e) {
            MouseEventData data = GetMouseEventDataFromMouseEventArgs(e);
            data.Type = MouseEventData.EventType.MouseDown;
            if (m_ViewListener == null || m_ViewListener.View == null) {
                return;
            }
            m_ViewListener.View.MouseEvent(data);
        }



        public void ProcessMouseUp(MouseEventArgs e) {
            MouseEventData data = GetMouseEventDataFromMouseEventArgs(e);
            data.Type = MouseEventData.EventType.MouseUp;
            if (m_ViewListener == null || m_ViewListener.View == null) {
                return;
            }
            m_ViewListener.View.MouseEvent(data);
        }



        public void ProcessMouseMove(MouseEventArgs e) {
            MouseEventData data = GetMouseEventDataFromMouseEventArgs(e);
            data.Type = MouseEventData.EventType.MouseMove;
            if (m_ViewListener == null || m_ViewListener.View == null) {
                return;
            }
            m_ViewListener.View.MouseEvent(data);
        }




        protected override void OnMouseDown(MouseEventArgs e) {
            // Each override forwards to its Process method before calling base, so the view gets
            // the event before this control's own event subscribers.
            ProcessMouseDown(e);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            ProcessMouseUp(e);
            base.OnMouseUp(e);
        }


        protected override void OnMouseMove(MouseEventArgs e) {
            ProcessMouseMove(e);
            base.OnMouseMove(e);
        }


        protected override void OnKeyDown(KeyEventArgs e) {
            ProcessKeyDown(e);
            base.OnKeyDown(e);
        }


        protected override void OnKeyUp(KeyEventArgs e) {
            ProcessKeyUp(e);
            base.OnKeyUp(e);
        }


        protected override void OnKeyPress(KeyPressEventArgs e) {
            ProcessKeyPress(e);
            base.OnKeyPress(e);
        }


        protected override void OnMouseWheel(MouseEventArgs e) {
            ProcessMouseWheel(e);
            base.OnMouseWheel(e);
        }
        #endregion

        #region Auto-Resize

        void ResizeToControlSize() {
            // The early return keeps the frequent timer calls cheap when the sizes already match.
            if (ViewWidth == this.Width && ViewHeight == this.Height) {
                // Nothing to do
                return;
            } else {
                // These assignments go through the clamping setters: a control 0 pixels wide
                // yields ViewWidth 1, the check below fails, and the next timer tick tries again.
                ViewWidth = this.Width;
                ViewHeight = this.Height;

                // This should not be necessary but lets be safe. If this condition is still false try again later.
                if (ViewWidth != this.Width || ViewHeight != this.Height) {
                    return;
                }

                if (m_ViewListener != null && m_ViewListener.View != null) {
                    // The flag is set before the resize request and stays true until
                    // RecreateTexture allocates a bitmap of the new size. Without a view, only
                    // ViewWidth/ViewHeight change.
                    PendingTextureRecreation = true;
                    m_ViewListener.View.Resize((uint)ViewWidth, (uint)ViewHeight);
                }
            }
        }

        internal bool PendingTextureRecreation { get; private set; }

        /// <summary>
        /// Should be called on the UI/Constructor thread only
        /// </summary>
        internal void RecreateTexture() {
            // Replaces the bitmap instead of resizing it, using the sizes stored by
            // ResizeToControlSize.
            this.Texture = new Bitmap(ViewWidth, ViewHeight);
            PendingTextureRecreation = false;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Indicates if the browser view control was initialized
        /// </summary>
        private bool IsBrowserViewInitialized { get; set; }

        // Listener for the BrowserView
        private DefaultViewListener m_ViewListener;

        /// <summary>
        /// Created only when AutoResize was true at control creation; stopped, disposed and nulled
        /// by cleanup.
        /// </summary>
        private Timer m_Timer;

        /// <summary>
        /// Created in the constructor, so WndProc, focus loss and caret or text-input updates can
        /// use it from the first message on.
        /// </summary>
        private IMEHelper m_IMEHelper;

        /// <summary>
        /// Static placeholder image, loaded only at design time and null at runtime.
        /// </summary>
        private static System.Drawing.Image s_CoherentImage;
        #endregion
    }
}
