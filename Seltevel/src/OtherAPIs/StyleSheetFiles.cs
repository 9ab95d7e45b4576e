/*
 * Plain data holder with four settable string properties: Name, Description, Type and Path.
 */
using System;

namespace Seltevel.OtherAPIs
{
    public class StyleSheetFiles
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string Path { get; set; }
    }
}
