// Stand-in for the game's servers, not their code: the race server on a TCP port of this machine
// (default 7331). Usage: Server [racePort]
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int racePort = args.Length > 0 ? int.Parse(args[0]) : 7331;
            RaceServer race = new RaceServer(racePort, 1, 1);
            race.Start();
            Console.WriteLine("race server on 127.0.0.1:" + race.port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
