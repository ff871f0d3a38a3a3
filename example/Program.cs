// The start: `dotnet run --project example` loads the scene, then reads one command a line from
// standard input (see README); end of input quits as a player does.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host host = Host.Load();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string output = host.Execute(line);
            if (output != null) Console.Write(output.EndsWith("\n") ? output : output + "\n");
            if (line.Trim() == "quit") return;
        }
        StandIn.SendQuit();
    }
}
