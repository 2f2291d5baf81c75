using System.Windows;
using System.Windows.Controls;
using FenmeTor.ViewModels;

namespace FenmeTor.Views
{
    public partial class SignInView : Window
    {
        private readonly ISignInViewModel _viewModel;

        public SignInView(ISignInViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
            // Setting the window's DialogResult closes the dialog.
            _viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "DialogResult")
                    DialogResult = _viewModel.DialogResult;
            };
        }

        /// <summary>
        /// A PasswordBox can't be bound, so its text is handed to the view model here.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = ((PasswordBox)sender).Password;
        }
    }
}
