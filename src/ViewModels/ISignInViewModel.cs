using System.ComponentModel;

namespace FenmeTor.ViewModels
{
    /// <summary>
    /// What the sign-in view uses of its view model beside its bindings.
    /// </summary>
    public interface ISignInViewModel : INotifyPropertyChanged
    {
        bool? DialogResult { get; }
        string Password { set; }
    }
}
