using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// A level's chart for one difficulty. The chart ships as text, a command a line:
/// <c>time command path slideDirection length</c> (seconds, a Command name, path 0..6, 0 left / 1 right, long note
/// length in milliseconds); the trailing fields may be left out and '#' starts a comment.
/// </summary>
public class CommandDataContainer : ScriptableObject
{
    public TextAsset chart;

    private CommandData[] commands;

    /// <summary>
    /// The chart's commands in time order.
    /// </summary>
    public CommandData[] data
    {
        get
        {
            if (commands == null)
                commands = Parse(chart == null ? string.Empty : chart.text);
            return commands;
        }
    }

    public static CommandData[] Parse(string text)
    {
        List<CommandData> list = new List<CommandData>();
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            int comment = line.IndexOf('#');
            if (comment >= 0)
                line = line.Substring(0, comment);

            string[] fields = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length == 0)
                continue;
            if (fields.Length < 2)
                throw new FormatException(string.Format("Chart line {0}: expected time and command", i + 1));

            CommandData command = new CommandData();
            command.time = float.Parse(fields[0], CultureInfo.InvariantCulture);
            command.cmd = (Command)Enum.Parse(typeof(Command), fields[1]);
            if (fields.Length > 2)
                command.path = int.Parse(fields[2], CultureInfo.InvariantCulture);
            if (fields.Length > 3)
                command.slideDirection = int.Parse(fields[3], CultureInfo.InvariantCulture);
            if (fields.Length > 4)
                command.length = float.Parse(fields[4], CultureInfo.InvariantCulture);
            list.Add(command);
        }

        // OrderBy is stable: commands of the same time keep the chart's order
        return list.OrderBy(c => c.time).ToArray();
    }
}
