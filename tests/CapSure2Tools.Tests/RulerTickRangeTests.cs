using CapSure2.Ruler.Model;
using Xunit;

namespace CapSure2Tools.Tests
{
    public class RulerTickRangeTests
    {
        // PanZoomRuler: first tick = Floor(Padding / Zoom, step), last = first + Floor(Distance / Zoom, step);
        // ConcreteRuler: last = first + Ceiling(Distance, step), one full step past the edge.
        [Fact]
        public void TickRange_StartsOnStepBelowPan_EndsOneStepPastExactEdge()
        {
            Assert.Equal(120.0, HelpFunctions.Floor(250.0 / 2.0, 10.0));
            Assert.Equal(30.0, HelpFunctions.Ceiling(20.0, 10.0));
        }
    }
}
