/*
 * Empty view model for the shell; its constructor keeps nothing.
 */
using Prism.Regions;
using WpfFrame;

namespace MimeNo.MainShell
{
    public class ShellViewModel : NotificationObject
    {
        public ShellViewModel(IRegionManager regionManager)
        {
        }
    }
}
