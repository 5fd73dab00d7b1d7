using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace AnthStat.Domain
{
    /// <summary>
    /// Reads the WHO and CDC LMS tables from App_Data/References under the program's base
    /// directory and does the LMS arithmetic. A table is named by its file name without the
    /// extension; each of its rows is x, L, M and S for one sex. Tables are read once and kept.
    /// </summary>
    public static class LmsReference
    {
        /// <summary>
        /// The average month in days, by which an age in days becomes the months that the WHO
        /// 2007 and CDC tables take.
        /// </summary>
        public const double DaysPerMonth = 30.4375;

        private static readonly ConcurrentDictionary<string, Dictionary<Sex, IList<double[]>>> Tables =
            new ConcurrentDictionary<string, Dictionary<Sex, IList<double[]>>>();

        /// <summary>
        /// The rows { x, L, M, S } of a table for one sex, in file order. Callers must not change
        /// them, since they are shared.
        /// </summary>
        public static IList<double[]> GetRows(string tableName, Sex sex)
        {
            return Tables.GetOrAdd(tableName, ReadTable)[sex];
        }

        /// <summary>
        /// { x, L, M, S } at x, interpolated linearly between the table's rows; null when x lies
        /// outside the table.
        /// </summary>
        public static double[] GetLms(string tableName, Sex sex, double x)
        {
            IList<double[]> rows = GetRows(tableName, sex);
            for (int i = 0; i < rows.Count; i++)
            {
                double[] row = rows[i];
                if (row[0] == x)
                {
                    return row;
                }

                if (i > 0 && rows[i - 1][0] < x && x < row[0])
                {
                    double[] previous = rows[i - 1];
                    double t = (x - previous[0]) / (row[0] - previous[0]);
                    return new[]
                    {
                        x,
                        previous[1] + (row[1] - previous[1]) * t,
                        previous[2] + (row[2] - previous[2]) * t,
                        previous[3] + (row[3] - previous[3]) * t
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// The z-score of size y at x, or null when y is missing or x lies outside the table.
        /// </summary>
        public static double? GetZScore(string tableName, Sex sex, double x, double? y)
        {
            double[] lms = y.HasValue ? GetLms(tableName, sex, x) : null;
            if (lms == null)
            {
                return null;
            }

            return GetZScore(lms, y.Value);
        }

        /// <summary>
        /// z = ((y/M)^L - 1) / (L S), or ln(y/M) / S where L is 0.
        /// </summary>
        public static double GetZScore(double[] lms, double y)
        {
            double l = lms[1], m = lms[2], s = lms[3];
            return l == 0 ? Math.Log(y / m) / s : (Math.Pow(y / m, l) - 1) / (l * s);
        }

        /// <summary>
        /// The size whose z-score is z: M (1 + L S z)^(1/L), or M e^(S z) where L is 0.
        /// </summary>
        public static double GetValue(double[] lms, double z)
        {
            double l = lms[1], m = lms[2], s = lms[3];
            return l == 0 ? m * Math.Exp(s * z) : m * Math.Pow(1 + l * s * z, 1 / l);
        }

        /// <summary>
        /// The normal distribution's percentile of z, 0 to 100; null for a null z.
        /// </summary>
        public static double? GetPercentile(double? z)
        {
            if (!z.HasValue)
            {
                return null;
            }

            // Abramowitz and Stegun 7.1.26: erf within 1.5e-7.
            double x = Math.Abs(z.Value) / Math.Sqrt(2);
            double t = 1 / (1 + 0.3275911 * x);
            double erf = 1 - (((((1.061405429 * t - 1.453152027) * t) + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(-x * x);
            return 50 * (1 + Math.Sign(z.Value) * erf);
        }

        /// <summary>
        /// Reads a delimited table: sex (1 boys, 2 girls), x, L, M, S, then columns it ignores.
        /// Lines whose first field is not a number, such as headers, are skipped.
        /// </summary>
        private static Dictionary<Sex, IList<double[]>> ReadTable(string tableName)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "References");
            string file = Directory.GetFiles(folder, tableName + ".*").First();
            var table = new Dictionary<Sex, IList<double[]>> { { Sex.Male, new List<double[]>() }, { Sex.Female, new List<double[]>() } };
            foreach (string line in File.ReadLines(file))
            {
                string[] fields = line.Split('\t', ',');
                int sex;
                if (fields.Length < 5 || !int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out sex))
                {
                    continue;
                }

                table[sex == 2 ? Sex.Female : Sex.Male].Add(fields.Skip(1).Take(4).Select(f => double.Parse(f, CultureInfo.InvariantCulture)).ToArray());
            }

            return table;
        }
    }
}
