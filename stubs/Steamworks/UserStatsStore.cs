// Stand-in for Steamworks.NET and the Steam client: the local user's stats, achievements and leaderboards, kept in a text file in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Steamworks {
    /// <summary>
    /// The file steam_user.txt, one record a line, fields separated by tabs:
    ///   stat  NAME  int|float  VALUE
    ///   achievement  NAME  UNLOCK_TIME (Unix seconds)
    ///   leaderboard  NAME
    ///   entry  BOARD  USER_ID  SCORE  DETAILS (comma separated, may be empty)
    /// Lines starting with # are comments. There is no schema: a stat or achievement exists once it is set.
    /// </summary>
    internal sealed class UserStatsStore {
        public const string FileName = "steam_user.txt";

        internal sealed class Stat {
            public bool IsFloat;
            public int IntValue;
            public float FloatValue;
        }

        internal sealed class Entry {
            public ulong User;
            public int Score;
            public int[] Details;
        }

        internal sealed class Board {
            public string Name;
            /// <summary>Best first; equal scores keep the order they were reached in.</summary>
            public List<Entry> Entries = new List<Entry>();

            public int IndexOf(ulong user) {
                return Entries.FindIndex(e => e.User == user);
            }

            public void Sort() {
                Entries = Entries.OrderByDescending(e => e.Score).ToList();
            }
        }

        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        readonly string path;
        public readonly SortedDictionary<string, Stat> Stats = new SortedDictionary<string, Stat>(StringComparer.Ordinal);
        /// <summary>Achieved achievements and their unlock time.</summary>
        public readonly SortedDictionary<string, long> Achievements = new SortedDictionary<string, long>(StringComparer.Ordinal);
        /// <summary>A board's handle is its place in this list plus one.</summary>
        public readonly List<Board> Boards = new List<Board>();
        /// <summary>Achievements set since the last StoreStats.</summary>
        public readonly List<string> NewUnlocks = new List<string>();

        UserStatsStore(string path) {
            this.path = path;
        }

        public static UserStatsStore Load(string path) {
            UserStatsStore store = new UserStatsStore(path);
            if (!File.Exists(path)) {
                return store;
            }
            foreach (string line in File.ReadAllLines(path)) {
                if (line.Length == 0 || line[0] == '#') {
                    continue;
                }
                if (!store.Read(line.Split('\t'))) {
                    UnityEngine.Debug.LogWarning("Steam: skipped a line of " + path + ": " + line);
                }
            }
            foreach (Board board in store.Boards) {
                board.Sort();
            }
            return store;
        }

        bool Read(string[] f) {
            switch (f[0]) {
                case "stat": {
                    if (f.Length != 4) {
                        return false;
                    }
                    Stat stat = new Stat();
                    if (f[2] == "int") {
                        if (!int.TryParse(f[3], NumberStyles.Integer, Invariant, out stat.IntValue)) {
                            return false;
                        }
                    } else if (f[2] == "float") {
                        stat.IsFloat = true;
                        if (!float.TryParse(f[3], NumberStyles.Float, Invariant, out stat.FloatValue)) {
                            return false;
                        }
                    } else {
                        return false;
                    }
                    Stats[f[1]] = stat;
                    return true;
                }
                case "achievement": {
                    long time;
                    if (f.Length != 3 || !long.TryParse(f[2], NumberStyles.Integer, Invariant, out time)) {
                        return false;
                    }
                    Achievements[f[1]] = time;
                    return true;
                }
                case "leaderboard":
                    if (f.Length != 2) {
                        return false;
                    }
                    FindOrCreateBoard(f[1]);
                    return true;
                case "entry": {
                    Entry entry = new Entry();
                    if (f.Length != 5
                        || !ulong.TryParse(f[2], NumberStyles.None, Invariant, out entry.User)
                        || !int.TryParse(f[3], NumberStyles.Integer, Invariant, out entry.Score)) {
                        return false;
                    }
                    string[] details = f[4].Length == 0 ? new string[0] : f[4].Split(',');
                    entry.Details = new int[details.Length];
                    for (int i = 0; i < details.Length; i++) {
                        if (!int.TryParse(details[i], NumberStyles.Integer, Invariant, out entry.Details[i])) {
                            return false;
                        }
                    }
                    Board board = FindOrCreateBoard(f[1]);
                    int index = board.IndexOf(entry.User);
                    if (index >= 0) {
                        board.Entries[index] = entry;
                    } else {
                        board.Entries.Add(entry);
                    }
                    return true;
                }
                default:
                    return false;
            }
        }

        /// <summary>Writes the file; false (and a warning) if it cannot be written.</summary>
        public bool Save() {
            StringBuilder text = new StringBuilder();
            text.Append("# Steam stand-in: stats, achievements and leaderboards of the local user\n");
            foreach (KeyValuePair<string, Stat> pair in Stats) {
                text.Append("stat\t").Append(pair.Key).Append('\t');
                if (pair.Value.IsFloat) {
                    text.Append("float\t").Append(pair.Value.FloatValue.ToString("R", Invariant));
                } else {
                    text.Append("int\t").Append(pair.Value.IntValue.ToString(Invariant));
                }
                text.Append('\n');
            }
            foreach (KeyValuePair<string, long> pair in Achievements) {
                text.Append("achievement\t").Append(pair.Key).Append('\t').Append(pair.Value.ToString(Invariant)).Append('\n');
            }
            foreach (Board board in Boards) {
                text.Append("leaderboard\t").Append(board.Name).Append('\n');
                foreach (Entry entry in board.Entries) {
                    text.Append("entry\t").Append(board.Name)
                        .Append('\t').Append(entry.User.ToString(Invariant))
                        .Append('\t').Append(entry.Score.ToString(Invariant))
                        .Append('\t').Append(string.Join(",", entry.Details.Select(d => d.ToString(Invariant))))
                        .Append('\n');
                }
            }
            try {
                string folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder)) {
                    Directory.CreateDirectory(folder);
                }
                File.WriteAllText(path, text.ToString());
                return true;
            } catch (IOException e) {
                UnityEngine.Debug.LogWarning("Steam: cannot write " + path + ": " + e.Message);
            } catch (UnauthorizedAccessException e) {
                UnityEngine.Debug.LogWarning("Steam: cannot write " + path + ": " + e.Message);
            }
            return false;
        }

        public Board FindOrCreateBoard(string name) {
            Board board = Boards.Find(b => b.Name == name);
            if (board == null) {
                board = new Board { Name = name };
                Boards.Add(board);
            }
            return board;
        }

        public ulong HandleOf(Board board) {
            return (ulong)(Boards.IndexOf(board) + 1);
        }

        public Board BoardOf(SteamLeaderboard_t handle) {
            ulong index = handle.m_SteamLeaderboard;
            return index >= 1 && index <= (ulong)Boards.Count ? Boards[(int)(index - 1)] : null;
        }
    }
}
