/*
 * Holds a user's credentials, token and selection state for one share service. The package is
 * fixed at construction, while every other property can be set freely.
 */
namespace FenmeTor.Entities
{
    /// <summary>
    /// The user's account on one share service.
    /// </summary>
    public class ShareServiceAccount
    {
        public ShareServiceAccount(IShareServicePackage servicePackage)
        {
            ServicePackage = servicePackage;
        }

        public IShareServicePackage ServicePackage { get; private set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public bool IsSelected { get; set; }
    }
}
