// The start: does the engine's host part for the game's scripts. Options, then commands from
// standard input, one a line, until the input ends.
using System;

namespace Runner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = ".player", server = "http://127.0.0.1:8085/", scene = "DisclaimerCheck";
            int? seed = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--server": server = args[++i]; break;
                    case "--seed": seed = int.Parse(args[++i]); break;
                    default: scene = args[i]; break;
                }
            }
            Host.Start(data, server, seed, scene);
            string line;
            while ((line = Console.ReadLine()) != null) Host.Execute(line);
            return 0;
        }
    }
}
