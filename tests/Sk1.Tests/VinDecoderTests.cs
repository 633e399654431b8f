using BusinessLogic;
using Xunit;

namespace Sk1.Tests
{
    public class VinDecoderTests
    {
        [Fact]
        public void VinCheckRefusesAWrongCheckDigitAndAShortVin()
        {
            blVinDecoder decoder = new blVinDecoder();
            Assert.False(decoder.VinCheck("1M8GDM9A1KP042788"));
            Assert.False(decoder.VinCheck("1M8GDM9AXKP04"));
            Assert.Equal(2019, decoder.GetYear("1M8GDM9AXKP042788"));
        }
    }
}
