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
            if (!host.Run(line))
                break;
        }
        return 0;
    }
}
