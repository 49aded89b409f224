namespace ThirdParty.Controls
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Windows;

    #endregion

    /// <summary>
    /// Reads the clipboard text as a table: one entry per line, the line's tab-separated values.
    /// </summary>
    public static class ClipboardHelper
    {
        public static List<string[]> ParseClipboardData()
        {
            List<string[]> rows = new List<string[]>();
            string text = Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;

            string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            // Spreadsheets end the copied block with a line break, which gives one empty last line.
            int count = lines.Length > 0 && lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
            for (int i = 0; i < count; i++)
            {
                rows.Add(lines[i].Split('\t'));
            }
            return rows;
        }
    }
}
