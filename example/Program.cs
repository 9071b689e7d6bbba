using System;
using UnityEngine;

// The start: does the engine's part (scenes, frames, input, contacts) and reads commands, one a line.
public static class Program
{
    public static void Main(string[] args)
    {
        Engine.DeviceDir = args.Length > 0 ? args[0] : "device";
        Engine.QuitRequested = false;
        Scenes.Register();
        Engine.LoadScene("Marshmallow");
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit") break;
            if (line.Length > 0 && !line.StartsWith("#")) Commands.Run(line);
        }
    }
}
