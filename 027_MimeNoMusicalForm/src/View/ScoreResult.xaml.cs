/*
 * Shows performance scores as a dialog of stars. ShowAsDialog builds the control from six scores
 * and opens it through the shared message box manager. It then sets CloseAction so that
 * CloseCommand closes that same box. The constructor loads the XAML first, maps the total score
 * onto the named Star1 to Star5 images and a text, and maps each of five component scores onto a
 * row of images added to a named StackPanel. Both mappings use the same bands: below 60 gives one
 * star, each further ten points adds one, and 90 and above gives five.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WpfFrame.Commands;
using WpfFrame.MessageBox;
using WpfFrame;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace MimeNo.MusicalForm.View {
    /// <summary>
    /// ScoreResult.xaml 的交互逻辑
    /// </summary>
    public partial class ScoreResult : UserControl, INotifyPropertyChanged {
        private DelegateCommand closeCommand;
        public DelegateCommand CloseCommand {
            get {
                return closeCommand;
            }
            set {
                if (object.Equals(closeCommand, value))
                    return;

                closeCommand = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Private, so only ShowAsDialog sets it; until then CloseCommand does nothing.
        /// </summary>
        private Action closeAction;
        private Action CloseAction {
            get {
                return closeAction;
            }
            set {
                if (object.Equals(closeAction, value))
                    return;

                closeAction = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The returned task completes only after the message box opened here has been closed, so
        /// callers can await the dialog.
        /// </summary>
        public static async Task ShowAsDialog(double totalScore, double pitchScore,
            double rhythmScore, double tempoScore, double emotionScore, double completeScore) {
            var control = new ScoreResult(totalScore, pitchScore,
                rhythmScore, tempoScore, emotionScore, completeScore);
            var msgVm = MessageBoxManager.Default.ShowCustomizeMessageBox(control);
            // Set after the box is shown, capturing its view model so the command closes exactly
            // this box.
            control.CloseAction = () => {
                MessageBoxManager.Default.CloseMessageBox(msgVm);
            };
            //阻碍并等待MessageBox关闭
            await msgVm.WaitMessageBoxClose();
        }

        /// <summary>
        /// Shared by all instances: the first image marks earned stars and the second fills the
        /// remaining slots.
        /// </summary>
        private static readonly BitmapImage StarLight =
            new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.MusicalForm;component/Images/小星星.png", UriKind.RelativeOrAbsolute));
        private static readonly BitmapImage StarGray =
            new BitmapImage(new Uri(@"pack://application:,,,/MimeNo.MusicalForm;component/Images/小星星灰.png", UriKind.RelativeOrAbsolute));
        public ScoreResult(double totalScore, double pitchScore,
            double rhythmScore, double tempoScore, double emotionScore, double completeScore) {
            // Must run before the score setup, because FindName finds the named elements only once
            // the XAML is loaded.
            InitializeComponent();
            CloseCommand = new DelegateCommand(() => {
                CloseAction?.Invoke();
            });

            SetScore(totalScore);
            GetStar(completeScore, "SpComplete");
            GetStar(pitchScore, "SpPitch");
            GetStar(rhythmScore, "SpRhythm");
            GetStar(tempoScore, "SpTempo");
            GetStar(emotionScore, "SpEmotion");
        }

        /// <summary>
        /// Appends five new images to the named panel on every call; the constructor calls it once
        /// per panel. A score of 75 gives three earned images followed by two gray ones.
        /// </summary>
        private void GetStar(double score, string stackPanelName) {
            int starCount;
            if (score >= 0 && score < 60) {
                starCount = 1;
            }
            else if (score >= 60 && score < 70) {
                starCount = 2;
            }
            else if (score >= 70 && score < 80) {
                starCount = 3;
            }
            else if (score >= 80 && score < 90) {
                starCount = 4;
            }
            else if (score >= 90 && score <= 100) {
                starCount = 5;
            }
            else {
                starCount = 5;
            }

            // If no element has that name, or it is not a StackPanel, nothing is added.
            if (FindName(stackPanelName) is StackPanel sp) {
                for (int i = 0; i < 5; i++) {
                    Image starImg = new Image {
                        Stretch = Stretch.None,
                        Margin = new Thickness(20, 0, 0, 0),
                        Source = i < starCount ? StarLight : StarGray
                    };
                    sp.Children.Add(starImg);
                }
            }
        }


        /// <summary>
        /// Uses the same bands as GetStar, but shows the count through the fixed Star images rather
        /// than adding new ones.
        /// </summary>
        private void SetScore(double score) {
            int starCount;
            if (score >= 0 && score < 60) {
                starCount = 1;
            }
            else if (score >= 60 && score < 70) {
                starCount = 2;
            }
            else if (score >= 70 && score < 80) {
                starCount = 3;
            }
            else if (score >= 80 && score < 90) {
                starCount = 4;
            }
            else if (score >= 90 && score <= 100) {
                starCount = 5;
            }
            else {
                starCount = 5;
            }
            SetStar(starCount);
        }
        /// <summary>
        /// For a total of 75, starCount is 3, so Star1 to Star3 stay visible while Star4 and Star5
        /// collapse and free their layout space.
        /// </summary>
        private void SetStar(int starCount) {
            TxtStar.Text = $"{starCount}颗星";
            for (int i = 1; i <= 5; i++) {
                var image = this.FindName($"Star{i}") as Image;
                if (image != null) {
                    image.Visibility = i <= starCount ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
