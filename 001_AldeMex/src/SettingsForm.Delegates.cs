/*
 * Declares the form's loggers and delegate signatures for focusing a form, preparing a Settings
 * object and setting a button's label. Both logger fields are requested for the SettingsForm type.
 */
using System.Windows.Forms;
using log4net;
using System.Security.Principal;
using ValbeRix;
using ValbeRix.Utils;

namespace AldeMex
{
    public partial class SettingsForm : Form, IThreadHelper
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(SettingsForm));
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsForm));

        #region Delegates definitions
        private delegate void FocusWindowDelegate(Form form);
        /// <summary>
        /// The delegate takes a Settings and returns one, so the callee can return the same object
        /// or a replacement.
        /// </summary>
        private delegate ValbeRix.Settings PrepareSettingsDelegate(ValbeRix.Settings settings);
        private delegate void SetButtonLabelDelegate(Button button, string label); 
        #endregion
    }
}
