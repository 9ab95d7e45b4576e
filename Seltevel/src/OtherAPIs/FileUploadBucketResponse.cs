/*
 * Holds a Guid id and a url string as two public fields, with no behaviour.
 */
using System;

namespace Seltevel.OtherAPIs
{
    internal class FileUploadBucketResponse
    {
        public Guid id;
        public string url;
    }
}
