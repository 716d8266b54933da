/*
 * Sentences carry a checksum after '*'. IsValid and ProcessTicket accept sentences whose checksum
 * matches, while ProcessTicket rejects a mismatch and logs it.
 */
using Norvetor.PBox.PBox_SensorSpace;
using Xunit;

namespace Norvetor.PBox.Tests
{
    public class SentenceTests
    {
        public SentenceTests()
        {
            Assert.NotNull(UI.Form);
        }

        [Theory]
        [InlineData("$PBOX,1,2.5,3,4.25,5,6.5*2B\n")]
        [InlineData("$GPAAM,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17*47\r")]
        public void RightChecksum_IsValid_AndProcessed(string sentence)
        {
            // Both a PBOX sentence ending in \n and a GPAAM sentence ending in \r must pass.
            Assert.True(PBox_Sensor.IsValid(sentence));
            Assert.True(ProxyClass.GetDevice().ProcessTicket(sentence));
        }

        [Fact]
        public void WrongChecksum_IsRejected_AndLoggedAtDebugLevel()
        {
            string sentence = "$GPAAM,1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17*74\r";
            Assert.False(ProxyClass.GetDevice().ProcessTicket(sentence));
            // The rejected sentence, line ending included, appears whole as the newest log entry.
            Assert.EndsWith("[DEBUG] Message == " + sentence + " !", ProxyClass.GetLogger().GetLogItem(0).logText);
        }
    }
}
