/*
 * Returns a fixed, hard-coded list pairing calendar days with float amounts, building a new list
 * on each call so callers can modify their copy freely.
 */
using System;
using System.Collections.Generic;

namespace GothicQuestVerwaltung
{
    internal class TimeInvested
    {
        public static List<Tuple<DateTime, float>> Time()
        {
            // Ten entries in ascending date order; their values sum to 2.5 + 0.5 + 2 + 8 + 4 + 2 +
            // 2 + 2 + 6 + 4 = 33.
            return new List<Tuple<DateTime, float>>
            {
                new Tuple<DateTime, float>(new DateTime(2018, 10, 15), 2.5f),
                new Tuple<DateTime, float>(new DateTime(2018, 10, 17), 0.5f),
                new Tuple<DateTime, float>(new DateTime(2018, 10, 26), 2),
                new Tuple<DateTime, float>(new DateTime(2018, 10, 27), 8),
                new Tuple<DateTime, float>(new DateTime(2018, 10, 28), 4),
                new Tuple<DateTime, float>(new DateTime(2018, 10, 29), 2),
                new Tuple<DateTime, float>(new DateTime(2018, 10, 30), 2),
                new Tuple<DateTime, float>(new DateTime(2018, 11, 2), 2),
                new Tuple<DateTime, float>(new DateTime(2018, 11, 3), 6),
                new Tuple<DateTime, float>(new DateTime(2018, 11, 4), 4)
            };
        }
    }
}
