/*
 * Holds UI preference values as public fields, with defaults set in the constructor. Every warning
 * and popup starts enabled, license and email start empty, the idle timeout is three, and a new
 * empty checkbox-state dictionary is created.
 */
using Ixledor.Library.Types;

namespace Ixledor.ui.Options {
    public class IxledorUIOptions {
        public IxledorUIOptions() {
            showPopups = true;
            showXpAdhocWarning = true;
            showNoInternetWarning = true;
            showNoSharingWarning = true;
            showSlowInternetWarning = true;
            show3GMessage = true;
            license = string.Empty;
            email = string.Empty;
            height = 0;
            idleTimeoutMinutes = 3;
            alwaysShowAccessIcons = false;
            allowNetworkScans = true;
            allowFileTransfer = true;
            // cboxStates is created here, so a new instance never exposes a null dictionary.
            cboxStates = new SaveableDictionary<string, bool>();
        }

        public bool showPopups;
        public bool showXpAdhocWarning;
        public bool showNoInternetWarning;
        public bool showNoSharingWarning;
        public bool showSlowInternetWarning;
        public bool show3GMessage;
        public string license;
        public string email;
        public int height;
        public int idleTimeoutMinutes;
        public bool alwaysShowAccessIcons;
        public bool allowNetworkScans;
        public bool allowFileTransfer;
        public SaveableDictionary<string, bool> cboxStates;
    }
}
