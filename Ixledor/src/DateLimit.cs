/*
 * Holds one expiry date as a state item, turns it into two ints and back for saving, and gives a
 * remaining-days summary; GetTypeKey and GetSettings just forward to getName and getState.
 */
using System;

public sealed class DateLimit : IStateItem
{
    protected System.DateTime expiryDate;

    public DateLimit()
    {
        expiryDate = System.DateTime.Now;
    }

    public DateLimit(System.DateTime expiryDate)
    {
        this.expiryDate = expiryDate;
    }

    public string getName()
    {
        return StringTable.GetString(411627854);
    }

    public bool isOver()
    {
        int comparison = expiryDate.CompareTo(DateTime.Now);
        if (comparison > 0)
        {
            return true;
        }
        return false;
    }

    public void use()
    {
    }

    /// <summary>
    /// Packs the date's ToBinary value, XORed with a fixed 64-bit constant, into two ints: the low
    /// 32 bits go in state[0] and the high 32 bits in state[1]. Restore reverses this.
    /// </summary>
    public int[] getState()
    {
        long expiryLong = expiryDate.ToBinary() ^ 6013523161527898996L;
        int expiryPart1 = (int)(expiryLong & 0xffffffff);
        int expiryPart2 = (int)(expiryLong >> 32);
        int[] state = new int[2];
        state[0] = expiryPart1;
        state[1] = expiryPart2;
        return state;
    }

    public void Restore(int[] state)
    {
        if (state.Length == 2)
        {
            long expiryLong = state[1];
            expiryLong <<= 32;
            // The uint cast stops the low half from sign-extending; a low int of -1 would
            // otherwise set every high bit and wipe the half shifted in from state[1].
            expiryLong |= (uint)state[0];
            expiryLong ^= 6013523161527898996L;
            expiryDate = DateTime.FromBinary(expiryLong);
        }
        else
            throw new Exception(StringTable.GetString(411627888));
    }

    public string GetTypeKey()
    {
        return getName();
    }

    public int[] GetSettings()
    {
        return getState();
    }

    public string GetSummary()
    {
        // TimeSpan.Days truncates, so 1.9 days left gives 1 and takes the first branch; a past
        // date gives a negative count that is clamped to 0.
        TimeSpan remaining = expiryDate - DateTime.Now;
        int days = remaining.Days;
        if (days < 0)
        {
            days = 0;
        }
        if (days == 1)
        {
            return days + StringTable.GetString(411627788);
        }
        return days + StringTable.GetString(411627835);
    }
}
