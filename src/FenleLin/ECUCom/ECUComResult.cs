
/*
 * Result codes for communication calls, with one success value and error values grouped by port,
 * read, write, connect and timeout failures.
 */
namespace FenleLin.ECUCom
{
    public enum ECUComResult
    {
        OK,
        Success = OK,

        /// <summary>
        /// Errors number from 1 in declared order, so inserting one renumbers those after it.
        /// </summary>
        ERROR_PORTNOTOPEN,
        ERROR_COMMANDERR,
        ERROR_READ_COMMANDERROR,
        ERROR_READ_TIMEOUT,
        ERROR_READ_NACK,
        ERROR_READ_CRCMISSMATCH,
        ERROR_READ_ERROR,
        ERROR_WRITE_COMMANDERROR,
        ERROR_WRITE_COMMANDTIMEOUT,
        ERROR_WRITE_COMMANDNACK,
        ERROR_WRITE_DATAERROR,
        ERROR_WRITE_TIMEOUT,
        ERROR_WRITE_NACK,
        ERROR_CONNECT_NOTARGET,
        ERROR_CONNECT_DRIVERERROR,
        ERROR_THREADTIMEOUT,
        ERROR_NORESULT,
        ERROR_CRCMISSMATCH,
        ERROR_ECULOCK,
        ERROR_INVALIDCOMMAND,
        ERROR_TARGET_ERRORRESPONSE,
        ERROR_TIMEOUT,
        ERROR_USERCANCELED
    }
}
