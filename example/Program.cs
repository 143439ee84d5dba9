// The example: the engine's player and the phone around the app's scripts. It builds the main scene,
// then reads commands (from the file given as the argument, else from standard input) and prints
// with the time what a person would see or hear.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
        UnityHost.TraceHandler = line => Console.WriteLine("[t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + line);

        MainScene.Build();

        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Commands.Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }
}
