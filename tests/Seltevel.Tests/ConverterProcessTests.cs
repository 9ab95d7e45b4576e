/*
 * Checks how JobSerializer takes converter versions from the numbered DLL names in ConvertersPath,
 * and how it refuses a version that has no DLL. Each test fills a TestFolder and points the
 * serializer at it.
 */
using System;
using SurveyTools.JobConverter.ConverterProcess;
using Xunit;

namespace Seltevel.Tests
{
    public class ConverterProcessTests
    {
        [Fact]
        public void VersionsComeFromTheConverterDllsOfTheFolder()
        {
            using (var folder = new TestFolder())
            {
                folder.File("GSJob290.dll");
                folder.File("GSJob410.dll");
                folder.File("SCJob120.dll");
                // This name has no number, and the expected lists show it is skipped.
                folder.File("readme.dll");
                var serializer = new JobSerializer { ConvertersPath = folder.Path };

                // GSJob takes only GSJob names, giving 290 and 410 in ascending order. Unknown
                // takes every numbered DLL, so SCJob's 120 joins the list.
                Assert.Equal(new short[] { 290, 410 }, serializer.ListVersions(FileType.GSJob));
                Assert.Equal(new short[] { 120, 290, 410 }, serializer.ListVersions(FileType.Unknown));
                Assert.Equal(410, serializer.LatestVersion(FileType.GSJob));
                // With no DFJob DLL the latest version is 0, not an exception.
                Assert.Equal(0, serializer.LatestVersion(FileType.DFJob));
            }
        }

        [Fact]
        public void AVersionWithNoConverterIsRefused()
        {
            using (var folder = new TestFolder())
            {
                folder.File("GSJob290.dll");
                var serializer = new JobSerializer { ConvertersPath = folder.Path };

                // Only 290 has a converter here, so asking for 300 throws with this message.
                var error = Assert.Throws<ApplicationException>(() => serializer.SaveAsJob(folder.File("in.jxl"), folder.Path + "/out.job", 300));
                Assert.Equal("No such converter exists for this version.", error.Message);
            }
        }
    }
}
