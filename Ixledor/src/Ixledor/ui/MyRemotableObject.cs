/*
 * Remotable entry point that maps command-line style arguments to UI actions, queuing each action
 * through BeginInvoke instead of calling it directly. With no arguments the dashboard is shown.
 * The arguments "access", "device" and "dialog" are sent to the main form or the dashboard, and
 * any other first argument does nothing.
 */
using System;
using log4net;

namespace Ixledor.ui {
    public class MyRemotableObject : MarshalByRefObject {
        private delegate void ShowCallback();
        private static readonly ILog _log = LogManager.GetLogger(typeof (MyRemotableObject));
        public void Show(string[] args) {
            _log.Debug("Got inside Show");
            AsyncAction _dashboard = MainForm.dashboard;
            MainForm _mainForm = MainForm.GetInstance();
            if (args.Length == 0) {
                // Each target is skipped silently when its instance is null.
                if (_dashboard != null) {
                    _dashboard.BeginInvoke(new ShowCallback(_dashboard.showFromCcv));
                }
            }
            else if (args[0].Equals("access")) {
                if (_mainForm != null) {
                    _mainForm.BeginInvoke(new ShowCallback(_mainForm.ShowFromCCV));
                }
            }
            else if (args[0].Equals("device")) {
                if (_mainForm != null) {
                    _mainForm.BeginInvoke(new ShowCallback(_mainForm.ShowDevicesFromCCV));
                }
            }
            else if (args[0].Equals("dialog")) {
                // A lone "dialog" argument selects the invalid-computer dialog; any extra
                // argument, whatever its value, selects the max-users dialog.
                if (args.Length <= 1) {
                    if (_dashboard != null) {
                        _dashboard.BeginInvoke(new ShowCallback(_dashboard.ShowInvalidThisComputerDialogFromCCV));
                    }
                }
                else {
                    if (_dashboard != null) {
                        _dashboard.BeginInvoke(new ShowCallback(_dashboard.ShowMaxUsersDialogFromCCV));
                    }
                }
            }
        }
    }
}
