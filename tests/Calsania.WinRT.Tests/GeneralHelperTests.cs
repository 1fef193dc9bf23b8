/*
 * Checks hex colour parsing: six digits give an opaque colour, while eight digits put the alpha in
 * the first pair.
 */
using Calsania.WinRT.Helpers;
using Windows.UI;
using Xunit;

namespace Calsania.WinRT.Tests
{
    public class GeneralHelperTests
    {
        [Fact]
        public void ConvertsColorsWithAndWithoutAlpha()
        {
            Assert.Equal(Color.FromArgb(255, 0x00, 0xBF, 0x8F), GeneralHelper.ConvertStringToColor("#00BF8F"));
            Assert.Equal(Color.FromArgb(0x80, 0x12, 0x34, 0x56), GeneralHelper.ConvertStringToColor("#80123456"));
        }
    }
}
