#pragma warning disable 1591


namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Indicator.Config {
    
    
    /// <summary>
    /// IndicatorDialogView
    /// </summary>
    internal class IndicatorDialogView : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        
        #line 78 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.RadioButton ValueRadioButton;
        
        #line default
        #line hidden
        
        
        #line 83 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.RadioButton HighValueRadioButton;
        
        #line default
        #line hidden
        
        
        #line 88 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.RadioButton LowValueRadioButton;
        
        #line default
        #line hidden
        
        
        #line 131 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton AcceptableColorsButton;
        
        #line default
        #line hidden
        
        
        #line 135 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup AcceptableColorsPopup;
        
        #line default
        #line hidden
        
        
        #line 155 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton AcceptableIconsButton;
        
        #line default
        #line hidden
        
        
        #line 159 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup AcceptableIcons;
        
        #line default
        #line hidden
        
        
        #line 161 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.ListBox Icon1ListBox;
        
        #line default
        #line hidden
        
        
        #line 184 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton UnacceptableColorsButton;
        
        #line default
        #line hidden
        
        
        #line 188 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup UnacceptableColorsPopup;
        
        #line default
        #line hidden
        
        
        #line 208 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton UnacceptableIconsButton;
        
        #line default
        #line hidden
        
        
        #line 212 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup UnacceptableIconsPopup;
        
        #line default
        #line hidden
        
        
        #line 214 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.ListBox Icon2ListBox;
        
        #line default
        #line hidden
        
        
        #line 263 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup AboveColorsPopup;
        
        #line default
        #line hidden
        
        
        #line 269 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup AboveIconsPopup;
        
        #line default
        #line hidden
        
        
        #line 272 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.ListBox AboveIconsListBox;
        
        #line default
        #line hidden
        
        
        #line 305 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup BetweenColorsPopup;
        
        #line default
        #line hidden
        
        
        #line 311 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup BetweenIconsPopup;
        
        #line default
        #line hidden
        
        
        #line 314 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.ListBox BetweenIconsListBox;
        
        #line default
        #line hidden
        
        
        #line 343 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup BelowColorsPopup;
        
        #line default
        #line hidden
        
        
        #line 349 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Primitives.Popup BelowIconsPopup;
        
        #line default
        #line hidden
        
        
        #line 352 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.ListBox BelowIconsListBox;
        
        #line default
        #line hidden
        
        
        #line 394 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
        internal System.Windows.Controls.Button OKButton;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        public IndicatorDialogView() {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/widgets/indicator/config/indicatordialogvie" +
                    "w.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Widgets\Widgets.Indicator\Config\IndicatorDialogView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.ValueRadioButton = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 2:
            this.HighValueRadioButton = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 3:
            this.LowValueRadioButton = ((System.Windows.Controls.RadioButton)(target));
            return;
            case 4:
            this.AcceptableColorsButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 5:
            this.AcceptableColorsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 6:
            this.AcceptableIconsButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 7:
            this.AcceptableIcons = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 8:
            this.Icon1ListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 9:
            this.UnacceptableColorsButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 10:
            this.UnacceptableColorsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 11:
            this.UnacceptableIconsButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 12:
            this.UnacceptableIconsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 13:
            this.Icon2ListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 14:
            this.AboveColorsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 15:
            this.AboveIconsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 16:
            this.AboveIconsListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 17:
            this.BetweenColorsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 18:
            this.BetweenIconsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 19:
            this.BetweenIconsListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 20:
            this.BelowColorsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 21:
            this.BelowIconsPopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 22:
            this.BelowIconsListBox = ((System.Windows.Controls.ListBox)(target));
            return;
            case 23:
            this.OKButton = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
