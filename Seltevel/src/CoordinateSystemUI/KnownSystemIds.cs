namespace Seltevel.CoordinateSystemUI
{
    /// <summary>
    /// The picker's own zones, datums and geoids beside the library's, which have positive system ids.
    /// </summary>
    public enum KnownZoneSystemId
    {
        GlobalSurfaceCoordinates = -2,
        GlobalGeocentricCoordinates = -3,
    }

    /// <summary>
    /// Same negative range as KnownZoneSystemId, so these ids never collide with the library's
    /// positive datum ids.
    /// </summary>
    public enum KnownDatumSystemId
    {
        NoDatum = -2,
        LocalSite = -3,
    }

    public enum KnownGeoidSystemId
    {
        NoAdjustment = -2,
        Custom2 = -3,
    }
}
