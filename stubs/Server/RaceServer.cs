// Stand-in for the game's race server, not its code: it serves one small race over TCP on
// loopback with the client's framing (see src/NetworkMono.cs): an int32 length, then an int32
// message id and the arguments, written with the project's own Network.MessageStruct.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Network;

namespace Server
{
    public class RaceServer
    {
        public class TeamEntry
        {
            public int id, color, driver1, driver2, garage, ownerUserId;
            public string name, managerName;
        }

        public class DriverEntry
        {
            public int id, number, teamId, grid;
            public string name;
            public float lapSeconds;
            public float push = 0.6f;
            // The planned stints by number, from 1: tyre type and fuel litres. The cars make no
            // pit stops, so each stays on its first stint.
            public readonly Dictionary<int, int[]> stints = new Dictionary<int, int[]> { { 1, new[] { 2, 40 } }, { 2, new[] { 3, 50 } } };
        }

        public readonly int raceId, trackId, totalLaps = 10;
        public readonly List<TeamEntry> teams = new List<TeamEntry>();
        public readonly List<DriverEntry> drivers = new List<DriverEntry>();
        public readonly List<MessageStruct> received = new List<MessageStruct>();

        // Each user's saved settings by SAVE_SETTING slot: sound, volume, car display, car icon,
        // sensitivity, timing table, GUI scale, quality.
        public readonly Dictionary<int, int[]> settings = new Dictionary<int, int[]>();

        readonly TcpListener listener;
        readonly List<Client> clients = new List<Client>();
        readonly DateTime start = DateTime.UtcNow;
        readonly Dictionary<int, int> laps = new Dictionary<int, int>();
        int leaderLap = -1;
        volatile bool stopped;

        public RaceServer(int port, int raceId, int trackId)
        {
            this.raceId = raceId;
            this.trackId = trackId;
            string[] names = { "Red Arrow", "Blue Comet", "Green Leaf" };
            string[] managers = { "Alice", "Bruno", "Chen" };
            int[] colors = { 0xCC2222, 0x2244CC, 0x22AA44 };
            for (int t = 1; t <= 3; t++)
            {
                teams.Add(new TeamEntry { id = t, color = colors[t - 1], name = names[t - 1], driver1 = t * 10 + 1, driver2 = t * 10 + 2, garage = t, ownerUserId = 1000 + t, managerName = managers[t - 1] });
                for (int d = 1; d <= 2; d++)
                    drivers.Add(new DriverEntry { id = t * 10 + d, number = t * 10 + d, teamId = t, grid = drivers.Count + 1, name = "Driver " + (t * 10 + d), lapSeconds = 60 + drivers.Count });
            }
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start()
        {
            listener.Start();
            new Thread(accept) { IsBackground = true }.Start();
            new Thread(tick) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            stopped = true;
            listener.Stop();
            lock (clients) foreach (Client c in clients) c.socket.Close();
        }

        public int connections { get; private set; }

        // Closes every link, as a network drop would.
        public void DropClients()
        {
            lock (clients) foreach (Client c in clients) c.socket.Close();
        }

        void accept()
        {
            while (!stopped)
            {
                TcpClient socket;
                try { socket = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                connections++;
                Client client = new Client(socket);
                new Thread(() => serve(client)) { IsBackground = true }.Start();
            }
        }

        class Client
        {
            public readonly TcpClient socket;
            readonly NetworkStream stream;
            public int userId;

            public Client(TcpClient socket)
            {
                this.socket = socket;
                stream = socket.GetStream();
            }

            public void send(message id, params object[] args)
            {
                MessageStruct frame = NetworkMono.frame(id, args);
                lock (this) stream.Write(frame.getBytes(), 0, frame.getLength());
            }

            public MessageStruct read()
            {
                byte[] header = readBytes(4);
                return new MessageStruct(readBytes(BitConverter.ToInt32(header, 0)));
            }

            byte[] readBytes(int count)
            {
                byte[] buffer = new byte[count];
                for (int done = 0; done < count;)
                {
                    int n = stream.Read(buffer, done, count - done);
                    if (n == 0) throw new SocketException((int)SocketError.ConnectionReset);
                    done += n;
                }
                return buffer;
            }
        }

        TeamEntry teamOf(int userId) { return teams.FirstOrDefault(t => t.ownerUserId == userId); }

        void serve(Client client)
        {
            try
            {
                MessageStruct hello = client.read();
                lock (received) received.Add(new MessageStruct(hello.getBytes()));
                if ((message)hello.getInt() != message.CONNECTION_INFO || hello.getInt() != 1) return;
                hello.getInt();
                hello.getInt();
                client.userId = hello.getInt();
                Console.WriteLine("race server: user " + client.userId + " connected");

                client.send(message.CONNECTION_INFO, 2, start.Ticks.ToString());
                client.send(message.TRACK_INIT, trackId, totalLaps);
                foreach (TeamEntry t in teams)
                    client.send(message.TEAM_INIT, t.id, t.color, 0L, t.driver1, t.driver2, t.garage, 30, true, true, t.name, 3, 100);
                foreach (DriverEntry d in drivers)
                    client.send(message.DRIVER_INIT, d.id, d.number, d.teamId, d.name, d.grid);
                TeamEntry own = teamOf(client.userId);
                if (own != null)
                {
                    client.send(message.MANAGER_INIT, own.ownerUserId, own.managerName, own.id);
                    int[] saved = savedSettings(client.userId);
                    client.send(message.ALL_SETTINGS, saved[1], saved[0] == 1, saved[2], saved[3], saved[5] == 1, saved[6], saved[4], saved[7]);
                }
                client.send(message.RACE_STATE, 1);
                client.send(message.WEATHER_MESSAGE, 21f, 90f, 12f, "cloudy", 1, 0.4f, (byte)WeatherType.Overcast);
                client.send(message.FORECAST, 19f, 80f, 15f, "rain", 2, 0.7f);
                client.send(message.TRACK_WETNESS, 0.1f);
                foreach (DriverEntry d in drivers)
                {
                    lock (d.stints)
                        foreach (KeyValuePair<int, int[]> planned in d.stints)
                            client.send(message.STINT_INFO + planned.Key, d.id, planned.Value[0], planned.Value[1], 0);
                    client.send(message.STINT_NUMBER, d.id, 1);
                }
                // The laps so far go out under the same lock as the race's ticks, so that none is
                // missed between them and the client joining the broadcasts.
                lock (laps)
                {
                    foreach (KeyValuePair<int, int> lap in laps) client.send(message.LAP_NUMBER, lap.Key, lap.Value);
                    if (leaderLap > 0) client.send(message.LAP_NUMBER, -1, leaderLap);
                    lock (clients)
                    {
                        foreach (Client other in clients)
                        {
                            TeamEntry t = teamOf(other.userId);
                            if (t != null) client.send(message.MANAGER_JOIN, t.ownerUserId, t.id, t.managerName);
                        }
                        clients.Add(client);
                    }
                }
                if (own != null) broadcast(message.MANAGER_JOIN, own.ownerUserId, own.id, own.managerName);
                client.send(message.CONNECTION_INFO, 3);

                while (!stopped) answer(client, client.read());
            }
            catch (Exception)
            {
            }
            finally
            {
                bool left;
                lock (clients) left = clients.Remove(client);
                TeamEntry own = teamOf(client.userId);
                if (left && own != null) broadcast(message.MANAGER_PART, own.ownerUserId);
                client.socket.Close();
            }
        }

        int[] savedSettings(int userId)
        {
            lock (settings)
            {
                if (!settings.ContainsKey(userId)) settings[userId] = new[] { 1, 100, 0, 0, 25, 1, 100, 4 };
                return settings[userId];
            }
        }

        void answer(Client client, MessageStruct m)
        {
            lock (received) received.Add(new MessageStruct(m.getBytes()));
            message id = (message)m.getInt();
            switch (id)
            {
                case message.PING:
                    client.send(message.PONG, m.getLong());
                    break;
                case message.CHAT:
                    broadcast(message.CHAT, m.getInt(), m.getString());
                    break;
                case message.DRIVER_PUSH:
                {
                    DriverEntry d = driver(m.getInt());
                    d.push = m.getFloat();
                    broadcast(message.DRIVER_PUSH, d.id, d.push);
                    break;
                }
                case message.PIT:
                    broadcast(message.PIT, m.getInt());
                    break;
                case message.PIT_PLAN:
                    broadcast(message.PIT_PLAN, m.getInt(), m.getBool(), m.getBool());
                    break;
                case message.KERS_ACTIVATE:
                    broadcast(message.KERS_ACTIVATE, m.getFloat(), m.getInt(), m.getBool());
                    break;
                case message.SAVE_SETTING:
                {
                    int slot = m.getInt();
                    savedSettings(client.userId)[slot] = m.getInt();
                    break;
                }
                case message.STINT_INFO:
                {
                    DriverEntry d = driver(m.getInt());
                    int stint = m.getInt();
                    int[] planned = { m.getInt(), m.getInt() };
                    lock (d.stints) d.stints[stint] = planned;
                    broadcast(message.STINT_INFO + stint, d.id, planned[0], planned[1], m.getInt());
                    break;
                }
            }
        }

        DriverEntry driver(int id) { return drivers.First(d => d.id == id); }

        void broadcast(message id, params object[] args)
        {
            List<Client> all;
            lock (clients) all = clients.ToList();
            foreach (Client c in all)
            {
                try { c.send(id, args); }
                catch (Exception) { }
            }
        }

        // Race progress in laps: the cars leave the grid at their own steady pace.
        public double progress(DriverEntry d, double seconds)
        {
            return Math.Min(totalLaps, seconds / d.lapSeconds - d.grid * 0.005);
        }

        void tick()
        {
            while (!stopped)
            {
                double seconds = (DateTime.UtcNow - start).TotalSeconds;
                List<DriverEntry> order = drivers.OrderByDescending(d => progress(d, seconds)).ToList();
                lock (laps)
                {
                    for (int place = 0; place < order.Count; place++)
                    {
                        DriverEntry d = order[place];
                        double p = progress(d, seconds);
                        int lap = Math.Min((int)Math.Floor(p) + 1, totalLaps);
                        broadcast(message.POSITION_MESSAGE, d.id, p, (float)(5000 / d.lapSeconds), 0);
                        broadcast(message.CAR_POSITION, d.id, place + 1);
                        int last;
                        if (!laps.TryGetValue(d.id, out last) || last != lap)
                        {
                            laps[d.id] = lap;
                            broadcast(message.LAP_NUMBER, d.id, lap);
                            // The time is the race time at which the car crossed the line: the
                            // progress above solved for the lap just done.
                            if (lap > 1) broadcast(message.LAP_TIME, d.id, lap - 1, 0, (lap - 1 + d.grid * 0.005) * d.lapSeconds);
                        }
                    }
                    if (laps[order[0].id] != leaderLap)
                    {
                        leaderLap = laps[order[0].id];
                        broadcast(message.LAP_NUMBER, -1, leaderLap);
                    }
                }
                Thread.Sleep(500);
            }
        }
    }
}
