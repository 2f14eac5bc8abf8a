using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
  /// <summary>
  /// Represents the viewmodel of the dialog prompting the user to save document.
  /// </summary>
  internal class PromptToSaveDialogViewModel : DialogViewModel
  {
    public PromptToSaveDialogViewModel(string documentName)
    {
      Caption = string.Format(Resources.Localization.StringResources.SaveDocumentChanges, documentName);
    }


    public string Caption { get; private set; }

    /// <summary>
    /// Stays false unless Save is called, so closing the dialog any other way means do not save.
    /// </summary>
    public bool SaveDocument { get; private set; }

    public bool CanSave
    {
      get
      {
        return true;
      }
    }


    public void Save()
    {
      // Set before Ok so whoever reacts to the dialog closing already sees the choice.
      SaveDocument = true;
      Ok();
    }
  }
}
