/*
 * Plain data shapes: a link with target and relation strings, a download response holding links,
 * and a short version number with a display name.
 */
using System;
using System.Collections.Generic;

namespace GallaTro.JobConverter.API
{
    public class Link
    {
        public string HRef { get; set; }
        public string Rel { get; set; }
    }

    public class DownloadResponse
    {
        /// <summary>
        /// Starts as an empty list, so reading or adding works without a null check unless a caller
        /// assigns null.
        /// </summary>
        public List<Link> Links { get; set; } = new List<Link>();
    }

    public class VersionInfo
    {
        public short Version { get; set; }
        public string DisplayName { get; set; }
    }
}
