/*
 * Base view model that gives each subclass a ViewModelActivator, so its WhenActivated blocks run
 * when the bound view activates.
 */
using ReactiveUI;

namespace PDFSignTool.ViewModels
{
    public class ViewModelBase : ReactiveObject, IActivatableViewModel
    {
        public ViewModelActivator Activator { get; }

        public ViewModelBase()
        {
            Activator = new ViewModelActivator();
        }
    }
}
