namespace FenleLin.ECUCom
{
    public static class EcuDataLoader
    {
        /// <summary>
        /// Layout of the log pages: Gen1 reads a page in one 526-byte transfer, Gen2 in sixteen
        /// 256-byte blocks.
        /// </summary>
        public enum EcuGeneration
        {
            Gen1,
            Gen2
        }
    }
}
