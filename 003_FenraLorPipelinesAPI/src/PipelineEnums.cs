namespace FenraLor.Pipelines.API
{
    public enum ComputeCoverMethod
    {
        GroundPoint,
        Surface,
        Alignment,
    }

    public enum CorridorLimits
    {
        LeftRightOffsets,
        Polygon,
    }

    public enum DisplayColors
    {
        Black,
        Blue,
        Brown,
        Cyan,
        Gray,
        Green,
        LightGray,
        Orange,
        Purple,
        Red,
        Yellow,
    }

    public enum MappingDisplayOrder
    {
        FileOrder,
        SequenceOrder,
    }

    public enum MappingIDGeneration
    {
        None,
        SequenceIncreasing,
        SequenceDecreasing,
    }

    public enum MinimumCoverDefinitionMethod
    {
        FixedDepth,
        CsvFile,
    }
}
