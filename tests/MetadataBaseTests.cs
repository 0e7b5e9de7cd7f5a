/*
 * Checks that FetchPoster turns posterUrl into a loaded image, and that it leaves poster null when
 * there is no URL to load.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace TVScout.Tests
{
    public class MetadataBaseTests
    {
        [Fact]
        public void FetchPosterLoadsTheImageAtItsUrl()
        {
            // A random name keeps parallel runs from sharing the same file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            // The 3 by 2 size is what the assertions check.
            using (Bitmap bitmap = new Bitmap(3, 2))
                bitmap.Save(path, ImageFormat.Png);
            try
            {
                MetadataBase item = new MetadataBase();
                // A file URI lets the test load the image without any network.
                item.posterUrl = new Uri(path).AbsoluteUri;

                item.FetchPoster();

                Assert.NotNull(item.poster);
                Assert.Equal(3, item.poster.Width);
                Assert.Equal(2, item.poster.Height);
                item.poster.Dispose();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FetchPosterWithoutPosterPathLeavesPosterNull()
        {
            // The empty third argument is the poster path that the assertions check.
            Series s = new Series(1, "Show", "", "<Series />");

            s.FetchPoster();

            Assert.Equal("", s.posterUrl);
            Assert.Null(s.poster);
        }
    }
}
