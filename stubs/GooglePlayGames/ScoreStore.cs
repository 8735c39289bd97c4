// Stand-in for the Google Play Games plugin: Google's record of achievements and scores, kept in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

namespace GooglePlayGames {
    /// <summary>The file "googleplay.txt" in Application.persistentDataPath, one record a line, fields separated by
    /// tabs:
    ///   achievement PLAYER_ID ACHIEVEMENT_ID PROGRESS      (best progress reported, 0..100)
    ///   score BOARD_ID PLAYER_ID PLAYER_NAME SCORE         (best score reported, higher is better)
    /// Every player signed in with this data folder shares the file; it is locked while read and rewritten, so
    /// two Player processes may use it at once.</summary>
    internal static class ScoreStore {
        public const string FileName = "googleplay.txt";

        internal sealed class Achievement {
            public string PlayerId, Id;
            public double Progress;
        }

        internal sealed class Entry {
            public string Board, PlayerId, PlayerName;
            public long Score;
            public int Rank;
        }

        sealed class Records {
            public readonly List<Achievement> achievements = new List<Achievement>();
            public readonly List<Entry> scores = new List<Entry>();
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        public static bool ReportProgress(string playerId, string achievementId, double progress) {
            progress = Math.Max(0.0, Math.Min(100.0, progress));
            return Update(r => {
                Achievement a = r.achievements.Find(x => x.PlayerId == playerId && x.Id == achievementId);
                if (a == null) r.achievements.Add(new Achievement { PlayerId = playerId, Id = achievementId, Progress = progress });
                else a.Progress = Math.Max(a.Progress, progress);
            });
        }

        public static bool ReportScore(string board, string playerId, string playerName, long score) {
            return Update(r => {
                Entry e = r.scores.Find(x => x.Board == board && x.PlayerId == playerId);
                if (e == null) r.scores.Add(new Entry { Board = board, PlayerId = playerId, PlayerName = playerName, Score = score });
                else {
                    e.PlayerName = playerName;
                    e.Score = Math.Max(e.Score, score);
                }
            });
        }

        public static List<Achievement> Achievements(string playerId) {
            return Read().achievements.FindAll(a => a.PlayerId == playerId);
        }

        public static List<string> Boards() {
            List<string> boards = new List<string>();
            foreach (Entry e in Read().scores) {
                if (!boards.Contains(e.Board)) boards.Add(e.Board);
            }
            boards.Sort(string.CompareOrdinal);
            return boards;
        }

        /// <summary>A board's scores, best first; equal scores share a rank (ordered by player id).</summary>
        public static List<Entry> Ranked(string board) {
            List<Entry> list = Read().scores.FindAll(e => e.Board == board);
            list.Sort((a, b) => a.Score != b.Score ? b.Score.CompareTo(a.Score) : string.CompareOrdinal(a.PlayerId, b.PlayerId));
            for (int i = 0; i < list.Count; i++) {
                list[i].Rank = i > 0 && list[i].Score == list[i - 1].Score ? list[i - 1].Rank : i + 1;
            }
            return list;
        }

        // ------------------------------------------------------------------ the file

        static Records Read() {
            Records records = new Records();
            if (!File.Exists(FilePath)) return records;
            Use(stream => Parse(stream, records), false);
            return records;
        }

        static bool Update(Action<Records> change) {
            return Use(stream => {
                Records records = new Records();
                Parse(stream, records);
                change(records);
                stream.SetLength(0);
                StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
                foreach (Achievement a in records.achievements) {
                    writer.Write("achievement\t" + Field(a.PlayerId) + "\t" + Field(a.Id) + "\t" + a.Progress.ToString("R", CultureInfo.InvariantCulture) + "\n");
                }
                foreach (Entry e in records.scores) {
                    writer.Write("score\t" + Field(e.Board) + "\t" + Field(e.PlayerId) + "\t" + Field(e.PlayerName) + "\t" + e.Score.ToString(CultureInfo.InvariantCulture) + "\n");
                }
                writer.Flush();
            }, true);
        }

        /// <summary>Opens the file for this process alone, waiting up to two seconds for another process to let go.</summary>
        static bool Use(Action<FileStream> action, bool write) {
            for (int attempt = 0; ; attempt++) {
                try {
                    using (FileStream stream = new FileStream(FilePath, write ? FileMode.OpenOrCreate : FileMode.Open,
                            write ? FileAccess.ReadWrite : FileAccess.Read, FileShare.None)) {
                        action(stream);
                    }
                    return true;
                }
                catch (FileNotFoundException) {
                    return true;
                }
                catch (IOException e) {
                    if (attempt >= 100) {
                        Debug.LogWarning("Google Play: cannot use " + FilePath + ": " + e.Message);
                        return false;
                    }
                    Thread.Sleep(20);
                }
            }
        }

        static void Parse(Stream stream, Records records) {
            StreamReader reader = new StreamReader(stream, Encoding.UTF8, false, 4096, true);
            string line;
            while ((line = reader.ReadLine()) != null) {
                string[] f = line.Split('\t');
                double progress;
                long score;
                if (f.Length == 4 && f[0] == "achievement" && double.TryParse(f[3], NumberStyles.Float, CultureInfo.InvariantCulture, out progress)) {
                    records.achievements.Add(new Achievement { PlayerId = f[1], Id = f[2], Progress = progress });
                }
                else if (f.Length == 5 && f[0] == "score" && long.TryParse(f[4], NumberStyles.Integer, CultureInfo.InvariantCulture, out score)) {
                    records.scores.Add(new Entry { Board = f[1], PlayerId = f[2], PlayerName = f[3], Score = score });
                }
            }
            stream.Position = 0;
        }

        static string Field(string value) {
            return (value ?? string.Empty).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }
}
