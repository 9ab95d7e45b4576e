/*
 * Wraps one CoordinateSystem as a read-only row for binding, exposing its zone group, zone name
 * and a datum type label; each property reads through to the wrapped object on every get.
 */
using Seltevel.CoordinateSystemUI;
using Fusion;
using Brimeto.Coordinates.Model;

namespace Seltevel.CoordinateSystemUI
{
    public class StandardSystemItem : BindingSource
    {
        /// <summary>
        /// A null system is accepted; the properties then return null names and an empty datum
        /// type.
        /// </summary>
        public StandardSystemItem(CoordinateSystem coordinateSystem)
        {
            CoordinateSystem = coordinateSystem;
        }

        public string ZoneGroupName
        {
            get
            {
                return CoordinateSystem?.ZoneInfo?.ZoneGroupName;
            }
        }

        public string ZoneName
        {
            get
            {
                return CoordinateSystem?.ZoneInfo?.ZoneName;
            }
        }

        public string DatumType
        {
            get
            {
                // True when any link in this chain is null; the item then shows an empty string
                // rather than "No datum".
                if (CoordinateSystem?.DatumInfo?.DatumType == null)
                {
                    return string.Empty;
                }

                // Each listed value reads its own label, and any other value, None included, falls
                // to the default and shows "No datum", so an unlisted datum type never reaches a
                // missing key.
                switch (CoordinateSystem.DatumInfo.DatumType)
                {
                    case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                        return CoordinateSystemLabels.DatumTypes[Brimeto.Coordinates.Model.DatumType.SevenParameter];
                    case Brimeto.Coordinates.Model.DatumType.ThreeParameter:
                        return CoordinateSystemLabels.DatumTypes[Brimeto.Coordinates.Model.DatumType.ThreeParameter];
                    case Brimeto.Coordinates.Model.DatumType.Grid:
                        return CoordinateSystemLabels.DatumTypes[Brimeto.Coordinates.Model.DatumType.Grid];
                    case Brimeto.Coordinates.Model.DatumType.RTCM:
                        return CoordinateSystemLabels.DatumTypes[Brimeto.Coordinates.Model.DatumType.RTCM];
                    case Brimeto.Coordinates.Model.DatumType.WGS1984:
                        return CoordinateSystemLabels.DatumTypes[Brimeto.Coordinates.Model.DatumType.WGS1984];
                    case Brimeto.Coordinates.Model.DatumType.None:
                    default:
                        return CoordinateSystemLabels.DatumTypes[Brimeto.Coordinates.Model.DatumType.None];
                }
            }
        }

        public CoordinateSystem CoordinateSystem { get; }
    }
}
