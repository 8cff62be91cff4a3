using System.Windows;
using CSConfiguration;

namespace MercuryControl
{
    /// <summary>
    /// The input choices: Cylaro or another stethoscope.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Sets up the scope for the input chosen in cbAudioInput when that choice was made before
        /// ProgramInitDone (cbAudioInput_SelectionChanged skips it then). index is the position
        /// after the "Cylaro" item.
        /// </summary>
        public void MakeCylaroChoice(int index)
        {
            if (!(Audio.Steth is ISteth.Cylaro3200))
                Audio.Steth = Audio.CreateCylaroSteth();
            CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO;
        }

        public void MakeNonCylaroChoice(int index)
        {
            if (!(Audio.Steth is ISteth.PCPUSB))
                Audio.Steth = Audio.CreateRNKSteth();
            CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB;
        }

        /// <summary>
        /// Undoes AddCylaroTab (UI thread): empties the pin list and hides the Cylaro grid, so the
        /// next AddCylaroTab fills it again.
        /// </summary>
        private void ResetCylaroTabs()
        {
            cbCylaroPin.Items.Clear();
            gCylaro.Visibility = Visibility.Collapsed;
            _isCylaroSelected = false;
        }
    }
}
