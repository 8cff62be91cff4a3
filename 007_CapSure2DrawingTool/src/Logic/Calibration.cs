/*
 * Stores a named calibration as WPF dependency properties so UI elements can bind to and change
 * it. It holds a display name, a measurement unit and two scale factors, and ToString joins them
 * into a single label. The defaults are "Untitled", the pixel unit and 1.0 for both factors.
 */
using System.Windows;

namespace CapSure2.DrawingTool.Logic {
    public class Calibration : DependencyObject , Interfaces.ICalibrable {

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof (string), typeof (Calibration), new UIPropertyMetadata("Untitled"));

        public string Name {
            get { return ((string) (GetValue(NameProperty))); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// The default is one MeasureUnitDescription object created once at registration, so every
        /// Calibration that never sets MeasureUnit reads that same instance.
        /// </summary>
        public static readonly DependencyProperty MeasureUnitProperty =
            DependencyProperty.Register("MeasureUnit", typeof (MeasureUnitDescription), typeof (Calibration), new UIPropertyMetadata(new MeasureUnitDescription(Logic.MeasureUnit.Pixel)));

        public MeasureUnitDescription MeasureUnit {
            get { return ((MeasureUnitDescription) (GetValue(MeasureUnitProperty))); }
            set { SetValue(MeasureUnitProperty, value); }
        }

        public static readonly DependencyProperty CalibrationFactorProperty1 =
            DependencyProperty.Register("CalibrationFactor1", typeof (double), typeof (Calibration), new UIPropertyMetadata(1.0));

        public double CalibrationFactor1 {
            get { return ((double) (GetValue(CalibrationFactorProperty1))); }
            set { SetValue(CalibrationFactorProperty1, value); }
        }

        public static readonly DependencyProperty CalibrationFactorProperty2 =
            DependencyProperty.Register("CalibrationFactor2", typeof (double), typeof (Calibration), new UIPropertyMetadata(1.0));

        public double CalibrationFactor2 {
            get { return ((double) (GetValue(CalibrationFactorProperty2))); }
            set { SetValue(CalibrationFactorProperty2, value); }
        }

        /// <summary>
        /// With all defaults this gives "Untitled 1 px 1 " followed by the pixel unit's short name.
        /// A null MeasureUnit makes the call throw.
        /// </summary>
        public override string ToString() {
            return Name+" "+CalibrationFactor1+ " px " + CalibrationFactor2 + " " + MeasureUnit.ShortName;
        }

    }
}
