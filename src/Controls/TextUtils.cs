/*
 * Static helpers for strings, paths, URLs and times. Most patterns, separators and format strings
 * come from StringTable getters rather than literals, so their behaviour depends on those table
 * values. The matching helpers accept a value only when the first regex match covers the entire
 * string. The replacement helpers apply case-insensitive literal substitutions one after another,
 * so each later pair sees the output of the earlier ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using App.Text;

namespace Controls
{
    public static class TextUtils
    {
        public static bool MatchesDefaultPattern(string value)
        {
            Match match = Regex.Match(value, StringTable.GetString2());
            // Regex.Match finds the first match anywhere in the string, so the comparison rejects
            // partial matches. With a pattern like \d+, the input "12a" matches "12", which is not
            // equal to "12a", so the result is false.
            return match.Success && match.Value.Equals(value);
        }

        public static bool MatchesPattern(string value, string pattern)
        {
            Match match = Regex.Match(value, pattern);
            return match.Success && match.Value.Equals(value);
        }

        public static string JoinPaths(params string[] paths)
        {
            if (paths.Length == 0)
            {
                return StringTable.GetString0();
            }
            return TextUtils.CombinePaths(paths);
        }

        public static string CombinePaths(params string[] paths)
        {
            if (paths.Length == 0)
            {
                return StringTable.GetString0();
            }
            if (paths.Length == 1)
            {
                return paths[0];
            }
            string text = paths[0];
            int count = paths.Length;
            for (int i = 1; i < count; i++)
            {
                // Folds left to right with Path.Combine, which discards everything before a later
                // part that is rooted.
                text = Path.Combine(text, paths[i]);
            }
            return text;
        }

        public static string CombineUrls(params string[] paths)
        {
            if (paths.Length == 0)
            {
                return StringTable.GetString0();
            }
            string text = paths[0];
            // The GetString30 string is appended to the base only when more parts follow and
            // HasTrailingSeparator is false. new Uri throws UriFormatException if the first part
            // is not an absolute URI.
            if (paths.Length > 1 && !TextUtils.HasTrailingSeparator(text))
            {
                text += StringTable.GetString30();
            }
            Uri uri = new Uri(text);
            for (int i = 1; i < paths.Length; i++)
            {
                string part = paths[i];
                // Parts that IsFileName accepts, or that already end in either table string, are
                // resolved as given; every other part gets GetString30 appended first.
                if (!TextUtils.IsFileName(part) && !TextUtils.HasTrailingSeparator(part))
                {
                    part += StringTable.GetString30();
                }
                // Each part is resolved relative to the URI built so far, so a rooted or absolute
                // part replaces earlier segments under Uri rules.
                uri = new Uri(uri, part);
            }
            return uri.AbsoluteUri;
        }

        public static bool IsFileName(string path)
        {
            if (path.Length == 0)
            {
                return false;
            }
            if (path.EndsWith(StringTable.GetString30()) || path.EndsWith(StringTable.GetString31()))
            {
                return false;
            }
            // Splits on the first character of each of the two table strings and tests only the
            // last piece against pattern 32.
            string[] array = path.Split(new char[]
            {
                StringTable.GetString30()[0],
                StringTable.GetString31()[0]
            });
            string lastPart = array[array.Length - 1];
            return !string.IsNullOrEmpty(lastPart) && Regex.Match(lastPart, StringTable.GetString32()).Success;
        }

        public static bool HasTrailingSeparator(string path)
        {
            return path.EndsWith(StringTable.GetString30()) || path.EndsWith(StringTable.GetString31());
        }

        public static bool DoesNotMatchIgnoreCase(string value)
        {
            // An empty value returns false. Only this helper trims its input, and the match
            // ignores case.
            return value.Length != 0 && !Regex.Match(value.Trim(), StringTable.GetString33(), RegexOptions.IgnoreCase).Success;
        }

        public static bool DoesNotMatch(string value)
        {
            return value.Length != 0 && !Regex.Match(value, StringTable.GetString34()).Success;
        }

        public static string FormatWith(this string value, string label, bool alternate = false)
        {
            string text = StringTable.GetString35();
            if (alternate)
            {
                text = StringTable.GetString36();
            }
            // The label fills format slot {0} and the value fills slot {1}.
            return string.Format(text, label, value);
        }

        public static bool IsValidFormatOne(string value)
        {
            Match match = Regex.Match(value, StringTable.GetString37());
            return match.Success && match.Value.Equals(value);
        }

        public static bool IsValidFormatTwo(string value)
        {
            Match match = Regex.Match(value, StringTable.GetString38());
            return match.Success && match.Value.Equals(value);
        }

        public static string[] GetSplitValues()
        {
            return StringTable.GetString39().Split(new char[]
            {
                StringTable.GetString40()[0]
            });
        }

        public static string ToTitleCase(this string value)
        {
            // Lower-cases the whole string first, then upper-cases each match of table pattern 41.
            return Regex.Replace(value.ToLower(), StringTable.GetString41(), (Match match) => match.Value.ToUpper());
        }

        public static string ReplaceFromMap(string input, Dictionary<string, string> replacements)
        {
            // Replacements run in the dictionary's enumeration order, and each works on the output
            // of the previous one.
            foreach (string text in replacements.Keys)
            {
                string replacement = replacements[text];
                input = TextUtils.ReplaceIgnoreCase(input, text, replacement);
            }
            return input;
        }

        public static string ReplaceFromLists(string input, string[] search, string[] replacements)
        {
            // The replacements array must be at least as long as search, or
            // IndexOutOfRangeException is thrown.
            int count = search.Length;
            for (int i = 0; i < count; i++)
            {
                string text = search[i];
                string replacement = replacements[i];
                input = TextUtils.ReplaceIgnoreCase(input, text, replacement);
            }
            return input;
        }

        public static string ReplaceIgnoreCase(string input, string search, string replacement)
        {
            // The search text is escaped so it matches literally, but the replacement is not, so $
            // sequences in it act as substitution tokens.
            return Regex.Replace(input, Regex.Escape(search), replacement, RegexOptions.IgnoreCase);
        }

        public static void CopyToClipboard(string text)
        {
            // Clipboard access needs an STA thread, so a new one is started. It is not joined, so
            // the method returns before the text is set, and as a foreground thread it keeps the
            // process alive until it finishes.
            Thread thread = new Thread(delegate()
            {
                Clipboard.SetText(text);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = false;
            thread.Start();
        }

        public static string JoinWithSeparator(params string[] items)
        {
            return string.Join(StringTable.GetString42(), items);
        }

        public static long UnixSecondsToFileTime(long seconds, bool utc = true)
        {
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dateTime = dateTime.AddSeconds((double)seconds);
            // ToFileTime treats this unspecified-kind time as local and converts it to UTC first,
            // while ToFileTimeUtc takes it as UTC.
            if (!utc)
            {
                return dateTime.ToFileTime();
            }
            return dateTime.ToFileTimeUtc();
        }

        public static string PluralSuffix(int count, string suffix = "s")
        {
            // Zero and negative counts return the GetString0 table string; 1 and above return the
            // suffix.
            if (count < 1)
            {
                return StringTable.GetString0();
            }
            return suffix;
        }

        public static string FormatDuration(TimeSpan duration)
        {
            string text = StringTable.GetString0();
            if (duration.Days > 0)
            {
                string text2 = text;
                text = string.Concat(new string[]
                {
                    text2,
                    duration.Days.ToString(),
                    StringTable.GetString43(),
                    TextUtils.PluralSuffix(duration.Days, StringTable.GetString44()),
                    StringTable.GetString45()
                });
            }
            // Hours appear when days or hours are nonzero, minutes when hours or minutes are, and
            // seconds when minutes or seconds are. For 1 day 0h 0m 5s that gives days, then hours
            // "0", then no minutes, then seconds 5. A zero span produces only the GetString0 start
            // value, trimmed.
            if (duration.Days > 0 || duration.Hours > 0)
            {
                string text2 = text;
                text = string.Concat(new string[]
                {
                    text2,
                    duration.Hours.ToString(),
                    StringTable.GetString46(),
                    TextUtils.PluralSuffix(duration.Hours, StringTable.GetString44()),
                    StringTable.GetString45()
                });
            }
            if (duration.Hours > 0 || duration.Minutes > 0)
            {
                string text2 = text;
                text = string.Concat(new string[]
                {
                    text2,
                    duration.Minutes.ToString(),
                    StringTable.GetString47(),
                    TextUtils.PluralSuffix(duration.Minutes, StringTable.GetString44()),
                    StringTable.GetString45()
                });
            }
            if (duration.Minutes > 0 || duration.Seconds > 0)
            {
                string text2 = text;
                text = string.Concat(new string[]
                {
                    text2,
                    duration.Seconds.ToString(),
                    StringTable.GetString48(),
                    TextUtils.PluralSuffix(duration.Seconds, StringTable.GetString44()),
                    StringTable.GetString45()
                });
            }
            // Trim removes leading and trailing whitespace from the assembled text.
            return text.Trim();
        }

        public static string JoinArray<T>(string separator, T[] items)
        {
            string text = StringTable.GetString0();
            int count = 0;
            // Puts the separator only between items and calls ToString on each, so a null
            // reference item throws NullReferenceException.
            foreach (T item in items)
            {
                if (count > 0)
                {
                    text += separator;
                }
                text += item.ToString();
                count++;
            }
            return text;
        }

        public static string JoinEnumerable<T>(string separator, IEnumerable<T> items)
        {
            string text = StringTable.GetString0();
            int count = 0;
            // Works like JoinArray for any enumerable, enumerating it once.
            foreach (T item in items)
            {
                if (count > 0)
                {
                    text += separator;
                }
                text += item.ToString();
                count++;
            }
            return text;
        }

        public static bool IsNullOrBlank(string value)
        {
            // Null, empty and whitespace-only strings all count as blank.
            return value == null || value.Trim().Length == 0;
        }

        public static long FileTimeToUnixSeconds(long fileTime)
        {
            // This is the Unix epoch as file time in 100-ns ticks since 1601, and earlier values
            // are returned unchanged. Later values are converted to whole seconds with truncation,
            // so epoch + 25,000,000 gives 2.
            long epochFileTime = 116444736000000000L;
            if (fileTime < epochFileTime)
            {
                return fileTime;
            }
            return (fileTime - epochFileTime) / 10000000L;
        }
    }
}
