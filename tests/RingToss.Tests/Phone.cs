using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace RingToss.Tests
{
    // The phone (stubs/Phone) in a process of its own, with its own isolated storage, driven as a user would.
    public sealed class Phone : IDisposable
    {
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        private static readonly string Configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
        private readonly Process process;
        private readonly string storage = Directory.CreateTempSubdirectory().FullName;
        // All that the phone printed.
        public readonly StringBuilder Transcript = new StringBuilder();

        public Phone(GameServer server = null)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(Built("Phone"));
            foreach (string name in new[] { "http_proxy", "HTTP_PROXY", "no_proxy", "NO_PROXY", "all_proxy", "ALL_PROXY" }) start.Environment.Remove(name);
            if (server != null) start.Environment["http_proxy"] = "http://127.0.0.1:" + server.Port;
            start.Environment["XDG_DATA_HOME"] = storage;
            process = Process.Start(start);
        }

        internal static string Built(string project)
        {
            return Path.Combine(Root, "stubs", project, "bin", Configuration, "net10.0", project + ".dll");
        }

        // Sends the commands, then show; returns what the phone printed meanwhile, the screen last.
        public string Do(params string[] commands)
        {
            foreach (string command in commands.Append("show")) process.StandardInput.WriteLine(command);
            var output = new StringBuilder();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != "") output.Append(line).Append('\n');
            Transcript.Append(output);
            return output.ToString();
        }

        // Lets frames pass until the phone prints the text (a web reply has come), for ten seconds at the most.
        public string Until(string text)
        {
            var output = new StringBuilder();
            for (int frames = 0; frames < 300 && !output.ToString().Contains(text); frames += 5) output.Append(Do("wait 5"));
            return output.ToString();
        }

        // A straight push up from the ring in hand, six samples 10 px apart: the ring flies 10 px a frame.
        private const string Up = "touch 290,740 290,730 290,720 290,710 290,700 290,690 290,680";
        // A push up and far to the right: the ring leaves the screen and scores nothing.
        public const string Away = "touch 290,740 330,730 370,720 410,710 450,700 490,690 530,680";

        public static int Score(string screen)
        {
            return int.Parse(Regex.Match(screen, @"text \S+ Score: (\d+)").Groups[1].Value);
        }

        // The targets on the screen: where each stands, and its points.
        public static IEnumerable<(int X, int Points)> Targets(string screen)
        {
            return Regex.Matches(screen, @"sprite Target (-?\d+),\S+\ntext \S+ (\d+)")
                .Select(m => (int.Parse(m.Groups[1].Value) + 40, int.Parse(m.Groups[2].Value)));
        }

        // On the game page: taps to begin once the short delay has passed.
        public string Begin()
        {
            return Do("wait 25", "touch 240,400", "wait 2");
        }

        // Waits for a target worth minPoints or more and throws the ring in hand so that it lands there:
        // the ring reaches the targets 56 frames after the push begins, when a target that stood at
        // 402 has moved 2 px a frame to 290, above the hand.
        public string Land(int minPoints)
        {
            string screen = Do();
            var target = Targets(screen).FirstOrDefault(t => t.X >= 384 && t.Points >= minPoints);
            if (target.X == 0)
            {
                Do("wait 30");
                return Land(minPoints);
            }
            int score = Score(screen);
            screen = Do("wait " + Math.Max(0, (target.X - 402) / 2), Up, "wait 56");
            Assert.Equal(score + target.Points, Score(screen));
            return screen;
        }

        // A round on the game page: lands rings until the score reaches goal, then throws the others
        // away; returns the score that the game-over note shows.
        public int Round(int goal)
        {
            string screen = Begin();
            while (Score(screen) < goal) screen = Land(goal >= 100 ? 50 : 10);
            while (!screen.Contains("Replay?")) screen = Do(Away, "wait 8");
            return int.Parse(Regex.Match(screen, @"Your Score:\ntext \S+ (\d+)").Groups[1].Value);
        }

        // The file of that name in the app's isolated storage.
        public string Stored(string name)
        {
            return Directory.GetFiles(storage, name, SearchOption.AllDirectories).Single();
        }

        public void Dispose()
        {
            try
            {
                process.StandardInput.Close();
            }
            catch (IOException)
            {
            }
            if (!process.WaitForExit(10000)) process.Kill();
            Directory.Delete(storage, true);
        }
    }

    // The game server stand-in (stubs/GameServer) on a free loopback port.
    public sealed class GameServer : IDisposable
    {
        private readonly Process process;
        public readonly int Port;

        public GameServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var start = new ProcessStartInfo("dotnet", new[] { Phone.Built("GameServer"), "--urls", "http://127.0.0.1:" + Port });
            start.Environment["Logging__LogLevel__Default"] = "Warning";
            process = Process.Start(start);
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", Port).Dispose();
                    return;
                }
                catch (SocketException) when (tries < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        // Asks the server directly, as another player's device would.
        public string Get(string pathAndQuery)
        {
            using var client = new HttpClient();
            return client.GetStringAsync("http://127.0.0.1:" + Port + "/" + pathAndQuery).Result;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
