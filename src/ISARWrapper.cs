/// <summary>
/// Global IISARWrapper, created on first access as an ISARNativeWrapper and shared by every later
/// caller.
/// </summary>
public static class ISARWrapper
{
    private static IISARWrapper sWrapper = null;

    public static IISARWrapper Instance { get
        {
            if(sWrapper ==null)
            {
                sWrapper = new ISARNativeWrapper();
            }
            return sWrapper;
        } }
}
