// Stand-in for the game's web site and content server, not their code: HTTPS on this machine
// with a self-signed certificate for localhost. It takes the login form, tells a logged-in user
// his race, and serves the track file and blank placeholder images under /content/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using StbImageWriteSharp;

namespace Server
{
    /// <summary>
    /// Serves a local HTTPS site for one RaceServer. A login form sets a session cookie, and on a
    /// matching name and password it also sets the account's uc1 and uc2 cookies. A race lookup
    /// answers only for those cookies. Fixed bytes are served under /content/. Start must run
    /// before port, address or content are read, because port is taken from the first URL the web
    /// host reports once it has started. The track file and the grey PNG and JPEG are built once,
    /// in the constructor.
    /// </summary>
    public class WebSite
    {
        class Account
        {
            public string password, key;
            public int userId;
        }

        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>
        {
            { "alice", new Account { password = "monza", userId = 1001, key = "k1001" } },
            { "bruno", new Account { password = "spa", userId = 1002, key = "k1002" } },
            { "chen", new Account { password = "suzuka", userId = 1003, key = "k1003" } },
        };

        readonly RaceServer race;
        readonly byte[] trackFile, picture, trackImage;
        WebApplication app;

        public WebSite(RaceServer race)
        {
            this.race = race;
            trackFile = TrackMaker.file(TrackMaker.make(race.trackId));
            picture = image(256, 256, false);
            trackImage = image(256, 256, true);
        }

        public int port { get; private set; }
        public string address { get { return "localhost:" + port; } }
        public string content { get { return "https://" + address + "/content/"; } }

        // A blank image of one grey, as PNG or JPEG.
        static byte[] image(int width, int height, bool jpeg)
        {
            byte[] pixels = Enumerable.Repeat((byte)128, width * height * 4).ToArray();
            MemoryStream output = new MemoryStream();
            ImageWriter writer = new ImageWriter();
            if (jpeg) writer.WriteJpg(pixels, width, height, ColorComponents.RedGreenBlueAlpha, output, 90);
            else writer.WritePng(pixels, width, height, ColorComponents.RedGreenBlueAlpha, output);
            return output.ToArray();
        }

        // The certificate and key are PEM files named by RACEGAME_CERT and RACEGAME_KEY.
        public void Start(int listenPort)
        {
            X509Certificate2 certificate = X509Certificate2.CreateFromPemFile(Environment.GetEnvironmentVariable("RACEGAME_CERT"), Environment.GetEnvironmentVariable("RACEGAME_KEY"));
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(System.Net.IPAddress.Loopback, listenPort, l => l.UseHttps(certificate)));
            app = builder.Build();
            app.MapPost("/login", login);
            app.MapGet("/race/testRace.php", testRace);
            app.MapGet("/content/{**file}", file);
            app.StartAsync().Wait();
            port = new Uri(app.Urls.First()).Port;
        }

        public void Stop() { app.StopAsync().Wait(); }

        Task login(HttpContext context)
        {
            IFormCollection form = context.Request.ReadFormAsync().Result;
            Account account;
            context.Response.Cookies.Append("PHPSESSID", Guid.NewGuid().ToString("N"));
            if (accounts.TryGetValue(form["loginUsername"].ToString(), out account) && account.password == form["loginPassword"])
            {
                context.Response.Cookies.Append("uc1", account.userId.ToString());
                context.Response.Cookies.Append("uc2", account.key);
            }
            return context.Response.WriteAsync("");
        }

        // The race of the user in the uc1 and uc2 cookies; its server index gives the race port.
        Task testRace(HttpContext context)
        {
            string uc1 = context.Request.Cookies["uc1"], uc2 = context.Request.Cookies["uc2"];
            if (!accounts.Values.Any(a => a.userId.ToString() == uc1 && a.key == uc2))
            {
                context.Response.StatusCode = 403;
                return Task.CompletedTask;
            }
            return context.Response.WriteAsync(race.raceId + "," + race.trackId + "," + (race.port - 7330));
        }

        Task file(HttpContext context, string file)
        {
            byte[] body = null;
            if (file == "map/" + race.trackId + "/data.bytes") body = trackFile;
            else if (file == "map/" + race.trackId + "/2048.jpg") body = trackImage;
            else if (file == "livery/defaultt.png" || race.teams.Any(t => file == "livery/" + t.id + "t.png" || file == "pic/" + t.id)) body = picture;
            if (body == null)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
            return context.Response.Body.WriteAsync(body, 0, body.Length);
        }
    }
}
