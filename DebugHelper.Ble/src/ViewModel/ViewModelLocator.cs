using DebugHelper.Ble.Model;
using DebugHelper.Ble.Properties;
using DebugHelper.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

namespace DebugHelper.Ble.ViewModel
{
    /// <summary>
    /// This class provides the view models of the
    /// application and an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
        }

        /// <summary>
        /// BLEMcu方案
        /// </summary>
        public BLEMcuViewModel BleMcu
        {
            // Each get returns a new instance, so every binding to the same property gets its own
            // view model and message registrations.
            get { return new BLEMcuViewModel(); }
        }

        /// <summary>
        /// 云方案
        /// </summary>
        public BLECloudViewModel BleCloud
        {
            get { return new BLECloudViewModel(); }
        }


        /// <summary>
        /// mesh的mcu方案
        /// </summary>
        public BLEMeshMcuViewModel BleMeshMcu
        {
            get { return new BLEMeshMcuViewModel(); }
        }


        /// <summary>
        /// mesh的云方案
        /// </summary>
        public BLEMeshCloudViewModel BleMeshCloud
        {
            get { return new BLEMeshCloudViewModel(); }
        }

        /// <summary>
        /// Nothing is cleaned up here because the locator keeps no references to the view models it
        /// creates.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
