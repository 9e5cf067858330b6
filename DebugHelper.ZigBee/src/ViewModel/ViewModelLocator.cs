/*
 * Each read of Cloud builds a new ZigBeeCloudViewModel, so separate reads never share an instance.
 */
namespace DebugHelper.ZigBee.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
        }

        public ZigBeeCloudViewModel Cloud
        {
            get
            {
                return new ZigBeeCloudViewModel();
            }
        }


    }
}
