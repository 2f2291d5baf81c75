/*
 * Drives SignInViewModel end to end against a local ClientLogin server that accepts only alice
 * with s3cret. An IOptionsManager that counts saves records what the view model stores, and a flag
 * records whether Connected is sent. xUnit creates a new instance for each test, so every test
 * gets its own port, server and view model, and Dispose closes the listener. A refused sign-in
 * must leave the options untouched and the dialog open. An accepted one must save exactly once,
 * close with true and send Connected.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ClientLogin;
using FenmeTor.Services;
using FenmeTor.ViewModels;
using Xunit;

namespace FenmeTor.Tests
{
    /// <summary>
    /// The sign-in job against the ClientLogin stand-in. OptionsManager needs WPF, which Mono
    /// lacks, so a recording IOptionsManager stands in for it here.
    /// </summary>
    public class SignInViewModelTests : IDisposable
    {
        private readonly ClientLoginServer _server;
        private readonly RecordingOptionsManager _options = new RecordingOptionsManager();
        private readonly LightWeakEventManager _eventManager = new LightWeakEventManager();
        private readonly SignInViewModel _viewModel;
        private bool _connected;

        public SignInViewModelTests()
        {
            // Binding to port 0 lets the system choose a free loopback port, which is read and
            // then released so the server can listen on it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/accounts/ClientLogin/";
            _server = new ClientLoginServer(url, new[] { "alice:s3cret" });

            _viewModel = new SignInViewModel(_options, _eventManager, new GoogleReaderService(url));
            // _connected stays false unless the view model sends Connected during the test.
            _eventManager.Register(ApplicationMessages.Connected, () => _connected = true);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void BlankFieldsLeaveConnectDisabled()
        {
            // Both fields start empty, and the next steps show that whitespace alone counts as
            // blank in either field.
            Assert.False(_viewModel.ConnectCommand.CanExecute(null));
            _viewModel.Username = "alice";
            _viewModel.Password = "  ";
            Assert.False(_viewModel.ConnectCommand.CanExecute(null));
            _viewModel.Username = " ";
            _viewModel.Password = "s3cret";
            Assert.False(_viewModel.ConnectCommand.CanExecute(null));
            _viewModel.Username = "alice";
            Assert.True(_viewModel.ConnectCommand.CanExecute(null));
        }

        [Fact]
        public async Task WrongPasswordShowsErrorAndKeepsOptions()
        {
            // The server refuses this password, so the options should keep the "old" values and
            // Persist should never be called.
            await Connect("alice", "wrong", true);

            Assert.Equal("Unable to connect", _viewModel.ErrorMessage);
            Assert.False(_viewModel.IsBusy);
            Assert.Equal(0, _options.PersistCount);
            Assert.Equal("old", _options.Login);
            Assert.Null(_viewModel.DialogResult);
            Assert.False(_connected);
        }

        [Fact]
        public async Task RightPasswordWithRememberMeStoresCredentials()
        {
            // With RememberMe on, the accepted name and password must reach the options before the
            // single Persist.
            await Connect("alice", "s3cret", true);

            Assert.Null(_viewModel.ErrorMessage);
            Assert.Equal("alice", _options.Login);
            Assert.Equal("s3cret", _options.Password);
            Assert.Equal(1, _options.PersistCount);
            Assert.True(_viewModel.DialogResult);
            Assert.True(_connected);
        }

        [Fact]
        public async Task RightPasswordWithoutRememberMeClearsCredentials()
        {
            // Without RememberMe, both values are expected to change from "old" to null, and the
            // options are still saved once.
            await Connect("alice", "s3cret", false);

            Assert.Null(_options.Login);
            Assert.Null(_options.Password);
            Assert.Equal(1, _options.PersistCount);
            Assert.True(_viewModel.DialogResult);
        }

        /// <summary>
        /// Runs ConnectCommand and waits until the view model is no longer busy.
        /// </summary>
        private async Task Connect(string userName, string password, bool rememberMe)
        {
            // The handler is attached before Execute because the command finishes asynchronously.
            // IsBusy falling back to false marks the end, and a later subscription could miss it.
            var done = new TaskCompletionSource<bool>();
            _viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsBusy" && !_viewModel.IsBusy)
                    done.TrySetResult(true);
            };
            _viewModel.Username = userName;
            _viewModel.Password = password;
            _viewModel.RememberMe = rememberMe;
            _viewModel.ConnectCommand.Execute(null);
            // If IsBusy never falls within 20 seconds, WhenAny returns the delay task and
            // Assert.Same fails instead of the test hanging.
            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(TimeSpan.FromSeconds(20))));
        }

        private class RecordingOptionsManager : IOptionsManager
        {
            public RecordingOptionsManager()
            {
                // Starting at "old" lets the tests tell untouched options from ones overwritten
                // with null or new values.
                Login = "old";
                Password = "old";
            }

            public string Login { get; set; }
            public string Password { get; set; }
            public int PersistCount { get; private set; }

            public Task Persist()
            {
                // Counts the call and returns an already completed task, so saving never waits.
                PersistCount++;
                return Task.FromResult(0);
            }
        }
    }
}
