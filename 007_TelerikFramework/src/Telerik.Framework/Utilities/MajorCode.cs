namespace Telerik.Utilities
{
	internal enum MajorCodes
	{
        /// <summary>
        /// trace logging
        /// </summary>
        Trace = 100100,

        /// <summary>
        /// informational logging
        /// </summary>
        Info = 100101,

        /// <summary>
        /// debug logging
        /// </summary>
        Debug = 100102,

        /// <summary>
        /// exception logging
        /// </summary>
        Exception = 100103
	}
}
