/*
 * Formats byte counts, rates, times and percentages as text with a unit suffix, and converts byte
 * counts to and from a whole number in the largest fitting unit. The format methods pass a value,
 * a suffix table and a step size to formatMeasure. It divides by the step until the value fits,
 * then rounds it with trimMeasure. The formatData overload with an out parameter and unformatData
 * form a pair: the first picks the largest power of 1024 that divides the value within precision,
 * and the second multiplies it back.
 */
using System;

namespace PPC_InterfaceMonitor
{
    public static class Util
    {
        /// <summary>
        /// Suffix tables are ordered by power of the step, and each entry starts with a space;
        /// unformatData relies on that leading space when it searches MEASURE_DATA.
        /// </summary>
        public static string[] MEASURE_DATA_RATE = new string []{" bs", " kbs", " Mbs", " Gbs", " Tbs"};
        public static string[] MEASURE_DATA = new string[] { " B", " KB", " MB", " GB", " TB" };
        public static string[] MEASURE_TIME = new string[] { " s", " m", " h" };
        
        /// <summary>
        /// returns the time span between start and end
        /// </summary>
        public static TimeSpan getDuration(DateTime start, DateTime end)
        {
            return end.Subtract( start );
        }

        /// <summary>
        /// Takes a timespan and returns the string of the time in hours:minutes:seconds
        /// </summary>
        /// <param name="time">time span</param>
        /// <returns>in time formatted string</returns>
        public static String durationToString(TimeSpan time)
        {            
            String duration= "00:00:00";
            // Only TimeSpan.MinValue is replaced by the zero text; any other value uses TimeSpan's
            // own format, which shows days and fractions of a second when present.
            if ( !time.Equals(TimeSpan.MinValue) )
            {
                duration = time.ToString();
            }
            return duration;
        }
        /// <summary>
        /// formats the data into data with any measure depending on the size of the data
        /// </summary>
        /// <param name="sites">sites behind the comma</param>
        public static string formatData(Int64 data, int sites) 
        {
            return formatMeasure(data, MEASURE_DATA, sites, 1024.0d);
        }
        public static string formatDataRate(Int64 data, int sites)
        {
            return formatMeasure(data, MEASURE_DATA_RATE, sites, 1024.0d);
        }
        public static string formatData(double data, int sites)
        {
            return formatMeasure(data, MEASURE_DATA, sites, 1024.0d);
        }
        public static string formatDataRate(double data, int sites)
        {
            return formatMeasure(data, MEASURE_DATA_RATE, sites, 1024.0d);
        }

        public static string formatTransferrate(Int64 data, int sites)
        {
            // Steps by 1000 rather than the 1024 used by formatDataRate.
            return formatMeasure(data, MEASURE_DATA_RATE, sites, 1000.0d);
        }

        public static string formatTime(Int64 sec, int sites)
        {
            // Seconds step by 60 into minutes and hours, so 7200 gives "2 h" with sites 0.
            return formatMeasure(sec, MEASURE_TIME, sites, 60.0d);
        }
        /// <summary>
        /// Divides by breakFaktor until the value drops below it, then appends the suffix for that
        /// step; formatData(1536, 1) divides once to 1.5 and gives "1.5 KB". Negative input is
        /// shown as zero with the first suffix, and a value still too large after the last suffix
        /// yields an empty string.
        /// </summary>
        private static string formatMeasure(double measureData, string[] measure, int sites, double breakFaktor) 
        {
            int measureCounter = 0;
            double value = measureData;
            while (measureCounter < measure.Length)
            {
                if (value < breakFaktor)
                {
                    if (value >= 0.0d)
                    {
                        return trimMeasure(value, sites) + measure[measureCounter];
                    }
                    else
                    {
                        return trimMeasure(0.0d, sites) + measure[measureCounter];
                    }
                }                
                value = value / breakFaktor;
                measureCounter++;
            }
            return String.Empty;
        }

        private static string trimMeasure(double number, int sites) 
        {
            // sites sets the number of decimals; 0 uses the pattern "0", otherwise "0." is padded
            // with zeros, e.g. sites 2 gives "0.00" and 1.5 prints as 1.50.
            if ( sites == 0) 
            {
                return Math.Round(number, sites).ToString("0");
            }
            else 
            {
                return Math.Round(number, sites).ToString("0.".PadRight(sites + 2, '0'));
            }
        }
        public static string formatPercentage(double data, int sites) {
            string[] measures = new string[2] { "%", "k%" };
            return formatMeasure(data, measures, sites, 1000.0d);
        }

        /// <summary>
        /// Finds the largest unit in which dataAsByte is a whole number and returns the count in
        /// that unit, with the suffix, without its space, in format. E.g. 3145728 divides to 3072
        /// and then exactly 3, but 3 / 1024 is fractional, so i ends at 3, format is "MB" and 3 is
        /// returned; 1500, or any value up to 1024, stays in "B".
        /// </summary>
        public static long formatData(long dataAsByte, out string format)
        {
            Int32 i = 1;
            bool precisionAlgorithm = true;
            while (precisionAlgorithm && i < MEASURE_DATA.Length && dataAsByte > 1024)
            {
                double newData = dataAsByte / Math.Pow(1024, i);
                if (Math.Abs(newData - (long)newData) > precision)
                {
                    precisionAlgorithm = false;
                    // Stepping back undoes the failed power, so the i++ below leaves i one above
                    // the last exact power.
                    i--;
                }
                i++;
            }            
            
            if (i <= MEASURE_DATA.Length) {
                format = MEASURE_DATA[i-1].Trim();
            } else {
                format = MEASURE_DATA[0].Trim();
            }

            if (i <= 1)
            {
                return dataAsByte;
            }
            else
            {
                return (long)(dataAsByte / Math.Pow(1024, i-1));
            }
        }

        public static long unformatData(long data, string format) {
            int formatPosition = Array.IndexOf(Util.MEASURE_DATA, " " + format);

            long returnData = data;
            // E.g. 3 with "MB" is found at index 2 and becomes 3 * 1024^2 = 3145728. Index 0 ("B")
            // and a format missing from the table (-1) leave data unchanged.
            if (formatPosition > 0)
            {
                returnData = data * (long)Math.Pow(1024, formatPosition);
            }
            return returnData;
        }

        /// <summary>
        /// Largest fractional part still treated as whole when formatData tests a quotient.
        /// </summary>
        static double precision = 0.0001;
    }
}
