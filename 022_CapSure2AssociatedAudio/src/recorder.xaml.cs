using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Shapes;
using CapSure2.AssociatedAudio.Converters;
using CapSure2.AssociatedAudio.Interfaces;
using CapSure2.AssociatedAudio.Model;
using CapSure2.Core;

namespace CapSure2.AssociatedAudio
{
    public partial class Recorder : Window
    {
        private IAudioRecorder recorder;
        private IAudioPlayer player;
        private string filePath;
        private bool playStarted;
        private bool recStarted;
        private bool dirtyFile;

        /// <summary>
        /// Ruta de archivo temporal
        /// </summary>
        private string temporaryfilePath;

        /// <summary>
        /// Constructor del recorder
        /// </summary>
        /// <param name="filePath">Ruta del archivo definitivo </param>
        public Recorder(string filePath)
        {
            // Any failure here is passed on to the caller, so the window never opens with recorder,
            // player or the temporary path left null.
            try
            {
                this.filePath = filePath;
                InitializeComponent();
                recorder = new TimeAudioRecorderDecorator(new AudioRecorderImp());
                player = new TimeAudioPlayerDecorator(new AudioPlayerImpl());
                // GetTempFileName creates an empty file; it is deleted and ".wav" appended so the
                // working copy gets a fresh name with a wav extension.
                temporaryfilePath = System.IO.Path.GetTempFileName();
                System.IO.File.Delete(temporaryfilePath);
                temporaryfilePath += ".wav";
                // An existing final file is copied into the temporary one so it can be played back
                // before anything new is recorded.
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Copy(filePath, temporaryfilePath);
                    btnPlay.IsEnabled = true;
                }
                sliderProgress.Minimum = 0;
                // Placeholder range of one hour in seconds; BindRecorder and BindPlayer replace it
                // once a source is bound.
                sliderProgress.Maximum = 60 * 60;
                player.OnNotify += new NotifyHandler(player_OnNotify);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The temporary wav is only removed when the finalizer runs, not when the window closes.
        /// </summary>
        ~Recorder()
        {
            if (System.IO.File.Exists(temporaryfilePath))
            {
                System.IO.File.Delete(temporaryfilePath);
            }
        }

        /// <summary>
        /// Manejador del evento que indica que la reproducción del fichero de audio ha terminado
        /// </summary>
        /// <param name="handle">Dispositivo que genera el evento</param>
        /// <param name="message">Mensaje asociado al evento</param>
        private void player_OnNotify(IAudioPlayer handle, NotifyMessage message)
        {
            // Clearing the flag makes the next Play reload the file instead of resuming a finished
            // playback.
            playStarted = false;
        }

        /// <summary>
        /// Manejador del inicio del proceso de grabacion.
        /// </summary>
        /// <param name="sender">Objeto del control que responde al evento</param>
        /// <param name="e">Argumentos del evento</param>
        private void btnRecord_Checked(object sender, RoutedEventArgs e)
        {
            // Playback is closed before recording so both never use the audio file at once; Play
            // stays disabled until Stop saves the take.
            player.Close();
            btnPlay.IsEnabled = false;
            // The first check starts a new take and binds the display to it; later checks resume
            // the paused take.
            if (!recStarted)
            {
                recorder.StartRecording();
                recStarted = true;
                BindRecorder();
            }
            else
            {
                recorder.ResumeRecording();
            }
            // Marks the take as unsaved so closing the window offers to keep it.
            dirtyFile = true;
        }

        /// <summary>
        /// Manejador de pausa de grabación
        /// </summary>
        /// <param name="sender">Objeto del control que responde al evento</param>
        /// <param name="e">Argumentos del evento</param>
        private void btnRecord_Unchecked(object sender, RoutedEventArgs e)
        {
            recorder.PauseRecording();
        }

        /// <summary>
        /// Manejador de Play.
        /// </summary>
        /// <param name="sender">Objeto del control que responde al evento</param>
        /// <param name="e">Argumentos del evento</param>
        private void btnPlay_Checked(object sender, RoutedEventArgs e)
        {
            // Record is disabled during playback and is only re-enabled by Stop.
            btnRecord.IsEnabled = false;
            if (!playStarted)
            {
                // Loads the temporary file, which holds the last stopped take or the copied
                // original.
                player.LoadFile(temporaryfilePath);
                player.Play();
                playStarted = true;
                BindPlayer();
            }
            else
            {
                player.Resume();
            }
        }

        /// <summary>
        /// Manejador de la pausa en Play
        /// </summary>
        /// <param name="sender">Objeto del control que responde al evento</param>
        /// <param name="e">Argumentos del evento</param>
        private void btnPlay_Unchecked(object sender, RoutedEventArgs e)
        {
            player.Pause();
        }

        /// <summary>
        /// Manejador Stop
        /// </summary>
        /// <param name="sender">Objeto del control que responde al evento</param>
        /// <param name="e">Argumentos del evento</param>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Playback is stopped first, then recording is stopped and saved to the temporary file
            // so Play can load it.
            if (playStarted)
            {
                btnPlay.IsChecked = false;
                player.Stop();
                player.Close();
                playStarted = false;
            }
            if (recStarted)
            {
                btnRecord.IsChecked = false;
                recorder.StopRecording();
                recorder.SaveRecord(temporaryfilePath);
                recStarted = false;
                btnPlay.IsEnabled = true;
            }
            btnRecord.IsEnabled = true;

        }

        //Setea el handle de la ventana a el player
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The player needs the window handle, which exists only after the window has loaded.
            player.HWnd = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            BindPlayButtonState();
            BindRecorder();
        }

        /// <summary>
        /// Binding para el estado del botón de reproducción
        /// </summary>
        private void BindPlayButtonState()
        {
            Binding bind = new Binding();
            bind.Source = player;
            // One-way binding, so the Play toggle follows the player when playback ends by itself.
            bind.Path = new PropertyPath(TimeAudioPlayerDecorator.IsPlayingDPProperty);
            bind.Mode = BindingMode.OneWay;
            btnPlay.SetBinding(ToggleButton.IsCheckedProperty, bind);
        }

        /// <summary>
        /// Binding para la reproducción
        /// </summary>
        private void BindPlayer()
        {
            Binding bind = new Binding();
            bind.Source = player;
            bind.Path = new PropertyPath(TimeAudioPlayerDecorator.ElapsedTimeProperty);
            bind.Converter = new TimeSpanToStringConverter();
            timeElapsed.SetBinding(ContentProperty, bind);

            // Binding al slider
            bind = new Binding();
            bind.Source = player;
            bind.Path = new PropertyPath(TimeAudioPlayerDecorator.ElapsedTimeProperty);
            bind.Converter = new TimeSpanToSecondsConverter();
            bind.Mode = BindingMode.OneWay;
            sliderProgress.SetBinding(Slider.ValueProperty, bind);
            // Length is divided by 1000 into seconds, e.g. 90000 gives a slider maximum of 90.
            sliderProgress.Maximum = (int)player.Length / 1000;
        }

        /// <summary>
        /// Binding para la grabación
        /// </summary>
        private void BindRecorder()
        {
            Binding bind = new Binding();
            bind.Source = recorder;
            bind.Path = new PropertyPath(TimeAudioRecorderDecorator.ElapsedTimeProperty);
            bind.Converter = new TimeSpanToStringConverter();
            timeElapsed.SetBinding(ContentProperty, bind);

            // Binding al slider
            bind = new Binding();
            bind.Source = recorder;
            bind.Path = new PropertyPath(TimeAudioRecorderDecorator.ElapsedTimeProperty);
            bind.Converter = new TimeSpanToSecondsConverter();
            bind.Mode = BindingMode.OneWay;
            sliderProgress.SetBinding(Slider.ValueProperty, bind);
            // The slider shows one minute while recording, e.g. 30 s elapsed puts it halfway;
            // longer takes stay at the end.
            sliderProgress.Maximum = 1 * 60;
        }
        /// <summary>
        /// Guarda el archivo final y cierra lo referente a los punteros a las grabaciones
        /// </summary>
        /// <param name="ask">Indica si se debe preguntar o no por el guardado</param>
        /// <returns>true si se ha guardado o no se ha grabado nada, false si no se ha guardado</returns>
        private bool SaveRecord(bool ask)
        {
            // Returns true when there is nothing unsaved or the take was saved; false only when
            // the user declines.
            bool doit = !dirtyFile;
            if (dirtyFile)
            {
                if ((!ask || 
                    (MessageBox.Show(Utilities.Instance.Localize("Do_you_want_to_save_the_final_associated_audio_file"), 
                                                            " Capsure Sound Recorder", MessageBoxButton.YesNo) == MessageBoxResult.Yes)))
                {
                    // The final file is written from the recorder, not from the temporary copy.
                    recorder.SaveRecord(filePath);
                    dirtyFile = false;
                    doit = true;
                }
            }

            // Player and recorder are always closed, whether or not the take was saved.
            player.Close();
            recorder.CloseRecord();
            return doit;
        }

        /// <summary>
        /// Manejador del botón Cancelar.
        /// </summary>
        /// <param name="sender">Objeto del control que responde al evento</param>
        /// <param name="e">Argumentos del evento</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Manejador del botón OK
        /// </summary>
        /// <param name="sender">Objeto del control que responde al evento</param>
        /// <param name="e">Argumentos del evento</param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // OK saves without asking; the Closing handler then finds nothing dirty and returns
            // true without a prompt.
            SaveRecord(false);
            this.Close();
        }

        /// <summary>
        /// Manejador del evento Closing para ver si se ha guardado el fichero grabado o no. (preguntar si grabaste).
        /// </summary>
        /// <param name="sender">Objeto del control que responde al evento</param>
        /// <param name="e">Argumentos del evento</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancel and the close box both pass through here, so the user is asked only when
            // unsaved audio remains.
            this.DialogResult = SaveRecord(true);
        }
    }
}
