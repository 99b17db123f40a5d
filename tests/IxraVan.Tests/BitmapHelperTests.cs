using System.Drawing;
using Xunit;

namespace IxraVan.Tests
{
    public class BitmapHelperTests
    {
        [Fact]
        public void ResizedImageKeepsItsAspectRatioInsideTheBounds()
        {
            // Nearly square, into a wide box: the height is the side that must shrink.
            using (var image = new Bitmap(110, 100))
            {
                image.SetResolution(96, 96);
                using (var resized = BitmapHelper.ResizeImage(image, 200, 50))
                    Assert.Equal(new Size(55, 50), resized.Size);
            }
        }
    }
}
