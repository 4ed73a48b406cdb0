// Stand-in for the debugging helper that ErrorLog.CatchMessage(Exception) starts under the development host.
using System;

namespace SmDebug
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine(args.Length > 0 ? args[0] : string.Empty);
        }
    }
}
