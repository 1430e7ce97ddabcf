/*
 * Wraps the LicenseSpring client library. Each constructor configures the library's shared license
 * manager, after which a key can be activated and the stored license classified into a
 * LicenseState. All instances work through the manager returned by GetInstance. Only the
 * constructor taking a MainWindow stores the window that currentLicenseState writes the remaining
 * days into.
 */
using System;
using System.Windows;

namespace iTunesCleanup
{
    class Licensing
    {
        // Method         :   Constructor

        public Licensing(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            InitializeLicenseSpring();
        }

        public Licensing()
        {
            InitializeLicenseSpring();
        }

        public void testCode()
        {
            var config = new LicenseSpring.Configuration("API KEY", "SHARED KEY", "PRODUCT SHORT CODE", "My application", "v5.2");

            var licenseManager = LicenseSpring.LicenseManager.GetInstance();
            licenseManager.Initialize(config);


            //Activating commercial license:
            try
            {
                var licenseId = new LicenseSpring.LicenseID();
                var license = licenseManager.ActivateLicense(licenseId);
            }
            catch (LicenseSpring.LicenseActivationException) { }

            String licenseString = null;
            try
            {
            }
            catch (LicenseSpring.LicenseSpringException e)
            {

                Console.WriteLine(e.Message);
                Console.ReadLine();
                return;
            }








            try
            {
            }
            catch (LicenseSpring.LicenseActivationException) { }
        }

        public bool activateLicense(string licenseString)
        {
            bool success = false;

            var config = new LicenseSpring.Configuration("YOUR_API_KEY", "YOUR_SHARED_KEY", "YOUR_PRODUCT_CODE", "DnE", "1.0");

            var licenseManager = LicenseSpring.LicenseManager.GetInstance();
            licenseManager.Initialize(config);

            //Activating commercial license:
            try
            {
                var licenseId = new LicenseSpring.LicenseID();
                var license = licenseManager.ActivateLicense(licenseId);
            }
            catch (LicenseSpring.LicenseActivationException) { }

            return success;
        }

        public bool activateLicenseFromKey(string licenseKey)
        {
            bool licenseSuccess = false;
            try
            {
                var licenseManager = LicenseSpring.LicenseManager.GetInstance();
                // Activation failures, such as an unknown key, throw and are caught below, so the
                // method returns false instead of failing. Returning true also needs the activated
                // license to report itself valid.
                licenseManager.ActivateLicense(LicenseSpring.LicenseID.FromKey(licenseKey));
                var license = licenseManager.CurrentLicense();
                if (license.IsValid())
                {
                    licenseSuccess = true;
                }
            }
            catch (Exception exc)
            {
                
            }

            return licenseSuccess;
        }

        private void InitializeLicenseSpring()
        {
            // Configuration errors are swallowed, so constructing a Licensing never throws; later
            // calls run against whatever state the manager is in.
            try
            {
                _configuration = new LicenseSpring.Configuration("YOUR_API_KEY", "YOUR_SHARED_KEY", "YOUR_PRODUCT_CODE", "DnE", "1.0");
                var licenseManager = LicenseSpring.LicenseManager.GetInstance();
                licenseManager.Initialize(_configuration);
            }
            catch (Exception exc)
            {
            }
        }

        public LicenseState currentLicenseState()
        {
            // Starts as InvalidLicense, which is returned when there is no manager, no stored
            // license, or an exception not matched below.
            LicenseState licenseState = LicenseState.InvalidLicense;
            LicenseSpring.ILicenseManager licenseManager = LicenseSpring.LicenseManager.GetInstance();
            if(licenseManager == null)   return licenseState;

            LicenseSpring.ILicense license = licenseManager.CurrentLicense();
            if(license == null)  return licenseState;

            try
            {
                // Check throws when the license is no longer usable; the remaining days and the
                // trial flag are read only after it passes.
                license.Check();
                int daysRemainingInLicense = license.DaysRemaining();
                // Stored on the window passed to the constructor before the state is chosen.
                _mainWindow._daysRemainingInLicense = daysRemainingInLicense;

                if (license.IsTrial())
                {
                    licenseState = LicenseState.TrialPeriod;
                }
                else
                {
                    licenseState = LicenseState.Purchased;
                }

            }
            catch (Exception exc)
            {

                // Expiry is told apart by the exact exception message. Any other message, or
                // different wording, leaves InvalidLicense.
                if (exc.Message == "Trial license is expired.")
                {
                    licenseState = LicenseState.TrialOver;
                }
                else if (exc.Message == "License validity period has expired.")
                {
                    licenseState = LicenseState.ExpiredLicense;
                }
            }

            return licenseState;
        }


        private MainWindow _mainWindow;

        /// <summary>
        /// Configuration handed to the shared manager and kept for the life of this instance.
        /// </summary>
        private LicenseSpring.Configuration _configuration = null;

    }
}
