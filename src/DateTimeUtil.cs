/// <summary>
/// Converts between a DateTime and a whole number of seconds counted from 1970-01-01, with that
/// epoch first converted to local time so both sides use the local clock.
/// </summary>
public class DateTimeUtil
{
    public static int FromDateTime(System.DateTime dt)
    {
        System.DateTime Date = new System.DateTime(1970, 1, 1);
        Date = System.TimeZone.CurrentTimeZone.ToLocalTime(Date);
        System.TimeSpan toNow = dt.Subtract(Date);

        long n = toNow.Ticks;
        // A tick is 100 ns, so dividing by 10,000,000 gives whole seconds, and any fraction of a
        // second is dropped.
        n = n / 10000000;
        int k = (int)n;
        return k;
    }

    public static System.DateTime ToDateTime(int d)
    {
        System.DateTime Date = new System.DateTime(1970, 1, 1);
        Date = System.TimeZone.CurrentTimeZone.ToLocalTime(Date);
        long time = d * 10000000L;
        System.TimeSpan toNow = new System.TimeSpan(time);
        System.DateTime dt = Date.Add(toNow);
        return dt;
    }
}
