/*
 * Converts durations between whole seconds and text, and parses date strings. Seconds become unit
 * text with long or short unit names, or a clock form with two-digit minute and second fields.
 * ParseDurationSeconds reads the clock form, or number-and-unit text, back into seconds. Unit
 * names, separators and padding all come from StringTable. ParseDateTime tries an exact format
 * before a general parse, and ToUnixTime builds on its result.
 */
using System;
using System.Linq;
using System.Globalization;
using App.Text;

namespace Controls
{
    public static class TimeExtensions
    {
        /// <summary>
        /// Unit names are ordered by size: index 0 labels seconds, 1 the 60-second unit and 2 the
        /// 3600-second unit. ParseDurationSeconds relies on this order for its powers of 60.
        /// </summary>
        private static string[] chineseTimeUnitNames = { StringTable.GetString107(), StringTable.GetString108(), StringTable.GetString109() };
        private static string[] enTimeUnitNames = { StringTable.GetString110(), StringTable.GetString111(), StringTable.GetString112() };
        public static string TimeSeparator = StringTable.GetString113();

        public static string ToDurationText(this string strTime)
        {
            return FormatDurationText(strTime, chineseTimeUnitNames);
        }

        public static string ToShortDurationText(this string strTime)
        {
            return FormatDurationText(strTime, enTimeUnitNames);
        }


        public static string[] ToDurationTexts(this double[] strTime)
        {
            string[] strOutput = new string[strTime.Length];

            for (int i = 0; i < strTime.Length; i++)
            {
                // Convert.ToInt64 rounds to the nearest whole second, with halves going to the
                // even number. The invariant culture keeps the digits readable by
                // FormatDurationText.
                strOutput[i] = Convert.ToInt64(strTime[i]).ToString(CultureInfo.InvariantCulture).ToShortDurationText();
            }
            return strOutput;
        }
        /// <summary>
        /// 将s秒转换为xx:xx:xx格式
        /// </summary>
        /// <param name="strTime"></param>
        /// <returns></returns>
        public static string ToClockText(this string strTime)
        {
            // Non-numeric text makes Convert throw FormatException.
            Int64 seconds = Convert.ToInt64(strTime);

            string strHour = StringTable.GetString0();
            // Hours do not wrap at 24: 90061 seconds gives 25 hours, 1 minute and 1 second. Each
            // part under 10 gets a string-table entry in front.
            Int64 hour = seconds / 3600;
            string s = StringTable.GetString0();
            if (hour < 10)
                s = StringTable.GetString105();

            strHour += s + hour.ToString() + TimeSeparator;
            seconds -= hour * 3600;

            s = StringTable.GetString0();
            Int64 minute = seconds / 60;
            if (minute < 10)
                s = StringTable.GetString105();
            string strMinute = strHour+s+minute.ToString()+TimeSeparator;
            seconds -= minute * 60;
            s = StringTable.GetString0();
            if (seconds<10)
                s = StringTable.GetString105();

            string strSecond = strMinute+s+seconds.ToString();

            return strSecond;
        }

        /// <summary>
        /// hh:mm:ss格式化为second字符串
        /// </summary>
        /// <param name="strTime"></param>
        /// <returns></returns>
        public static string ParseDurationSeconds(this string strTime)
        {
            Int32 seconds = 0;
            // Fast path for the fixed clock layout: characters 0–1 are hours, 3–4 minutes and 6–7
            // seconds. Example: hours 01, minutes 02 and seconds 03 give 3723.
            if (strTime.Contains(TimeSeparator) && strTime.Length == 8)
            {
                seconds = 3600*Convert.ToInt32(strTime.Substring(0, 2)) + 60*Convert.ToInt32(strTime.Substring(3, 2)) + Convert.ToInt32(strTime.Substring(6, 2)) ;
                return seconds.ToString();
            }

            string strValue = StringTable.GetString0();
            string strUnit = StringTable.GetString0();


            int kk = 1;

            // Otherwise digits build up a number and other characters a unit. When a digit follows
            // a unit whose trimmed length is over kk (1), the pending pair is scored and cleared.
            // A one-character unit therefore does not end a pair, and the next digits join the
            // previous number.
            foreach (char item in strTime.ToCharArray())
            {
                int tempChar = item;
                if (tempChar >= 48 && tempChar <= 57) //flag = 1 数字
                {
                    string tempstring = strUnit.Trim();
                    if (tempstring.Length > kk)
                    {
                        for (int z = 0; z < 3; z++)
                        {
                            // Only the first kk characters are compared with each unit name,
                            // lowercased on the input side. Every matching index z adds the value
                            // times 60^z.
                            if (tempstring.Substring(0, kk).ToLower().Equals(enTimeUnitNames[z].Substring(0, kk)))
                            {
                                seconds += Convert.ToInt32(strValue) * (Convert.ToInt32(System.Math.Pow(60, z)));
                            }
                        }
                        strUnit = StringTable.GetString0(); strValue = StringTable.GetString0();
                    }

                    strValue += item.ToString();
                }
                else
                {
                    strUnit += item.ToString();
                }
            }

            // The last pair has no digit after it, so it is scored here under the same length
            // rule.
            string strT = strUnit.Trim();
            if (strT.Length > kk)
            {
                for (int z = 0; z < 3; z++)
                {
                    if (strT.Substring(0, kk).ToLower().Equals(enTimeUnitNames[z].Substring(0, kk)))
                    {
                        seconds += Convert.ToInt32(strValue) * (Convert.ToInt32(System.Math.Pow(60, z)));
                    }
                }
            }
            return seconds.ToString();
        }

        private static string FormatDurationText(string strTime, string[] timeUnitNames)
        {

            Int64 seconds = Convert.ToInt64(strTime);

            string strOutput = StringTable.GetString0();

            // Whole 3600-second blocks come first, then 60-second blocks, then the rest. Example:
            // 3725 gives 1, 2 and 5, labelled with unit names 2, 1 and 0. A count above 1 appends
            // an extra string-table entry after the unit name.
            if (seconds >= 3600)
            {
                long days = seconds / 3600;
                string append = StringTable.GetString0();
                if (days > 1) append = StringTable.GetString44();
                strOutput = strOutput + days.ToString()+StringTable.GetString45() + timeUnitNames[2] + append+StringTable.GetString45();
                seconds = seconds - days * 3600;
            }


            if (seconds >= 60)
            {
                long hours = seconds / 60;
                string append = StringTable.GetString0();
                if (hours > 1) append = StringTable.GetString44();
                strOutput = strOutput + hours.ToString() + StringTable.GetString45() + timeUnitNames[1] + append + StringTable.GetString45();
                seconds = seconds - hours * 60;
            }

            // Negative input skips every block and returns only the initial entry.
            if (seconds >= 0)
            {
                string append = StringTable.GetString0();
                if (seconds > 1) append = StringTable.GetString44();
                strOutput = strOutput + seconds.ToString() + StringTable.GetString45() + timeUnitNames[0] + append;
            }

            return strOutput;
        }

        public static DateTime ParseDateTime(string strTime, string format = "yyyy-MM-dd HH:mm:ss")
        {
            CultureInfo myCulture = new CultureInfo(StringTable.GetString106());
            DateTime convertedDate;
            // The exact format is tried in a culture named in the string table, then a general
            // parse in the current culture. If both fail, the result is default(DateTime).
            if (DateTime.TryParseExact(strTime, format, myCulture, DateTimeStyles.None, out convertedDate))
            {
                return convertedDate;
            }
            else
            {
                DateTime.TryParse(strTime, out convertedDate);
            }
            return convertedDate;
        }

        public static Int64 ToUnixTime(string strTime, string format = "yyyy-MM-dd HH:mm:ss")
        {
            // ToFileTime treats an unspecified time as local and converts it to a UTC file time. A
            // failed parse yields a date before 1601, for which ToFileTime throws
            // ArgumentOutOfRangeException.
            return TextUtils.FileTimeToUnixSeconds(ParseDateTime(strTime, format).ToFileTime());
        }
    }
}
