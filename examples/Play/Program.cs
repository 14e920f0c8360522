using System.IO;
using UnityEngine;

/// <summary>The host: registers the scenes, opens MainMenu, then runs one typed command a line until quit or end of input.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.LoadScene("MainMenu");
        Host.Step();
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : System.Console.In;
        Shell shell = new Shell();
        string line;
        while (!shell.Quit && (line = input.ReadLine()) != null)
        {
            string cmd = line.Trim();
            if (cmd.Length == 0 || cmd.StartsWith("#")) continue;
            System.Console.Out.WriteLine("> " + cmd);
            shell.Execute(cmd);
        }
    }
}
