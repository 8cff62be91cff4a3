/*
 * Runs a guided session as a sequence of steps (patient selection, worklist, vital signs, imaging,
 * EKG, stethoscope, dictation, SOAP report and report generation) inside a window that collapses
 * and expands. The WF* properties on the shared DicomPanelViewModel singleton say which steps are
 * enabled, and its CK* properties record which ones have been visited. Start opens the first
 * enabled step. Next marks the first enabled, unvisited step and calls that step's handler. Each
 * step handler checks the patient and session names, shows the step, tells WSRInterface the new
 * mode along with nextStep, and sets the mode label. AllVisited must run before nextStep is read,
 * because it recomputes nextStep and the Start/Next buttons.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
namespace CapSure2.Dicom {
  /// <summary>
  /// Interaction logic for WorkFlowControl.xaml
  /// </summary>
  public partial class WorkflowControl : Window {
    /// <summary>
    /// Height of the expanded window, in pixels. NavBarVisible adds or removes 45, and ShowWindow
    /// and HideWindow animate between this value and 30.
    /// </summary>
    double windowHeight = 280;
    /// <summary>
    /// Name of the first enabled step not yet visited, as rebuilt by AllVisited. It is empty when
    /// no steps remain or when no worklist is selected. It is sent with every SendModeToEncounter
    /// call and by StepComplete.
    /// </summary>
    public string nextStep = string.Empty;
    /// <summary>
    /// Set by UpdateNavSettings. While it is true, HideWindow skips telling the encounter to show
    /// its workflow button.
    /// </summary>
    bool noWorkflowSelected = true;
    public WorkflowControl() {
      InitializeComponent();
      // The height has to be set before UpdateNavSettings, which may call ShowWindow and animate
      // the window up to windowHeight.
      this.Height = windowHeight;
      UpdateNavSettings();
      btnClean.Visibility = Visibility.Visible;
    }
    /// <summary>
    /// Runs when the nav bar's visibility flips. For example, 280 becomes 325 when the bar is shown
    /// and goes back to 280 when it is hidden. ShowWindow then re-expands the window to the new
    /// height.
    /// </summary>
    private void NavBarVisible(object sender, DependencyPropertyChangedEventArgs e) { 
      if ((bool)e.NewValue==true) {
        windowHeight = windowHeight + 45;
        ShowWindow();
      } else{
        windowHeight = windowHeight - 45;
        ShowWindow();
      }
      // Re-evaluates the nav controls after the resize, and may collapse the window again if no
      // step is enabled.
      UpdateNavSettings(); 
    }
    private void UpdateNavSettings() {
      // If at least one step is enabled, the nav bar, Next, separator and session info are shown.
      // Otherwise they are hidden and the window collapses.
      if (DicomPanelViewModel.Instance.WFPatientSelection == Visibility.Visible ||
          DicomPanelViewModel.Instance.WFWorklistSelection == Visibility.Visible ||
          DicomPanelViewModel.Instance.WFVitalSigns == Visibility.Visible ||
          DicomPanelViewModel.Instance.WFImaging == Visibility.Visible ||
          DicomPanelViewModel.Instance.WFEKG == Visibility.Visible ||
          DicomPanelViewModel.Instance.WFStethoscope == Visibility.Visible ||
          DicomPanelViewModel.Instance.WFDictation == Visibility.Visible ||
          DicomPanelViewModel.Instance.WFSOAPReport == Visibility.Visible ||
          DicomPanelViewModel.Instance.WFGenerateReport == Visibility.Visible) {
        noWorkflowSelected = false;
        // ShowHide2 is visible only while the window is expanded, so the window is expanded only
        // when it is currently collapsed.
        if (ShowHide2.Visibility != Visibility.Visible) {
          ShowWindow();
        }
        navBar.Visibility = Visibility.Visible;
        Next.Visibility = Visibility.Visible;
        separator.Visibility = Visibility.Visible;
        sessionInfo.Visibility = Visibility.Visible;

      } else {
        noWorkflowSelected = true;
        navBar.Visibility = Visibility.Hidden;
        Next.Visibility = Visibility.Hidden;
        separator.Visibility = Visibility.Hidden;
        sessionInfo.Visibility = Visibility.Hidden;
        // ShowHide is visible only while the window is collapsed, so this avoids collapsing it a
        // second time.
        if (ShowHide.Visibility != Visibility.Visible) {
          HideWindow();
        }
      }      
    }
    // End session
    private void btnEndSession_Click(object sender, RoutedEventArgs e) {
      // Hides the view model's wfWin and gives focus to its owner before the session is ended
      // through the view model.
      DicomPanelViewModel.Instance.wfWin.Hide();
      DicomPanelViewModel.Instance.wfWin.Owner.Activate();
      DicomPanelViewModel.Instance.wfWin.Owner.Focus();
      DicomPanelViewModel.Instance.EndSessionOnEndSession();
    }
    // Discontinue Study
    private void btnDiscontinue_Click(object sender, RoutedEventArgs e) {
      // Uses the same hide-and-refocus sequence as End Session, then runs the view model's
      // discontinue command with no parameter.
      DicomPanelViewModel.Instance.wfWin.Hide();
      DicomPanelViewModel.Instance.wfWin.Owner.Activate();
      DicomPanelViewModel.Instance.wfWin.Owner.Focus();
      DicomPanelViewModel.Instance.DiscontinueCmd.Execute(null);
    }
    private void HandleF5Key(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
    }
    //Next Button
    private void btnNext_Click(object sender, RoutedEventArgs e) {
      // Move session window up if it is down.
      if (ShowHide2.Visibility == Visibility.Visible) {
        HideWindow();
      }
      // The branches test the steps in a fixed order and take the first one that is enabled and
      // not yet checked. The CK flag is set before AllVisited runs, so nextStep already points
      // past this step when the handler sends it. Example: patient selection is checked and vital
      // signs is enabled, so CKVitalSigns is set and vitalsSel_Click is called.
      if (DicomPanelViewModel.Instance.WFPatientSelection == Visibility.Visible && DicomPanelViewModel.Instance.CKPatientSelection != Visibility.Visible) {
        // PatientSelection is true only when the login is not anonymous and either PACS-only mode
        // is on or web services are available. Start and the patient button repeat the same test.
        if (DicomPanelViewModel.Instance.AnonLogin == false && (DicomPanelViewModel.Instance.PACSOnlyMode == true || DicomPanelViewModel.Instance.WebServicesAvailable == true))
          DicomPanelViewModel.Instance.PatientSelection = true;
        else
          DicomPanelViewModel.Instance.PatientSelection = false;
        DicomPanelViewModel.Instance.CKPatientSelection = Visibility.Visible;
        AllVisited();
        patientSel_Click(null, null);
      } else if (DicomPanelViewModel.Instance.WFWorklistSelection == Visibility.Visible && DicomPanelViewModel.Instance.CKWorklistSelection != Visibility.Visible) {
        DicomPanelViewModel.Instance.CKWorklistSelection = Visibility.Visible;
        AllVisited();
        worklistSel_Click(null, null);
      } else if (DicomPanelViewModel.Instance.WFVitalSigns == Visibility.Visible && DicomPanelViewModel.Instance.CKVitalSigns != Visibility.Visible) {
        DicomPanelViewModel.Instance.CKVitalSigns = Visibility.Visible;
        AllVisited();
        vitalsSel_Click(null, null);
      } else if (DicomPanelViewModel.Instance.WFImaging == Visibility.Visible && DicomPanelViewModel.Instance.CKImaging != Visibility.Visible) {
        AllVisited();
        imagingSel_Click(null, null);
      } else if (DicomPanelViewModel.Instance.WFEKG == Visibility.Visible && DicomPanelViewModel.Instance.CKEKG != Visibility.Visible) {
        DicomPanelViewModel.Instance.CKEKG = Visibility.Visible;
        AllVisited();
        ekgSel_Click(null, null);
      } else if (DicomPanelViewModel.Instance.WFStethoscope == Visibility.Visible && DicomPanelViewModel.Instance.CKStethoscope != Visibility.Visible) {
        DicomPanelViewModel.Instance.CKStethoscope = Visibility.Visible;
        AllVisited();
        stethSel_Click(null, null);
      } else if (DicomPanelViewModel.Instance.WFDictation == Visibility.Visible && DicomPanelViewModel.Instance.CKDictation != Visibility.Visible) {
        DicomPanelViewModel.Instance.CKDictation = Visibility.Visible;
        AllVisited();
        dictationSel_Click(null, null);
      } else if (DicomPanelViewModel.Instance.WFSOAPReport == Visibility.Visible && DicomPanelViewModel.Instance.CKSOAPReport != Visibility.Visible) {
        DicomPanelViewModel.Instance.CKSOAPReport = Visibility.Visible;
        AllVisited();
        soapSel_Click(null, null);
      } else if (DicomPanelViewModel.Instance.WFGenerateReport == Visibility.Visible && DicomPanelViewModel.Instance.CKGenerateReport != Visibility.Visible) {
        DicomPanelViewModel.Instance.CKGenerateReport = Visibility.Visible;
        AllVisited();
        reportSel_Click(null, null);
      } else {
        // No enabled step is left unvisited, so the Next button's state is refreshed and focus
        // goes back to wfWin's owner.
        AllVisited();
        DicomPanelViewModel.Instance.wfWin.Hide();
        DicomPanelViewModel.Instance.wfWin.Owner.Activate();
        DicomPanelViewModel.Instance.wfWin.Owner.Focus();
      }
    }//end Next button event
    //Start button clicked
    private void btnStart_Click(object sender, RoutedEventArgs e) {
      // Start hides itself, shows and enables Next, collapses the window, and then opens only the
      // first enabled step. These branches do not run the default-name check and do not call
      // SendModeToEncounter.
      btnStart.Visibility = Visibility.Hidden;
      btnNext.Visibility = Visibility.Visible; Next.Visibility = Visibility.Visible;
      btnNext.IsEnabled = true;
      HideWindow();
      if (DicomPanelViewModel.Instance.WFPatientSelection == Visibility.Visible){
        if (DicomPanelViewModel.Instance.AnonLogin == false && (DicomPanelViewModel.Instance.PACSOnlyMode == true || DicomPanelViewModel.Instance.WebServicesAvailable == true))
          DicomPanelViewModel.Instance.PatientSelection = true;
        else
          DicomPanelViewModel.Instance.PatientSelection = false;
        // Patient and worklist selection open a tab in wfWin. The later branches may hide wfWin
        // and start a device command instead.
        DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_PatientSelection);
      } else if (DicomPanelViewModel.Instance.WFWorklistSelection == Visibility.Visible) {
        DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
      } else if (DicomPanelViewModel.Instance.WFVitalSigns == Visibility.Visible) {
        DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_VitalSigns);
        DicomPanelViewModel.Instance.CKVitalSigns = Visibility.Visible;
      } else if (DicomPanelViewModel.Instance.WFImaging == Visibility.Visible) {
        DicomPanelViewModel.Instance.wfWin.Hide();
        DicomPanelViewModel.Instance.wfWin.Owner.Activate();
        DicomPanelViewModel.Instance.wfWin.Owner.Focus();
        DicomPanelViewModel.Instance.UserInterface.WorkSpaceManagerControl.ToolBar.ShowToolbar();
      } else if (DicomPanelViewModel.Instance.WFEKG == Visibility.Visible) {
        DicomPanelViewModel.Instance.CKEKG = Visibility.Visible;

        DicomPanelViewModel.Instance.wfWin.Hide();
        DicomPanelViewModel.Instance.wfWin.Owner.Activate();
        DicomPanelViewModel.Instance.wfWin.Owner.Focus();
        DicomPanelViewModel.Instance.StartECGCmd.Execute(null);
      } else if (DicomPanelViewModel.Instance.WFStethoscope == Visibility.Visible) {
        DicomPanelViewModel.Instance.CKStethoscope = Visibility.Visible;
        DicomPanelViewModel.Instance.wfWin.Hide();
        DicomPanelViewModel.Instance.wfWin.Owner.Activate();
        DicomPanelViewModel.Instance.wfWin.Owner.Focus();

        DicomPanelViewModel.Instance.StartStethCmd.Execute(null);
      } else if (DicomPanelViewModel.Instance.WFDictation == Visibility.Visible) {
        DicomPanelViewModel.Instance.CKDictation = Visibility.Visible;
        // Dictation only marks the step and shows a placeholder message.
        MessageBox.Show("Future Release");
      } else if (DicomPanelViewModel.Instance.WFSOAPReport == Visibility.Visible) {
        DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_SOAP);
        DicomPanelViewModel.Instance.CKSOAPReport = Visibility.Visible;
      } else if (DicomPanelViewModel.Instance.WFGenerateReport == Visibility.Visible) {
        DicomPanelViewModel.Instance.CKGenerateReport = Visibility.Visible;
        DicomPanelViewModel.Instance.GenerateReportCmd.Execute(null);
      }
      // Runs after the branch so that any CK flag set above is reflected in nextStep and in the
      // Start/Next visibility.
      AllVisited();
    }
    //Patient Selection button clicked
    private void patientSel_Click(object sender, RoutedEventArgs e) {
      // When IsNotVistA is false, this handler does nothing.
      if (DicomPanelViewModel.Instance.IsNotVistA) {
        if (DicomPanelViewModel.Instance.AnonLogin == false && (DicomPanelViewModel.Instance.PACSOnlyMode == true || DicomPanelViewModel.Instance.WebServicesAvailable == true))
          DicomPanelViewModel.Instance.PatientSelection = true;
        else
          DicomPanelViewModel.Instance.PatientSelection = false;
        AllVisited();
        DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_PatientSelection);
        btnNext.IsEnabled = true; Next.IsEnabled = true;
        HideWindow();
      }
    }
    //Worklist Selection button clicked
    private void worklistSel_Click(object sender, RoutedEventArgs e) {
      AllVisited();
      DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
      btnNext.IsEnabled = true; Next.IsEnabled = true;
      HideWindow();
    }
    //Vital Signs button clicked
    private void vitalsSel_Click(object sender, RoutedEventArgs e) {
      // A patient or session name starting with "(" counts as not yet chosen. In that case the
      // user is sent to the patient info tab (flagging CalledFromNewPatient) or to the worklist
      // tab, and the method returns before the step is checked or reported. The same guard opens
      // the SOAP, dictation, imaging, EKG and report handlers.
      if (IsDefaultPatientName(DicomPanelViewModel.Instance.WFPatientName) || IsDefaultSessionName(DicomPanelViewModel.Instance.WFSessionName)) {
        AllVisited();
        if (DicomPanelViewModel.Instance.IsNotVistA) {
          DicomPanelViewModel.Instance.CalledFromNewPatient = true;
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_PatientInfo);
        }else
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
        btnNext.IsEnabled = true; Next.IsEnabled = true;
        HideWindow();
        return;
      }
      // ckVitals is this window's own check mark. CKVitalSigns on the view model is set by the
      // Next and Start paths.
      ckVitals.Visibility = Visibility.Visible;
      // AllVisited runs before SendModeToEncounter so that nextStep names the step after this one.
      // For example, with a worklist selected and imaging enabled but unvisited, nextStep becomes
      // "Imaging".
      AllVisited();
      DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_VitalSigns);
      btnNext.IsEnabled = true; Next.IsEnabled = true;
      // The first argument is the mode name the encounter receives. The other handlers use
      // "SOAPReport", "Dictation", "Imaging", "ECGManager" and "ReportGeneration".
      WSRInterface.Instance.SendModeToEncounter("VitalSigns",nextStep);
      // The label comes from the translation dictionary and is empty if the lookup fails.
      DicomPanelViewModel.Instance.CurrentCapSureMode = GetLocalizedString("Vital_Signs");
      HideWindow();
    }
    //SOAP Report button clicked
    private void soapSel_Click(object sender, RoutedEventArgs e) {
      if (IsDefaultPatientName(DicomPanelViewModel.Instance.WFPatientName) || IsDefaultSessionName(DicomPanelViewModel.Instance.WFSessionName)) {
        AllVisited();
        if (DicomPanelViewModel.Instance.IsNotVistA) {
          DicomPanelViewModel.Instance.CalledFromNewPatient = true;
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_PatientInfo);
        }else
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
        btnNext.IsEnabled = true; Next.IsEnabled = true;
        HideWindow();
        return;
      }
      // Same order as the vital signs handler: check mark, AllVisited, tab, enable Next, notify
      // the encounter, set the label, collapse.
      ckSOAP.Visibility = Visibility.Visible;
      AllVisited();
      DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_SOAP);
      btnNext.IsEnabled = true; Next.IsEnabled = true;
      WSRInterface.Instance.SendModeToEncounter("SOAPReport",nextStep);
      DicomPanelViewModel.Instance.CurrentCapSureMode = GetLocalizedString("SOAP_Report");
      HideWindow();
    }
    //Dictation button clicked
    private void dictationSel_Click(object sender, RoutedEventArgs e){ 
      if (IsDefaultPatientName(DicomPanelViewModel.Instance.WFPatientName) || IsDefaultSessionName(DicomPanelViewModel.Instance.WFSessionName)) {
        AllVisited();
        if (DicomPanelViewModel.Instance.IsNotVistA) {
          DicomPanelViewModel.Instance.CalledFromNewPatient = true;
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_PatientInfo);
        }else
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
        btnNext.IsEnabled = true; Next.IsEnabled = true;
        HideWindow();
        return;
      }
      // Unlike the tab-based steps, dictation hides wfWin and returns focus to its owner before
      // notifying the encounter. It then shows a placeholder message.
      ckDictation.Visibility = Visibility.Visible;
      AllVisited();
      btnNext.IsEnabled = true;
      DicomPanelViewModel.Instance.wfWin.Hide();
      DicomPanelViewModel.Instance.wfWin.Owner.Activate();
      DicomPanelViewModel.Instance.wfWin.Owner.Focus();
      Next.IsEnabled = true;
      HideWindow();
      WSRInterface.Instance.SendModeToEncounter("Dictation",nextStep);
      DicomPanelViewModel.Instance.CurrentCapSureMode = GetLocalizedString("Dictation");
      MessageBox.Show("Future Release");
    }
    //Stethoscope
    private void stethSel_Click(object sender, RoutedEventArgs e) {
    }
    //Imaging button clicked
    private void imagingSel_Click(object sender, RoutedEventArgs e) {
      if (IsDefaultPatientName(DicomPanelViewModel.Instance.WFPatientName) || IsDefaultSessionName(DicomPanelViewModel.Instance.WFSessionName)) {
        AllVisited();
        if (DicomPanelViewModel.Instance.IsNotVistA) {
          DicomPanelViewModel.Instance.CalledFromNewPatient = true;
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_PatientInfo);
        }else
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
        btnNext.IsEnabled = true; Next.IsEnabled = true;
        HideWindow();
        return;
      }
      // Imaging opens no tab. It hides wfWin, focuses its owner, and shows the workspace toolbar
      // before reporting the mode.
      AllVisited();
      DicomPanelViewModel.Instance.wfWin.Hide();
      DicomPanelViewModel.Instance.wfWin.Owner.Activate();
      DicomPanelViewModel.Instance.wfWin.Owner.Focus();
	  btnNext.IsEnabled = true; Next.IsEnabled = true;
      HideWindow();
      DicomPanelViewModel.Instance.UserInterface.WorkSpaceManagerControl.ToolBar.ShowToolbar();
      WSRInterface.Instance.SendModeToEncounter("Imaging",nextStep);
      DicomPanelViewModel.Instance.CurrentCapSureMode = GetLocalizedString("Imaging");
    }
    //EKG button clicked
    private void ekgSel_Click(object sender, RoutedEventArgs e) {
      if (IsDefaultPatientName(DicomPanelViewModel.Instance.WFPatientName) || IsDefaultSessionName(DicomPanelViewModel.Instance.WFSessionName)) {
        AllVisited();
        if (DicomPanelViewModel.Instance.IsNotVistA) {
          DicomPanelViewModel.Instance.CalledFromNewPatient = true;
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_PatientInfo);
        }else
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
        btnNext.IsEnabled = true; Next.IsEnabled = true;
        return;
      }
      // The EKG mode is reported to the encounter before StartECGCmd runs. Nothing here collapses
      // the window.
      ckEKG.Visibility = Visibility.Visible;
      AllVisited();
      btnNext.IsEnabled = true; Next.IsEnabled = true;
      WSRInterface.Instance.SendModeToEncounter("ECGManager",nextStep);
      DicomPanelViewModel.Instance.CurrentCapSureMode = GetLocalizedString("ECG");
      DicomPanelViewModel.Instance.StartECGCmd.Execute(null);

    }
    //Report clicked
    private void reportSel_Click(object sender, RoutedEventArgs e) {
      if (IsDefaultPatientName(DicomPanelViewModel.Instance.WFPatientName) || IsDefaultSessionName(DicomPanelViewModel.Instance.WFSessionName) ) {
        AllVisited();
        if (DicomPanelViewModel.Instance.IsNotVistA) {
          DicomPanelViewModel.Instance.CalledFromNewPatient = true;
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_PatientInfo);
        }else
          DicomPanelViewModel.Instance.wfWin.ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
        btnNext.IsEnabled = true; Next.IsEnabled = true;
        HideWindow();
        return;
      }
      // The report mode is reported before GenerateReportCmd runs, and the window collapses last.
      ckReport.Visibility = Visibility.Visible;
      AllVisited();
      btnNext.IsEnabled = true; Next.IsEnabled = true;
      DicomPanelViewModel.Instance.wfWin.Hide();
      DicomPanelViewModel.Instance.wfWin.Owner.Activate();
      DicomPanelViewModel.Instance.wfWin.Owner.Focus();
      WSRInterface.Instance.SendModeToEncounter("ReportGeneration",nextStep);
      DicomPanelViewModel.Instance.CurrentCapSureMode = GetLocalizedString("Generate_Report");
      DicomPanelViewModel.Instance.GenerateReportCmd.Execute(null);
      HideWindow();
    }
    //Check if all the steps are completed
    public bool AllVisited() {
      // A step counts as enabled when its sel* control in this window is visible, and as visited
      // when its CK* property is Visible. Patient and worklist selection affect only the result,
      // never nextStep. The stethoscope is not checked at all.
      bool isAllVisited = true;
      // Cleared on every call so that a stale step name is never reported.
      nextStep = string.Empty;
      if (selPatient.Visibility == Visibility.Visible && DicomPanelViewModel.Instance.CKPatientSelection != Visibility.Visible) {
        isAllVisited = false;
      }
      if (selWorklist.Visibility == Visibility.Visible && DicomPanelViewModel.Instance.CKWorklistSelection != Visibility.Visible) {
        isAllVisited = false;
      }
      if (selVitals.Visibility == Visibility.Visible && DicomPanelViewModel.Instance.CKVitalSigns != Visibility.Visible) {
        isAllVisited = false;
        // nextStep is set only when a worklist is selected. The empty-string test keeps the
        // earliest unvisited step in the order vital signs, imaging, EKG, dictation, SOAP, report.
        if (DicomPanelViewModel.Instance.WorklistSelected && nextStep == string.Empty) {
          nextStep = "VitalSigns";
        }
      }
      if (selImaging.Visibility == Visibility.Visible && DicomPanelViewModel.Instance.CKImaging != Visibility.Visible) {
        isAllVisited = false;
        if (DicomPanelViewModel.Instance.WorklistSelected && nextStep == string.Empty) {
          nextStep = "Imaging";
        }
      }
      if (selEKG.Visibility == Visibility.Visible && DicomPanelViewModel.Instance.CKEKG != Visibility.Visible) {
        isAllVisited = false;
        if (DicomPanelViewModel.Instance.WorklistSelected && nextStep == string.Empty) {
          nextStep = "ECGManager";
        }
      }
      if (selDictation.Visibility == Visibility.Visible && DicomPanelViewModel.Instance.CKDictation != Visibility.Visible) {
        isAllVisited = false;
        if (DicomPanelViewModel.Instance.WorklistSelected && nextStep == string.Empty) {
          nextStep = "Dictation";
        }
      }
      if (selSOAP.Visibility == Visibility.Visible && DicomPanelViewModel.Instance.CKSOAPReport != Visibility.Visible) {
        isAllVisited = false;
        if (DicomPanelViewModel.Instance.WorklistSelected && nextStep == string.Empty) {
          nextStep = "SOAPReport";
        }
      }
      if (selReport.Visibility == Visibility.Visible && DicomPanelViewModel.Instance.CKGenerateReport != Visibility.Visible) {
        isAllVisited = false;
        if (DicomPanelViewModel.Instance.WorklistSelected && nextStep == string.Empty) {
          nextStep = "ReportGeneration";
        }
      }
      // Start is hidden in both cases. Next stays visible only while some step is still unvisited.
      if (isAllVisited) {
        btnStart.Visibility = Visibility.Hidden;
        btnNext.Visibility = Visibility.Hidden; Next.Visibility = Visibility.Hidden;
        nextStep = string.Empty;
      } else {
        btnStart.Visibility = Visibility.Hidden;
        btnNext.Visibility = Visibility.Visible; Next.Visibility = Visibility.Visible;
      }
      return isAllVisited;
    }
    // UI Element
    public System.Windows.UIElement Control {
      // Returns the window itself as a UIElement.
      get { return this; }
    }
    private void btnNext_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
      // Routes the mouse-up to the Next click handler. The step handlers never read their
      // arguments, so nulls are passed.
      btnNext_Click(null, null);
    }
    // Show/Hide session control window
    private void btnShowHide_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
      // Toggles the window. When expanding, AllVisited runs first so the buttons are current, and
      // the encounter is told the window expanded only if a client connection exists and an
      // encounter is running.
      if (ShowHide2.Visibility != Visibility.Visible) {
        AllVisited();
        ShowWindow();
        if (WSRInterface.Instance._ClientConnection != null && WSRInterface.Instance.IsEncounterRunning())
          WSRInterface.Instance._ClientConnection.SendWorkflowWindowExpanded();
      } else HideWindow();
    }
    /// <summary>
    /// The zero-length animation sets the height to 30 at once. While an animation holds Height,
    /// WPF gives the animated value precedence over any direct assignment to Height.
    /// </summary>
    public void HideWindow() {
      ShowHide.Visibility = Visibility.Visible;
      ShowHide2.Visibility = Visibility.Hidden;
      var animation = new DoubleAnimation();
      animation.From = windowHeight;
      animation.To = 30;
      animation.Duration = new Duration(TimeSpan.FromSeconds(0.0));
      this.BeginAnimation(Window.HeightProperty, animation);
      // A button content of "Restore" means the clean UI is active, so the whole window is hidden
      // as well as collapsed.
      if ((string)btnClean.Content=="Restore") {
        this.Visibility = Visibility.Hidden;
      }
      // The encounter is asked to show its workflow button only when some step is enabled, a
      // client connection exists and an encounter is running.
      if (noWorkflowSelected == false && WSRInterface.Instance._ClientConnection != null && WSRInterface.Instance.IsEncounterRunning()) {
        WSRInterface.Instance._ClientConnection.SendShowWorkflowButton();
      }
    }

    /// <summary>
    /// Returns true for names starting with "(". A null name throws from StartsWith.
    /// </summary>
    private bool IsDefaultPatientName(string patientName) {
      if (patientName.StartsWith("(")) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Uses the same "(" prefix test as IsDefaultPatientName, applied to the session name.
    /// </summary>
    private bool IsDefaultSessionName(string sessionName) {
      if (sessionName.StartsWith("(")) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Expands from 30 to the current windowHeight with an immediate animation. The window's
    /// Visibility is not changed here.
    /// </summary>
    public void ShowWindow() {
      ShowHide.Visibility = Visibility.Hidden;
      ShowHide2.Visibility = Visibility.Visible;
      var animation = new DoubleAnimation();
      animation.From = 30;
      animation.To = windowHeight;
      animation.Duration = new Duration(TimeSpan.FromSeconds(0.0));
      this.BeginAnimation(Window.HeightProperty, animation);
    }

    private void btnClean_Click(object sender, RoutedEventArgs e)
    {
      // The comparison is against the localized "Clean", while the other state uses the literal
      // "Restore", which HideWindow also tests. Entering clean mode hides this button and runs
      // CleanUICommand with true. Leaving it shows the button and runs the command with false.
      if ((string)btnClean.Content == GetLocalizedString("Clean")) {
        btnClean.Content = "Restore";
        btnClean.Visibility = Visibility.Hidden;
        DicomPanelViewModel.Instance.CleanUICommand.Execute(true);
      }
      else {
        btnClean.Content = GetLocalizedString("Clean");
        btnClean.Visibility = Visibility.Visible;
        DicomPanelViewModel.Instance.CleanUICommand.Execute(false);
      }
    }

    private void btnSwap_Click(object sender, RoutedEventArgs e) {
      // Sends a set-cameras request over WSRInterface's client connection.
      WSRInterface.Instance._ClientConnection.SendSetCamerasReq();
    }
    
    /// <summary>
    /// Refreshes nextStep and sends it to the client connection. An empty string is sent when
    /// nothing remains or no worklist is selected.
    /// </summary>
    public void StepComplete() {
      AllVisited();      
      WSRInterface.Instance._ClientConnection.SendNextStep(nextStep);
    }
    private string GetLocalizedString(string strName) {
      string localizedString = "";
      try {
        // Looks up the key "CapSure2:Translations:" plus strName through WPFLocalizeExtension. Any
        // exception during the lookup leaves the result as an empty string.
        var loc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:" + strName);
        loc.ResolveLocalizedValue(out localizedString);
      }
      catch {
        localizedString = "";
      }
      return localizedString;
    }

    private void Next_Click(object sender, RoutedEventArgs e) {
      // Forwards to btnNext_Click, in the same way as btnNext_MouseUp.
      btnNext_Click(null, null);
    }
  }
}
