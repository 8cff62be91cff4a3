/*
 * Fills the panel's item list with seven drawing-tool entries, one for each shape or text tool.
 * Each entry carries its object type, an English tooltip, a localization name and an icon loaded
 * from the assembly's embedded images. Once all entries are added, each tooltip is replaced with a
 * live localized binding, so the panel's tooltips follow the current UI language.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using CapSure2.Core;
using CapSure2.DrawingTool.Logic;
using WPFLocalizeExtension.Extensions;
using WPFLocalizeExtension.Engine;

namespace CapSure2.DrawingTool.UI
{
    /// <summary>
    /// Interaction logic for ButtonsPanel.xaml
    /// </summary>
    public partial class ButtonsPanel : UserControl
    {
        public ButtonsPanel()
        {
			InitializeComponent();
			
			// Items appear in the order they are added here. The English ToolTip also serves as
			// the source of the translation key in the loop below.
			ButtonsStackPanel.Items.Add( new DrawingToolObject {
				ObjType = objType.PointerLineObject,
				ToolTip = "Pointer Line",
				LocalizedName = "Pointer_Line",
				IconImgSource = new ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/19.png") as ImageSource
			});

            ButtonsStackPanel.Items.Add( new DrawingToolObject {
				ObjType = objType.ArrowCappedLineObject,
				ToolTip = "Arrow Capped Line",
				LocalizedName = "Arrow_Capped_Line",
				IconImgSource = new ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/18.png") as ImageSource
			});

            ButtonsStackPanel.Items.Add( new DrawingToolObject {
				ObjType = objType.ExtensionCappedLineObject,
				ToolTip = "Extension Capped Line",
				LocalizedName = "Extension_Capped_Line",
				IconImgSource = new ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/17.png") as ImageSource
			});

            ButtonsStackPanel.Items.Add( new DrawingToolObject {
				ObjType = objType.ExtensionCappedSpaceObject,
				ToolTip = "Extension Capped Space",
				LocalizedName = "Extension_Capped_Space",
				IconImgSource = new ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/16.png") as ImageSource
			});

            ButtonsStackPanel.Items.Add( new DrawingToolObject {
				ObjType = objType.EllipseObject,
				ToolTip = "Ellipse",
				LocalizedName = "Ellipse",
				IconImgSource = new ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/20.png") as ImageSource
			});

            ButtonsStackPanel.Items.Add( new DrawingToolObject {
				ObjType = objType.RectangleObject,
				ToolTip = "Rectangle",
				LocalizedName = "Rectangle",
				IconImgSource = new ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/21.png") as ImageSource
			});
            ButtonsStackPanel.Items.Add( new DrawingToolObject {
                ObjType = objType.DynamicText,
                ToolTip = "Dynamic Text",
				LocalizedName = "Dynamic_Text",
                IconImgSource = new ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.DrawingTool;component/Images/11.png") as ImageSource
            });

            // Runs only after every entry exists. Each key comes from the English tooltip with
            // spaces turned into underscores, so "Arrow Capped Line" becomes "Arrow_Capped_Line".
            // For all seven entries this matches their LocalizedName.
            foreach(DrawingToolObject dto in ButtonsStackPanel.Items)
			{
				SetTooltip(dto, dto.ToolTip.ToString().Replace(" ", "_"));
			}
		}
		
		public void SetTooltip(DrawingToolObject dto, string key)
		{
			// The key is prefixed with the assembly and dictionary parts the localization library
			// expects. The binding then replaces the plain English tooltip set in the constructor.
			var loc = new LocExtension("CapSure2:Translations:" + key);
			loc.SetBinding(dto, DrawingToolObject.ToolTipProperty);
		}
    }
}
