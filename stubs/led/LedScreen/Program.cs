// Stands in for a parking's LED screen on the network: runs LedScreenStandIn on 127.0.0.1 and prints each
// request it gets (and appends it to the log file when one is given).
// Usage: mono LedScreen.exe <port> [log file]; end of input or Ctrl+C stops it.
using System;
using System.IO;

namespace LedScreen
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: LedScreen.exe <port> [log file]");
                return 1;
            }
            LedScreenStandIn screen = new LedScreenStandIn(int.Parse(args[0]));
            screen.RequestLogged += line =>
            {
                Console.WriteLine(line);
                if (args.Length > 1)
                {
                    File.AppendAllText(args[1], line + Environment.NewLine);
                }
            };
            screen.Start();
            Console.WriteLine("LED screen on http://127.0.0.1:{0}/", screen.Port);
            while (Console.ReadLine() != null)
            {
            }
            screen.Stop();
            return 0;
        }
    }
}
