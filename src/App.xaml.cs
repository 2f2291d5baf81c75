/*
 * Starts the program by building one event manager and sharing it between the options manager and
 * the sign-in view model. The view model also gets a ClientLogin service whose address comes from
 * the ClientLoginUrl app setting. On startup UpdateAccentColor runs before the sign-in dialog
 * opens, and on exit the closing message is sent before the base exit handling.
 */
using System.Configuration;
using System.Windows;
using FenmeTor.Entities;
using FenmeTor.Services;
using FenmeTor.ViewModels;
using FenmeTor.Views;

namespace FenmeTor
{
    public partial class App : Application
    {
        private readonly ILightWeakEventManager _eventManager = new LightWeakEventManager();
        private readonly OptionsManager _optionsManager;
        private readonly ISignInViewModel _signInViewModel;

        public App()
        {
            _optionsManager = new OptionsManager(new ShareServicesProvider(), _eventManager);
            var gService = new GoogleReaderService(ConfigurationManager.AppSettings["ClientLoginUrl"]);
            _signInViewModel = new SignInViewModel(_optionsManager, _eventManager, gService);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _optionsManager.UpdateAccentColor();
            // ShowDialog is modal, so OnStartup does not return until the sign-in window closes.
            new SignInView(_signInViewModel).ShowDialog();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // OptionsManager persists the settings on this message.
            _eventManager.Send(ApplicationMessages.ApplicationClosing);
            base.OnExit(e);
        }
    }
}
