/*
 * Bridges an add-in's script and the host in both directions. Incoming JSON either answers a
 * pending host request, matched by hostMessageId, or names a public method on the add-in
 * controller or the operation view proxy. In that case the method is checked against the access
 * flags, its parameters are bound from "args", it runs on the UI dispatcher, and any result is
 * posted back under the caller's clientMessageId. Outgoing PostMessageAsync requests wait in a
 * shared callback table. A reply, the 30-second timer or Deactivate completes each one.
 */
using System.Runtime;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Enums;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Addins
{
    /// <summary>
    /// JavaScript to Csharp communication channel
    /// </summary>
    public sealed class AddinScriptHandler : ViewModel, IScreen, IAddinScriptHandler, IScriptHandler
    {
        #region Private Members

        /// <summary>
        /// Static, so a certificate authority accepted in one handler is accepted in every
        /// instance, until any instance's Deactivate clears the list.
        /// </summary>
        private static List<string> _certificateWhiteList = new List<string>();
        private IAddinController _cpAddinController;
        private DispatcherTimer _callbacksTimer;
        private bool _allowDataAccess, _allowPortalAccess;
        /// <summary>
        /// Host-to-script requests awaiting a reply, keyed by the hostMessageId sent with them.
        /// ProcessMessages completes an entry when the reply arrives, Timer_Tick when it ages out,
        /// and Deactivate cancels them all.
        /// </summary>
        private ConcurrentDictionary<long, TaskCompletionSource<Dictionary<string, object>>> _callbacks = new ConcurrentDictionary<long, TaskCompletionSource<Dictionary<string, object>>>();
        #endregion

        /// <summary>
        /// The two flags gate methods marked AccessData or AccessPortalServices, and decide whether
        /// OnCredentialChallenge supplies credentials at all.
        /// </summary>
        internal AddinScriptHandler(IAddinController cpAddinController, bool allowDataAccess, bool allowPortalAccess)
        {
            _cpAddinController = cpAddinController;
            _allowDataAccess = allowDataAccess;
            _allowPortalAccess = allowPortalAccess;
        }

        #region Public Methods

        public string DisplayName { get { return _cpAddinController.DisplayName; } }

        public void Activate()
        {
            
        }

        /// <summary>
        /// Cancelling the pending sources makes every awaiter of PostMessageAsync see a cancelled
        /// task instead of waiting for a reply.
        /// </summary>
        public void Deactivate()
        {
            _certificateWhiteList.Clear();
            StopTimer();
            foreach (var callback in _callbacks)
            {
                callback.Value.TrySetCanceled();
            }
        }

        /// <summary>
        /// Used for error and cancellation replies, where the caller passes functionName
        /// explicitly, so the reply carries the script's function name rather than this method's
        /// caller.
        /// </summary>
        private void PostMessage(KeyValuePair<string, object> pair, long? clientMessageId = null, [CallerMemberName] string memberName = null)
        {
            var args = new Dictionary<string, object>();
            args.Add(pair.Key, pair.Value);

            PostMessage(new AddinMessage(memberName) { Args = args, ClientMessageId = clientMessageId });
        }

        private void PostMessage(AddinMessage message)
        {
            // Every outgoing message passes through here, converted with WebUtil.SaveObject and
            // handed to the controller as a string.
            var json = WebUtil.SaveObject(message);
            _cpAddinController.PostMessage(json);
        }

        private async void ProcessMessages(string jsonData)
        {
            if (!string.IsNullOrEmpty(jsonData))
            {
                var jss = new JavaScriptSerializer();
                Dictionary<string, object> e;
                try
                {
                    e = jss.Deserialize<Dictionary<string, object>>(jsonData);
                }
                catch (Exception)
                {
                    // Unparseable input is dropped without a reply, because no clientMessageId can
                    // be read from it.
                    return;
                }
                if (e == null) return;
                // Re-keying with a case-insensitive comparer lets the script send "FunctionName",
                // "functionname" and so on interchangeably.
                e = new Dictionary<string, object>(e, StringComparer.InvariantCultureIgnoreCase);

                object[] parameters = null;
                string functionName = e.ContainsKey("functionName") && e["functionName"] != null ? e["functionName"].ToString() : null;
                long? returnMessageId = null;

                try
                {
                    // A clientMessageId that Convert.ToInt64 cannot parse throws here, and the
                    // outer catch posts an "error" reply.
                    if (e.ContainsKey("clientMessageId")) returnMessageId = Convert.ToInt64(e["clientMessageId"]);
                    long? hostMessageId = null;
                    if (e.ContainsKey("hostMessageId")) hostMessageId = Convert.ToInt64(e["hostMessageId"]);
                    // A message whose hostMessageId matches a pending request is treated as a
                    // reply and returns before any functionName is looked at.
                    if (hostMessageId != null && _callbacks.ContainsKey(hostMessageId.Value))
                    {
                        TaskCompletionSource<Dictionary<string, object>> tcs;
                        _callbacks.TryRemove(hostMessageId.Value, out tcs);
                        if (tcs == null) return;
                        if (e.ContainsKey("args"))
                        {
                            var replyArgs = e["args"] as IDictionary<string, object>;
                            // If "args" is not a JSON object, the awaiting caller receives null,
                            // the same as a reply without "args".
                            tcs.TrySetResult(replyArgs == null ? null : new Dictionary<string, object>(replyArgs, StringComparer.InvariantCultureIgnoreCase));
                        }
                        else
                        {
                            tcs.TrySetResult(null);
                        }

                        return;
                    }

                    if (string.IsNullOrEmpty(functionName))
                        throw new InvalidOperationException("Function not found");
                    // The lookup ignores case and covers only public instance methods, and the
                    // controller is searched before the proxy. An overloaded name makes GetMethod
                    // throw an ambiguity exception, which reaches the outer catch as an error
                    // reply.
                    MethodInfo method = _cpAddinController.GetType().GetMethod(functionName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
                    if (method == null)
                    {
                        method = OperationViewProxy.Instance.GetType().GetMethod(functionName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
                        // Proxy methods are refused while the proxy is not active, even though the
                        // name resolved.
                        if (method != null && !OperationViewProxy.Instance.IsActive)
                        {
                            throw new InvalidOperationException("Operation view is not ready");
                        }
                    }

                    if (method == null)
                        throw new InvalidOperationException("Function not found");

                    // Methods tagged with these attributes run only if the matching permission was
                    // granted at construction. Otherwise the script gets an "error" reply naming
                    // the missing option.
                    var customAttribute = method.GetCustomAttribute(typeof(AccessDataAttribute));
                    if (customAttribute != null && !_allowDataAccess)
                    { throw new InvalidOperationException("Require useDataFromView"); }
                    customAttribute = method.GetCustomAttribute(typeof(AccessPortalServicesAttribute));
                    if (customAttribute != null && !_allowPortalAccess)
                    { throw new InvalidOperationException("Require accessPortalServices"); }

                    // When the method takes no parameters, parameters stays null, which Invoke
                    // accepts for a parameterless method.
                    var parametersInfo = method.GetParameters();
                    if (parametersInfo != null && parametersInfo.Length > 0)
                        parameters = new object[parametersInfo.Length];
                    if (e.ContainsKey("args"))
                    {
                        var args = new Dictionary<string, object>((e["args"] as IDictionary<string, object>), StringComparer.InvariantCultureIgnoreCase);
                        for (int i = 0; i < parametersInfo.Length; i++)
                        {
                            // A parameter is filled with this handler whenever its type can hold
                            // an IAddinScriptHandler, and that includes a parameter typed object.
                            if (parametersInfo[i].ParameterType.IsAssignableFrom(typeof(IAddinScriptHandler)))
                            {
                                parameters[i] = this;
                            }
                            else if (parametersInfo[i].ParameterType.IsEnum)
                            {
                                // Enum arguments are parsed from their text by member name,
                                // ignoring case, so "north" binds to a member named North.
                                parameters[i] = Enum.Parse(parametersInfo[i].ParameterType, args[parametersInfo[i].Name].ToString(), true);
                            }
                            else if (args.ContainsKey(parametersInfo[i].Name))
                            {
                                // Scalar JSON values such as numbers and strings are converted to
                                // the parameter type, so an integer 5 becomes 5.0 for a double.
                                // Nested objects and arrays are passed through unchanged.
                                if (args[parametersInfo[i].Name] is IConvertible)
                                    parameters[i] = Convert.ChangeType(args[parametersInfo[i].Name], parametersInfo[i].ParameterType);
                                else
                                    parameters[i] = args[parametersInfo[i].Name];
                            }
                        }
                    }

                    // ProcessMessages runs on a pool thread, so invocation is marshalled to the UI
                    // dispatcher. Because the delegate is async, the awaited operation finishes at
                    // the delegate's first await. The inner catches therefore handle invocation
                    // failures, and the outer catch handles only lookup and binding failures.
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)async delegate
                    {
                        try
                        {
                            Dictionary<string, object> result;
                            // The target instance is chosen by the method's declaring type: the
                            // proxy for proxy methods, otherwise the controller.
                            if (method.DeclaringType.IsAssignableFrom(OperationViewProxy.Instance.GetType()))
                            {
                                // Methods returning Task<Dictionary<string, object>> are awaited.
                                // Any other return value that is not a dictionary, including void,
                                // yields a null result.
                                if (method.ReturnType.IsAssignableFrom(typeof(Task<Dictionary<string, object>>)))
                                {
                                    result = await (Task<Dictionary<string, object>>)method.Invoke(OperationViewProxy.Instance, parameters);
                                }
                                else
                                {
                                    result = method.Invoke(OperationViewProxy.Instance, parameters) as Dictionary<string, object>;
                                }
                            }
                            else
                            {
                                if (method.ReturnType.IsAssignableFrom(typeof(Task<Dictionary<string, object>>)))
                                {
                                    result = await (Task<Dictionary<string, object>>)method.Invoke(_cpAddinController, parameters);
                                }
                                else
                                {
                                    result = method.Invoke(_cpAddinController, parameters) as Dictionary<string, object>;
                                }
                            }
                            // Return values back to javascript if method result is not void or return message id is not null
                            if (result != null || returnMessageId != null)
                            {
                                var response = new AddinMessage(method.Name);
                                response.Args = result;
                                response.ClientMessageId = returnMessageId;
                                PostMessage(response);
                            }
                        }
                        catch (OperationCanceledException oce)
                        {
                            // Cancellation goes back under a "cancelled" key instead of "error",
                            // so the script can tell the two apart.
                            PostMessage(new KeyValuePair<string, object>("cancelled", oce.Message), returnMessageId, functionName);
                        }
                        catch (Exception exp)
                        {
                            // Reflection wraps exceptions thrown by the invoked method in an outer
                            // exception, so the inner one carries the real cause.
                            if (exp.InnerException is OperationCanceledException)
                                PostMessage(new KeyValuePair<string, object>("cancelled", exp.InnerException.Message), returnMessageId, functionName);
                            else
                                PostMessage(new KeyValuePair<string, object>("error", exp.InnerException == null ? exp.Message : exp.InnerException.Message), returnMessageId, functionName);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Validation and binding failures are reported from the UI thread,
                    // synchronously, before any method has run.
                    Application.Current.Dispatcher.Invoke(new Action(() => { PostMessage(new KeyValuePair<string, object>("error", ex.Message), returnMessageId, functionName); }));
                }
            }
        }
        #endregion

        #region IAddinScriptHandler interface implementation

        public bool isNative()
        {
            return true;
        }

        /// <summary>
        /// Messages that arrive while the proxy is still loading are deferred until its Initialized
        /// event. Either way, ProcessMessages runs on a pool thread, not the caller's.
        /// </summary>
        public void OnMessageReceived(string jsonMessage, string origin)
        {
            if (OperationViewProxy.Instance.IsLoading)
            {
                OperationViewProxy.Instance.Initialized += (sender, args) => Task.Run(() => ProcessMessages(jsonMessage));
            }
            else
            {
                Task.Run(() => ProcessMessages(jsonMessage));
            }
        }

        public void OnDiagnosticMessageReceived(string source, string message, int lineNo)
        {
        }

        /// <summary>
        /// Accepted certificates are remembered by lowercased host and port. Once the user says
        /// Yes, later errors for that authority pass without a prompt. A No is not remembered, so
        /// the next error prompts again.
        /// </summary>
        public bool OnCertifiateValidationError(string url, CertificateError error)
        {
            var authority = new Uri(url);
            if (_certificateWhiteList.Contains(authority.Authority.ToLower()))
            {
                return true;
            }
            var result = DialogManager.ShowMessageBox(string.Format(StringResources.ValidateCertificateMessage, string.Format("{0}://{1}", authority.Scheme, authority.Authority)), StringResources.ValidateCertificateCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                _certificateWhiteList.Add(authority.Authority.ToLower());
            }
            return result == MessageBoxResult.Yes;
        }
        
        #region ICredentialChallengeCallback interface implementation

        /// <summary>
        /// With neither permission granted, no credential is offered and null is returned.
        /// </summary>
        public async Task<IdentityManager.Credential> OnCredentialChallenge(string url, IdentityManager.AuthenticationType authenticationType)
        {
            if (_allowDataAccess || _allowPortalAccess)
            {
                var requestinfo = new IdentityManager.CredentialRequestInfos();
                requestinfo.Url = url;
                requestinfo.AuthenticationType = authenticationType;
                return await IdentityManager.Current.GetCredentialTaskAsync(requestinfo, false, null);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Fire-and-forget; the message is named after the calling member unless a name is passed.
        /// </summary>
        public void PostMessage(KeyValuePair<string, object> pair, [CallerMemberName] string memberName = null)
        {
            var args = new Dictionary<string, object>();
            args.Add(pair.Key, pair.Value);

            PostMessage(args, memberName);
        }

        public void PostMessage(Dictionary<string, object> args, [CallerMemberName] string memberName = null)
        {
            AddinMessage message = new AddinMessage(memberName);
            message.Args = args;
            PostMessage(message);
        }

        /// <summary>
        /// The id is the current time of day in ticks; at 10:00:00 it is 360,000,000,000. If that
        /// id is already pending, null is returned and nothing is sent. Otherwise the task
        /// completes with the reply's args, with an empty dictionary after a timeout, or as
        /// cancelled on Deactivate.
        /// </summary>
        public async Task<Dictionary<string, object>> PostMessageAsync(Dictionary<string, object> args, [CallerMemberName] string memberName = null)
        {
            var hostMessageId = DateTime.Now.TimeOfDay.Ticks;
            if (!_callbacks.TryAdd(hostMessageId, new TaskCompletionSource<Dictionary<string, object>>())) return null;
            AddinMessage message = new AddinMessage(memberName)
            {
                HostMessageId = hostMessageId,
                Args = args
            };
            PostMessage(message);
            // The timer starts only after the message is sent, and each call restarts it.
            StartTimer();
            return await _callbacks[hostMessageId].Task;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The timer is created lazily. A DispatcherTimer ticks on the dispatcher of the thread
        /// that creates it.
        /// </summary>
        private void StartTimer()
        {
            if (_callbacksTimer == null)
            {
                _callbacksTimer = new DispatcherTimer();
                _callbacksTimer.Interval = TimeSpan.FromSeconds(30);
                _callbacksTimer.Tick += Timer_Tick;
            }
            _callbacksTimer.Start();
        }

        /// <summary>
        /// Unhooking and dropping the timer makes the next StartTimer build a fresh one.
        /// </summary>
        private void StopTimer()
        {
            if (_callbacksTimer == null) return;
            _callbacksTimer.Tick -= Timer_Tick;
            _callbacksTimer.Stop();
            _callbacksTimer = null;
        }

        /// <summary>
        /// Each key is its request's creation time, so now minus key is its age. A key from
        /// 10:00:00 checked at 10:00:45 is 45 s old, more than the 30 s interval, so it is removed.
        /// It completes with an empty dictionary, unlike a reply without args, which gives null.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            var keys = new List<long>();
            foreach (var key in _callbacks.Keys)
            {
                var nowTicks = DateTime.Now.TimeOfDay.Ticks;
                var ticks = nowTicks - key;
                if (TimeSpan.FromTicks(ticks) > _callbacksTimer.Interval)
                {
                    keys.Add(key);
                }
            }
            foreach (var key in keys)
            {
                TaskCompletionSource<Dictionary<string, object>> tcs = null;
                _callbacks.TryRemove(key, out tcs);
                if (tcs != null)
                {
                    tcs.TrySetResult(new Dictionary<string, object>());
                }
            }
            // The timer runs only while requests are pending.
            if (_callbacks.Count == 0)
            {
                StopTimer();
            }
        }
        #endregion
    }
}
