/*
 * Builds one transparent canvas that carries four text labels (title, date, ruler and patient
 * name) over the current workspace, plus a right-panel control whose checkboxes and property
 * controls act on those same label objects. Init subscribes to the core's lifecycle events, so it
 * has to run before the core raises them. When services load, the class wires itself to the
 * workspace manager, adds the panel and looks for a ruler. When modules load, it restores the
 * labels and control values from the settings store under the group named by Name. On each
 * workspace switch the shared canvas is moved into the new workspace's annotation layer and sized
 * to it, and saving writes the same keys back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using CapSure2.Core;
using CapSure2.Core.Log;
using CapSure2.Core.Annotation.Abstract;
using CapSure2.Core.Annotation;
using CapSure2.Annotation.Objects;
using CapSure2.Core.SettingsPersistence;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.Panel;
using CapSure2.Core.UserInterface.WorkSpace;
using CapSure2.Core.Ruler;
using CapSure2.Core.Dicom.Interfaces;
using CapSure2.Core.Util;
using WPFLocalizeExtension.Extensions;

namespace CapSure2.Annotation
{
    [Export(typeof(IService))]
    internal class AnnotationService: IService, IModuleBase, IAnnotation
    {
        /// <summary>
        /// The one canvas shared by every workspace; it is moved into whichever workspace is
        /// current rather than being created per workspace.
        /// </summary>
        private Canvas                       annotationCanvas;
        private DateLabel                    dateObject;
        private AlignedStaticLabel           titleObject;
        private AlignedStaticLabel           rulerObject;
        private AlignedStaticLabel           patientObject;
        /// <summary>
        /// Set only in _core_OnServicesLoaded and used only by the workspace-change handler; it
        /// stays null if the logging service is not found there.
        /// </summary>
        private ILogger                      _logger;
        /// <summary>
        /// The ruler of the current workspace, or null until one is found; the ruler checkbox
        /// handlers act only on this reference.
        /// </summary>
        private IRuler                       ruler;
        private ICore                        _core;           
        private DrawingToolStaticSettingsControl staticLabelsActivationCtrl;
        /// <summary>
        /// Set in Init and used by the settings load and save paths.
        /// </summary>
        private ILogger                      logger;

        /// <summary>
        /// Also used as the settings group for every key that is read and written below.
        /// </summary>
        private string Name { get; set; }

        /// <summary>
        /// All four labels start hidden and are added to the canvas through their TextPath; their
        /// visibility is restored later from settings in _core_OnModulesLoaded.
        /// </summary>
        public AnnotationService()
        {
           Name = "CapSure2.Annotation"; 
           annotationCanvas = new Canvas();
           annotationCanvas.Opacity = 1;
           annotationCanvas.Background = Brushes.Transparent;
           // Disabling hit testing lets mouse input pass through the overlay to whatever lies
           // beneath it, and ClipToBounds keeps labels from drawing outside the layer.
           annotationCanvas.IsHitTestVisible = false;
           annotationCanvas.ClipToBounds = true;
          
           try
           {
               dateObject = new DateLabel();
           }
           catch(Exception e)
           {
               e.ToString();
           }
          
           // Date is pinned to the bottom and title to the top; the ruler and patient labels keep
           // AlignedStaticLabel's default vertical alignment.
           dateObject.VAlignement = AlignedStaticLabel.VAlign.Bottom;      
           dateObject.Extended = true;
           dateObject.Visible = false;
           annotationCanvas.Children.Add(dateObject.TextPath);
         
           titleObject = new AlignedStaticLabel();
           titleObject.VAlignement = AlignedStaticLabel.VAlign.Top;
           titleObject.Visible = false;
           annotationCanvas.Children.Add(titleObject.TextPath);

           rulerObject = new AlignedStaticLabel();
           rulerObject.Visible = false;
           annotationCanvas.Children.Add(rulerObject.TextPath);

           patientObject = new AlignedStaticLabel();
           patientObject.Visible = false;
           annotationCanvas.Children.Add(patientObject.TextPath);

           staticLabelsActivationCtrl = new DrawingToolStaticSettingsControl();
            
           // The control receives the same label instances, so changes made in the panel act
           // directly on the labels drawn on this canvas.
           staticLabelsActivationCtrl.TitleObject       = titleObject;    
           staticLabelsActivationCtrl.DateObject        = dateObject;
           staticLabelsActivationCtrl.RulerObject       = rulerObject;
           staticLabelsActivationCtrl.PatientNameObject = patientObject;
         
           // Only the ruler and patient checkboxes are handled here, because they switch objects
           // outside the canvas: the workspace ruler and the Dicom module's on-screen display.
           staticLabelsActivationCtrl.chkRuler.Checked         += new RoutedEventHandler(chkRuler_Checked);
           staticLabelsActivationCtrl.chkRuler.Unchecked       += new RoutedEventHandler(chkRuler_Unchecked);
           staticLabelsActivationCtrl.chkPatientName.Checked   += new RoutedEventHandler(chkPatientName_Checked);
           staticLabelsActivationCtrl.chkPatientName.Unchecked += new RoutedEventHandler(chkPatientName_Unchecked);
           staticLabelsActivationCtrl.StaticLabelProperties.TitleObject = titleObject;
           staticLabelsActivationCtrl.StaticLabelProperties.DateObject = dateObject;

           // The canvas size follows the annotation layer through bindings, so this handler runs
           // whenever the layer is resized.
           annotationCanvas.SizeChanged += new SizeChangedEventHandler(drawingCanvas_SizeChanged);
           staticLabelsActivationCtrl.StaticLabelProperties.BindControls();
        }
     
        private void drawingCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {        
            if(titleObject != null)
            {   
                string s = titleObject.Text;            
                // Clearing the text first turns the second assignment into a real change of value,
                // so whatever the label recomputes on a text change runs again for the new canvas
                // size; only the title is refreshed this way.
                titleObject.Text = String.Empty; 
                titleObject.Text = s;                                                          
            }
        }

        #region IModuleBase implementation
        string IModuleBase.Name
        {
            // Returns the same string the constructor stores in Name, which is also the logger
            // name.
            get { return "CapSure2.Annotation"; }
        }

        void IModuleBase.Init(ICore core)
        {
            _core = core;
            // Each handler below is called only if it has been subscribed here, so nothing is
            // loaded, saved or wired before Init runs.
            _core.OnServicesLoaded += new EventHandler(_core_OnServicesLoaded);
            _core.OnModulesLoaded  += new EventHandler(_core_OnModulesLoaded);
            _core.OnShutDown       += new EventHandler(_core_OnShutDown);
            _core.OnSaveSettings   += new EventHandler(_core_OnSaveSettings);

            // The logger is taken from the logging service by module name and is used by the later
            // settings handlers.
            var loggerManagerSvc = _core.ServiceManager.GetService("CapSure2.Logging") as ILoggerManagerService;

            logger = loggerManagerSvc.GetLogger(((IModuleBase)this).Name);
            logger.Info("Service Initialized");
           
        }

        private void _core_OnShutDown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A missing key comes back as null and GetValueOrDefault turns it into false or 0, so on a
        /// first run every label stays hidden and each combo box selects index 0. For example, with
        /// no "show_date" key, chkDateLabel ends up unchecked and the date label stays hidden.
        /// </summary>
        private void _core_OnModulesLoaded(object sender, EventArgs e)
        {
            try
            {
                var settings   = _core.ServiceManager.GetService("CapSure2.SettingsPersistence") as ISettingsPersistence;

                string labelText = settings.GetDataRef<string>(Name, "frame_label");
            
                // The text box gets the stored text unchanged, even when it is empty; only the
                // title below falls back to a default.
                staticLabelsActivationCtrl.StaticLabelProperties.txtStaticText.Text = labelText;
                
                if (!string.IsNullOrEmpty(labelText))
                {
                    NameLabelText = labelText;
                }
                else
                {
                    // If no label text is stored, the title shows the localized "Untitled", or an
                    // empty string when the lookup fails.
                    NameLabelText = GetLocalizedString("Untitled");
                }             
               
                bool show_patient   = settings.GetDataVal<bool>(Name, "show_patient").GetValueOrDefault();
               
                var iPatient = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
                var UiSettings = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;

                // The patient checkbox and label are restored only when the Dicom module is
                // present; otherwise they keep their constructor state, which is hidden.
                if (iPatient != null) 
                {   
                    iPatient.DisplayOSD = show_patient;
                    staticLabelsActivationCtrl.chkPatientName.IsChecked = show_patient;
                    patientObject.Visible                               = show_patient;
                }
     
                bool show_ruler     = settings.GetDataVal<bool>(Name, "show_ruler").GetValueOrDefault();

                staticLabelsActivationCtrl.chkRuler.IsChecked = show_ruler;
                rulerObject.Visible                           = show_ruler;

                bool show_date      = settings.GetDataVal<bool>(Name, "show_date").GetValueOrDefault();

                staticLabelsActivationCtrl.chkDateLabel.IsChecked = show_date;
                dateObject.Visible                                = show_date;

                bool show_label = settings.GetDataVal<bool>(Name, "show_label").GetValueOrDefault();

             
                staticLabelsActivationCtrl.chkNameLabel.IsChecked = show_label;
                titleObject.Visible                               = show_label;

                // Font family, size and colour are stored as combo box indexes rather than values,
                // so they depend on the item order in those lists.
                staticLabelsActivationCtrl.StaticLabelProperties.btnBold.IsChecked   = settings.GetDataVal<bool>(Name, "bold_pressed").GetValueOrDefault();
                staticLabelsActivationCtrl.StaticLabelProperties.btnItalic.IsChecked = settings.GetDataVal<bool>(Name, "italic_pressed").GetValueOrDefault();

                int fontfamily = settings.GetDataVal<int>(Name, "font_family").GetValueOrDefault();
                staticLabelsActivationCtrl.StaticLabelProperties.cboFontFamily.SelectedIndex = fontfamily;
                              
                int fontsize   = settings.GetDataVal<int>(Name, "font_size").GetValueOrDefault();
                staticLabelsActivationCtrl.StaticLabelProperties.cboFontSize.SelectedIndex = fontsize;

                int drawingColor = settings.GetDataVal<int>(Name, "drawing_color").GetValueOrDefault();
                staticLabelsActivationCtrl.StaticLabelProperties.cboDrawingColor.SelectedIndex = drawingColor;

                // Each radio button has its own stored flag; if both flags in a pair are false,
                // neither button in that pair is checked.
                bool local_time = settings.GetDataVal<bool>(Name, "local_timezone").GetValueOrDefault();

                staticLabelsActivationCtrl.StaticLabelProperties.RbtnLocalTime.IsChecked = local_time;

                bool utc_time = settings.GetDataVal<bool>(Name, "utc_timezone").GetValueOrDefault();
  
                staticLabelsActivationCtrl.StaticLabelProperties.RbtnUTC.IsChecked = utc_time;


                bool ext_time = settings.GetDataVal<bool>(Name, "extended_time").GetValueOrDefault();

                staticLabelsActivationCtrl.StaticLabelProperties.rBtnExtended.IsChecked = ext_time;
        

                bool abv_time = settings.GetDataVal<bool>(Name, "abbreviated_time").GetValueOrDefault();
                
                staticLabelsActivationCtrl.StaticLabelProperties.rBtnAbbrv.IsChecked = abv_time;

                bool show_fractions = settings.GetDataVal<bool>(Name, "show_fractions").GetValueOrDefault();
                
                staticLabelsActivationCtrl.StaticLabelProperties.chkShowFractions.IsChecked = show_fractions;

                bool align_left     = settings.GetDataVal<bool>(Name, "alignment_left").GetValueOrDefault();
              
                staticLabelsActivationCtrl.StaticLabelProperties.rBtnLeft.IsChecked = align_left;

                bool align_right    = settings.GetDataVal<bool>(Name, "alignment_right").GetValueOrDefault();

                staticLabelsActivationCtrl.StaticLabelProperties.rBtnRight.IsChecked = align_right;

                bool align_center   = settings.GetDataVal<bool>(Name, "alignment_center").GetValueOrDefault();

                staticLabelsActivationCtrl.StaticLabelProperties.rBtnCenter.IsChecked = align_center;
              
                // Called only after every control above has been given its restored value.
                staticLabelsActivationCtrl.Bind();
            }
            catch(Exception exp)
            {
                // An exception here stops the restore partway through; settings applied before the
                // failure stay in effect.
                logger.Error("Error to load Annotation settings" + exp.Message);
            }

            
        }
        
        /// <summary>
        /// Writes the same keys that _core_OnModulesLoaded reads, but does not call
        /// settings.SaveSettings(); SaveSettings below writes the same values and then calls it.
        /// </summary>
        private void _core_OnSaveSettings(object sender, EventArgs e)
        {
            try
            {
                if (logger != null)
                {
                    logger.Debug("Annotation: OnSaveSettings started");
                   

                }

                var settings = _core.ServiceManager.GetService("CapSure2.SettingsPersistence") as ISettingsPersistence;
                // The title text is saved under "frame_label", so on the next load the "Untitled"
                // fallback is used only if this text is empty.
                settings.SetDataRef<string>(Name, "frame_label", NameLabelText);
                settings.SetDataVal<bool>(Name, "show_label", titleObject.Visible);
                settings.SetDataVal<bool>(Name, "show_date", dateObject.Visible);
                settings.SetDataVal<bool>(Name, "show_ruler", rulerObject.Visible);
                // The patient flag is taken from the checkbox, while title, date and ruler are
                // taken from their labels' Visible state.
                settings.SetDataVal<bool>(Name, "show_patient", staticLabelsActivationCtrl.chkPatientName.IsChecked);
                settings.SetDataVal<bool>(Name, "bold_pressed", staticLabelsActivationCtrl.StaticLabelProperties.btnBold.IsChecked);
                settings.SetDataVal<bool>(Name, "italic_pressed", staticLabelsActivationCtrl.StaticLabelProperties.btnItalic.IsChecked);
                // SelectedIndex is -1 when nothing is selected, and that value is stored and then
                // restored on the next load.
                settings.SetDataVal<int>(Name, "font_family", staticLabelsActivationCtrl.StaticLabelProperties.cboFontFamily.SelectedIndex);
                settings.SetDataVal<int>(Name, "font_size", staticLabelsActivationCtrl.StaticLabelProperties.cboFontSize.SelectedIndex);
                settings.SetDataVal<int>(Name, "drawing_color", staticLabelsActivationCtrl.StaticLabelProperties.cboDrawingColor.SelectedIndex);

                settings.SetDataVal<bool>(Name, "local_timezone", staticLabelsActivationCtrl.StaticLabelProperties.RbtnLocalTime.IsChecked);
                settings.SetDataVal<bool>(Name, "utc_timezone", staticLabelsActivationCtrl.StaticLabelProperties.RbtnUTC.IsChecked);
                settings.SetDataVal<bool>(Name, "extended_time", staticLabelsActivationCtrl.StaticLabelProperties.rBtnExtended.IsChecked);
                settings.SetDataVal<bool>(Name, "abbreviated_time", staticLabelsActivationCtrl.StaticLabelProperties.rBtnAbbrv.IsChecked);
                settings.SetDataVal<bool>(Name, "show_fractions", staticLabelsActivationCtrl.StaticLabelProperties.chkShowFractions.IsChecked);
                settings.SetDataVal<bool>(Name, "alignment_left", staticLabelsActivationCtrl.StaticLabelProperties.rBtnLeft.IsChecked);
                settings.SetDataVal<bool>(Name, "alignment_right", staticLabelsActivationCtrl.StaticLabelProperties.rBtnRight.IsChecked);
                settings.SetDataVal<bool>(Name, "alignment_center", staticLabelsActivationCtrl.StaticLabelProperties.rBtnCenter.IsChecked);

              
                if (logger != null)
                {
                    logger.Debug("Annotation: OnSaveSettings complete");

                }
            }
            catch (Exception exp)
            {
                logger.Error("Failed to save Annotation settings" + exp.Message);
            }


        }

        /// <summary>
        /// Public path that writes every annotation key and then asks the settings service to save
        /// them; the key list has to stay in step with both the load and the event-driven save.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                if (logger != null)
                {
                    logger.Debug("Annotation: SaveSettings started");
                }

                var settings = _core.ServiceManager.GetService("CapSure2.SettingsPersistence") as ISettingsPersistence;
                settings.SetDataRef<string>(Name, "frame_label", NameLabelText);
                settings.SetDataVal<bool>(Name, "show_label", titleObject.Visible);
                settings.SetDataVal<bool>(Name, "show_date", dateObject.Visible);
                settings.SetDataVal<bool>(Name, "show_ruler", rulerObject.Visible);
                settings.SetDataVal<bool>(Name, "show_patient", staticLabelsActivationCtrl.chkPatientName.IsChecked);
                settings.SetDataVal<bool>(Name, "bold_pressed", staticLabelsActivationCtrl.StaticLabelProperties.btnBold.IsChecked);
                settings.SetDataVal<bool>(Name, "italic_pressed", staticLabelsActivationCtrl.StaticLabelProperties.btnItalic.IsChecked);
                settings.SetDataVal<int>(Name, "font_family", staticLabelsActivationCtrl.StaticLabelProperties.cboFontFamily.SelectedIndex);
                settings.SetDataVal<int>(Name, "font_size", staticLabelsActivationCtrl.StaticLabelProperties.cboFontSize.SelectedIndex);
                settings.SetDataVal<int>(Name, "drawing_color", staticLabelsActivationCtrl.StaticLabelProperties.cboDrawingColor.SelectedIndex);

                settings.SetDataVal<bool>(Name, "local_timezone", staticLabelsActivationCtrl.StaticLabelProperties.RbtnLocalTime.IsChecked);
                settings.SetDataVal<bool>(Name, "utc_timezone", staticLabelsActivationCtrl.StaticLabelProperties.RbtnUTC.IsChecked);
                settings.SetDataVal<bool>(Name, "extended_time", staticLabelsActivationCtrl.StaticLabelProperties.rBtnExtended.IsChecked);
                settings.SetDataVal<bool>(Name, "abbreviated_time", staticLabelsActivationCtrl.StaticLabelProperties.rBtnAbbrv.IsChecked);
                settings.SetDataVal<bool>(Name, "show_fractions", staticLabelsActivationCtrl.StaticLabelProperties.chkShowFractions.IsChecked);
                settings.SetDataVal<bool>(Name, "alignment_left", staticLabelsActivationCtrl.StaticLabelProperties.rBtnLeft.IsChecked);
                settings.SetDataVal<bool>(Name, "alignment_right", staticLabelsActivationCtrl.StaticLabelProperties.rBtnRight.IsChecked);
                settings.SetDataVal<bool>(Name, "alignment_center", staticLabelsActivationCtrl.StaticLabelProperties.rBtnCenter.IsChecked);


                // This call is the only difference from _core_OnSaveSettings.
                settings.SaveSettings();

                if (logger != null)
                {
                    logger.Debug("Annotation: SaveSettings complete");
                }
            }
            catch (Exception exp)
            {
                logger.Error("Failed to save Annotation settings" + exp.Message);
            }


        }   



        #endregion

        /// <summary>
        /// Adopts a ruler that registers after the workspace was first seen, but only from an
        /// occupied workspace. It does not apply the checkbox state to that ruler; the next toggle
        /// of the checkbox does.
        /// </summary>
        void MainWorkSpace_InterfaceRegistered(IQueryableObject obj, Type t)
        {
            if (t == typeof(IRuler))
                if (obj is IWorkSpace)
                        if ((obj as IWorkSpace).State == WorkSpaceState.Occupied)
                        {
                            ruler = (obj as IWorkSpace).QueryInterface<IRuler>() as IRuler;
                        }
        }


         private void WorkSpaceManager_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.NewItems != null)
            {
                foreach (IWorkSpace o in e.NewItems)
                {
                    // Only workspaces that are not empty get the registration handler; each new
                    // item is cast to IWorkSpace.
                    if (!o.IsEmpty()) o.InterfaceRegistered += new InterfaceRegisteredDelegate(MainWorkSpace_InterfaceRegistered);
                }
            }        
        }
       

         private void WorkSpaceManager_WorkSpaceChanged(IWorkSpace oldWS, IWorkSpace newWS)
         {
             try
             {
                 // The canvas is first taken out of the previous workspace's layer so that the
                 // shared canvas is not left in two layers at once.
                 if (oldWS != null)
                 {
                     oldWS.AnnotationLayer.Content = null;
                 }

                 if (newWS != null)
                 {                
                     if (!newWS.IsEmpty())
                     {
                         var manager = _core.ServiceManager.GetService("CapSure2.UserInterface");
                        
                         // One-way bindings make the canvas follow the layer's size, which in turn
                         // raises SizeChanged and re-lays out the title.
                         Binding widthBinding = new Binding();

                         widthBinding.Source = newWS.AnnotationLayer;
                         widthBinding.Path = new PropertyPath("Width");
                         widthBinding.Mode = BindingMode.OneWay;
                         annotationCanvas.SetBinding(Canvas.WidthProperty, widthBinding);

                         Binding heightBinding = new Binding();

                         heightBinding.Source = newWS.AnnotationLayer;
                         heightBinding.Path = new PropertyPath("Height");
                         heightBinding.Mode = BindingMode.OneWay;
                         annotationCanvas.SetBinding(Canvas.HeightProperty, heightBinding);


                         // If the new workspace is empty, the canvas is not placed anywhere and
                         // ruler keeps its previous value.
                         newWS.AnnotationLayer.Content = annotationCanvas;

                         // The new workspace's ruler replaces the stored one, possibly with null,
                         // and is shown or hidden to match the ruler checkbox.
                         ruler = newWS.QueryInterface<IRuler>();
                         if (ruler != null)
                         {
                             ruler.Visible = staticLabelsActivationCtrl.chkRuler.IsChecked.Value;
                         }
                     }
                 }
             }

             catch (Exception e)
             {
                 if (_logger != null) _logger.Error(e.ToString());
             }
             
         }

         /// <summary>
         /// Gives callers the single shared overlay canvas.
         /// </summary>
         public Canvas AnnotationCanvas
         {
             get { return annotationCanvas; }
         }

             
         /// <summary>
         /// Reads and writes the title label's text directly; this is the value persisted as
         /// "frame_label".
         /// </summary>
         public string NameLabelText
         {
             get { return titleObject.Text; }
             set { titleObject.Text = value; }
         }

         /// <summary>
         /// Selects by item, not by index, so the size has to equal one of cboFontSize's items.
         /// </summary>
         public void SetFontSize(double size)
         {
             staticLabelsActivationCtrl.StaticLabelProperties.cboFontSize.SelectedItem = size;
         }

         private void chkPatientName_Unchecked(object sender, RoutedEventArgs e)
         {

             if (e.OriginalSource is CheckBox)
             {
                 CheckBox source = e.OriginalSource as CheckBox;

                 // The source name is checked as well as the type, so only a CheckBox named
                 // chkPatientName changes the Dicom display; the module is looked up again on each
                 // toggle and nothing happens without it.
                 if (source.Name == "chkPatientName")
                 {
                    
                     var iPatient = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
                     
                     if (iPatient != null)
                     {
                         iPatient.DisplayOSD = false;
                     }
                 }                
             }
         }

         private void chkPatientName_Checked(object sender, RoutedEventArgs e)
         {

             if (e.OriginalSource is CheckBox)
             {
                 CheckBox source = e.OriginalSource as CheckBox;

                 // Same checks as the unchecked handler; a match turns the Dicom on-screen display
                 // on.
                 if (source.Name == "chkPatientName")
                 {
                     var iPatient = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;

                     if (iPatient != null)
                     {
                         iPatient.DisplayOSD = true;
                     }
                 }
             }
         }
        

        /// <summary>
        /// Does nothing until a ruler has been found for the current workspace.
        /// </summary>
        private void chkRuler_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ruler != null)
            {
                if (ruler.Visible == true)
                {
                    ruler.Visible = false;
                }
            }
        }

        private void chkRuler_Checked(object sender, RoutedEventArgs e)
        {
            if (ruler != null)
            {
                if (ruler.Visible == false)
                {
                    ruler.Visible = true;
                }
            }
        }

        /// <summary>
        /// Hands the core to the panel, takes a logger and wires the workspace events. It then
        /// syncs the main workspace's ruler if that ruler already exists, or otherwise waits for it
        /// to register, and finally adds the panel to the right side of the UI.
        /// </summary>
        void _core_OnServicesLoaded(object sender, EventArgs e)
        {

            staticLabelsActivationCtrl.core = _core;

            var loggerService = _core.ServiceManager.GetServiceType<ILoggerManagerService>("CapSure2.Logging");
            if(loggerService != null)
                _logger = loggerService.GetLogger(Name);

           
            var mainWorkSpaceManager = (_core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface);
            // The date label gets the user-interface service here, so it has no reference to it
            // before services are loaded.
            dateObject.ui = mainWorkSpaceManager;
            mainWorkSpaceManager.WorkSpaceManagerControl.WorkSpaceManager.WorkSpaceChanged += new WorkSpaceChangedEventHandler(WorkSpaceManager_WorkSpaceChanged);
            mainWorkSpaceManager.WorkSpaceManagerControl.WorkSpaceManager.CollectionChanged += new NotifyCollectionChangedEventHandler(WorkSpaceManager_CollectionChanged);
            
           
           
            //Setup default ruler
            if (!mainWorkSpaceManager.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.IsEmpty())
            {
                // A non-empty main workspace may already expose its ruler; if so, its visibility
                // is taken from the checkbox straight away.
                ruler = mainWorkSpaceManager.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.QueryInterface<IRuler>();

                if (ruler != null)
                {
                    ruler.Visible = staticLabelsActivationCtrl.chkRuler.IsChecked.Value;
                }
                else
                {
                    // No ruler yet, so the main workspace is watched until an IRuler registers.
                    mainWorkSpaceManager.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.InterfaceRegistered += new InterfaceRegisteredDelegate(MainWorkSpace_InterfaceRegistered);
                }
            }
            mainWorkSpaceManager.RightPanel.Add(staticLabelsActivationCtrl);

        }


        /// <summary>
        /// Resolves a translation key through WPFLocalizeExtension, using its assembly, dictionary
        /// and key form. For "Untitled" the key is "CapSure2:Translations:Untitled".
        /// </summary>
        private string GetLocalizedString(string strName)
        {
            string ret = "";
            try
            {
                var lex = new LocExtension("CapSure2:Translations:" + strName);
                lex.ResolveLocalizedValue<string>(out ret);
            }
            catch
            {
                // Any failure during lookup yields an empty string instead of an exception.
                ret = "";
            }

            return ret;
        }
    }
}
