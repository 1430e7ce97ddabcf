/*
 * License prompt window: the caller passes the current LicenseState, and the window explains it
 * and enables the run button only during a trial period. The user can open the purchase page, run
 * the app when allowed, or enter a key. A key that activates and validates closes the window; a
 * failed one leaves it open and shows no message.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace iTunesCleanup
{
    public partial class AcquireLicense : Window
    {
        private Licensing _license;

        //**************************************************
        // Constructor
        //**************************************************
        public AcquireLicense(LicenseState licenseState)
        {
            InitializeComponent();

            // Depeding on the current license state, modify the external display
            //    to explain the current state.
            if (licenseState == LicenseState.InvalidLicense)
            {
                _txtBlkLicenseDescription.Text = "A license is required to run this software.  Visit the link below for a free trial license or to purchase one.  If you have a license, enter it into the text box below and press validate.";
                _btnRunApp.IsEnabled = false;
            }
            else if (licenseState == LicenseState.TrialPeriod)
            {
                _txtBlkLicenseDescription.Text = "On Trial Period.  Visit the link below to purchase a license.  If you have a license, enter it into the text box below and press validate.";
                _btnRunApp.IsEnabled = true;
            }
            else if (licenseState == LicenseState.TrialOver)
            {
                _txtBlkLicenseDescription.Text = "Trial Period is over.  Visit the link below to purchase a license.  If you have a license, enter it into the text box below and press validate.";
                _btnRunApp.IsEnabled = false;
            }
            else // Otherwise the license has expired
            {
                // Reached for ExpiredLicense and also for Purchased, since no branch above matches
                // either state.
                _txtBlkLicenseDescription.Text = "License has expired.  Visit the link below to purchase a new license.  If you have a license, enter it into the text box below and press validate.";
                _btnRunApp.IsEnabled = false;
            }
        }

        private void _btnValidateLicense_Click(object sender, RoutedEventArgs e)
        {
            // A new Licensing configures the shared license manager again before the key is
            // activated.
            Licensing objLicense = new Licensing();
            string licenseString = _txtBxLicense.Text;
            // Surrounding whitespace is trimmed so it is not sent as part of the key.
            licenseString = licenseString.Trim();
            
            if (objLicense.activateLicenseFromKey(licenseString))
            { 
                this.Close();
            }
        }

        //**************************************************
        // Event: Click
        //**************************************************
        private void _btnHotLink_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute makes the system open the address in the default browser instead of
            // trying to start it as a program.
            Process.Start(new ProcessStartInfo("https://google.com") { UseShellExecute = true });
        }

        /// <summary>
        /// Only dismisses the prompt; the button can be clicked only in the trial state.
        /// </summary>
        private void _btnRunApp_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
