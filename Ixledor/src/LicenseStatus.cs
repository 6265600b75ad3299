/// <summary>
/// Enumerates license check outcomes; NOT_CHECKED is first, so it is the default value.
/// </summary>
internal enum LicenseStatus
{
    NOT_CHECKED,
    EMPTY_FIELD,
    ERROR,
    EXPIRED,
    SOON_TO_EXPIRE,
    GRACE_PERIOD,
    LISTED,
    VALID,
    VALID_2PART
}

public delegate void LicenseStatusHandler(object sender, LicenseEventArgs e);
