/*
 * Declares a stateless settings class that only has empty handlers for the setting-changing and
 * settings-saving events.
 */
using System.Configuration;

namespace WellBaby.WellChildPatientEducation
{
    internal sealed class UserSettings
    {
        public UserSettings()
        {
        }

        private void SettingChangingEventHandler(object sender, SettingChangingEventArgs e) { }
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) { }
    }
}
