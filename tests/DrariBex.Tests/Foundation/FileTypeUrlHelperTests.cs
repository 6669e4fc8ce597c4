/*
 * Checks that file icons are chosen by suffix, with the 其他 icon for unknown suffixes, and that
 * CanTransform accepts a presentation but not an archive.
 */
using DrariBex.Common.Helper;
using Xunit;

namespace DrariBex.Tests.Foundation
{
    public class FileTypeUrlHelperTests
    {
        [Fact]
        public void FileTypeIcons_FollowTheSuffix_AndOnlyDocumentsCanBePreviewed()
        {
            Assert.Equal("/DrariBex.Common;component/CustomResources/FileType/word.png", FileTypeUrlHelper.GetFileTypeURL("a.docx", true));
            Assert.Equal("/DrariBex.Common;component/CustomResources/FileType/其他.png", FileTypeUrlHelper.GetFileTypeURL("a.xyz", true));
            // With false, the big icon is the folder icon even for a .docx name.
            Assert.Equal("/DrariBex.Common;component/CustomResources/BigFileType1/文件夹.png", FileTypeUrlHelper.GetBigFileType1URL("a.docx", false));
            Assert.True(FileTypeUrlHelper.CanTransform("课件.pptx"));
            Assert.False(FileTypeUrlHelper.CanTransform("a.zip"));
        }
    }
}
