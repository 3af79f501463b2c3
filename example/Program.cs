using System;

namespace Example
{
    /// <summary>Plays the engine's part: boots the game and runs typed commands, one a line.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Console.WriteLine("commands: click NAME | type NAME TEXT | touch | wait SECONDS | scene NAME | show | inspect NAME | quit");
            Host.Boot(args.Length > 0 ? args[0] : "Title");
            foreach (var line in Host.Show()) Console.WriteLine("  " + line);
            string command;
            while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
            {
                if (command.Trim().Length == 0) continue;
                Console.WriteLine("> " + command);
                Host.Execute(command.Trim());
            }
        }
    }
}
