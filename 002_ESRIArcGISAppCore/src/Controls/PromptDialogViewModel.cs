/*
 * Dialog view model that asks the user for text: Title and Message are fixed at construction,
 * while Prompt starts at the supplied default and is updated through SetProperty.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Controls
{
    class PromptDialogViewModel : DialogViewModel
    {
        string _prompt;

        public PromptDialogViewModel(string origin, string message, string defaultPrompt)
        {
            Title = origin;
            Message = message;
            Prompt = defaultPrompt;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string Prompt
        {
            get { return _prompt; }
            set
            {
                SetProperty(ref _prompt, value);
            }
        }
    }
}
