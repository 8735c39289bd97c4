using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Frederic.Tests {
    /// <summary>A run of the game in the Player, with its own data folder; script errors fail the test.</summary>
    sealed class Run : IDisposable {
        public readonly string Data;
        public readonly Session Player;
        public readonly List<Exception> Errors = new List<Exception>();

        public Run(string scene = null, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, string data = null) {
            Data = data ?? Path.Combine(Path.GetTempPath(), "frederic-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Data);
            Player = new Session(Data, platform);
            Engine.ScriptException += Errors.Add;
            Player.Start(scene);
        }

        public Run Do(params string[] commands) {
            foreach (string command in commands) Player.Execute(command);
            return this;
        }

        public int Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex; } }

        public T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        public bool Logged(string text) { return Player.Output.Any(l => l.Contains(text)); }

        /// <summary>Runs frames until the condition holds; false after the time limit.</summary>
        public bool Until(Func<bool> condition, float seconds = 30f) {
            for (int frame = 0; frame < seconds * 60 && !condition(); frame++) Player.Frames(1);
            return condition();
        }

        public void Dispose() {
            Engine.ScriptException -= Errors.Add;
        }
    }
}
