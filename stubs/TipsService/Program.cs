// Starts the tips service stand-in: TipsService.exe PORT [SEED]. It serves on 127.0.0.1 until killed.
using System;
using System.IO;
using System.Threading;

namespace TipsService
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var seed = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tips-seed.json");
            var server = new TipsServer(seed, Console.Out);
            server.Start($"http://127.0.0.1:{args[0]}/api/v2/");
            Console.WriteLine("Сервис чаевых: http://127.0.0.1:{0}/api/v2/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
