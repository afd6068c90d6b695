using System;
using System.IO;
using Xunit;

namespace SollaRia.Tests
{
    public class ExpenseTests
    {
        [Fact]
        public void Scratch()
        {
            if (Environment.GetEnvironmentVariable("EXP_SCRATCH") == null) return;
            var log = "/tmp/exp/first.log";
            File.WriteAllText(log, "");
            File.WriteAllText("/tmp/exp/screens.log", "");
            AppDomain.CurrentDomain.FirstChanceException += (s, e) => { try { if (!(e.Exception is OperationCanceledException) && !e.Exception.GetType().Name.Contains("Socket") && !e.Exception.GetType().Name.Contains("ConnectionReset")) File.AppendAllText(log, e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + e.Exception.StackTrace + "\n---\n"); } catch { } };
            using var run = new AppRun();
            var lines = File.ReadAllLines("/tmp/exp/cmds.txt");
            var who = lines[0].Split(' ');
            run.LogIn(who[0], who[1]);
            for (int i = 1; i < lines.Length; i++)
                File.AppendAllText("/tmp/exp/screens.log", "> " + lines[i] + "\n" + run.Phone.Do(lines[i]) + "\n");
            run.Phone.Loop.Invoke(() => File.AppendAllText("/tmp/exp/screens.log", Dump.Run(run.Phone) + "\n"));
            File.AppendAllText("/tmp/exp/screens.log", Dump.Store(run));
        }
    }
}
