using System.Windows;
using System.Windows.Controls;

namespace norleRex
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        #region Event handlers
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // A PasswordBox's Password can't be bound, so it is handed to the view model here.
            (DataContext as MainViewModel).SqlPwd = (sender as PasswordBox).Password;
        }
        #endregion Event handlers
    }
}
