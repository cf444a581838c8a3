/*
 * Declares fixed numeric permission scopes and combine modes. PermissionValue pairs an integer
 * permission value with its display text.
 */
namespace qualelia.User
{
    public enum PermissionScope
    {
        PdaServer = 100,
        HdServer = 200,
        HdStore = 300,
        TimePeriodStore = 302,
        HdStoreWithTimePeriods = 301,
        PdaClient = 400
    }

    public enum PermissionCombineMode
    {
        First = 0,
        MinExcludingZero = 1,
        SameNonZero = 2
    }

    public class PermissionValue
    {
        public int Value;
        public string Text;
        public PermissionValue(int value, string text)
        {
            Value = value;
            Text = text;
        }
    }
}
