using System;
using log4net;

namespace Ixledor.ui {
    /// <summary>
    /// Receives a second instance's arguments and forwards them to the running windows; each call
    /// is marshalled with BeginInvoke so it runs on the form's UI thread without blocking the
    /// caller.
    /// </summary>
    public class MyRemotableObject : MarshalByRefObject {
        private delegate void ShowCallback();
        private static readonly ILog _log = LogManager.GetLogger(typeof (MyRemotableObject));
        public void Show(string[] args) {
            _log.Debug("Got inside Show");
            AsyncAction _frmMainInstance = MainForm.dashboard;
            MainForm _adapterListForm = MainForm.GetInstance();
            // No arguments shows the dashboard; "access", "device" and "dialog" pick other views,
            // and any other first argument does nothing.
            if (args.Length == 0) {
                if (_frmMainInstance != null) {
                    _frmMainInstance.BeginInvoke(new ShowCallback(_frmMainInstance.showFromCcv));
                }
            }
            else if (args[0].Equals("access")) {
                if (_adapterListForm != null) {
                    _adapterListForm.BeginInvoke(new ShowCallback(_adapterListForm.ShowFromCCV));
                }
            }
            else if (args[0].Equals("device")) {
                if (_adapterListForm != null) {
                    _adapterListForm.BeginInvoke(new ShowCallback(_adapterListForm.ShowDevicesFromCCV));
                }
            }
            else if (args[0].Equals("dialog")) {
                // A lone "dialog" shows the this-computer dialog; any extra argument switches to
                // the max-users dialog.
                if (args.Length <= 1) {
                    if (_frmMainInstance != null) {
                        _frmMainInstance.BeginInvoke(new ShowCallback(_frmMainInstance.ShowInvalidThisComputerDialogFromCCV));
                    }
                }
                else {
                    if (_frmMainInstance != null) {
                        _frmMainInstance.BeginInvoke(new ShowCallback(_frmMainInstance.ShowMaxUsersDialogFromCCV));
                    }
                }
            }
        }
    }
}
