/*
 * Saves options with two named hubs and a port comment to a string and loads them back as
 * USBHub8OptionsData, checking that the count, the names and the comment survive the round trip.
 */
using LORREVEX.Framework.Options;
using LORREVEX.Options;
using Xunit;

namespace LORREVEX.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void OptionsXmlRoundTripKeepsHubCountNamesAndComments()
        {
            USBHub8OptionsData options = new USBHub8OptionsData();
            options.USBHub8GlobalOptions.Count = 2;
            options.USBHub8GlobalOptions.USBHub8LineOptions[0].CardName = "Left hub";
            options.USBHub8GlobalOptions.USBHub8LineOptions[1].CardName = "Right hub";
            options.USBHub8GlobalOptions.USBHub8LineOptions[1].Comment7 = "Camera";

            // LoadFromString is given the type to rebuild, and the result is cast back to it.
            USBHub8OptionsData loaded = (USBHub8OptionsData)OptionsBase.LoadFromString(options.SaveToString(), typeof(USBHub8OptionsData));

            Assert.Equal(2, loaded.USBHub8GlobalOptions.Count);
            Assert.Equal("Left hub", loaded.USBHub8GlobalOptions.USBHub8LineOptions[0].CardName);
            Assert.Equal("Right hub", loaded.USBHub8GlobalOptions.USBHub8LineOptions[1].CardName);
            Assert.Equal("Camera", loaded.USBHub8GlobalOptions.USBHub8LineOptions[1].Comment7);
            // The second line's DefaultName is "USBHub2" after loading, even though its CardName
            // is set.
            Assert.Equal("USBHub2", loaded.USBHub8GlobalOptions.USBHub8LineOptions[1].DefaultName);
        }
    }
}
