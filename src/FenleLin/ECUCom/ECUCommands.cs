namespace FenleLin.ECUCom
{
    // General commands (Main.AddGeneralECUCommand) named where they are sent. Each number is one
    // the other general commands do not use; the ECU answers a command by its number.

    /// <summary>
    /// Output test and cylinder shutoff commands. ID_SIM_SENS is the page lock id of the
    /// diagnostics pages that send them.
    /// </summary>
    public enum ECUCommandBasic
    {
        ID_SIM_SENS = 52,
        CMD_OUTPUT_TEST_START = 5301,
        CMD_OUTPUT_TEST_STOP = 5302,
        CMD_OUTPUT_TEST_INJ_SINGLE_PULSE = 5303,
        CMD_OUTPUT_TEST_IGN_SINGLE_PULSE = 5304,
        CMD_OUTPUT_TEST_OUT_SHUTOFF = 5305,
        CMD_OUTPUT_TEST_OUT_OFF = 5306,
    }

    public class ECUConstants
    {
        public enum ECU_GeneralCommand
        {
            CMD_START_INJ_RES_TEST = 5401,
            CMD_STOP_INJ_RES_TEST = 5402,
        }
    }

    public class ECUCommandHandler
    {
        public enum ECUCOMMAND_CANKEYPAD
        {
            ECUCOMMAND_CANLAMBDA_SETUP = 5501,
            ECUCOMMAND_CANKEYPAD_SETUP = 5502,
            ECUCOMMAND_CANKEYPAD_RESET = 5503,
        }
    }
}
