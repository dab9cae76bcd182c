/*
 * Collection, numeric and random helpers written as extension methods. They cover shuffling and
 * index lookup on sequences, arithmetic integer sequences, rounding doubles and decimals by
 * working on their text, normally distributed numbers and random strings. Shuffle, NextGaussian
 * and RandomString draw from the one SharedRandom generator; Shuffle uses its own generator only
 * when given a nonzero seed. The decimal Truncate converts to double and delegates to the double
 * overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Text;


namespace Controls
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// 规定范围内生成乱数
        /// </summary>
        public static Random SharedRandom = new Random();  //随机数发生器

        /// <summary>
        /// 打乱序列
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="array"></param>
        /// <param name="seed"></param>
        /// <returns>乱序数列</returns>
        public static IEnumerable<T0> Shuffle<T0>(this IEnumerable<T0> array, int seed = 0)
        {
            // Copies the input into a new array, so the source sequence keeps its order. An empty
            // input yields an empty array and the loop never runs.
            T0[] arrayData = array.ToArray();
            int elementIndex, elementCount = arrayData.Count();

            //随机种子
            Random random = (seed == 0) ? SharedRandom : new Random(seed);

            // Forward Fisher–Yates: each slot count-1 gets an element picked from the tail
            // [count-1, elementCount) that is not yet fixed, so every permutation is equally
            // likely. A nonzero seed makes the order repeatable; seed 0 uses the shared generator.
            for (int count = 1; count <= elementCount; count++)
            {
                // Random.Next excludes its upper bound, so the pick stays inside the array. For
                // example, with 4 items and count 2 the index is 1, 2 or 3.
                elementIndex = random.Next(count - 1, elementCount);
                // When the pick is the slot itself, the element stays in place and the swap is
                // skipped.
                if (elementIndex != count - 1)
                {
                    T0 tempData = arrayData[count - 1];
                    arrayData[count - 1] = arrayData[elementIndex];
                    arrayData[elementIndex] = tempData;
                }
            }


            return arrayData;
        }

        public static int IndexOf<T0>(this IEnumerable<T0> source, T0 value)
        {
            // Walks the sequence once and returns the zero-based position of the first element
            // that Equals value. Returns -1 when nothing matches or the sequence is empty.
            int index = 0;
            foreach (T0 item in source)
            {
                if (item.Equals(value)) return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// 获得范围内的等差数列[1，n，1]
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static int[] Range(this int n)
        {
            // Begin is fixed at 1, so the sequence counts down when n is below 1: 0.Range() yields
            // 1, 0.
            return BuildRange(1, n, 1);
        }

        /// <summary>
        /// 获得范围内的等差数列[begin，n，1]
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static int[] Range(this int n, int begin)
        {
            return BuildRange(begin, n, 1);
        }
        /// <summary>
        /// 获得范围内的等差数列[begin，n，d]
        /// </summary>
        /// <param name="n"></param>
        /// <param name="begin"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        public static int[] Range(this int n, int begin, int d)
        {
            return BuildRange(begin, n, d);
        }
        /// <summary>
        /// 得到从begin至n范围内的等差数列
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="n"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        private static int[] BuildRange(int begin, int n, int d)
        {
            // The count is the number of whole d-sized steps between begin and n, plus one for
            // begin. Integer division drops a partial step, so n appears only when it lies a whole
            // number of steps away. Example: begin 1, n 10, d 4 gives 9/4+1 = 3 values: 1, 5, 9.
            int count = (int)(System.Math.Abs(n - begin) / d + 1),

                direction = count == 1 ? 1 : System.Math.Sign(n - begin);
            int[] array = new int[count];

            // i starts at begin and moves by d toward n; the direction is the sign of n-begin, or
            // 1 when only one value is produced. Example: begin 9, n 1, d 2 gives 9, 7, 5, 3, 1.
            int index = 0, i = begin;
            while (index < count)
            {
                array[index] = i;
                index++;
                i += direction * d;
            }
            return array;
        }

        public static decimal Truncate(this decimal dValue, int decimalplace)
        {
            // The value passes through double, so it takes on double precision before the double
            // overload rounds its digits.
            return Convert.ToDecimal(((double)dValue).Truncate(decimalplace));
        }

        /// <summary>
        /// 数值四舍五入
        /// </summary>
        /// <param name="dValue"></param>
        /// <param name="decimalplace"></param>
        /// <returns></returns>
        public static double Truncate(this double dValue,int decimalplace)
        {
            // Rounds by text. The default ToString form is walked character by character, and the
            // integer digits plus the first decimalplace fractional digits are copied. The next
            // digit decides whether one unit of the last kept place is added.
            string tempString = dValue.ToString();
            int tempLength = tempString.Length;
            string strIntegerPart = StringTable.GetString0();
            int intDecimalPart = 0;
            bool flag = false;
            double roundFactor = 0;

            for (int i = 0; i < tempLength; i++)
            {
                int tempChar = Char.ConvertToUtf32(tempString, i);
                // The first separator only switches into fractional mode and is not copied itself;
                // any later one is treated as an ordinary character.
                if (!flag && tempChar == 46) //dec chat
                {
                    flag = true;
                    continue;
                }

                // Reached on the first fractional digit past the kept ones. If its code point is
                // at or above 53, roundFactor becomes 10^-decimalplace, negated for negative
                // values. Example: decimalplace 2 gives 0.01. With decimalplace 0 this test runs
                // on the first fractional digit, so only the integer part is kept. Text with no
                // separator, or with too few fractional digits, is copied whole and nothing is
                // added.
                if (flag && intDecimalPart == decimalplace)
                {
                    if (tempChar >= 53)
                    {
                        roundFactor = dValue < 0 ? -Math.Pow(10, -decimalplace) : Math.Pow(10, -decimalplace);
                    }
                    break;
                }

                /*0几特殊情况*/
                if (flag && intDecimalPart == 0)
                {
                    // Runs once, just before the first fractional digit, appending a string-table
                    // entry in place of the separator that was skipped above.
                    strIntegerPart = strIntegerPart + StringTable.GetString51();
                }


                strIntegerPart = strIntegerPart + tempString[i].ToString();

                if (flag)
                {
                    intDecimalPart++;
                }
            }
            // The kept text is parsed and roundFactor added in double arithmetic, so the sum can
            // carry binary rounding error.
            return (Convert.ToDouble(strIntegerPart) + roundFactor);
        }

        /// <summary>
        /// 生成满足正太分布的随机数
        /// </summary>
        /// <param name="mean"></param>
        /// <param name="stdDev"></param>
        /// <returns></returns>
        public static double NextGaussian(double mean, double stdDev)
        {
            // Subtracting from 1 moves the NextDouble range [0,1) to (0,1], which keeps
            // Math.Log(u1) finite.
            double u1 = 1.0 - SharedRandom.NextDouble(); //uniform(0,1] random doubles
            double u2 = 1.0 - SharedRandom.NextDouble();
            // Box–Muller transform: two uniform values give one standard normal value; the paired
            // sine value is not used.
            double randStdNormal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2); //random normal(0, 1)
            // Example: mean 100, stdDev 15 and a standard value of 1.2 give 118.
            return mean + stdDev * randStdNormal; //random normal(mean, stdDev^2)
        }

        /// <summary>
        /// 获得随机字符串
        /// </summary>
        /// <param name="codeCount"></param>
        /// <returns></returns>
        public static string RandomString(int codeCount = 20)
        {
            StringBuilder builder = new StringBuilder();
            string strKeys = StringTable.GetString104();
            int len = strKeys.Length;
            // Each of the codeCount characters is drawn independently, with replacement, from the
            // string-table alphabet. A codeCount of 0 or less returns an empty string.
            for (int i = 0; i < codeCount; i++)
            {
                int nowIndex = SharedRandom.Next(0, len);
                builder.Append(strKeys[nowIndex]);
            }
            return builder.ToString();
        }
    }
}
