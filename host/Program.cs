// The start: builds and runs the GameLobby scene and reads one command a line from standard input
// until it ends. The argument names the saved-game file (default savegame.txt), so that a second
// start continues the game; --log prints the scripts' Debug.Log lines to standard error.
using System;
using UnityEngine;

namespace GameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = "savegame.txt";
            foreach (string a in args)
            {
                if (a == "--log") Debug.Output = Console.Error;
                else save = a;
            }
            Host.Start(save);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    string shown = Host.Execute(line);
                    if (shown.Length > 0) Console.WriteLine(shown);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
                }
            }
            PlayerPrefs.Save();
            return 0;
        }
    }
}
