/*
 * Registers one event log source name with the Windows event log.
 */
using System.Diagnostics;

namespace CreateEventLogSource
{
    class Program
    {
        static private string sourceName = "Plus.EverDrv";
        static void Main(string[] args)
        {
            // An empty log name places the source in the Application log.
            EventLog.CreateEventSource(sourceName, "");
        }
    }
}
