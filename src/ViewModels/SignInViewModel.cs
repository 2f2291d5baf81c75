/*
 * Backs a sign-in dialog whose connect command is enabled only while both username and password
 * are non-blank. Running it calls the reader service's connector, then saves or clears the stored
 * credentials according to RememberMe, runs the base OK command and broadcasts a Connected
 * message. Any failure along the way sets a generic error message and is logged, and IsBusy is
 * held true for the whole attempt. Cancelling the dialog shuts down the whole application.
 */
using GalaSoft.MvvmLight.CommandWpf;
using FenmeTor.Services;
using FenmeTor.ViewModels.Base;
using NLog;
using System;
using System.Windows;
using System.Windows.Input;

namespace FenmeTor.ViewModels
{
    public class SignInViewModel : DialogViewModelBase, ISignInViewModel
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly IOptionsManager _optionsManager;
        private readonly ILightWeakEventManager _eventManager;
        private readonly IGoogleReaderService _gService;
        private string _errorMessage;
        private string _username;
        private bool _rememberMe;
        private string _password;

        public SignInViewModel(IOptionsManager optionsManager, ILightWeakEventManager eventManager, IGoogleReaderService gService)
        {
            _optionsManager = optionsManager;
            _eventManager = eventManager;
            _gService = gService;
            // The parameterless Connect is bound here and re-checks the same predicate before
            // starting the asynchronous overload.
            ConnectCommand = new RelayCommand(Connect, CanConnectExecute);
        }

        public ICommand ConnectCommand { get; private set; }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            // Change notification fires only when the text actually differs, so clearing an
            // already null message raises nothing.
            private set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    RaisePropertyChanged("ErrorMessage");
                }
            }
        }

        public string Password
        {
            get { return _password; } set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        public bool RememberMe
        {
            get { return _rememberMe; }
            set
            {
                if (_rememberMe != value)
                {
                    _rememberMe = value;
                    RaisePropertyChanged("RememberMe");
                }
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                RaisePropertyChanged(() => Username);
            }
        }

        /// <summary>
        /// async void, so the caller does not wait; every exception after validation is caught
        /// below rather than escaping to the caller.
        /// </summary>
        private async void Connect(string userName, string password)
        {
            ErrorMessage = null;
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
            {
                ErrorMessage = Strings.SignInValidationError;
                return;
            }

            try
            {
                IsBusy = true;
                await _gService.Connector.Connect(userName, password);

                // When RememberMe is off, the saved login and password are blanked and persisted,
                // so any credentials saved earlier are removed.
                if (RememberMe)
                {
                    _optionsManager.Login = userName;
                    _optionsManager.Password = password;
                    await _optionsManager.Persist();
                }
                else
                {
                    _optionsManager.Login = null;
                    _optionsManager.Password = null;
                    await _optionsManager.Persist();
                }

                // Reached only after both the connection and Persist succeed; if Persist throws,
                // the dialog stays open showing the connect error.
                ExecuteOkayCommand();

                _eventManager.Send(ApplicationMessages.Connected);
            }
            catch (Exception ex)
            {
                ErrorMessage = "Unable to connect";
                Log.ErrorException("Connect", ex);
            }
            finally
            {
                // Runs on success and failure alike, so the busy state is always released.
                IsBusy = false;
            }
        }

        protected override void OnCancelExecuted()
        {
            base.OnCancelExecuted();
            // Exit code 0 follows the base cancel handling.
            Application.Current.Shutdown(0);
        }

        private bool CanConnectExecute()
        {
            return !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password);
        }

        private void Connect()
        {
            if (CanConnectExecute())
            {
                Connect(Username, Password);
            }
        }
    }
}
