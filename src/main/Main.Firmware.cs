using FenleLin.ECUCom;

namespace main
{
    public partial class Main
    {
        /// <summary>
        /// Gen1 ECU firmware update (a file with target "ECU"), run like FirmwareUpdatePDMDlg: the
        /// com thread is stopped while the update dialog holds the link.
        /// </summary>
        private void FirmwareUpdateDlg(FirmwareFileLoader fwLoader)
        {
            {
                FirmwareUpdateGEN2 fwUpdateGUI = new FirmwareUpdateGEN2(this);
                fwUpdateGUI.SetFWLoader(fwLoader);
                ecuComEnable = false;
                while (ecuComOnline)
                {
                    //Wait until ComThread is offline
                }
                fwUpdateGUI.ShowDialog();
                ecuComEnable = true;
            }
        }
    }
}
