/*
 * Groups a text path and a drawing path as logical children of one ObjectDraw element.
 */
using System.Windows;
using System.Windows.Shapes;
using CapSure2.Core.Annotation.Abstract;

namespace CapSure2.DrawingTool.Logic{
    public class DTElement:ObjectDraw{
        public DTElement(Path txtPath, Path drawPath) {
            AddLogicalChild(txtPath);
            AddLogicalChild(drawPath);
        }
    }
}
