namespace CommonLib.Common
{
    public static class CommonObject
    {
        /// <summary>
        /// The program's log; library code that gets no callback writes here.
        /// </summary>
        public static CommonLib.CommonObject.WriteLogAction WriteLog { get; set; }
    }
}
