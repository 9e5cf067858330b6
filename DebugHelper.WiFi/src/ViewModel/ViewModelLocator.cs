/*
 * Exposes the Wi-Fi view models for binding, creating each one on request.
 */
namespace DebugHelper.WiFi.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {

        }
        public LowPowerMcuViewModel LowPowerMcu
        {
            get
            {
                // Each read builds a new instance, so two bindings never share one view model.
                return (new LowPowerMcuViewModel());
            }
        }

        public LowPowerCloudViewModel LowPowerCloud
        {
            get
            {
                return (new LowPowerCloudViewModel());
            }
        }

        public WiFiCloudViewModel Cloud
        {
            get
            {
                return new WiFiCloudViewModel();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
