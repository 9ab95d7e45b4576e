/*
 * Enums chosen by the option classes; several members are aliases that reuse an earlier member's
 * value, so an alias and its target cannot be told apart at run time.
 */
namespace FenraLor.Pipelines.API
{
    public enum ComputeCoverMethod
    {
        GroundPoint,
        Surface,
        Alignment,
        ComputeCoverLine2 = GroundPoint,
    }

    public enum CorridorLimits
    {
        LeftRightOffsets,
        Polygon,
        FromAllCorridors = LeftRightOffsets,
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
        JointIdAscending = SequenceOrder,
    }

    public enum MappingIDGeneration
    {
        None,
        SequenceIncreasing,
        SequenceDecreasing,
        Increasing = SequenceIncreasing,
        Decreasing = SequenceDecreasing,
        /// <summary>
        /// Increasing, _1YYMM_Based and SequenceIncreasing all equal 1, so a switch on this enum
        /// may list only one of them as a case label.
        /// </summary>
        _1YYMM_Based = SequenceIncreasing,
    }

    public enum MinimumCoverDefinitionMethod
    {
        FixedDepth,
        CsvFile,
        UseLegalDefinition = FixedDepth,
        CodeBased = CsvFile,
    }
}
