namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
  using ESRI.ArcGIS.AppCore.Infrastructure;
  using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

  /// <summary>
  /// View model that controls the Backstage.
  /// </summary>
  internal class BackstageViewModel : ViewModel
  {
    /// <summary>
    /// Reference to the parent.
    /// </summary>
    private readonly MainViewModel _mainViewModel;

    /// <summary>
    /// Reference to the active panel.
    /// </summary>
    private ViewModel _activePanel;

    /// <summary>
    /// A value indicating whether the info panel is active.
    /// </summary>
    private bool _infoPanelActive;

    /// <summary>
    /// A value indicating whether the account panel is active.
    /// </summary>
    private bool _accountPanelActive;

    /// <summary>
    /// A value indicating whether the open panel is active.
    /// </summary>
    private bool _openPanelActive;

    /// <summary>
    /// A value indicating whether the save panel is active.
    /// </summary>
    private bool _savePanelActive;

    /// <summary>
    /// A value indicating whether the new panel is active.
    /// </summary>
    private bool _newPanelActive;

    /// <summary>
    /// A value indicating whether the share panel is active.
    /// </summary>
    private bool _sharePanelActive;

    /// <summary>
    /// Initializes a new instance of the BackstageViewModel class.
    /// </summary>
    /// <param name="main">Parent view model.</param>
    public BackstageViewModel(MainViewModel main)
    {
      // Back needs the parent to choose between the start screen and the open operation.
      _mainViewModel = main;
    }

    /// <summary>
    /// Gets or sets the active panel.
    /// </summary>
    public ViewModel ActivePanel
    {
      get { return _activePanel; }
      set { SetProperty(ref _activePanel, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the info panel is active.
    /// </summary>
    /// <remarks>
    /// This property also activates the corresponding panel model.
    /// </remarks>
    public bool InfoPanelActive
    {
      get { return _infoPanelActive; }
      set
      {
        // Setting one flag true never clears the other flags; only ActivePanel reflects the latest
        // choice.
        this.SetProperty(ref _infoPanelActive, value);
        if (value)
        {
          // A fresh panel model is created on each activation, so no panel state survives between
          // visits. Setting the flag false leaves ActivePanel unchanged.
          ActivePanel = new InfoPanelViewModel();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the account panel is active.
    /// </summary>
    public bool AccountPanelActive
    {
      get { return _accountPanelActive; }
      set
      {
        this.SetProperty(ref _accountPanelActive, value);
        if (value)
        {
          // Each activation reruns the AccountPanelViewModel constructor, which reads file
          // versions from two assemblies.
          ActivePanel = new AccountPanelViewModel();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the open panel is active.
    /// </summary>
    public bool OpenPanelActive
    {
      get { return _openPanelActive; }
      set
      {
        this.SetProperty(ref _openPanelActive, value);
        if (value)
        {
          ActivePanel = new OpenPanelViewModel();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the save panel is active.
    /// </summary>
    public bool SavePanelActive
    {
      get { return _savePanelActive; }
      set
      {
        this.SetProperty(ref _savePanelActive, value);
        if (value)
        {
          ActivePanel = new SavePanelViewModel();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the share panel is active.
    /// </summary>
    public bool SharePanelActive
    {
      get { return _sharePanelActive; }
      set
      {
        this.SetProperty(ref _sharePanelActive, value);
        if (value)
        {
          ActivePanel = new SharePanelViewModel();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the new panel is active.
    /// </summary>
    public bool NewPanelActive
    {
      get { return _newPanelActive; }
      set
      {
        this.SetProperty(ref _newPanelActive, value);
        if (value)
        {
          ActivePanel = new NewPanelViewModel();
        }
      }
    }

    /// <summary>
    /// Returns to the main screen.
    /// </summary>
    public void Back()
    {
      // With no operation loaded there is nothing to return to, so the start screen is shown
      // instead.
      if (_mainViewModel.Operation == null)
      {
        _mainViewModel.ShowStartScreen();
      }
      else
      {
        _mainViewModel.ShowOperation();
      }
    }
  }
}
