/*
 * Gives dialog view models a busy flag, a cancel command and a three-state DialogResult. The
 * result is null while the dialog is open, false after cancel, and true once a subclass confirms.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace FenmeTor.ViewModels.Base
{
    /// <summary>
    /// Base of the dialogs' view models: the view closes the dialog when DialogResult is set.
    /// </summary>
    public abstract class DialogViewModelBase : ViewModelBase
    {
        private bool _isBusy;
        private bool? _dialogResult;

        protected DialogViewModelBase()
        {
            CancelCommand = new RelayCommand(OnCancelExecuted);
        }

        public ICommand CancelCommand { get; private set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            // Only subclasses can change the flag, and Set raises PropertyChanged only when the
            // value actually differs.
            protected set { Set(ref _isBusy, value); }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            private set { Set(ref _dialogResult, value); }
        }

        /// <summary>
        /// An override that does not call the base leaves DialogResult unset, so the dialog stays
        /// open.
        /// </summary>
        protected virtual void OnCancelExecuted()
        {
            DialogResult = false;
        }

        /// <summary>
        /// Subclasses call this on success, and the true result is what closes the view positively.
        /// </summary>
        protected void ExecuteOkayCommand()
        {
            DialogResult = true;
        }
    }
}
