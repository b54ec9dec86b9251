/*
 * Defines the value kinds of metadata fields, the comparisons for searching them, And/Or joining,
 * and a variables enum.
 */
namespace Telerik.Cms.Engine
{
    public enum MetaValueTypes
    {
        ShortText = 0,
        LongText = 1,
        DateTime = 2,
        Integer = 3,
        FloatingPoint = 4,
        Boolean = 5,
        Binary = 6,
    }

    public enum Variables
    {
        SecurityRootID = 0,
    }

    public enum SearchCondition
    {
        Equal = 1,
        NotEqual = 2,
        LessThen = 3,
        LessOrEqual = 4,
        GreaterThen = 5,
        GreaterOrEqual = 6,
        Like = 7,
        /// <summary>
        /// Null and NotNull take 8 and 9, after Like.
        /// </summary>
        Null,
        NotNull
    }

    public enum JoinType
    {
        And = 0,
        Or = 1,
    }
}
