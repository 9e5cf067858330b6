/*
 * Holds three version strings as bindable properties for an about view; each setter stores its
 * field first, then raises a change notification so bound views read the new value.
 */
using GalaSoft.MvvmLight;

namespace DebugHelper.Model.Common {
    public class AboutModel : ObservableObject {

        private string _toolVer;
        private string _buildVer;
        private string _revisionVer;

        #region Properties..
        public string ToolVer {
            get { return _toolVer; }
            set {
                _toolVer = value;
                // The expression form takes the property name from the lambda; notification fires
                // on every assignment, even when the value is unchanged.
                RaisePropertyChanged(() => ToolVer);
            }
        }
        public string BuildVer {
            get { return _buildVer; }
            set {
                _buildVer = value;
                RaisePropertyChanged(() => BuildVer);
            }
        }
        public string RevisionVer {
            get { return _revisionVer; }
            set {
                _revisionVer = value;
                RaisePropertyChanged(() => RevisionVer);
            }
        }
        #endregion
    }

}
