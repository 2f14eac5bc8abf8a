/*
 * View model for a dialog that shows a title and a message while a task runs, and closes itself by
 * setting DialogResult when the task finishes.
 */
using System;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    internal class ProgressDialogViewModel:DialogViewModel
    {
        private string _title;
        private string _message;

        
        /// <summary>
        /// The task is awaited from the constructor, so the minimum delay counts from construction.
        /// The constructor returns at the first await without waiting for the task.
        /// </summary>
        public ProgressDialogViewModel(Task task,string title,string message)
        {
            Title = title;
            Message = message;
            StartTask(task);
        }

        /// <summary>
        /// Because this method is async void, the catch handles every exception here so none
        /// escapes to the caller.
        /// </summary>
        private async void StartTask(Task task)
        {
            // The dialog closes only after the task ends and at least 1.5 seconds have passed. If
            // the task faults or is cancelled, DialogResult is set to false.
            try
            {
                await Task.WhenAll(task, Task.Delay(1500));
                DialogResult = true;
            }
            catch (Exception)
            {
                DialogResult = false;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }

            set
            {
                SetProperty(ref _message,value,"Message");
            }
        }
        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                SetProperty(ref _title , value , "Title");
            }
        }
    }
}
