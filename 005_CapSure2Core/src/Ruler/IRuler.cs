/*
 * Ruler overlay settings; origin and thickness are given as percentages.
 */
using System.Windows;

namespace CapSure2.Core.Ruler
{
	public interface IRuler
	{
		bool Visible { get; set; }
        Point OriginPointPercent { get; set; }
        double RulerThicknessPercent { get; set; }
	}
}
