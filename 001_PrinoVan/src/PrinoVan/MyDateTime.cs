using System;

namespace PrinoVan
{
    /// <summary>
    /// Wraps a timestamp so that it prints with its offset from UTC, and the offset is worked out
    /// for that instant.
    /// </summary>
    class MyDateTime
    {
        DateTime local;

        public MyDateTime(DateTime time)
        {
            local = time;
        }

        //Override to string formatter
        public override string ToString()
        {
            // A Utc-kind value converts to itself, so its offset is 0; Unspecified is treated as
            // local.
            DateTime utc = local.ToUniversalTime();
            TimeSpan timeDiff = local - utc;
            String strOffset;

            // Hours come from truncating division. For +5:30, 330 min gives "(UTC +5:30)". For
            // -3:30, -210 min gives hours -3 and minutes -30, shown as "(UTC -3:30)".
            if (timeDiff.TotalMinutes > 0)   //If time diff is greater than 0
                strOffset = string.Format("(UTC +{0,1:D}:{1,2:00})", (int)(timeDiff.TotalMinutes / 60), (int)(timeDiff.TotalMinutes % 60));
            else    //time diff is less than or equal to 0
                strOffset = string.Format("(UTC {0,1:D}:{1,2:00})", (int)(timeDiff.TotalMinutes / 60), Math.Abs((int)(timeDiff.TotalMinutes % 60)));

            return local.ToString() + "  " + strOffset;
        }
    }
}
