// Stand-in for the game's servers, not their code: the race server on a TCP port of this machine
// (default 7331) and the web site over HTTPS (default 8443), whose certificate and key are the PEM
// files named by RACEGAME_CERT and RACEGAME_KEY (see localhost-cert.sh).
// Usage: Server [racePort] [webPort]
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            RaceServer race = new RaceServer(args.Length > 0 ? int.Parse(args[0]) : 7331, 1, 1);
            race.Start();
            WebSite site = new WebSite(race);
            site.Start(args.Length > 1 ? int.Parse(args[1]) : 8443);
            Console.WriteLine("race server on 127.0.0.1:" + race.port + ", race 1 on track 1");
            Console.WriteLine("web site on https://" + site.address + "/ (login /login, content " + site.content + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
