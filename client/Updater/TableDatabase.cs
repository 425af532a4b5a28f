using System;
using System.Collections.Generic;

namespace Updater
{
    /// <summary>
    /// Tagged records and the table store on disk: one text file a table, 5sys\db\&lt;db&gt;\&lt;table&gt;.txt,
    /// its rows joined by "^". A change is written to its file at once, so nothing is ever pending.
    /// </summary>
    public class TableDatabase
    {
        /// <summary>
        /// The value of a two-letter tag: from 3 characters after "`"+tag to the next backtick or
        /// the end. A missing tag gives "".
        /// </summary>
        public static string GetTagValue(string record, string tag)
        {
            if (record == null) return "";
            int i = record.IndexOf("`" + tag, StringComparison.Ordinal);
            if (i == -1) return "";
            record = record.Substring(i + 3);
            i = record.IndexOf('`');
            if (i == -1) return record;
            return record.Substring(0, i);
        }

        /// <summary>
        /// Cuts command before its first "^" and gives what follows it ("" without one).
        /// </summary>
        protected static string CutTail(ref string command)
        {
            int c = command.IndexOf('^');
            if (c == -1) return "";
            string tail = command.Substring(c + 1);
            command = command.Substring(0, c);
            return tail;
        }

        /// <summary>
        /// "`22tr`db&lt;db&gt;`tb&lt;table&gt;`ss&lt;field&gt;=&lt;value&gt;" gives the matching rows joined by "^";
        /// "`22trmake`db..`tb..^`ss&lt;field&gt;=&lt;value&gt;`&lt;fields&gt;" sets the fields in that row, or adds
        /// a row of them, and gives the row; "`22dbsave`^" has nothing to write.
        /// </summary>
        public static string ExecuteRequest(string command)
        {
            string tail = CutTail(ref command);
            string verb = GetTagValue(command, "22");
            if (verb == "dbsave") return "";
            string file = "db\\" + GetTagValue(command, "db") + "\\" + GetTagValue(command, "tb") + ".txt";
            string ss = GetTagValue(verb == "trmake" ? tail : command, "ss");
            int c = ss.IndexOf('=');
            string field = ss.Substring(0, c);
            string value = ss.Substring(c + 1);
            List<string> rows = new List<string>(FileHelper.ReadText(file).Split('^'));
            rows.RemoveAll(r => r == "");
            if (verb == "tr")
                return string.Join("^", rows.FindAll(r => GetTagValue(r, field) == value).ToArray());
            if (verb != "trmake") return "";
            int found = rows.FindIndex(r => GetTagValue(r, field) == value);
            string row = found == -1 ? "" : rows[found];
            foreach (string f in tail.Split('`'))
            {
                if (f.Length < 2 || f.StartsWith("ss")) continue;
                int i = row.IndexOf("`" + f.Substring(0, 2), StringComparison.Ordinal);
                if (i != -1)
                {
                    int j = row.IndexOf('`', i + 1);
                    row = row.Substring(0, i) + (j == -1 ? "" : row.Substring(j));
                }
                if (f.Length > 2) row = row + "`" + f;
            }
            if (found == -1) rows.Add(row); else rows[found] = row;
            FileHelper.WriteText(string.Join("^", rows.ToArray()), file);
            return row;
        }
    }
}
