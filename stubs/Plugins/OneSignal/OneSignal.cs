// Stand-in for the OneSignal Unity SDK: no push service is reachable, so tags are dropped.
public class OneSignal
{
    public static void SendTag(string key, string value)
    {
    }
}
