using System.Windows;
using System.Windows.Controls;

namespace JetDriveToolbox
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The shown window; other instances, such as the hidden one each Format builds, reach it
        /// through this.
        /// </summary>
        public MainWindow outerWindow
        {
            get { return (MainWindow)Application.Current.MainWindow; }
        }

        public void ToggleListviewClickable(bool clickable)
        {
            outerWindow.FunctionListView.IsHitTestVisible = clickable;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Selected here, not in the constructor, so the hidden MainWindow of every Format
            // does not build another Format.
            FunctionListView.SelectedIndex = 0;
        }

        private void FunctionListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            new Format().Initialize();
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            new Info().OpenDialog();
        }
    }
}
