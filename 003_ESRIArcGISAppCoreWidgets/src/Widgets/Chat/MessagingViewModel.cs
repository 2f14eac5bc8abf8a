/*
 * Runs one chat conversation, either with a single contact or in a multi-user room. It keeps the
 * message history on screen, sends typing-state notices to the other side, and ties the chat to a
 * map widget so map extents, drawn graphics and features can be shared. Incoming messages reach
 * NewMessage, either called directly or raised from the room's message collection. NewMessage
 * turns each one into a typed view model and groups it into history entries by sender. Typing
 * through EnteredMessage starts a timer that moves the state from composing to paused to inactive,
 * and SendMessage sends the text and resets that state. The chosen map widget owns a feedback
 * graphics layer that is rebuilt when the widget or its map changes, and Deactivate detaches the
 * timer, the map and the widget-container handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Toolbars;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using Matrix;
using Matrix.Xml;
using Matrix.Xmpp;
using Matrix.Xmpp.Base;
using Matrix.Xmpp.Chatstates;
using Matrix.Xmpp.Client;
using System.Windows.Media;
using Matrix.Xmpp.XData;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Implements IScreen with an empty Activate; the IsActive property, not Activate, resets the
    /// unread counter and the header flash.
    /// </summary>
    class MessagingViewModel : ViewModel, IScreen
    {
        private string _statusMessage;
        private bool _isActive;
        private bool _canConfigureRoom;
        /// <summary>
        /// Set while messages arrive on an inactive screen and cleared when IsActive becomes true.
        /// </summary>
        private bool _flashHeader;
        /// <summary>
        /// Unread count, raised once per message with a body or subject while the screen is
        /// inactive.
        /// </summary>
        private int _newMessageCount;
        private ObservableCollection<MessageHistoryViewModel> _messages;
        private ReadOnlyObservableCollection<MessageHistoryViewModel> _messagesRO;
        private string _enteredMessage;
        /// <summary>
        /// Ticks every 5 seconds during a typing session to downgrade the chat state; Deactivate
        /// sets it to null.
        /// </summary>
        private DispatcherTimer _typingTimer;
        private ObservableCollection<MapWidgetViewModel> _mapWidgets;
        private ReadOnlyObservableCollection<MapWidgetViewModel> _mapWidgetsRO;
        private MapWidgetViewModel _mapWidget;
        private bool _showFormattingPopup;
        private ChatGraphicToolbarViewModel _chatGraphicToolbar;
        /// <summary>
        /// Feedback layer on the current map; null when no map widget or map is set.
        /// </summary>
        private GraphicsLayer _graphicsLayer;
        /// <summary>
        /// False until the first SetDefaultTextProperties call has loaded the saved font, after
        /// which calls only reapply the toggles.
        /// </summary>
        private bool _isLoaded;
        private Color _currentTextColor;
        /// <summary>
        /// The bold, underline and italic flags mirror what has been toggled on the box so the same
        /// formatting can be applied again.
        /// </summary>
        private bool _textIsBold;
        private bool _textIsUnderline;
        private bool _textIsItalic;

        public MessagingViewModel(MainViewModel mainViewModel, Contact contact) : this(mainViewModel, contact, null)
        {
            // One-to-one chats hide the occupant list.
            ShowingOccupants = false;
        }

        public MessagingViewModel(MainViewModel mainViewModel, Room room) : this(mainViewModel, null, room)
        {
            // Rooms show the occupant list.
            ShowingOccupants = true;
        }

        /// <summary>
        /// Builds the map widget list from the widgets present now, selects the first one, and
        /// shows the map chooser only when there are at least two. Only rooms subscribe to a
        /// message collection, so contact chats receive messages through direct NewMessage calls.
        /// </summary>
        private MessagingViewModel(MainViewModel mainViewModel, Contact contact, Room room)
        {
            Contact = contact;
            Room = room;
            MainViewModel = mainViewModel;
            _messages = new ObservableCollection<MessageHistoryViewModel>();
            _messagesRO = new ReadOnlyObservableCollection<MessageHistoryViewModel>(_messages);
            _typingTimer = new DispatcherTimer();
            _typingTimer.Interval = TimeSpan.FromSeconds(5);
            _typingTimer.Tick += new EventHandler(_typingTimer_Elapsed);
            _mapWidgets = new ObservableCollection<MapWidgetViewModel>();
            _mapWidgetsRO = new ReadOnlyObservableCollection<MapWidgetViewModel>(_mapWidgets);
            foreach (WidgetViewModel widget in OperationViewModel.Instance.Widgets)
            {
                if (widget is MapWidgetViewModel)
                    _mapWidgets.Add(widget as MapWidgetViewModel);
            }
            if (_mapWidgets.Count > 0)
                MapWidget = _mapWidgets[0];
            ShowMapsCombo = _mapWidgets.Count > 1 ? true : false;

            // Outgoing text, extents and graphics all use this color, which starts as black.
            CurrentTextColor = Color.FromRgb(0, 0, 0);

            OperationViewModel.Instance.WidgetContainers.CollectionChanged += WidgetContainers_CollectionChanged;
            if (Room != null)
                ((INotifyCollectionChanged)Room.Messages).CollectionChanged += Room_MessagesChanged;
        }


        public MainViewModel MainViewModel { get; private set; }

        //WPF control text properties cannot be bound - set them manually
        public void SetDefaultTextProperties(object o)
        {
            // The first call loads the saved font into the box. Later calls skip loading and only
            // re-run the toggle commands for the remembered flags, so the box again shows the
            // bold, underline or italic the user chose.
            RichTextBox rtb = o as RichTextBox;
            if (_isLoaded)
            {
                if (_textIsBold)
                    EditingCommands.ToggleBold.Execute(null, rtb);
                if (_textIsUnderline)
                    EditingCommands.ToggleUnderline.Execute(null, rtb);
                if (_textIsItalic)
                    EditingCommands.ToggleItalic.Execute(null, rtb);

                return;
            }

            _isLoaded = true;

            // Settings are stored per chat widget; if there are no settings or no FontInfo, a
            // default of Segoe UI, size 12, black with no styling is used.
            ChatLocalSettings localSettings = WidgetSettings.LoadWidgetSettings<ChatLocalSettings>(MainViewModel.ChatWidgetViewModel);

            FontInfo fontInfo = null;
            if (localSettings != null)
                fontInfo = localSettings.FontInfo;

            if (fontInfo == null)
                fontInfo = new FontInfo { Name = "Segoe UI", Size = 12, Color = Colors.Black, Bold = false, Italic=false, Underline=false };

            System.Windows.Media.FontFamily fontFamily = null;
            // Matches the font name against installed families, ignoring case. If nothing matches,
            // fontFamily stays null and the box keeps its current font family.
            foreach (System.Windows.Media.FontFamily family in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                if (String.Compare(fontInfo.Name, family.ToString(), true) == 0)
                {
                    fontFamily = family;
                    break;
                }
            }

            if (fontFamily != null)
                rtb.FontFamily = fontFamily;
            // Size and color are applied even when the font name matched no installed family.
            rtb.FontSize = fontInfo.Size;
            CurrentTextColor = fontInfo.Color;
            _textIsBold = fontInfo.Bold;
            _textIsItalic = fontInfo.Italic;
            _textIsUnderline = fontInfo.Underline;

            // EditingCommands toggles flip the current state, so each one is run only for flags
            // that are set.
            if (fontInfo.Bold)
                EditingCommands.ToggleBold.Execute(null, rtb);
            if (fontInfo.Underline)
                EditingCommands.ToggleUnderline.Execute(null, rtb);
            if (fontInfo.Italic)
                EditingCommands.ToggleItalic.Execute(null, rtb);
        }

        public Contact Contact { get; set; }
        public Room Room { get; set; }

        /// <summary>
        /// Starts a typing session on the first non-empty text and sends Composing only when the
        /// state changes, so repeated keystrokes send nothing extra. The last-key time is refreshed
        /// only at the start of a session or while Paused. Example: a key at tick 0 with no later
        /// keys moves the state to Paused at about 10000 ms and to Inactive at about 20000 ms. A
        /// key typed while Paused records the new time and sends Composing again.
        /// </summary>
        public string EnteredMessage
        {
            get { return _enteredMessage; }
            set
            {
                SetProperty(ref _enteredMessage, value);
                if (_lastKeyTickCount == -1 && !String.IsNullOrEmpty(value))
                {
                    _typingTimer.Start();
                    _lastKeyTickCount = Environment.TickCount;
                }
                if (!String.IsNullOrEmpty(value) && _chatState == Chatstate.Paused)
                    _lastKeyTickCount = Environment.TickCount;

                if (!String.IsNullOrEmpty(value) && _chatState != Chatstate.Composing)
                {
                    _chatState = Chatstate.Composing;
                    if (Contact != null)
                        MainViewModel.UserSession.SendChatState(Contact, _chatState);
                    if (Room != null)
                        Room.SendChatState(_chatState);
                }
            }
        }

        /// <summary>
        /// Last state sent to the other side; the timer compares against it so each change is sent
        /// only once.
        /// </summary>
        Chatstate _chatState = Chatstate.Active;
        /// <summary>
        /// -1 means no typing session is running and the timer is stopped.
        /// </summary>
        int _lastKeyTickCount = -1;
        
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Making the screen active counts as reading everything, so the unread count and
                // flash are cleared.
                SetProperty(ref _isActive, value);
                if (_isActive)
                {
                    NewMessageCount = 0;
                    FlashHeader = false;
                }
            }
        }

        public int NewMessageCount
        {
            get { return _newMessageCount; }
            set { SetProperty(ref _newMessageCount, value); }
        }

        public bool FlashHeader
        {
            get { return _flashHeader; }
            set { SetProperty(ref _flashHeader, value); }
        }

        public ReadOnlyObservableCollection<MessageHistoryViewModel> Messages
        {
            get { return _messagesRO;  }
        }

        public void Activate()
        {
        }

        /// <summary>
        /// Clears MapWidget first, while the old widget is still set, so the chat toolbar and
        /// graphics layer are removed from its map before the other references are released.
        /// </summary>
        public void Deactivate()
        {
            MapWidget = null;
            OperationViewModel.Instance.WidgetContainers.CollectionChanged -= WidgetContainers_CollectionChanged;
            Contact = null;

            _typingTimer.Stop();
            _typingTimer.Tick -= new EventHandler(_typingTimer_Elapsed);
            _typingTimer = null;

            MainViewModel = null;
        }

        internal void NewMessage(Matrix.Xmpp.Client.Message message)
        {
            // Works out the sender's name and whether the message is our own before any branch
            // uses them.
            string user = MessageFrom(message);
            bool fromMe = MessageFromMe(message);
            if (message.Type == MessageType.chat || message.Type == MessageType.groupchat)
            {
                // Only typing notices from other people set the "writing" status.
                if (message.Chatstate == Chatstate.Composing && !fromMe)
                    StatusMessage = string.Format(Resources.Localization.StringResources.WritingMessageFormat, AppCore.Infrastructure.Common.Util.ToTitleCase(user));
            }

            if (message.Type == MessageType.chat || message.Type == MessageType.groupchat)
            {
                // Paused or inactive notices clear that status.
                if (message.Chatstate == Chatstate.Paused || message.Chatstate == Chatstate.Inactive)
                    StatusMessage = "";
            }

            // Messages with neither body nor subject are pure chat-state notices. They stop here,
            // so they are not counted as unread and are not added to the history.
            if (message.Body == null && message.Subject == null)
                return;

            if (!fromMe )
                StatusMessage = string.Format(Resources.Localization.StringResources.MessageReceivedAtFormat, DateTime.Now.ToString("t"));

            if (!IsActive)
            {
                NewMessageCount += 1;
                FlashHeader = true;
            }

            // Flashes the main window through its native handle when it is minimized or not in the
            // foreground.
            if (Application.Current != null && (Application.Current.MainWindow.WindowState == WindowState.Minimized  || !Application.Current.MainWindow.IsActive))
            {
                WindowInteropHelper winHelper = new WindowInteropHelper(Application.Current.MainWindow);
                WindowUtils.FlashWindow(winHelper.Handle, 15);
            }


            ViewModel messageVM = null;
            ExtentElement extentElement = message.Element<ExtentElement>();
            GraphicsElement graphicsElement = message.Element<GraphicsElement>();
            FeatureElement featureElement = message.Element<FeatureElement>();

            // The first custom element found decides the view model type, in this order: extent,
            // graphics, feature, then room system text, then plain text.
            if (extentElement != null)
                messageVM = NewExtent(extentElement);
            else if (graphicsElement != null)
                messageVM = NewGraphics(graphicsElement);
            else if (featureElement != null)
                messageVM = NewFeature(featureElement);
            else if (Room != null && IsSystemMessage(message))
                messageVM = new RoomSystemTextViewModel(message);
            else
                messageVM = new TextViewModel(message);
            
            // A new history entry is made when the history is empty or when the last entry refuses
            // the user through AppendMessage; otherwise the message joins the last entry's list.
            if (_messages.Count == 0 || !_messages[_messages.Count - 1].AppendMessage(user))
                _messages.Add(CreateMessageHistory(user, fromMe, messageVM, FindTimeStamp(message)));
            else
                _messages[_messages.Count - 1].Messages.Add(messageVM);

        }

        private ViewModel NewExtent(ExtentElement extent)
        {
            // An empty color falls back to black; any other value is parsed by ColorConverter as a
            // named or hex color.
            Color color = String.IsNullOrEmpty(extent.Color) ? Colors.Black : (Color)ColorConverter.ConvertFromString(extent.Color);
            return new ExtentViewModel(this, extent, color);
        }

        private ViewModel NewGraphics(GraphicsElement graphics)
        {
            // The element holds the graphics list and its extent in serialized form, and
            // WebUtil.ReadObject turns them back into objects.
            List<ChatGraphic> chatGraphics = WebUtil.ReadObject<List<ChatGraphic>>(graphics.ChatGraphics);
            Envelope extent = WebUtil.ReadObject<ESRI.ArcGIS.Client.Geometry.Envelope>(graphics.Extent);
            Color color = (Color)ColorConverter.ConvertFromString(graphics.Color);
            return new GraphicsViewModel(this, chatGraphics, extent, color, false);
        }

        private ViewModel NewFeature(FeatureElement feature)
        {
            Color color = (Color)ColorConverter.ConvertFromString(feature.Color);
            return new FeatureViewModel(this, feature.Url, feature.OID, feature.FeatureName, color);
        }

        /// <summary>
        /// Replayed messages carry a delay stamp with their original time; live messages use the
        /// local time now. Only room histories show the result.
        /// </summary>
        private DateTime FindTimeStamp(Matrix.Xmpp.Client.Message message)
        {
            if (message.XDelay == null)
                return DateTime.Now;

            return message.XDelay.Stamp;
        }

        /// <summary>
        /// Contact histories take no timestamp, so rooms alone get the room variant with the time.
        /// </summary>
        private MessageHistoryViewModel CreateMessageHistory(string user, bool fromMe, ViewModel messageVM, DateTime timeStamp)
        {
            if (Room == null)
                return new MessageHistoryViewModel(user, fromMe, messageVM);
            else
                return new RoomMessageHistoryViewModel(user, fromMe, messageVM, timeStamp);
        }

        /// <summary>
        /// In a contact chat, a message with no From is counted as our own, and bare JIDs are
        /// compared so the resource does not matter. In a room, the occupant's nickname is the
        /// resource part of From, so it is compared with our room nickname.
        /// </summary>
        private bool MessageFromMe(Matrix.Xmpp.Client.Message message)
        {
            bool fromMe = false;
            if (Room == null)
                fromMe = message.From == null || MainViewModel.UserSession.UserId.Bare == message.From.Bare;
            else
                fromMe = Room.Nickname == message.From.Resource;

            return fromMe;
        }

        private string MessageFrom(Matrix.Xmpp.Client.Message message)
        {
            if (Room == null)
            {
                if (MessageFromMe(message))
                {        
                    if (message.From != null)
                        return message.From.User;
                    else
                        return Contact.RosterItem.Jid.Resource;
                }

                if (!Contact.RoomOccupant)
                    return Contact.DisplayName;
                else
                    return Contact.RosterItem.Jid.Resource;
            }
            else
            {
                string nick = message.From.Resource;
                if (String.IsNullOrEmpty(nick))
                    nick = message.From.User;

                return nick;
            }
        }

        /// <summary>
        /// Room messages count as system messages when they carry only a subject, as in a subject
        /// change, or when they come from the room address with no nickname.
        /// </summary>
        private bool IsSystemMessage(Matrix.Xmpp.Client.Message message)
        {
            if (Room == null)
                return false;

            if (!String.IsNullOrEmpty(message.Subject) && String.IsNullOrEmpty(message.Body))
                return true;

            if (String.IsNullOrEmpty(message.From.Resource))
                return true;

            return false;
        }

        public string StatusMessage
        {
          get { return _statusMessage;  }
          set { SetProperty(ref _statusMessage, value); }
        }
        
        //the plainText contains the TextRange with all of the formatting removed
        public void SendMessage(string plainText)
        {
            //Remove the added s \r\n that happens when the user types a return in a RichTextBox
            if (plainText.Contains("\r\n"))
                plainText = plainText.Replace("\r\n", null);

            // EnteredMessage must be non-empty; the plain text is sent together with it.
            if (String.IsNullOrEmpty(EnteredMessage))
                return;

            // Ends the typing session. The state goes back to Active without a separate notice,
            // and the empty assignment below sends nothing because the setter ignores empty
            // values.
            _typingTimer.Stop();
            _lastKeyTickCount = -1;

            if (!String.IsNullOrEmpty(EnteredMessage))
            {
                // A contact chat sends through the user session; otherwise the room sends.
                if (Contact != null)
                    MainViewModel.UserSession.SendMessage(Contact, plainText, EnteredMessage);
                else
                    Room.SendMessage(plainText, EnteredMessage);
            }
            _chatState = Chatstate.Active;
            EnteredMessage = "";
        }

        //The richTextBoxEx doesn't let the shift + return check from accepting a return - because it is not
        //processed and thus filtered.
        //After an event like a change to the text color this causes the caret to move to the line below
        //but it does not start a new paragraph and does not format the text line as the following
        //text that is typed would be formatted.
        //This code appends an empty paragraph to the message.
        public void AddReturnToMessage(RichTextBoxEx rtb)
        {
            // The paragraph is added to the box's own document, always at the end, with zero
            // margin so no extra space appears between lines.
            FlowDocument flowDoc = new FlowDocument();
            flowDoc = rtb.Document;
            Paragraph para = new Paragraph();
            para.Margin = new Thickness(0);
            para.Inlines.Add("");
            flowDoc.Blocks.Add(para);
        }

        /// <summary>
        /// Uses the time since the last recorded key. At 20000 ms or more the state becomes
        /// Inactive; above 5000 ms it becomes Paused; otherwise it stays as it was. A notice is
        /// sent only when the state changes. Inactive also stops the timer and resets the session,
        /// so the next non-empty text starts a new one.
        /// </summary>
        private void _typingTimer_Elapsed(object sender, EventArgs e)
        {
            Chatstate chatState = _chatState;
            if (Environment.TickCount - _lastKeyTickCount >= 20000)
            {
                chatState = Chatstate.Inactive;
            }
            else if (Environment.TickCount - _lastKeyTickCount > 5000)
            {
                chatState = Chatstate.Paused;
            }

            if (chatState != _chatState)
            {
                _chatState = chatState;
                if (Contact != null)
                    MainViewModel.UserSession.SendChatState(Contact, _chatState);
                if (Room != null)
                    Room.SendChatState(_chatState);
            }

            if (chatState == Chatstate.Inactive)
            {
                _typingTimer.Stop();
                _lastKeyTickCount = -1;
            }
        }

        /// <summary>
        /// The order matters. The old widget is unhooked, and the chat toolbar is removed from it
        /// if it is still shown there. The graphics layer is then removed from the old map while
        /// MapWidget still returns the old widget. Only after that are the new widget stored and
        /// hooked, and a layer created on its map. Setting null leaves no layer.
        /// </summary>
        public MapWidgetViewModel MapWidget
        {
             get { return _mapWidget; }
             set
             {
                 if (_mapWidget != null)
                     _mapWidget.PropertyChanged -= MapWidget_PropertyChanged;
                 if (_chatGraphicToolbar != null && MapWidget != null && MapWidget.Toolbar == _chatGraphicToolbar)
                     MapWidget.Toolbar = null;
                 if (GraphicsLayer != null)
                     ClearGraphicsLayer();

                 SetProperty(ref _mapWidget, value);

                 if (_mapWidget != null)
                        _mapWidget.PropertyChanged += MapWidget_PropertyChanged;

                 InitializeGraphicsLayer();               
             }
        }

        private void MapWidget_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A widget whose Map is replaced needs a fresh feedback layer on the new map.
            if (e.PropertyNameIs(() => _mapWidget.Map))
            {
                InitializeGraphicsLayer();
            }
        }

        internal GraphicsLayer GraphicsLayer
        {
            get { return _graphicsLayer; }
        }

        /// <summary>
        /// RemoveGraphics also switches off every graphics message that is showing, so their state
        /// matches the empty layer before it is taken off the map.
        /// </summary>
        private void ClearGraphicsLayer()
        {
            RemoveGraphics();
            if (_graphicsLayer != null)
            {
                _graphicsLayer.ClearGraphics();
                MapWidget.Map.Layers.Remove(_graphicsLayer);
            }
            _graphicsLayer = null;
        }

        public bool CanConfigureRoom { get { return _canConfigureRoom; } set { SetProperty(ref _canConfigureRoom, value); } }
        /// <summary>
        /// A null configuration is treated as having no permission to configure. Because the method
        /// is async void, CanConfigureRoom updates after the call returns.
        /// </summary>
        internal async void SetupConfigureRoom()
        {
            Data data = await Room.GetConfiguration();
            if (data == null)
                CanConfigureRoom = false;
            else
                CanConfigureRoom = true;    
        }

        public async void ConfigureRoom()
        {
            // Fetches the configuration again, so the dialog shows current values and a missing
            // permission shows a warning instead.
            Data data = await Room.GetConfiguration();
            if (data == null)
            {
                DialogManager.ShowMessageBox(Resources.Localization.StringResources.ConfigureChatRoomNoPermisssion, Resources.Localization.StringResources.ConfigureChatRoom, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ConfigureChatRoomDialogViewModel configDialog = new ConfigureChatRoomDialogViewModel(Room, data);
            if (DialogManager.ShowDialog(configDialog, this) != true)
                return;

            Room.UpdateConfiguration(configDialog.Data);
            // The subject is sent only when the user changed it in the dialog.
            if (configDialog.Subject != configDialog.OriginalSubject)
                Room.UpdateSubject(configDialog.Subject);
        }

        public void InviteUserToRoom()
        {
            InviteUserDialogViewModel inviteDialog = new InviteUserDialogViewModel(MainViewModel.UserSession);
            if (DialogManager.ShowDialog(inviteDialog, this) != true)
                return;

            string[] users;
            // Invitees are entered separated by semicolons, then trimmed and de-duplicated. For
            // example, "a@x; b@x;a@x" becomes a@x and b@x.
            string[] usersArray = inviteDialog.User.Split(new char[] { ';' });
            users = usersArray.Select(s => s.Trim()).Distinct().ToArray();
            if (users == null || users.Length <= 0)
                return;

            List<Jid> invitees = new List<Jid>();
            foreach (string jid in users)
            {
                invitees.Add(new Jid(jid));
            }

            Room.InviteUserToRoom(invitees.ToArray(), inviteDialog.Message);
        }

        public void LeaveRoom()
        {
            MainViewModel.UserSession.LeaveChatRoom(Room);
        }

        private void InitializeGraphicsLayer()
        {
            // Without a map nothing is created, and the current layer field is left unchanged.
            if (MapWidget == null || MapWidget.Map == null)
                return;

            // CreateFeedbackLayer is given the current map and a null second argument.
            _graphicsLayer = MappingUtils.CreateFeedbackLayer(MapWidget.Map, null);
        }

        public ReadOnlyObservableCollection<MapWidgetViewModel> MapWidgets
        {
            get { return _mapWidgetsRO; }
        }

        /// <summary>
        /// Sends the visible map extent in the current text color; nothing happens when no map
        /// widget is selected.
        /// </summary>
        public void SendMapExtent()
        {
            if (MapWidget == null)
                return;

            if (Contact != null)
                MainViewModel.UserSession.SendExtent(Contact, MapWidget.Map.Extent, CurrentTextColor);
            else
                Room.SendExtent(MapWidget.Map.Extent, CurrentTextColor);

        }

        /// <summary>
        /// The toolbar is created once, bound to the map widget current at that moment, and reused
        /// on later calls. MapWidget must be set here.
        /// </summary>
        public void StartCreateGraphic()
        {
            if (_chatGraphicToolbar == null)
                _chatGraphicToolbar = new ChatGraphicToolbarViewModel(MapWidget, this);

            MapWidget.Toolbar = _chatGraphicToolbar;
        }

        /// <summary>
        /// Polygons get a fill using the opacity, polylines a line whose width is the size, and
        /// points a marker of that size without opacity. Any other geometry gives null.
        /// </summary>
        internal Symbol  CreateSymbol(ESRI.ArcGIS.Client.Geometry.Geometry shape, Color graphicColor, double opacity, double size)
        {
            if (shape is Polygon)
                return CreateFillSymbol(graphicColor, opacity);
            else if (shape is Polyline)
                return CreateLineSymbol(graphicColor, opacity, size);
            else if (shape is MapPoint)
                return CreateMarkerSymbol(graphicColor, size);

            return null;
        }

        internal Symbol CreateMarkerSymbol(Color graphicColor, double size)
        {
            SolidColorBrush brush = new SolidColorBrush(graphicColor);
            SimpleMarkerSymbol  simpleSymbol = new SimpleMarkerSymbol { Style = SimpleMarkerSymbol.SimpleMarkerStyle.Circle,
                                                                           Color = brush,
                                                                           Size = size
                                                                        };

            // The marker's look comes from the StaticSphereMarkerSymbol template in the app
            // resources; if that resource is missing or is not a ControlTemplate, the template is
            // null.
            simpleSymbol.ControlTemplate =  Resources.AppResources.Dictionary["StaticSphereMarkerSymbol"] as ControlTemplate;
            return simpleSymbol;
        }

        internal Symbol CreateLineSymbol(Color graphicColor, double opacity, double size)
        {
            SolidColorBrush brush = new SolidColorBrush(graphicColor);
            brush.Opacity = opacity;
            return new SimpleLineSymbol()
            {
                Color = brush,
                Width = size
            };            
        }

        internal Symbol CreateFillSymbol(Color graphicColor, double opacity)
        {
            SolidColorBrush brush = new SolidColorBrush(graphicColor);
            brush.Opacity = opacity;
            // Fills always get a black border 1 unit wide, whatever the fill color.
            return new SimpleFillSymbol()
            {
                Fill = brush,
                BorderBrush = Brushes.Black,
                BorderThickness = 1
            };
        }

        public void RemoveGraphics()
        {
            if (_graphicsLayer != null)
                _graphicsLayer.Graphics.Clear();

            // Calls ToggleShow on each graphics message that reports ShowingGraphic, so the
            // messages match the cleared layer.
            foreach (MessageHistoryViewModel messageHistory in _messages)
            {
                foreach (ViewModel message in messageHistory.Messages)
                {
                    if (message is GraphicsViewModel && ((GraphicsViewModel)message).ShowingGraphic)
                        ((GraphicsViewModel)message).ToggleShow();
                }
            }
        }

        /// <summary>
        /// The setter raises no change notice, so the widget-container handler raises it by hand.
        /// </summary>
        public bool ShowMapsCombo { get; private set; }

        private bool _showingOccupants = true;
        public bool ShowingOccupants {  get { return _showingOccupants; } set { SetProperty(ref _showingOccupants, value); } }

        /// <summary>
        /// Keeps the map list in step with the widget containers. On Replace, new map widgets are
        /// added before the old ones are removed.
        /// </summary>
        private void WidgetContainers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (WidgetContainerViewModel container in e.NewItems)
                    {
                        if (container.Widget is MapWidgetViewModel)
                            _mapWidgets.Add(container.Widget as MapWidgetViewModel);
                    }
                    
                break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (WidgetContainerViewModel container in e.OldItems)
                    {
                        if (container.Widget is MapWidgetViewModel)
                            _mapWidgets.Remove(container.Widget as MapWidgetViewModel);
                    }
                break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (WidgetContainerViewModel container in e.NewItems)
                    {
                        if (container.Widget is MapWidgetViewModel)
                            _mapWidgets.Add(container.Widget as MapWidgetViewModel);
                    }
                    foreach (WidgetContainerViewModel container in e.OldItems)
                    {
                        if (container.Widget is MapWidgetViewModel)
                            _mapWidgets.Remove(container.Widget as MapWidgetViewModel);
                    }
                break;
            }

            // Drops the selection if its widget is gone, which also removes that widget's layer,
            // and then selects the first remaining map. A removed selection is therefore replaced
            // whenever another map exists.
            if (_mapWidget != null && !_mapWidgets.Contains(_mapWidget))
                MapWidget = null;

            if (_mapWidget == null && _mapWidgets.Count > 0)
            {
                MapWidget = _mapWidgets[0];
            }

            ShowMapsCombo = _mapWidgets.Count > 1 ? true : false;
            NotifyPropertyChanged(() => ShowMapsCombo);
        }

        public Color CurrentTextColor { get { return _currentTextColor; } set { SetProperty(ref _currentTextColor, value); } }
        public void ClosePopup()
        {
            ShowFormattingPopup = false;
        }
        public bool ShowFormattingPopup { get { return _showFormattingPopup; } set { SetProperty(ref _showFormattingPopup, value); } }

        internal void SendGraphics(List<ChatGraphic> chatGraphics)
        {
            // The map extent is widened so the receiver's view includes every graphic sent;
            // MapWidget and its Map must be set.
            Envelope extent = FindExtentWithGraphics(chatGraphics, MapWidget.Map.Extent);
            if (Contact != null)
                MainViewModel.UserSession.SendGraphics(Contact, chatGraphics, extent, CurrentTextColor);
            else
                Room.SendGraphics(chatGraphics, extent, CurrentTextColor);

        }

        /// <summary>
        /// Works on a clone so the live map extent is not changed. Only graphics whose extent does
        /// not touch the growing envelope enlarge it; graphics that overlap it even partly add
        /// nothing. Any enlargement is then scaled by 1.10 about the centre for a margin. Example:
        /// a view spanning x 0 to 100 and a graphic at 150 to 160 give a union of 0 to 160, which
        /// becomes -8 to 168.
        /// </summary>
        private Envelope FindExtentWithGraphics(List<ChatGraphic> chatGraphics, Envelope extent)
        {
            bool graphicOutsideOfExtent = false;
            Envelope graphicsExtent = extent.Clone();
            foreach (ChatGraphic chatGraphic in chatGraphics)
            {
                if (!graphicsExtent.Intersects(chatGraphic.Shape.Extent))
                {
                    graphicOutsideOfExtent = true;
                    graphicsExtent = graphicsExtent.Union(chatGraphic.Shape.Extent);
                }
            }

            if (graphicOutsideOfExtent)
            {
                graphicsExtent = graphicsExtent.Expand(1.10);
            }

            return graphicsExtent;
        }

        private void Room_MessagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each message added to the room's collection goes through NewMessage in the order
            // given.
            foreach (Matrix.Xmpp.Client.Message message in e.NewItems)
            {
                NewMessage(message);
            }
        }

        internal void OccupantRoomPresenceChanged(Occupant removeOccupant, bool entered)
        {
            // Entering or leaving builds a system entry with no user name. It is always added as a
            // new history entry, not joined to the last one.
            ViewModel messageVM = new RoomSystemTextViewModel(removeOccupant, entered);
            _messages.Add(CreateMessageHistory("", false, messageVM, DateTime.Now));
        }

        /// <summary>
        /// Toggles the box and flips the remembered flag together, so SetDefaultTextProperties
        /// applies the same styling later.
        /// </summary>
        public void OnBold(RichTextBox rtb)
        {
            EditingCommands.ToggleBold.Execute(null, rtb);
            _textIsBold = !_textIsBold;
        }

        public void OnUnderline(RichTextBox rtb)
        {
            EditingCommands.ToggleUnderline.Execute(null, rtb);
            _textIsUnderline = !_textIsUnderline;
        }

        public void OnItalic(RichTextBox rtb)
        {
            EditingCommands.ToggleItalic.Execute(null, rtb);
            _textIsItalic = !_textIsItalic;
        }
    }
}
