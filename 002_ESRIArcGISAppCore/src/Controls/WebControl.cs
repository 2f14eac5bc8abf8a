/*
 * Hosts a LansaNix browser view inside a WPF control that either loads a URL or shows an HTML
 * string as an editable rich-text document. Setting Source runs LoadContent. When a page finishes
 * loading, OnDocumentLoaded injects helper scripts into string pages, and ReadyForBindings binds
 * the script calls documentSource, openLink and sendMessage back to C# handlers. Edits come back
 * through the documentSource binding into Source while _ignoreChange is set, so they don't reload
 * the page. Browser callbacks for dialogs, file pickers, credentials, certificates, popups and a
 * devtools registry shared by all instances are wired in OnApplyTemplate and unhooked in Dispose,
 * which DisposePolicy triggers on unload or window close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using LansaNix;
using LansaNix.Binding;
using LansaNix.Windows;
using LansaNix.Windows.Controls;
using ESRI.ArcGIS.AppCore.Dialogs;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Resources.Localization;
using ESRI.ArcGIS.Client;
using static ESRI.ArcGIS.Client.IdentityManager;
using System.Security;

namespace ESRI.ArcGIS.AppCore.Controls
{
  public class WebControl : System.Windows.Controls.Control, IDisposable
  {
    #region Private Fields

    /// <summary>
    /// Assigned to LansaNixLibrary.LicenseKey in the static constructor, which runs before any
    /// instance can create a browser view.
    /// </summary>
    private const string COHERENT_KEY = "YOUR_LANSANIX_LICENSE_KEY";

    #region Scripts
    /// <summary>
    /// Executed first in every data: page by OnDocumentLoaded. It defines window.engine: on, off
    /// and trigger form a small event emitter, and call sends a named request tagged with an
    /// incrementing request id. It returns a deferred that the _Result event resolves and _OnError
    /// rejects. The later scripts call engine.call, so they must be executed after this one.
    /// </summary>
    private const string coherentJs = @"(function(k){""object""===typeof module&&module.exports&&(module.exports=k(global,global.engine,!1));""function""===typeof define?define(function(){return k(window,window.engine,!0)}):window.engine=k(window,window.engine,!0)})(function(k,a,q){function g(){this.events={}}function l(a,b){this.code=a;this.context=b}function m(a,b,d){setTimeout(function(){a.call(b,d)})}function h(){this.emitter=new g;this.state=""pending"";this.result=null}function n(a){return function(){return a}}function r(c){return function(){var b=Array.prototype.slice.call(arguments);b.splice(0,0,c,this._id);return a.call.apply(a,b)}}g.prototype._createClear=function(a,b,d){return function(){var e=a.events[b];if(e){var f=e.indexOf(d);-1!=f&&(e.splice(f,1),0===e.length&&delete a.events[b])}}};g.prototype.on=function(a,b,d){var e=this.events[a];void 0===e&&(e=this.events[a]=[]);b=new l(b,d||this);e.push(b);return{clear:this._createClear(this,a,b)}};g.prototype.off=function(a,b,d){var e=this.events[a];if(void 0!==e){d=d||this;var f,h=e.length;for(f=0;f<h;++f){var g=e[f];if(g.code==b&&g.context==d)break}f<h&&(e.splice(f,1),0===e.length&&delete this.events[a])}};g.prototype.trigger=function(a){var b=this.events[a];if(void 0!==b){var d=Array.prototype.slice.call(arguments,1);b.forEach(function(a){a.code.apply(a.context,d)})}};g.prototype.merge=function(a){var b=this.events;a=a.events;var d=Array.prototype.push,e,f;for(f in a)e=b[f]=b[f]||[],d.apply(e,a[f])};h.prototype.resolve=function(a){this.state=""fulfilled"";this.result=a;this.emitter.trigger(""fulfilled"",a)};h.prototype.reject=function(a){this.state=""broken"";this.result=a;this.emitter.trigger(""broken"",a)};h.prototype.success=function(a,b){if(""fulfilled""!==this.state)this.emitter.on(""fulfilled"",a,b);else m(a,b||this,this.result);return this};h.prototype.always=function(a,b){this.success(a,b);this.otherwise(a,b);return this};h.prototype.otherwise=function(a,b){if(""broken""!==this.state)this.emitter.on(""broken"",a,b);else m(a,b||this,this.result);return this};h.prototype.merge=function(a){if(""pending""===this.state)this.emitter.merge(a.emitter);else{a=a.emitter.events[this.state];var b=this;void 0!==a&&a.forEach(function(a){a.code.call(a.context,b.result)})}};h.prototype.make_chain=function(a,b,d){return function(e){var f;try{f=a.code.call(a.context,e),f instanceof h?f.merge(b):this.state===d?b.resolve(f):b.reject(f)}catch(g){b.reject(g)}}};h.prototype.then=function(a,b){var d=new h,e=new l(a||n(this),this);this.success(this.make_chain(e,d,""fulfilled""),this);e=new l(b||n(this),this);this.otherwise(this.make_chain(e,d,""broken""),this);return d};var t=void 0!==a;a=a||{};a.events={};for(var p in g.prototype)a[p]=g.prototype[p];a._trigger=g.prototype.trigger;var u=Array.prototype.concat;a.trigger=function(a){this._trigger.apply(this,arguments);void 0===this._eventHandles[a]&&this.IsAttached&&this.TriggerEvent.apply(this,arguments);if(void 0!==this.events.all){var b=u.apply([""all""],arguments);this._trigger.apply(this,b)}};a.IsAttached=t;a._BindingsReady=!1;a._WindowLoaded=!1;a._RequestId=0;a._ActiveRequests={};a.IsAttached||(a.SendMessage=function(c,b){var d=Array.prototype.slice.call(arguments,2),e=a._ActiveRequests[b];delete a._ActiveRequests[b];d.push(e);d=function(b,c){return function(){var d=a[""Mock_""+b];void 0!==d&&window.setTimeout(function(){d.apply(a,c)},16)}}(c,d);window.setTimeout(d,16)},a.TriggerEvent=function(){var c=Array.prototype.slice.call(arguments);c[0]=""Fake_""+c[0];c=function(b){return function(){a.trigger.apply(a,b)}}(c);window.setTimeout(c,16)},a.BindingsReady=function(){a._OnReady()},a.__observeLifetime=function(){});a.createDeferred=void 0===k.engineCreateDeferred?function(){return new h}:k.engineCreateDeferred;a.call=function(){a._RequestId++;var c=a._RequestId,b=a.createDeferred();a._ActiveRequests[c]=b;var d=Array.prototype.slice.call(arguments);d.splice(1,0,c);a.SendMessage.apply(this,d);return b};a._Result=function(c){var b=a._ActiveRequests[c];if(void 0!==b){delete a._ActiveRequests[c];var d=Array.prototype.slice.call(arguments);d.shift();b.resolve.apply(b,d)}};a._Errors=[""Success"",""ArgumentType"",""NoSuchMethod"",""NoResult""];a._ForEachError=function(a,b){for(var d=a.length,e=0;e<d;++e)b(a[e].first,a[e].second)};a._MapErrors=function(c){for(var b=c.length,d=0;d<b;++d)c[d].first=a._Errors[c[d].first]};a._TriggerError=function(c,b){a.trigger(""Error"",c,b)};a._OnError=function(c,b){a._MapErrors(b);if(null===c||0===c)a._ForEachError(b,a._TriggerError);else{var d=a._ActiveRequests[c];delete a._ActiveRequests[c];d.reject(b)}};a._eventHandles={};a._Register=function(c){var b=function(a,b){return function(){var c=[a];c.push.apply(c,arguments);b.TriggerEvent.apply(this,c)}}(c,a);a._eventHandles[c]=a.on(c,b)};a._removeEventThunk=function(c){a._eventHandles[c].clear();delete a._eventHandles[c]};a._Unregister=function(c){""string""===typeof c?a._removeEventThunk(c):c.forEach(a._removeEventThunk,a)};a._boundTypes={};a._createInstance=function(c){var b=c[0],d=c[1];c=c[2];var e=a._boundTypes[b];void 0===e&&(e=function(a){this._id=a},e.prototype.__Type=b,c.forEach(function(a){e.prototype[a]=r(b+""_""+a)}),a._boundTypes[b]=e);d=new e(d);a.__observeLifetime(d);return d};a._OnReady=function(){a._BindingsReady=!0;a._WindowLoaded&&a.trigger(""Ready"")};a._OnWindowLoaded=function(){a._WindowLoaded=!0;a._BindingsReady&&a.trigger(""Ready"")};q?k.onload=function(c){return function(){c&&c();a._OnWindowLoaded()}}(k.onload):a._WindowLoaded=!0;a._coherentGlobalCanvas=document.createElement(""canvas"");a._coherentGlobalCanvas.id=""coherentGlobalCanvas"";a._coherentGlobalCanvas.width=1;a._coherentGlobalCanvas.height=1;a._coherentGlobalCanvas.style.zIndex=0;a._coherentGlobalCanvas.style.position=""absolute"";a._coherentGlobalCanvas.style.border=""0px solid"";a._coherentLiveImageData=[];a._coherentCreateImageData=function(c,b){var d=a._coherentGlobalCanvas.getContext(""2d"").coherentCreateImageData(b);a._coherentLiveImageData[c]=d};a._coherentUpdatedImageData=function(c){a._coherentLiveImageData[c].coherentUpdate();for(var b=document.getElementsByTagName(""canvas""),d=0;d<b.length;++d)if(b[d].onEngineImageDataUpdated)b[d].onEngineImageDataUpdated(c,a._coherentLiveImageData[c])};a.on(""_coherentCreateImageData"",a._coherentCreateImageData);a.on(""_coherentUpdatedImageData"",a._coherentUpdatedImageData);a.on(""_Result"",a._Result,a);a.on(""_Register"",a._Register,a);a.on(""_Unregister"",a._Unregister,a);a.on(""_OnReady"",a._OnReady,a);a.on(""_OnError"",a._OnError,a);a.BindingsReady();return a});";

    /// <summary>
    /// Defines a global MutationObserver that does nothing until StartEditing calls observe. On
    /// every batch of mutations it sends the whole innerHTML of the element with id editorBody
    /// through engine.call("documentSource"), which ReadyForBindings routes to OnDocSourceReceived.
    /// </summary>
    private const string editingJs = @"var observer=new MutationObserver(function(b){b.forEach(function(a){a=document.getElementById('editorBody').innerHTML;engine.call(""documentSource"",a)})});";

    /// <summary>
    /// Formatted with an HTML colour such as #000000 and run after a data: page loads, so string
    /// content follows the control's Foreground.
    /// </summary>
    private const string themeJS = @"document.body.style.color='{0}';";

    /// <summary>
    /// Replaces the onclick of every anchor that exists when the script runs. The click is
    /// cancelled in the page and the href is handed to OpenLink through the openLink binding.
    /// Anchors added afterwards, for example while editing, are not covered.
    /// </summary>
    private const string hyperlinkClickHandlerJs = @"
   var forEach = Array.prototype.forEach; var links = document.getElementsByTagName('a');
    forEach.call(links, function (link) {
        link.onclick = function (e) {
            e.preventDefault();
           
            engine.call(""openLink"", link.href);
        }
    });
"; 
   #endregion Scripts

    /// <summary>
    /// Wrapper for string content. The doubled braces escape the CSS braces for string.Format, and
    /// the body id editorBody is the element that editingJs reads.
    /// </summary>
    private const string editingHTML = @"<html><head><style>body{{margin-right:2;font-family:'Segoe UI';font-size:small;word-break:break-word;text-align:left;}}</style></head><body id='editorBody'>{0}</body></html>";

    /// <summary>
    /// Copied into debugContext by every instance constructor, so a new value only reaches browsers
    /// created after it is set.
    /// </summary>
    static public int DebuggerPort = 9999;
    /// <summary>
    /// RenderCapability.Tier keeps the WPF rendering tier in its upper 16 bits. A tier of 0 means
    /// no hardware acceleration, and then the browser is told to render in software.
    /// </summary>
    static public bool ForceSoftwareRendering = (System.Windows.Media.RenderCapability.Tier >> 16) == 0;

    /// <summary>
    /// Set from the template part PART_WebBrowser in OnApplyTemplate and cleared in Dispose. Every
    /// handler that uses it therefore assumes the template has been applied.
    /// </summary>
    private BrowserViewControl _webBrowser;
    /// <summary>
    /// While true, LoadContent ignores Source changes. OnDocSourceReceived sets it so that edits
    /// written back into Source don't reload the page.
    /// </summary>
    private bool _ignoreChange = false;
    /// <summary>
    /// True only while the main frame shows a data: URL, that is string content. StartEditing and
    /// the documentSource and openLink bindings require it.
    /// </summary>
    private bool _isStringContent = false;
    /// <summary>
    /// Debounces resizing. SizeChanged restarts it, and its tick resizes the view once the control
    /// and view sizes differ.
    /// </summary>
    private DispatcherTimer _resizeTimer;
    /// <summary>
    /// Used when AllowDebug is false. DebuggerPort -1 keeps the remote debugger off and makes
    /// FindDebugUrl's port comparison fail unless the static DebuggerPort is also -1.
    /// </summary>
    private static BrowserViewContext defaultContext = new BrowserViewContext()
    {
      EnableProxy = true,
      AllowCookies = true,
      CachePath = null,
      CustomUserAgentString = "Operations Dashboard",
      UserAgent = UserAgentType.Desktop,
      DebuggerPort = -1
    };

    /// <summary>
    /// A single shared context used by every instance with AllowDebug set. Its port is refreshed
    /// from the static DebuggerPort in each constructor.
    /// </summary>
    private static BrowserViewContext debugContext = new BrowserViewContext()
    {
      EnableProxy = true,
      AllowCookies = true,
      CachePath = null,
      CustomUserAgentString = "Operations Dashboard",
      UserAgent = UserAgentType.Desktop,
      DebuggerPort = DebuggerPort
    };

    /// <summary>
    /// Per-instance key into the static _debugManager, so each control can own at most one devtools
    /// URL.
    /// </summary>
    private readonly string _id = Guid.NewGuid().ToString();
    /// <summary>
    /// Shared by all instances. Maps a control's _id to the devtools front-end URL that
    /// FindDebugUrl found for its page. Dispose removes the entry, and OpenDebugger refuses to open
    /// without one.
    /// </summary>
    private static Dictionary<string, string> _debugManager = new Dictionary<string, string>();

    /// <summary>
    /// Handles returned by BindCall, kept so ClearBindings can unbind them before a new page binds
    /// again.
    /// </summary>
    private object _documentSourceBinding;
    private object _openLinkBinding;
    private object _sendMessageBinding;

    private DelegateCommand _refreshCommand;
    private DelegateCommand _backCommand;
    private DelegateCommand _forwardCommand;
    private DelegateCommand _homeCommand;
    private DelegateCommand _devtoolsCommand;
    /// <summary>
    /// At most one devtools window per control. OpenDebugger reuses it, and its Closed handler
    /// resets it to null.
    /// </summary>
    private WebBrowserDialogView _debuggerDialog;
    /// <summary>
    /// Raised from ReadyForBindings, and also from OnDocumentLoaded when no ScriptHandler is set.
    /// </summary>
    public event EventHandler OnReady;

    #endregion Private Fields

    #region Constructor

    /// <summary>
    /// Registers all dependency properties before the first instance exists, then points LansaNix
    /// at the key and at this assembly's folder, before any browser view is created.
    /// </summary>
    static WebControl()
    {
      // Read-only properties are registered with keys that only this class can use to set them.
      // IsBusy starts true and stays true until a page reaches readiness.
      IsBusyPropertyKey = DependencyProperty.RegisterReadOnly("IsBusy", typeof(bool), typeof(WebControl), new PropertyMetadata(true));
      IsBusyProperty = WebControl.IsBusyPropertyKey.DependencyProperty;

      CanDebugPropertyKey = DependencyProperty.RegisterReadOnly("CanDebug", typeof(bool), typeof(WebControl), new PropertyMetadata(false));
      CanDebugProperty = WebControl.CanDebugPropertyKey.DependencyProperty;

      // Every Source change reloads the content through LoadContent, unless _ignoreChange is set.
      SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(WebControl), new PropertyMetadata(OnSourceChanged));
      AllowDebugProperty = DependencyProperty.Register("AllowDebug", typeof(bool), typeof(WebControl), new PropertyMetadata(OnAllowDebugChanged));
      ScriptHandlerProperty = DependencyProperty.Register("ScriptHandler", typeof(IScriptHandler), typeof(WebControl));
      IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(WebControl), new PropertyMetadata(OnIsEditingChanged));
      // By default the control disposes itself on either Unloaded or its window's Closed event,
      // whichever comes first. Dispose tolerates being called again.
      DisposePolicyProperty = DependencyProperty.Register("DisposePolicy", typeof(DisposePolicy), typeof(WebControl), new PropertyMetadata(DisposePolicy.UnloadedOrWindowClosed));

      // The change callback forwards the new value to the page. Dependency properties only call it
      // when the value actually changes, so sending the same message twice in a row reaches the
      // page once.
      SendMessageProperty = DependencyProperty.Register("SendMessage", typeof(object), typeof(WebControl), new PropertyMetadata(OnSentMessagePropertyChanged));
      ShowInsertImageProperty = DependencyProperty.Register("ShowInsertImage", typeof(bool), typeof(WebControl), new PropertyMetadata(true));
      // Defaults to black. The callback applies the colour to the current selection through
      // ChangeFontColor.
      FontColorProperty = DependencyProperty.Register("FontColor", typeof(System.Windows.Media.Color), typeof(WebControl), new PropertyMetadata(System.Windows.Media.Colors.Black, OnFontColorChanged));

      LansaNixLibrary.LicenseKey = COHERENT_KEY;
      LansaNixLibrary.HostDirectory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
    }

    /// <summary>
    /// DefaultStyleKey selects the theme style whose template must contain PART_WebBrowser.
    /// </summary>
    public WebControl()
    {
      this.DefaultStyleKey = typeof(WebControl);
      debugContext.DebuggerPort = DebuggerPort;
    }

    /// <summary>
    /// Runs once the template exists. It configures the browser part, subscribes to every browser
    /// event that Dispose later unsubscribes, and installs the two disposal triggers chosen by
    /// DisposePolicy.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The template part must be a BrowserViewControl. Otherwise the 'as' cast yields null and
      // the next line throws.
      _webBrowser = GetTemplateChild("PART_WebBrowser") as BrowserViewControl;
      _webBrowser.ForceSoftwareRendering = ForceSoftwareRendering;
      // The context is picked from AllowDebug here, because OnAllowDebugChanged does nothing until
      // _webBrowser exists.
      _webBrowser.Context = AllowDebug ? debugContext : defaultContext;
      _webBrowser.InputBindings.Clear();

      if (AllowDebug)
      {
        _webBrowser.InputBindings.Add(new KeyBinding(DevToolsCommand, Key.I, ModifierKeys.Control | ModifierKeys.Shift));
      }

      // Each handler added here has a matching removal in Dispose. A new subscription needs a
      // matching -= there.
      _webBrowser.ScriptMessage += WebBrowser_ScriptMessage;
      _webBrowser.JavaScriptMessage += WebBrowser_JavaScriptMessage;
      _webBrowser.ViewCreated += WebBrowser_ViewCreated;
      _webBrowser.FinishLoad += OnDocumentLoaded;
      _webBrowser.ReadyForBindings += WebBrowser_ReadyForBindings;
      _webBrowser.PreviewMouseLeftButtonUp += OnWebBrowserFocus;
      _webBrowser.GetAuthCredentials += WebBrowser_GetAuthCredentials;
      _webBrowser.FileSelectRequested += WebBrowser_FileSelectRequested;
      _webBrowser.URLRequest += WebBrowser_URLRequest;
      _webBrowser.PopupWindowRequested += WebBrowser_PopupWindowRequested;
      _webBrowser.CertificateError += _webBrowser_CertificateError;
      _webBrowser.ClientCertificateRequested += _webBrowser_ClientCertificateRequested;

      this.GotFocus += WebControl_GotFocus;
      this.LostFocus += WebControl_LostFocus;
      this.SizeChanged += WebControl_SizeChanged;

      // Interval of 500 ms: a burst of SizeChanged events leads to a single resize about half a
      // second after the last one.
      _resizeTimer = new DispatcherTimer();
      _resizeTimer.Tick += _resizeTimer_Elapsed;
      _resizeTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);

      // The window is looked up only once, at template time. If the control is not yet in a
      // window, only the Unloaded trigger remains.
      var window = Window.GetWindow(this);
      if (window != null)
      {
        window.Closed += (s, e) =>
        {
          if (this.DisposePolicy == DisposePolicy.WindowClosed || this.DisposePolicy == DisposePolicy.UnloadedOrWindowClosed)
          {
            Dispose();
          }
        };
      }

      // Unloaded also fires when the control is only moved out of the visual tree. Under the
      // Unloaded policies that disposes the browser for good.
      this.Unloaded += (s, e) =>
      {
        if (this.DisposePolicy == DisposePolicy.Unloaded || this.DisposePolicy == DisposePolicy.UnloadedOrWindowClosed)
        {
          Dispose();
        }
      };
    }

    #endregion Constructor

    #region Public Properties

    /// <summary>
    /// The setter goes through the private key, and the control itself sets the value when a page
    /// becomes ready.
    /// </summary>
    public bool IsBusy
    {
      get { return (bool)GetValue(IsBusyProperty); }
      set { SetValue(IsBusyPropertyKey, value); } 
    }

    public bool CanDebug
    {
      get { return (bool)GetValue(CanDebugProperty); }
      set { SetValue(CanDebugPropertyKey, value); }
    }

    public static readonly DependencyPropertyKey IsBusyPropertyKey;
    public static readonly DependencyProperty IsBusyProperty;

    public static readonly DependencyPropertyKey CanDebugPropertyKey;
    public static readonly DependencyProperty CanDebugProperty;

    public object Source
    {
      get { return GetValue(SourceProperty); }
      set { SetValue(SourceProperty, value); }
    }

    /// <summary>
    /// Every Source change reloads the content, so callers that only want to record edited HTML
    /// must go through OnDocSourceReceived.
    /// </summary>
    private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var control = d as WebControl;
      control.LoadContent(control.Source);
    }

    public static readonly DependencyProperty SourceProperty;

    public bool AllowDebug
    {
      get { return (bool)GetValue(AllowDebugProperty); }
      set { SetValue(AllowDebugProperty, value); }
    }

    /// <summary>
    /// Before the template is applied, only the property value changes and OnApplyTemplate reads it
    /// later. After that, the context and the devtools key binding are swapped at once.
    /// </summary>
    private static void OnAllowDebugChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var control = d as WebControl;
      if (control._webBrowser != null)
      {
        var value = (bool)e.NewValue;
        control._webBrowser.Context = value ? debugContext : defaultContext;
        control._webBrowser.InputBindings.Clear();

        if (value)
        {
          control._webBrowser.InputBindings.Add(new KeyBinding(control.DevToolsCommand, Key.I, ModifierKeys.Control | ModifierKeys.Shift));
        }
      }
    }

    public static readonly DependencyProperty AllowDebugProperty;

    public IScriptHandler ScriptHandler
    {
      get { return (IScriptHandler)GetValue(ScriptHandlerProperty); }
      set { SetValue(ScriptHandlerProperty, value); } 
    }

    public static readonly DependencyProperty ScriptHandlerProperty;

    public bool IsEditing
    {
      get { return (bool)GetValue(IsEditingProperty); }
      set { SetValue(IsEditingProperty, value); } 
    }

    /// <summary>
    /// Toggling IsEditing switches the page's contentEditable state and the mutation observer. For
    /// URL content StartEditing returns without doing anything.
    /// </summary>
    private static void OnIsEditingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var control = d as WebControl;
      if ((bool)e.NewValue)
      {
        control.StartEditing();
      }
      else
      {
        control.StopEditing();
      }
    }
    public static readonly DependencyProperty IsEditingProperty;

    public DisposePolicy DisposePolicy
    {
      get { return (DisposePolicy)GetValue(DisposePolicyProperty); }
      set { SetValue(DisposePolicyProperty, value); }
    }

    public static readonly DependencyProperty DisposePolicyProperty;

    public object SendMessage
    {
      get { return GetValue(SendMessageProperty); }
      set { SetValue(SendMessageProperty, value); }
    }

    /// <summary>
    /// Only string values are forwarded. Any other type becomes null through the 'as' cast, and
    /// PostMessage drops it.
    /// </summary>
    private static void OnSentMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var control = d as WebControl;
      control.PostMessage(e.NewValue as string);
    }

    /// <summary>
    /// Delivers a message to page script by raising the script event receiveMessages with the
    /// string as its argument. Nothing is sent before the view exists.
    /// </summary>
    private void PostMessage(string msg)
    {
      if (_webBrowser == null || _webBrowser.BrowserView == null)
      {
        return;
      }

      if (!string.IsNullOrEmpty(msg))
      {
        _webBrowser.BrowserView.TriggerEvent(@"receiveMessages", msg);
      }
    }

    public static readonly DependencyProperty SendMessageProperty;

    public System.Windows.Input.ICommand RefreshCommand
    {
      get
      {
        if (_refreshCommand == null)
        {
          _refreshCommand = new DelegateCommand(RefreshContent);
        }
        return _refreshCommand;
      }
    }

    /// <summary>
    /// The DelegateCommand parameter chooses the behaviour. The string "F5" resends an F5 KeyDown
    /// to the active input source, and anything else, including null, does a forced Reload(true).
    /// </summary>
    private void RefreshContent(object state)
    {
      if (_webBrowser == null || _webBrowser.BrowserView == null)
      {
        return;
      }
      // For example, a key binding that passes the parameter F5 goes down the keyboard branch,
      // while a toolbar button with no parameter reloads.
      var fromKeyboard = (state != null) && (state.ToString() == @"F5");
      if (!fromKeyboard)
      {
        _webBrowser.BrowserView.Reload(true);
      }
      else
      {
         // The synthetic KeyDown event needs an active presentation source. Without one the F5
         // request is silently dropped.
         if (Keyboard.PrimaryDevice != null && Keyboard.PrimaryDevice.ActiveSource != null)
         {
           var e = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.F5) { RoutedEvent = Keyboard.KeyDownEvent };
             InputManager.Current.ProcessInput(e);
         }
      }
    }

    public System.Windows.Input.ICommand BackCommand
    {
      get
      {
        if (_backCommand == null)
        {
          _backCommand = new DelegateCommand(GoBack);
        }
        return _backCommand;
      }
    }

    private void GoBack(object state)
    {
      if (_webBrowser == null || _webBrowser.BrowserView == null)
      {
        return;
      }
      _webBrowser.BrowserView.GoBack();
    }

    public System.Windows.Input.ICommand ForwardCommand
    {
      get
      {
        if (_forwardCommand == null)
        {
          _forwardCommand = new DelegateCommand(GoForward);
        }
        return _forwardCommand;
      }
    }

    private void GoForward(object state)
    {
      if (_webBrowser == null || _webBrowser.BrowserView == null)
      {
        return;
      }
      _webBrowser.BrowserView.GoForward();
    }

    public System.Windows.Input.ICommand HomeCommand
    {
      get 
      {
        if (_homeCommand == null)
        {
          _homeCommand = new DelegateCommand(GoHome);
        }
        return _homeCommand;
      }
    }

    /// <summary>
    /// Home means reload whatever Source currently holds. That is the original URL, or for string
    /// content the latest edited HTML written back by OnDocSourceReceived.
    /// </summary>
    private void GoHome(object state)
    {
      if (_webBrowser == null || _webBrowser.BrowserView == null)
      {
        return;
      }
      // _ignoreChange is cleared in case an edit callback left it set, because LoadContent would
      // otherwise return without loading.
      _ignoreChange = false;
      LoadContent(Source);   
    }

    /// <summary>
    /// Picks one of three loads from the content. Null or empty text loads an empty editing page. A
    /// Uri, or text that parses as an absolute URI, loads that address. Any other string is wrapped
    /// in editingHTML and loaded as a base64 data: URL. A non-string object whose text is not an
    /// absolute URI loads nothing.
    /// </summary>
    private void LoadContent(object content)
    {
      if (_webBrowser == null || _webBrowser.BrowserView == null || _ignoreChange)
        return;
      Uri url = null;
      if (content == null || string.IsNullOrEmpty(content.ToString()))
      {
        // The blank page is a data: URL too, so OnDocumentLoaded treats it as string content and
        // editing works on it.
        var html = @"data:text/html;charset=utf-8," + string.Format(editingHTML, " ");
        _webBrowser.BrowserView.Load(html);
      }
      else if ((url = content as Uri) != null || Uri.TryCreate(content.ToString(), UriKind.Absolute, out url))
      {
        // OriginalString keeps the address exactly as written, and WebBrowser_URLRequest compares
        // request URLs against Source's text.
        _webBrowser.BrowserView.Load(url.OriginalString);
      }
      else if (content is string)
      {
        // For example, "<b>Hi</b>" becomes editingHTML with that markup in the body, then UTF-8
        // bytes, then base64 after the data: prefix. Base64 avoids escaping characters such as #
        // or % that a plain data URL would misread.
        var html = @"data:text/html;charset=utf-8;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format(editingHTML, content.ToString())));
        _webBrowser.BrowserView.Load(html);
      }
    }

    /// <summary>
    /// Only string pages can be edited. The observer must be running before contentEditable is set,
    /// so that every later change is reported through documentSource.
    /// </summary>
    private void StartEditing()
    {
      if (!_isStringContent || _webBrowser == null || _webBrowser.BrowserView == null) return;
      _webBrowser.BrowserView.ExecuteScript(@"observer.observe(document.body,  {attributes: !0,childList: !0,characterData:!0,characterDataOldValue:!0,subtree: !0});");
      _webBrowser.BrowserView.ExecuteScript("document.body.contentEditable=true;");
    }

    /// <summary>
    /// The flag is set around the assignment so that OnSourceChanged's LoadContent returns at once.
    /// Source then mirrors the edited HTML without reloading the page.
    /// </summary>
    private void OnDocSourceReceived(string source)
    {
      _ignoreChange = true;
      Source = source;
      _ignoreChange = false;
    }

    /// <summary>
    /// Stops reporting edits and turns off both contentEditable and designMode, which startEditJS
    /// may have turned on.
    /// </summary>
    private void StopEditing()
    {
      if (_webBrowser == null || _webBrowser.BrowserView == null) return;
      _webBrowser.BrowserView.ExecuteScript(@"observer.disconnect();");
      _webBrowser.BrowserView.ExecuteScript(@"document.body.contentEditable=false;document.designMode='Off';");
    }

    private void OnWebBrowserFocus(object sender, System.Windows.Input.MouseEventArgs e)
    {
      _webBrowser.Focus();
    }

    /// <summary>
    /// URL interception must be on for WebBrowser_URLRequest to fire, and that handler is how
    /// FindDebugUrl gets triggered. Exceptions from the first resize are ignored.
    /// </summary>
    private void WebBrowser_ViewCreated(View view)
    {
        _webBrowser.BrowserView.InterceptURLRequests(true);
        try
        {
            _webBrowser.ResizeContentToActualSize();
        }
        catch { }
    }

    /// <summary>
    /// The devtools lookup runs only for the request whose URL text equals Source's text exactly.
    /// Sub-resources and redirects to other URLs don't trigger it.
    /// </summary>
    private void WebBrowser_URLRequest(URLRequest request)
    {
        var url = request.GetURL();
           if (Source != null && (url == Source.ToString()))
            {
                FindDebugUrl();
            }
     }

     /// <summary>
     /// Runs for every frame but acts only on the main frame. It re-injects the helper scripts each
     /// time a data: page loads, restores editing and theming, and reports readiness.
     /// </summary>
     private void OnDocumentLoaded(int frameId, string validatedPath, bool isMainFrame, int statusCode,
          HTTPHeader[] headers)
      {
          if (!isMainFrame) return;
          // The first load is the browser's initial URL. Real content is loaded only once that has
          // finished, which is why setting Source earlier is not lost.
          if (validatedPath == _webBrowser.InitialUrl)
          {
              LoadContent(Source);
              return;
          }
          // Reset on every main-frame load, so navigating from a string page to a URL disables the
          // string-only bindings and editing.
          _isStringContent = false;
          if (validatedPath.StartsWith("data:"))
          {
              _isStringContent = true;
              // The order matters: coherentJs defines engine, the link handler and editingJs call
              // engine.call, and StartEditing needs the observer that editingJs defines.
              _webBrowser.BrowserView.ExecuteScript(coherentJs);
              _webBrowser.BrowserView.ExecuteScript(hyperlinkClickHandlerJs);
              _webBrowser.BrowserView.ExecuteScript(editingJs);
              // Only a SolidColorBrush Foreground is applied to the page. Its colour is turned
              // into an #RRGGBB string such as #000000 for black, which drops alpha.
              var brush = Foreground as System.Windows.Media.SolidColorBrush;
              if (brush != null)
              {
                  var color = brush.Color;
                  _webBrowser.BrowserView.ExecuteScript(string.Format(themeJS, System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B))));
              }
          }
          // Enables the devtools command only if FindDebugUrl has already recorded a URL for this
          // control.
          CanDebug = _debugManager.ContainsKey(_id);
          if (IsEditing) { StartEditing(); }
          // With a ScriptHandler, readiness is reported from WebBrowser_ReadyForBindings instead,
          // after the sendMessage binding exists.
          if (ScriptHandler != null) return;
          IsBusy = false;
          if(OnReady != null)
            OnReady(this, EventArgs.Empty);
      }
    
    /// <summary>
    /// Skips ticks while the browser has no size. After one resize to a size mismatch the timer
    /// stops, and ticks where the sizes already match leave it running.
    /// </summary>
    private void _resizeTimer_Elapsed(object sender, EventArgs e)
    {
      if ((_webBrowser.ActualWidth <= 0) || (_webBrowser.ActualHeight <= 0))
      {
        return;
      }
      if ((_webBrowser.ActualWidth != _webBrowser.ViewWidth) || (_webBrowser.ActualHeight != _webBrowser.ViewHeight))
      {
        _webBrowser.ResizeContentToActualSize();
        _resizeTimer.Stop();
      }        
    }


    /// <summary>
    /// Shows a native dialog for page alert (0), confirm (1) or prompt (2), titled with the
    /// handler's display name or the frame URL. It always replies, so the page is never left
    /// waiting; other types get false and an empty string.
    /// </summary>
    private void WebBrowser_JavaScriptMessage(string message, string defaultPrompt, string frameUrl, int messageType)
    {
        bool result = false;
        string promptOut = string.Empty;
        var title = ScriptHandler != null && !string.IsNullOrEmpty(ScriptHandler.DisplayName) ? ScriptHandler.DisplayName : frameUrl;

        // In prompt mode the text entered goes back in promptOut only when the dialog returns
        // true. If it is cancelled, an empty string is sent.
        switch (messageType)
        {
            case 0: //alert
                result = MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.OK;
                break;
            case 1: //confirm
                result = MessageBox.Show(message, title, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK;
                break;
            case 2: //prompt
                var dialogModel = new PromptDialogViewModel(title, message, defaultPrompt);
                var dialogView = new PromptDialogView { DataContext = dialogModel };
                dialogView.Owner = Window.GetWindow(this);
                dialogView.FlowDirection = Window.GetWindow(dialogView.Owner).FlowDirection;
                if (dialogView.ShowDialog().Value)
                {
                    promptOut = dialogModel.Prompt;
                }
                break;
        }
        _webBrowser.BrowserView.ReplyToJavaScriptMessage(result, promptOut);
    }

    /// <summary>
    /// Console and diagnostic messages are forwarded to the ScriptHandler with source and line.
    /// Without a handler they are dropped.
    /// </summary>
    private void WebBrowser_ScriptMessage(ViewListenerBase.MessageLevel level,
      string message, string sourceId, int line)
    {
      if (ScriptHandler != null)
      {
        ScriptHandler.OnDiagnosticMessageReceived(sourceId, message, line);
      }
    }

    /// <summary>
    /// Binds C# handlers to names that page script can call through engine.call. This runs for
    /// every ready frame, replacing the bindings of the previous page.
    /// </summary>
    private void WebBrowser_ReadyForBindings(int frameId, string path,
        bool isMainFrame)
    {
        // Unbinding first keeps handlers from piling up across navigations.
        ClearBindings();
        if (_isStringContent)
        {
            _documentSourceBinding = _webBrowser.BrowserView.BindCall(
              @"documentSource", new Action<string>(OnDocSourceReceived));
            _openLinkBinding = _webBrowser.BrowserView.BindCall(
              @"openLink", new Action<string>(OpenLink));
        }
        // The bound Action takes two strings, so the page's sendMessage call must supply two
        // arguments for ScriptHandler.OnMessageReceived.
        if (ScriptHandler != null)
        {
            _sendMessageBinding = _webBrowser.BrowserView.BindCall(
                  @"sendMessage", new Action<string, string>(ScriptHandler.OnMessageReceived));
        }
        IsBusy = false;
        if (OnReady != null)
            OnReady(this, EventArgs.Empty);
    }

    /// <summary>
    /// Unbinds whatever is bound and nulls all three handles. Calling it twice in a row is
    /// harmless, because the second pass finds nothing to unbind.
    /// </summary>
    private void ClearBindings()
    {
        if (_documentSourceBinding != null)
            _webBrowser.BrowserView.UnbindCall((BoundEventHandle)_documentSourceBinding);
        if (_openLinkBinding != null)
            _webBrowser.BrowserView.UnbindCall((BoundEventHandle)_openLinkBinding);
        if (_sendMessageBinding != null)
            _webBrowser.BrowserView.UnbindCall((BoundEventHandle)_sendMessageBinding);
        _documentSourceBinding = null;
        _openLinkBinding = null;
        _sendMessageBinding = null;
    }

    /// <summary>
    /// Save requests are finished without adding a file, so the page sees no selection. Open
    /// requests show a native picker.
    /// </summary>
    private void WebBrowser_FileSelectRequested(FileSelectRequest request)
    {
      FileSelectionParams parameters = request.GetFileSelectionParams();
      if (parameters.Mode != FileSelectionMode.SAVE)
        OpenFile(request, parameters);
      else
        request.Finish();
    }

    /// <summary>
    /// Multiple selection follows OPEN_MULTIPLE. Finish is called whether or not the user picked
    /// anything, so the browser request always completes.
    /// </summary>
    private void OpenFile(FileSelectRequest request, FileSelectionParams parameters)
    {
      var dlg = new Microsoft.Win32.OpenFileDialog();
      dlg.Multiselect = (parameters.Mode == FileSelectionMode.OPEN_MULTIPLE);
      dlg.Title = parameters.DialogTitle;
      dlg.Filter = GetOpenFileFilter(parameters.AcceptedMIMETypes);
      var result = dlg.ShowDialog();
      if ((bool)result)
      {
        foreach (string fileName in dlg.FileNames)
        {
          request.Add(fileName);
        }
      }
      request.Finish();
    }

    private static string GetOpenFileFilter(string[] mimeTypes)
    {
      string[] mimeTypesForFilter = new string[mimeTypes.Length];

      for (int i = 0; i < mimeTypes.Length; i++)
      {
        mimeTypesForFilter[i] = mimeTypes[i].Replace(':', '|').Replace("/*", "");
      }

      return string.Join("|", mimeTypesForFilter);
    }

    /// <summary>
    /// Target of the openLink script binding. No origin is known, so SaveData names saved files
    /// with a GUID only.
    /// </summary>
    private void OpenLink(string url)
    {
      this.OpenLink(null, url);
    }

    /// <summary>
    /// Hands absolute http, https and mailto URLs to the shell. Data URLs are saved to disk through
    /// SaveData. Any other scheme, relative or empty URL is ignored.
    /// </summary>
    private void OpenLink(string originUrl, string url)
    {
      if (!string.IsNullOrEmpty(url) && !url.ToLower().StartsWith("data:"))
      {
        Uri uri;
        // The scheme check keeps file, javascript and other schemes from reaching Process.Start.
        if (Uri.TryCreate(url, UriKind.Absolute, out uri) &&
            (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto))
        {
          System.Diagnostics.Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
        }
      }
      // The data: check ignores case, matching the one above, so exactly one branch runs for a
      // non-empty URL.
      if (!string.IsNullOrEmpty(url) && url.ToLower().StartsWith("data:"))
      {
        SaveData(originUrl, url);
      }
    }

    /// <summary>
    /// Decodes a data URI and, after the user confirms, writes it to Downloads and opens it with
    /// the shell. Every exception, from a malformed URI to a failed write, is swallowed, so nothing
    /// happens.
    /// </summary>
    private void SaveData(string originUrl, string dataUri)
    {
      try
      {
        // Splits at the first comma only, so commas in the payload stay in the data. For example,
        // "data:text/plain;charset=utf-8,a%2Cb" gives header "data:text/plain;charset=utf-8" and
        // data "a%2Cb".
        var segments = dataUri.Split(new[] { ',' }, 2);
        var isBase64 = dataUri.Contains(";base64,");
        var headerSegments = segments[0].Replace("data:", string.Empty).Split(';');
        var mimeType = headerSegments[0];
        System.Text.Encoding encoding = null;
        if ((headerSegments.Length > 1) && headerSegments[1].Contains("charset="))
        {
          // Only the second header part is checked for a charset. With
          // "data:text/plain;charset=utf-8" the encoding is UTF-8, and with no charset it stays
          // null.
          encoding = System.Text.Encoding.GetEncoding(headerSegments[1].Replace("charset=", string.Empty));
        }
        // Percent-escapes are undone before base64 decoding as well, so "%2B" in a base64 payload
        // becomes '+'.
        var data = Uri.UnescapeDataString(segments[segments.Length - 1]);
        string result = null;
        byte[] bytes = null;
        if (!isBase64)
        {
          // Text is round-tripped through the chosen encoding, or ASCII when there is no charset.
          // With ASCII, any character above 127 comes out as '?'.
          result = encoding != null ? encoding.GetString(encoding.GetBytes(data)) : System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(data));
        }
        else
        {
          bytes = System.Convert.FromBase64String(data);
        }
        // Falls back to the internet cache folder when the profile has no Downloads folder.
        var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        if (!Directory.Exists(path))
        {
            path = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
        }

        var extension = GetDefaultExtension(mimeType);
            // With an opener URL the name is the opener's host, an underscore, a GUID and the
            // extension. Without one it is the GUID and extension. A relative opener URL throws
            // here and the save is abandoned.
            var file = System.IO.Path.Combine(path, originUrl != null ?
            new Uri(originUrl).Host + "_" + Guid.NewGuid().ToString() + GetDefaultExtension(mimeType) :
         Guid.NewGuid().ToString() + extension);
        // Extensions in this list raise a warning icon instead of a question icon on the
        // confirmation. Both cases still ask and still save on Yes.
        var executables = new List<string>
        {
          ".application", ".ade", ".adp", ".asp", ".bas", ".bat", ".chm", ".cmd", ".com",".dll", ".crt",
          ".exe", ".js", ".jse", ".lnk", ".mdb", ".mde", ".msc", ".msi", ".msp", ".mst", ".ocx", ".pcd", ".pif",
          ".pot", ".ppt", ".reg", ".scr", ".shs", ".sys", ".url", ".vb", ".vbe", ".vbs", ".wsc", ".wsf", ".wsh",
          ".xsl", ".htm", ".html"
        };
        // Only an explicit No cancels. Any other result continues to the write.
        var confirm = DialogManager.ShowMessageBox(string.Format(StringResources.FileDownloadWarning, file), StringResources.FileDownloadCaption,
                                        MessageBoxButton.YesNo, executables.Contains(extension.ToLower()) ? MessageBoxImage.Warning : MessageBoxImage.Question);
        if (confirm == MessageBoxResult.No)
        {
          return;
        }
        if (bytes != null)
        {
          File.WriteAllBytes(file, bytes);
        }
        else
        {
          File.WriteAllText(file, result);
        }
        // The saved file is opened with its registered shell handler right after writing.
        System.Diagnostics.Process.Start(new ProcessStartInfo(file));
      }
      catch
      { }
    }

    /// <summary>
    /// Looks up the Extension value under the MIME database key in HKEY_CLASSES_ROOT for the given
    /// content type. When the type or value is missing it returns ".text".
    /// </summary>
    private static string GetDefaultExtension(string mimeType)
    {
        string result;
        var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type\" + mimeType, false);
        var value = key != null ? key.GetValue(@"Extension", null) : null;
        result = value != null ? value.ToString() : ".text";
        return result; 
    }

    public System.Windows.Input.ICommand DevToolsCommand
    {
      get
      {
        if (_devtoolsCommand == null)
        {
          _devtoolsCommand = new DelegateCommand(OpenDebugger);
        }
        return _devtoolsCommand;
      }
    }

    /// <summary>
    /// Opens devtools only when FindDebugUrl registered a URL for this control. A second request
    /// brings the open window forward instead of opening another.
    /// </summary>
    private void OpenDebugger(object state)
    {
      if (!_debugManager.ContainsKey(_id))
      {
        return;
      }

      // Only one debugger window per control. The Closed handler is what frees this field again.
      if (_debuggerDialog != null)
      {
        _debuggerDialog.Activate();
        return;
      }

      var debugUrl = _debugManager[_id];
      var title = ScriptHandler != null && !string.IsNullOrEmpty(ScriptHandler.DisplayName) ? ScriptHandler.DisplayName : Source.ToString();

      _debuggerDialog = new WebBrowserDialogView()
      {
        Title = title,
        DisplayText = Source.ToString(),
        Url = debugUrl,
        AllowDebug = false
      };
      // Closing the window re-enables the command. While it is open, CanDebug stays false.
      _debuggerDialog.Closed += (s, e) =>
      {
        CanDebug = true;
        _debuggerDialog = null;
      };
      _debuggerDialog.Show();

      CanDebug = false;
    }

    /// <summary>
    /// Asks the local remote-debugging endpoint for its page list and records the devtools
    /// front-end URL of the page whose URL matches Source. Runs only if this control has no entry
    /// yet and uses the debug port.
    /// </summary>
    private async void FindDebugUrl()
    {
      // The port comparison passes when the browser's context is debugContext. With defaultContext
      // it fails unless the static DebuggerPort is also -1.
      if (!_debugManager.ContainsKey(_id) && _webBrowser.Context.DebuggerPort == debugContext.DebuggerPort)
      {
         var client = new ArcGISWebClient();
         // The /json endpoint lists debuggable targets as JSON objects, each with a url and a
         // devtoolsFrontendUrl.
         var response = await client.DownloadStringTaskAsync(
          new Uri(string.Format("http://127.0.0.1:{0}/json", _webBrowser.Context.DebuggerPort)));
        if (response != null)
        {
          var dictionaries = WebUtil.ReadObject<Dictionary<string, object>[]>(response);
          if (dictionaries != null)
          {
            foreach (var dic in dictionaries)
            {
              // The target URL is trimmed and lower-cased before comparison, and Source is only
              // lower-cased, so a Source with surrounding spaces never matches.
              if (dic["url"].ToString().Trim().ToLower() == Source.ToString().ToLower() &&
                  dic.ContainsKey("devtoolsFrontendUrl"))
              {
                var debugUrl = string.Format("http://127.0.0.1:{0}{1}",
                  _webBrowser.Context.DebuggerPort,
                  dic["devtoolsFrontendUrl"].ToString().Trim());
                // If another control already owns this URL, ignoring case, the search moves on to
                // the next target. This lets two controls showing the same page end up with
                // different entries.
                var pair = _debugManager.FirstOrDefault(p => string.Compare(p.Value, debugUrl, true) == 0);
                if (pair.Key == null)
                {
                  _debugManager.Add(_id, debugUrl);
                  break;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Answers an HTTP or proxy auth challenge. A ScriptHandler may supply credentials. Without
    /// one, the default credentials lead to a sign-in dialog. A null result, a cancelled dialog or
    /// any exception declines the challenge.
    /// </summary>
    async void WebBrowser_GetAuthCredentials(bool isProxy, string host, uint port, string realm, string scheme)
    {
      try
      {
        var uri = string.Format("{0}{1}", "https://", host);
        // Without a ScriptHandler the default credentials stand in, which later routes to the
        // sign-in dialog.
        var c = ScriptHandler == null ? 
          new Credential() { Credentials = CredentialCache.DefaultCredentials } :
          await ScriptHandler.OnCredentialChallenge(uri, AuthenticationType.NetworkCredential);
        
        if (c == null)
        {
          _webBrowser.BrowserView.AuthCredentialsResponse(string.Empty, string.Empty, false);
        }
        else
        {
          var nc = c.Credentials as NetworkCredential;
          if (nc != System.Net.CredentialCache.DefaultCredentials)
          {
            _webBrowser.BrowserView.AuthCredentialsResponse(!string.IsNullOrEmpty(nc.Domain) ? nc.Domain + @"\" + nc.UserName : nc.UserName, nc.Password, true);
          }
          else
          {
            // The dialog is owned by the one active window of the application, or has no owner if
            // none or several are active.
            var dialog = new NetworkSignInDialogViewModel(ScriptHandler != null ? ScriptHandler.DisplayName : host, uri);
            var owner = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            var done = DialogManager.ShowDialog(dialog, owner);
            if ((bool)done)
            {
              _webBrowser.BrowserView.AuthCredentialsResponse(dialog.UserName, ConvertToUnsecureString(dialog.Password), true);
            }
            else
            {
              _webBrowser.BrowserView.AuthCredentialsResponse(string.Empty, string.Empty, false);
            }
          }
        }
        return;
      }
       catch {}

      // Reached only after an exception in the try block. The normal paths return after replying.
      _webBrowser.BrowserView.AuthCredentialsResponse(string.Empty, string.Empty, false);
    }

    /// <summary>
    /// Answers a client-certificate request with a certificate from the current user's My store,
    /// named by its simple name and thumbprint. A certificate from the ScriptHandler takes
    /// priority, and otherwise Util.SelectClientAuthenticationCertificate picks one.
    /// </summary>
    async void _webBrowser_ClientCertificateRequested(string url, ClientCertificateResponse response)
    {
      if (!url.StartsWith(@"http")) url = string.Format("{0}{1}", @"https://", url);
      Credential c = null;
      if (ScriptHandler != null)
      {
        c = await ScriptHandler.OnCredentialChallenge(url, AuthenticationType.Certificate);
      }
      X509Certificate2 cert = null;
      //just pass default if not found or user does not specify
      if (c != null)
      {
        // A Credential whose ClientCertificate is not an X509Certificate2 counts as none and falls
        // through to the selector.
        cert = c.ClientCertificate as X509Certificate2;
        if (cert != null)
        {
          response.ContinueRequest(StoreName.My.ToString(), cert.GetNameInfo(X509NameType.SimpleName, false),  cert.Thumbprint);   
        }
      }
      // Runs only when the handler gave no usable certificate, so ContinueRequest is called once.
      if(cert == null)
      {
        cert = (X509Certificate2)ESRI.ArcGIS.AppCore.Infrastructure.Common.Util.SelectClientAuthenticationCertificate(url, null);
        response.ContinueRequest(StoreName.My.ToString(), cert.GetNameInfo(X509NameType.SimpleName, false), cert.Thumbprint);
      }
    }
     
   /// <summary>
   /// A certificate error lets the request continue only if the ScriptHandler approves it. Without
   /// a handler, every certificate error cancels the request. The status is cast numerically to the
   /// application's CertificateError enum.
   /// </summary>
   private void _webBrowser_CertificateError(string url, CertificateStatus status, 
     LansaNix.Certificate certificate, CertificateErrorResponse response)
    {
        if (ScriptHandler != null && ScriptHandler.OnCertifiateValidationError(url, (Infrastructure.Enums.CertificateError)status))
        {
            response.ContinueRequest();
            return;
        }

        response.CancelRequest();
    }

    /// <summary>
    /// Popups never open inside the control. The target is treated like a clicked link, and the
    /// opener URL names any data file that is saved.
    /// </summary>
    private void WebBrowser_PopupWindowRequested(string openerUrl, string targetUrl,
      BrowserViewControl.PopupWindowResponse response)
    {
      OpenLink(openerUrl, targetUrl);
    }

    /// <summary>
    /// Resizes only in the main display mode once a view exists. Stop then Start restarts the 500
    /// ms wait on every size change.
    /// </summary>
    private void WebControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
      if (_webBrowser.BrowserView != null && (_webBrowser.DisplayMode == DisplayModes.Main))
      {
        _resizeTimer.Stop();
        _resizeTimer.Start();
      }
    }

    private void WebControl_GotFocus(object sender, RoutedEventArgs e)
    {
      _webBrowser.Focus();
    }

    /// <summary>
    /// While editing, moving keyboard focus to a WPF TextBox blurs the page's active element, so
    /// the page no longer holds the focused element.
    /// </summary>
    private void WebControl_LostFocus(object sender, RoutedEventArgs e)
    {
      if (!IsEditing)
      {
        return;
      }

      // Any other newly focused element leaves the page's focus as it is.
      var textBox = Keyboard.FocusedElement as TextBox;
      if (textBox == null || _webBrowser.BrowserView == null)
      {
        return;
      }

      _webBrowser.BrowserView.ExecuteScript(
        "document.activeElement.blur();");
    }    

    #endregion Event Handlers

    #region IDisposable Implementation
    /// <summary>
    /// Copies a SecureString into a managed string for the browser's auth reply. The unmanaged
    /// Unicode copy is zeroed and freed in finally even if the copy fails. A null input returns
    /// null.
    /// </summary>
    private static string ConvertToUnsecureString(SecureString securePassword)
    {
        if (securePassword == null)
            return null;

        var unmanagedString = IntPtr.Zero;
        try
        {
            unmanagedString = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(securePassword);
            return System.Runtime.InteropServices.Marshal.PtrToStringUni(unmanagedString);
        }
        finally
        {
            System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
        }
    }

    /// <summary>
    /// The finalizer runs on the GC thread, so Dispose is posted to the control's dispatcher, where
    /// the WPF and browser objects can be touched.
    /// </summary>
    ~WebControl()
    {
      Dispatcher.BeginInvoke(new Action(Dispose));
    }

    /// <summary>
    /// Stops the timer, closes the debugger window, drops this control's devtools entry, unhooks
    /// every event from OnApplyTemplate and disposes the browser. Each step checks for null, so the
    /// second trigger from DisposePolicy finds nothing to redo.
    /// </summary>
    public void Dispose()
    {
      if (_resizeTimer != null)
      {
        _resizeTimer.Stop();
      }
      _resizeTimer = null;

      if (_debuggerDialog != null)
      {
        _debuggerDialog.Close();
      }
      _debuggerDialog = null;

      // The shared registry would otherwise keep this control's debug URL, and FindDebugUrl would
      // treat that URL as owned by a dead control.
      if (_debugManager.ContainsKey(_id))
      {
        _debugManager.Remove(_id);
      }

      this.SizeChanged -= WebControl_SizeChanged;
      this.GotFocus -= WebControl_GotFocus;
      this.LostFocus -= WebControl_LostFocus;

      if (_webBrowser != null)
      {

        // Bindings are cleared while the browser view still exists, because UnbindCall goes
        // through it.
        ClearBindings();

        _webBrowser.URLRequest -= WebBrowser_URLRequest;
        _webBrowser.ViewCreated -= WebBrowser_ViewCreated;
        _webBrowser.FileSelectRequested -= WebBrowser_FileSelectRequested;
        _webBrowser.FinishLoad -= OnDocumentLoaded;
        _webBrowser.ScriptMessage -= WebBrowser_ScriptMessage;
        _webBrowser.JavaScriptMessage -= WebBrowser_JavaScriptMessage;
        _webBrowser.ReadyForBindings -= WebBrowser_ReadyForBindings;
        _webBrowser.PreviewMouseLeftButtonUp -= OnWebBrowserFocus;
        _webBrowser.GetAuthCredentials -= WebBrowser_GetAuthCredentials;
        _webBrowser.PopupWindowRequested -= WebBrowser_PopupWindowRequested;
        _webBrowser.CertificateError -= _webBrowser_CertificateError;
        _webBrowser.ClientCertificateRequested -= _webBrowser_ClientCertificateRequested;
        _webBrowser.Dispose();
      }
      _webBrowser = null;
      GC.SuppressFinalize(this);
    }

    #endregion IDisposable Implementation

    #region Editing Related
    
    public bool ShowInsertImage
    {
      get { return (bool)GetValue(ShowInsertImageProperty); }
      set { SetValue(ShowInsertImageProperty, value); }
    }

    public System.Windows.Media.Color FontColor
    {
      get { return (System.Windows.Media.Color)GetValue(FontColorProperty); }
      set { SetValue(FontColorProperty, value); }
    }

    /// <summary>
    /// Changing FontColor applies the colour to the current selection through execCommand, not to
    /// the whole document. Before the view exists nothing happens.
    /// </summary>
    private static void OnFontColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var control = d as WebControl;
      control.ChangeFontColor((System.Windows.Media.Color)e.NewValue);
    }

    /// <summary>
    /// Run before every formatting command: it focuses the body and turns designMode on, so
    /// execCommand acts on the page even if editing was not started.
    /// </summary>
    private const string startEditJS
    = @"document.body.focus();document.designMode='On';";

    public static readonly DependencyProperty ShowInsertImageProperty;
    public static readonly DependencyProperty FontColorProperty;

    private DelegateCommand _boldCommand;
    public System.Windows.Input.ICommand BoldCommand
    {
      get
      {
        if (_boldCommand == null)
        {
          _boldCommand = new DelegateCommand(Bold);
        }
        return _boldCommand;
      }
    }

    private DelegateCommand _italicCommand;
    public System.Windows.Input.ICommand ItalicCommand
    {
      get
      {
        if (_italicCommand == null)
        {
          _italicCommand = new DelegateCommand(Italic);
        }
        return _italicCommand;
      }
    }

    private DelegateCommand _underlineCommand;
    public System.Windows.Input.ICommand UnderlineCommand
    {
      get
      {
        if (_underlineCommand == null)
        {
          _underlineCommand = new DelegateCommand(Underline);
        }
        return _underlineCommand;
      }
    }

    private DelegateCommand _bulletsCommand;
    public System.Windows.Input.ICommand BulletsCommand
    {
      get
      {
        if (_bulletsCommand == null)
        {
          _bulletsCommand = new DelegateCommand(Bullets);
        }
        return _bulletsCommand;
      }
    }

    private DelegateCommand _numberingCommand;
    public System.Windows.Input.ICommand NumberingCommand
    {
      get
      {
        if (_numberingCommand == null)
        {
          _numberingCommand = new DelegateCommand(Numbering);
        }
        return _numberingCommand;
      }
    }

    private DelegateCommand _alignLeftCommand;
    public System.Windows.Input.ICommand AlignLeftCommand
    {
      get
      {
        if (_alignLeftCommand == null)
        {
          _alignLeftCommand = new DelegateCommand(AlignLeft);
        }
        return _alignLeftCommand;
      }
    }

    private DelegateCommand _alignCenterCommand;
    public System.Windows.Input.ICommand AlignCenterCommand
    {
      get
      {
        if (_alignCenterCommand == null)
        {
          _alignCenterCommand = new DelegateCommand(AlignCenter);
        }
        return _alignCenterCommand;
      }
    }

    private DelegateCommand _alignRightCommand;
    public System.Windows.Input.ICommand AlignRightCommand
    {
      get
      {
        if (_alignRightCommand == null)
        {
          _alignRightCommand = new DelegateCommand(AlignRight);
        }
        return _alignRightCommand;
      }
    }

    private DelegateCommand _alignJustifyCommand;
    public System.Windows.Input.ICommand AlignJustifyCommand
    {
      get
      {
        if (_alignJustifyCommand == null)
        {
          _alignJustifyCommand = new DelegateCommand(AlignJustify);
        }
        return _alignJustifyCommand;
      }
    }

    private DelegateCommand _increaseIndentationCommand;
    public System.Windows.Input.ICommand IncreaseIndentationCommand
    {
      get
      {
        if (_increaseIndentationCommand == null)
        {
          _increaseIndentationCommand = new DelegateCommand(IncreaseIndentation);
        }
        return _increaseIndentationCommand;
      }
    }

    private DelegateCommand _decreaseIndentationCommand;
    public System.Windows.Input.ICommand DecreaseIndentationCommand
    {
      get
      {
        if (_decreaseIndentationCommand == null)
        {
          _decreaseIndentationCommand = new DelegateCommand(DecreaseIndentation);
        }
        return _decreaseIndentationCommand;
      }
    }

    private DelegateCommand _increaseFontSizeCommand;
    public System.Windows.Input.ICommand IncreaseFontSizeCommand
    {
      get
      {
        if (_increaseFontSizeCommand == null)
        {
          _increaseFontSizeCommand = new DelegateCommand(IncreaseFontSize);
        }
        return _increaseFontSizeCommand;
      }
    }

    private DelegateCommand _decreaseFontSizeCommand;
    public System.Windows.Input.ICommand DecreaseFontSizeCommand
    {
      get
      {
        if (_decreaseFontSizeCommand == null)
        {
          _decreaseFontSizeCommand = new DelegateCommand(DecreaseFontSize);
        }
        return _decreaseFontSizeCommand;
      }
    }

    private DelegateCommand _undoCommand;
    public System.Windows.Input.ICommand UndoCommand
    {
      get
      {
        if (_undoCommand == null)
        {
          _undoCommand = new DelegateCommand(Undo);
        }
        return _undoCommand;
      }
    }

    private DelegateCommand _redoCommand;
    public System.Windows.Input.ICommand RedoCommand
    {
      get
      {
        if (_redoCommand == null)
        {
          _redoCommand = new DelegateCommand(Redo);
        }
        return _redoCommand;
      }
    }

    private DelegateCommand _insertImageCommand;
    public System.Windows.Input.ICommand InsertImageCommand
    {
      get
      {
        if (_insertImageCommand == null)
        {
          _insertImageCommand = new DelegateCommand(InsertImage);
        }
        return _insertImageCommand;
      }
    }

    private DelegateCommand _insertLinkCommand;
    public System.Windows.Input.ICommand InsertLinkCommand
    {
      get
      {
        if (_insertLinkCommand == null)
        {
          _insertLinkCommand = new DelegateCommand(InsertLink);
        }
        return _insertLinkCommand;
      }
    }

    private DelegateCommand _removeFormatCommand;
    public System.Windows.Input.ICommand RemoveFormatCommand
    {
      get
      {
        if (_removeFormatCommand == null)
        {
          _removeFormatCommand = new DelegateCommand(RemoveFormat);
        }
        return _removeFormatCommand;
      }
    }

    /// <summary>
    /// The formatting commands below all follow one pattern: startEditJS, then one execCommand on
    /// the page's current selection. They use _webBrowser without a null check, so they need a
    /// loaded view.
    /// </summary>
    private void Bold(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('Bold', false, null);");
    }

    private void Italic(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('Italic', false, null);");
    }

    private void Underline(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('Underline', false, null);");
    }

    private void Bullets(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript(@"document.execCommand('InsertUnOrderedList', false, null);");
    }

    private void Numbering(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('InsertOrderedList', false, null);");
    }

    private void AlignLeft(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('JustifyLeft', false, null);");
    }

    private void AlignCenter(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('JustifyCenter', false, null);");
    }

    private void AlignRight(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('JustifyRight', false, null);");
    }

    private void AlignJustify(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('JustifyFull', false, null);");
    }

    private void IncreaseIndentation(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('Indent', false, null);");
    }

    private void DecreaseIndentation(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('Outdent', false, null);");
    }

    /// <summary>
    /// Asks for an image URL and inserts it as an img inside a div. A cancelled dialog, an empty
    /// URL or one that is not a well-formed absolute URI inserts nothing.
    /// </summary>
    private void InsertImage(object state)
    {
      var dialogModel = new ImageDialogViewModel();
      var dialogView = new ImageDialogView { DataContext = dialogModel };
      dialogView.Owner = Window.GetWindow(this);
      dialogView.FlowDirection = Window.GetWindow(dialogView.Owner).FlowDirection;

      if (!dialogView.ShowDialog().Value ||
        string.IsNullOrEmpty(dialogModel.Url) ||
        !Uri.IsWellFormedUriString(dialogModel.Url, UriKind.Absolute))
      {
        return;
      }
      _webBrowser.BrowserView.ExecuteScript(startEditJS);      
      var html = string.Format("<div><img src=\"{0}\"></div>", dialogModel.Url);
      // JavaScriptStringEncode escapes quotes and backslashes, so the HTML fits inside the
      // single-quoted script literal.
      _webBrowser.BrowserView.ExecuteScript(string.Format("document.execCommand('insertHTML', false, '{0}');", System.Web.HttpUtility.JavaScriptStringEncode(html)));
    }

    /// <summary>
    /// Turns the current selection into a link to the URL from the dialog. The same rules as
    /// InsertImage decide whether anything is inserted.
    /// </summary>
    private void InsertLink(object state)
    {
      var dialogModel = new HyperlinkDialogViewModel();
      var dialogView = new HyperlinkDialogView { DataContext = dialogModel };
      dialogView.Owner = Window.GetWindow(this);
      dialogView.FlowDirection = Window.GetWindow(dialogView.Owner).FlowDirection;

      if (!dialogView.ShowDialog().Value ||
          string.IsNullOrEmpty(dialogModel.Url) ||
          !Uri.IsWellFormedUriString(dialogModel.Url, UriKind.Absolute))
      {
        return;
      }

      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript(string.Format("document.execCommand('CreateLink', false, '{0}');", System.Web.HttpUtility.JavaScriptStringEncode(dialogModel.Url)));
    }

    /// <summary>
    /// Public entry for inserting plain text at the caret. The text is script-encoded, so quotes in
    /// it cannot end the literal.
    /// </summary>
    public void InsertText(string text)
    {
        _webBrowser.BrowserView.ExecuteScript(startEditJS);
        _webBrowser.BrowserView.ExecuteScript(string.Format("document.execCommand('InsertText', false, '{0}');", System.Web.HttpUtility.JavaScriptStringEncode(text)));
    }

    /// <summary>
    /// Reads the selection's legacy font size, defaulting to 2 when empty, and applies one more.
    /// For example, 3 becomes 4. Only the lower bound of 1 is clamped in this code.
    /// </summary>
    private void IncreaseFontSize(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      string increase = "v = parseInt(document.queryCommandValue('FontSize') || 2, 10);  " + "v = Math.max(1, v+1);  " + "document.execCommand('FontSize', false, v);";
      _webBrowser.BrowserView.ExecuteScript(increase);
    }


    /// <summary>
    /// Same as IncreaseFontSize in the other direction. For example, 3 becomes 2, and 1 stays 1
    /// because of Math.max.
    /// </summary>
    private void DecreaseFontSize(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      string decrease = "v = parseInt(document.queryCommandValue('FontSize') || 2, 10); " + "v = Math.max(1, v-1); " + "document.execCommand('FontSize', false, v);";
      _webBrowser.BrowserView.ExecuteScript(decrease);
    }

    /// <summary>
    /// The colour is sent as an #RRGGBB string without alpha. The selection is cleared afterwards,
    /// so the highlight doesn't hide the new colour.
    /// </summary>
    private void ChangeFontColor(System.Windows.Media.Color color)
    {
      if (_webBrowser == null || _webBrowser.BrowserView == null)
      {
        return;
      }
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      var value = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B));
      _webBrowser.BrowserView.ExecuteScript(string.Format(@"document.execCommand('foreColor', false, '{0}'); window.getSelection().empty();", value));
    }

    private void Undo(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('Undo', false, null);");
    }

    private void Redo(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS);
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('Redo', false, null);");
    }

    private void RemoveFormat(object state)
    {
      _webBrowser.BrowserView.ExecuteScript(startEditJS); 
      _webBrowser.BrowserView.ExecuteScript("document.execCommand('removeFormat', false, null);");
    }
    #endregion
  }
}
