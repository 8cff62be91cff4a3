using System.Collections.Generic;
using MercuryControl;
using Xunit;
using ZalsaNex;

namespace MercuryControl.Tests
{
    public class ProfileAndLicenceTests
    {
        // Job 7 (EQ profiles): names stay unique on add and rename; deleting the current last
        // profile moves the current one back.
        [Fact]
        public void ProfilesKeepUniqueNames()
        {
            EqualizerData eq = new EqualizerData();
            Assert.True(eq.AddProfile(new UserPreference("Lung")));
            Assert.False(eq.AddProfile(new UserPreference("Lung")));
            Assert.False(eq.RenameProfile(1, eq._upCol[0]._label));
            Assert.True(eq.RenameProfile(1, "Heart"));
            eq.current = 1;
            eq.DeleteProfile(1);
            Assert.Equal(0, eq.current);
            Assert.Single(eq._upCol);
        }
    }
}
