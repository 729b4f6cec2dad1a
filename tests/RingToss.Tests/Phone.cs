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

        public Phone()
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(Built("Phone"));
            foreach (string name in new[] { "http_proxy", "HTTP_PROXY", "no_proxy", "NO_PROXY", "all_proxy", "ALL_PROXY" }) start.Environment.Remove(name);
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
}
