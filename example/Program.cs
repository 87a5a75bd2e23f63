// The start: builds the scene the engine would load, starts the game and takes typed commands until quit.
using System;
using System.Text;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        if (args.Length > 0)
            NetworkManager.ServerUrl = args[0];

        GameHost host = new GameHost(GameScene.Build());
        host.Frame();
        Console.Write(host.Show());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                if (!host.Run(line))
                    break;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine($"Can't run \"{line}\": {e.Message}");
            }
        }
        return 0;
    }
}
