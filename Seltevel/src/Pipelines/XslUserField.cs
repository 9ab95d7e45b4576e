/*
 * Describes one user-supplied variable: its name, its description, its declared type, optional
 * range limits, menu choices and the entered value, with flags that classify the declared type.
 */
using System;

namespace Seltevel.Pipelines
{
    //Contain the information of each of User Field      
    public class XslUserField
    {
        #region Properties
        public string VariableName { set; get; }
        public string Description { set; get; }
        public string VariableType { set; get; }

        public object RangeMin { set; get; }
        public object RangeMax { set; get; }
        public string[] StringMenuChoices { set; get; }
        public object UserValue { set; get; } //object value is null when not filled

        /// <summary>
        /// Each flag compares VariableType against a fixed name, ignoring case, so at most one is
        /// true and a null or unknown type makes all of them false.
        /// </summary>
        public bool IsText { get { return "string".Equals(VariableType, StringComparison.InvariantCultureIgnoreCase); } }
        public bool IsChoice { get { return "stringmenu".Equals(VariableType, StringComparison.InvariantCultureIgnoreCase); } }
        public bool IsDouble { get { return "double".Equals(VariableType, StringComparison.InvariantCultureIgnoreCase); } }
        public bool IsInteger { get { return "integer".Equals(VariableType, StringComparison.InvariantCultureIgnoreCase); } }
        #endregion
    }
}
