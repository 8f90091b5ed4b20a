// The host's part: starts the game as the phone would and reads the player's commands, one a line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program {

    public static void Main(string[] args) {
        // The save folder comes from GAME_SAVE_FOLDER when it is set, and otherwise from a fixed
        // folder under the system temp path.
        string saveFolder = Environment.GetEnvironmentVariable("GAME_SAVE_FOLDER") ?? Path.Combine(Path.GetTempPath(), "hidden-objects-game");
        Host.Start(saveFolder);
        Console.Write(Host.Screen());

        string line;
        while ((line = Console.ReadLine()) != null) {
            // Words are split on spaces with empty entries dropped, so a blank or space-only line
            // is skipped with no echo and no screen.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                continue;
            }
            // The command is echoed so each answer and screen in the output follows the command
            // that caused it.
            Console.WriteLine("> " + line);
            string answer = Run(words);
            if (answer != null) {
                Console.WriteLine(answer);
            }
            Console.Write(Host.Screen());
        }
        Player.Quit();
    }

    static string Run(string[] words) {
        switch (words[0]) {
            // The when guards check the word count, so a known command with the wrong count falls
            // to the usage text.
            case "tap" when words.Length == 2:
                return Host.Tap(words[1]);
            case "click" when words.Length >= 3:
                return Host.Click(words[1], words[2], words.Skip(3).ToArray());
            case "level" when words.Length == 2:
                return Host.PickLevel(words[1]);
            case "wait" when words.Length == 2:
                // The invariant culture makes "0.5" parse with a dot on any locale; a value that
                // is not a number throws from float.Parse.
                Host.Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                return null;
            default:
                return "commands: tap NAME | click OBJECT METHOD [ARG...] | level N | wait SECONDS";
        }
    }
}
