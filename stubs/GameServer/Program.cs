// Stand-in for the game's servers: the console start of the login, world and battle services.
using System;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        // Options: --port <login port> (default 20010), --assets <folder with Config/>, --guest <pilot name> (a returning
        // guest, pilot made and tutorial done, whose account is printed for the Player's PlayerPrefData.GuestAccount),
        // --trial <aircraft id> (that guest flies the aircraft on a trial of --trial-seconds, one hour if not given), --gold <n> and --diamonds <n> (that
        // guest's money), --maintenance <minutes from the start>
        // and --maintenance-minutes <how long> (the maintenance plan the login hands out), --closed-week <rating> and
        // --closed-season <rating> (that guest's last week or season closed at that rating, hundredths of a percent from
        // the top: its rank award waits).
        public static void Main(string[] args)
        {
            int port = 20010;
            string assets = null;
            string guest = null;
            string trial = null;
            long trialSeconds = 3600;
            int gold = 0;
            int diamonds = 0;
            int maintenanceIn = 0;
            int maintenanceMinutes = 0;
            var closed = new System.Collections.Generic.Dictionary<Protocols.ScoreCycle, int>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--assets")
                {
                    assets = args[i + 1];
                }
                else if (args[i] == "--guest")
                {
                    guest = args[i + 1];
                }
                else if (args[i] == "--trial")
                {
                    trial = args[i + 1];
                }
                else if (args[i] == "--trial-seconds")
                {
                    trialSeconds = long.Parse(args[i + 1]);
                }
                else if (args[i] == "--gold")
                {
                    gold = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--diamonds")
                {
                    diamonds = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--maintenance")
                {
                    maintenanceIn = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--maintenance-minutes")
                {
                    maintenanceMinutes = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--closed-week" || args[i] == "--closed-season")
                {
                    closed[args[i] == "--closed-week" ? Protocols.ScoreCycle.Week : Protocols.ScoreCycle.Season] = int.Parse(args[i + 1]);
                }
            }
            var server = new GameServer();
            if (maintenanceIn > 0)
            {
                server.MaintainingTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + maintenanceIn * 60000L;
                server.MaintenanceMinutes = maintenanceMinutes;
            }
            server.Start(port, assets);
            if (guest != null)
            {
                string account = server.AddGuest(guest);
                if (trial != null)
                {
                    server.Lend(account, trial, trialSeconds);
                }
                server.Fund(account, gold, diamonds);
                foreach (var cycle in closed)
                {
                    server.CloseCycle(account, cycle.Key, cycle.Value);
                }
                Console.WriteLine("returning guest account: " + account);
            }
            Console.WriteLine("login " + GameServer.Host + ":" + server.LoginPort + ", world :" + server.WorldPort + ", battle :" + server.BattlePort);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            server.Stop();
        }
    }
}
