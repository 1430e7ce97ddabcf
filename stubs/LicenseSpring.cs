// Stand-in for the LicenseSpring licensing SDK, which NuGet does not serve.
// It stands in for a licence server and always refuses: there is never a current licence,
// and every activation throws. No key, setting or date lets it pass.
using System;

namespace LicenseSpring
{
    public class Configuration
    {
        public Configuration(string apiKey, string sharedKey, string productCode, string appName, string appVersion)
        {
        }
    }

    public class LicenseID
    {
        public static LicenseID FromKey(string key)
        {
            return new LicenseID();
        }
    }

    public interface ILicense
    {
        bool IsValid();
        void Check();
        int DaysRemaining();
        bool IsTrial();
    }

    public interface ILicenseManager
    {
        void Initialize(Configuration configuration);
        ILicense CurrentLicense();
        ILicense ActivateLicense(LicenseID licenseId);
    }

    public class LicenseManager : ILicenseManager
    {
        private static readonly LicenseManager _instance = new LicenseManager();

        private LicenseManager()
        {
        }

        public static ILicenseManager GetInstance()
        {
            return _instance;
        }

        public void Initialize(Configuration configuration)
        {
        }

        public ILicense CurrentLicense()
        {
            return null;
        }

        public ILicense ActivateLicense(LicenseID licenseId)
        {
            throw new LicenseActivationException("License activation refused.");
        }
    }

    public class LicenseSpringException : Exception
    {
        public LicenseSpringException(string message) : base(message)
        {
        }
    }

    public class LicenseActivationException : LicenseSpringException
    {
        public LicenseActivationException(string message) : base(message)
        {
        }
    }
}
