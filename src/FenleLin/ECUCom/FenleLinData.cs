namespace FenleLin.ECUCom
{
    public static class FenleLinData
    {
        /// <summary>
        /// Commands of the ECU protocol named by the log download.
        /// </summary>
        public enum MessageId : byte
        {
            ONLINE_MESSAGE_ECU_REQUEST_LOG_BLOCK = 53,
            ONLINE_MESSAGE_READ_NVRAM_MEMORY_CARD_INFO = 54
        }
    }
}
