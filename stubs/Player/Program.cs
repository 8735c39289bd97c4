// Stand-in for the Unity player: starts the game at its first scene (or --scene), runs the frame loop and feeds it
// the commands typed on standard input or read from --script.
using System;
using System.IO;
using UnityEngine;

namespace Player {
    public static class Program {
        public static int Main(string[] args) {
            string scene = null, script = null, data = null;
            RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
            bool log = false;
            for (int i = 0; i < args.Length; i++) {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i]) {
                    case "--scene": scene = value; i++; break;
                    case "--script": script = value; i++; break;
                    case "--data": data = value; i++; break;
                    case "--platform": platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), value, true); i++; break;
                    case "--log": log = true; break;
                    default:
                        Console.Error.WriteLine("usage: Player [--scene N|Name] [--script FILE] [--data DIR] [--platform NAME] [--log]");
                        return 2;
                }
            }
            if (data == null) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".frederic");
            Directory.CreateDirectory(data);

            Session session = new Session(data, platform, Console.WriteLine);
            if (log) Session.LogAll();
            session.Start(scene);
            TextReader input = script != null ? new StreamReader(script) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null) {
                if (!session.Execute(line)) return 0;
            }
            session.Execute("quit");
            return 0;
        }
    }
}
