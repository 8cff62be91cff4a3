/*
 * Describes drawing-tool entries for WPF binding and the measurement units used to label
 * distances. DrawingToolObject exposes tool type, tooltip and icon as dependency properties, so
 * bindings and styles can set them, plus a plain LocalizedName field. MeasureUnitDescription turns
 * a MeasureUnit value into a fixed short symbol and into singular and plural names looked up
 * through WPFLocalizeExtension. Its parameterless constructor instead fills AllUnits with one
 * description per enum value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;

namespace CapSure2.DrawingTool.Logic
{
    public class DrawingToolObject: DependencyObject
    {
       

        /// <summary>
        /// The registered name must match the ObjType wrapper for XAML and bindings, and the
        /// default is objType.None. Bindings call GetValue and SetValue directly, so the wrappers
        /// should hold no extra logic.
        /// </summary>
        public static readonly DependencyProperty ObjTypeProperty = DependencyProperty.Register(
            "ObjType",
            typeof(objType),
            typeof(DrawingToolObject),
            new UIPropertyMetadata(objType.None));

        public objType ObjType
        {
            get { return (objType)this.GetValue(ObjTypeProperty); }
            set { this.SetValue(ObjTypeProperty, value); }
        }

        /// <summary>
        /// Defaults to the empty string; IconImgSource below defaults to null.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register(
            "ToolTip",
            typeof(string),
            typeof(DrawingToolObject),
            new UIPropertyMetadata(""));

        public String ToolTip
        {
            get { return (string)this.GetValue(ToolTipProperty); }
            set { this.SetValue(ToolTipProperty, value); }
        }

        public static readonly DependencyProperty IconImgSourceProperty = DependencyProperty.Register(
            "IconImgSource",
            typeof(ImageSource),
            typeof(DrawingToolObject),
            new UIPropertyMetadata(null));

        public ImageSource IconImgSource
        {
            get { return (ImageSource)this.GetValue(IconImgSourceProperty); }
            set { this.SetValue(IconImgSourceProperty, value); }
        }

        /// <summary>
        /// A plain field, not a dependency property, so setting it does not notify bindings.
        /// </summary>
        public string LocalizedName;

        public DrawingToolObject()
        {
        }
    }

    public class MeasureUnitDescription
    {
        MeasureUnit um;

       

        public MeasureUnit UM
        {
            get
            {
                return um;
            }
        }

        /// <summary>
        /// The one-argument constructor starts these as empty strings, so a unit without a case
        /// keeps all three empty.
        /// </summary>
        string name, shortName, pluralName;

        public string Name
        {
            get
            {
                return name;
            }
        }


        public string PluralName
        {
            get
            {
                return pluralName;
            }
        }

        public string ShortName
        {
            get
            {
                return shortName;
            }
        }

        /// <summary>
        /// Filled only by the parameterless constructor. Each entry comes from the one-argument
        /// constructor, so its own AllUnits stays empty and construction does not recurse.
        /// </summary>
        public List<MeasureUnitDescription> AllUnits = new List<MeasureUnitDescription>();

        /// <summary>
        /// The instance built here has no unit or names of its own: UM is the enum's default value
        /// and the three strings stay null.
        /// </summary>
        public MeasureUnitDescription()
        {

            foreach (MeasureUnit mu in Enum.GetValues(typeof(MeasureUnit)))
            {
                this.AllUnits.Add(new MeasureUnitDescription(mu));
            }
        }

        public MeasureUnitDescription(MeasureUnit unit)
        {
            um = unit;
            this.name=this.pluralName=this.shortName="";
            // Each resource key is this prefix plus the English unit name, such as
            // "CapSure2:Translations:Meter" and "CapSure2:Translations:Meters"; some keys contain
            // spaces, such as "Astronomical Unit".
            String key = "CapSure2:Translations:";

            // Uses one extension per key: locExt resolves the singular into name and locExt2 the
            // plural into pluralName.
            WPFLocalizeExtension.Extensions.LocExtension locExt = new WPFLocalizeExtension.Extensions.LocExtension();
            WPFLocalizeExtension.Extensions.LocExtension locExt2 = new WPFLocalizeExtension.Extensions.LocExtension();

            switch (unit)
            {
                case MeasureUnit.Nanometer:
                    locExt.Key = key + "Nanometer";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Nanometers";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    // Short names are fixed literals and are not localized.
                    shortName = "nm";
                    break;
                case MeasureUnit.Micrometer:
                    locExt.Key = key + "Micrometer";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Micrometers";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "μ";
                    break;
                case MeasureUnit.Millimeter:
                    locExt.Key = key + "Millimeter";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Millimeters";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "mm";
                    break;
                case MeasureUnit.Centimeter:

                    locExt.Key = key + "Centimeter";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Centimeters";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "cm";
                    break;
                case MeasureUnit.Decimeter:

                    locExt.Key = key + "Decimeter";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Decimeters";
                    locExt2.ResolveLocalizedValue(out pluralName);
                    shortName = "dm";
                    break;
                case MeasureUnit.Meter:
                    
                    locExt.Key = key + "Meter";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Meters";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "m";
                    break;
                case MeasureUnit.Thousandth:

                    locExt.Key = key + "Thousandth";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Thousandths";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "thou";
                    break;
                case MeasureUnit.Kilometer:

                    locExt.Key = key + "Kilometer";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Kilometers";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "km";
                    break;
                case MeasureUnit.Inch:
                    
                    locExt.Key = key + "Inch";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Inches";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "in";
                    break;
                case MeasureUnit.Feet:

                    // Feet uses the same key for singular and plural, so both names resolve from
                    // one entry.
                    locExt.Key = key + "Feet";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Feet";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "ft";
                    break;
                case MeasureUnit.Yard:

                    locExt.Key = key + "Yard";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Yards";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "yd";
                    break;
                case MeasureUnit.Mile:

                    locExt.Key = key + "Mile";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Miles";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "mi";
                    break;
                case MeasureUnit.AstronomicalUnit:

                    locExt.Key = key + "Astronomical Unit";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Astronomical Units";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "ua";
                    break;
                case MeasureUnit.LightYear:
                    
                    locExt.Key = key + "Light Year";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Light Years";
                    locExt2.ResolveLocalizedValue(out pluralName);
                    
                    shortName = "ly";
                    break;
                case MeasureUnit.Pixel:

                    locExt.Key = key + "Pixel";
                    locExt.ResolveLocalizedValue(out name);

                    locExt2.Key = key + "Pixels";
                    locExt2.ResolveLocalizedValue(out pluralName);

                    shortName = "px";
                    break;

            }
        }
    }
}
