namespace SETUP
{
    /// <summary>
    /// Setup's log: LOGS\SETUP_Log.txt beside the program, echoed to the console.
    /// </summary>
    class Log4NetWrapper : PelvatraCommon.Log4NetWrapperBase
    {
    }
}
