using CommonServiceLocator;
using DebugHelper.ViewModel.Common;
using GalaSoft.MvvmLight.Ioc;

namespace DebugHelper.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // CommonServiceLocator resolves through the MVVM Light SimpleIoc container, so Main
            // and About go to the objects registered below.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // SimpleIoc returns one shared instance per registered type, so every binding to Main
            // reaches the same view model. The first resolve runs its constructor, which loads the
            // page.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<AboutViewModel>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Gets the About property.
        /// </summary>
        public AboutViewModel About
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AboutViewModel>();
            }
        }


        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
