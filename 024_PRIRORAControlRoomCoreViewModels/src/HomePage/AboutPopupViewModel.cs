/*
 * Exposes two string properties for an about popup. One holds a default save location for a
 * licence-text zip in the per-user visible data directory. Set requests on the other copy the zip
 * shipped beside the executable to the path the user chose. That save is driven entirely by the
 * request-set delegate, which never sets the property value itself and only logs any failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.PropertyNotification;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.HomePage
{
    public class AboutPopupViewModel : LgxViewModel.LgxViewModel
    {
        private const string LicenceZipName = "LicenceTexts.zip";
        private const string LicenceTextsFolder = "LicenceTexts";

        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("AboutPopupViewModel", SourceLevels.Information);

        public AboutPopupViewModel()
        {
            LgxProperty<string> defaultLocationProperty;
            // The property is created inline so the local can publish the default value right
            // after it is registered.
            AddProperty(
                defaultLocationProperty = new LgxProperty<string>(),
                "DefaultLicenceZipSaveLocation");

            var defaultLocation = Path.Combine(SystemFilePaths.ProductPerUserVisibleDataDir, LicenceZipName);
            defaultLocationProperty.SetValue(defaultLocation, true);

            var saveControl = new LgxProperty<string>();
            AddProperty(saveControl, "SaveLicenceZipTo");
            saveControl.RequestSetDelegate = RequestSetDelegate;
        }
        private void RequestSetDelegate(string newValue)
        {
            s_trace.TraceEvent(
                TraceEventType.Information,
                0,
                $"{nameof(RequestSetDelegate)}: User requested save of open source licence information to {newValue}");
            
            try
            {
                // The source is the zip inside the LicenceTexts folder next to the running
                // executable, e.g. <exe dir>/LicenceTexts/LicenceTexts.zip.
                var licenceTextFolderPath =
                    Path.Combine(UtilsLib.ProcessUtil.ExecutableDirectory, LicenceTextsFolder, LicenceZipName);

                var userProvidedFileName = newValue;

                // File.Copy without the overwrite flag throws if the target exists, so an existing
                // file at the chosen path is removed first.
                if (File.Exists(userProvidedFileName))
                {
                    File.Delete(userProvidedFileName);
                }

                File.Copy(licenceTextFolderPath, userProvidedFileName);
            }
            catch (Exception e)
            {
                // Any failure, such as a missing source zip or an invalid target path, ends here
                // after tracing, so the UI gets no error back.
                s_trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    $"{nameof(RequestSetDelegate)}: Something went wrong: {e}");
            }
        }
    }
}
