/*
 * Checks that logical modifiers of -1, 0 and 1 land on the minimum, the midpoint and the maximum
 * of the settings' logical range, with the midpoint taken as (max + min + 1) / 2.
 */
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.MotionVR;
using Xunit;

namespace Tests
{
    public class MotionVRTests : WorldTest
    {
        [Fact]
        public void ModifiersMapOntoTheLogicalRange()
        {
            MotionVR_Settings settings = new MotionVR_Settings();
            LogicalValues values = settings.ConvertModifiersToLogicalValues(new LogicalModifiers(-1f, 0f, 1f));
            Assert.Equal(settings.MIN_LOGICAL_VALUE, values.Pitch);
            Assert.Equal((settings.MAX_LOGICAL_VALUE + settings.MIN_LOGICAL_VALUE + 1) / 2, values.Roll);
            Assert.Equal(settings.MAX_LOGICAL_VALUE, values.Heave);
        }
    }
}
