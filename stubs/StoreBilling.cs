// Stand-in for the online store's billing service, which cannot be had here. No purchase can be
// made, so every purchase answers unpaid; only a test's own call may set PaidForTests.
internal static class StoreBilling
{
    internal static bool PaidForTests;

    /// <summary>
    /// Whether the user paid for the upgrade in the store.
    /// </summary>
    public static bool Purchase()
    {
        return PaidForTests;
    }
}
