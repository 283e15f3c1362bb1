/*
 * Holds the string keys for navigation regions and views as read-only instance properties, so
 * callers need an instance rather than static access. Each property always returns the same text.
 */
namespace MimeNo.MainCore
{
    public class NavigationCatalog
    {
        /// <summary>
        /// Region names are literals, so renaming one of these properties leaves its value
        /// unchanged.
        /// </summary>
        public string MainRegion => "MainRegion";
        public string FeaturePresentRegion => "FeaturePresentRegion";
        public string MessageBoxRegion => "MessageBoxRegion";
        public string HelpRegion => "HelpRegion";

        /// <summary>
        /// View names come from nameof, so each returns its own identifier: LoginView returns
        /// "LoginView", and renaming one changes the key.
        /// </summary>
        public string LoginView => nameof(LoginView);
        public string ChangePwdView => nameof(ChangePwdView);
        public string ChooseClsRoomView => nameof(ChooseClsRoomView);
        public string HelpViewer => nameof(HelpViewer);
        public string MainView => nameof(MainView);
        public string TeachTypeView => nameof(TeachTypeView);
        public string ImageViewer => nameof(ImageViewer);
        public string ReadStaffView => nameof(ReadStaffView);
        public string MusicalFormView => nameof(MusicalFormView);
        public string DrumMachineView => nameof(DrumMachineView);
        public string ClassTeaching => nameof(ClassTeaching);
        public string Staff => nameof(Staff);
        public string NumberMusicPresent => nameof(NumberMusicPresent);
        public string MediaPlayerPresent => nameof(MediaPlayerPresent);


    }
}
