/*
 * Declares the stored login and password, and an asynchronous call that saves them.
 */
using System.Threading.Tasks;

namespace FenmeTor
{
    public interface IOptionsManager
    {
        string Login { get; set; }
        string Password { get; set; }
        Task Persist();
    }
}
