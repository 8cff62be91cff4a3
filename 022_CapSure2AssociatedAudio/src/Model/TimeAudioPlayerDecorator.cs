/*
 * Wraps an IAudioPlayer and adds a bindable ElapsedTime and IsPlayingDP. Playback calls go to the
 * wrapped player and start or stop a one-second DispatcherTimer whose ticks add to ElapsedTime.
 * OnNotify and PropertyChanged pass subscriptions through to the wrapped player, so the handlers
 * attached in the constructor run on its events. An end-of-playback notify stops the timer, and an
 * IsPlaying change is copied into IsPlayingDP.
 */
using System;
using CapSure2.AssociatedAudio.Interfaces;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Interop;
using System.ComponentModel;

namespace CapSure2.AssociatedAudio.Model
{
    public class TimeAudioPlayerDecorator : DependencyObject, IAudioPlayer, ITimeElapser
    {
        public static readonly DependencyProperty IsPlayingDPProperty = DependencyProperty.Register("IsPlayingDP", typeof(bool), typeof(TimeAudioPlayerDecorator), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ElapsedTimeProperty = DependencyProperty.Register("ElapsedTime", typeof(TimeSpan), typeof(TimeAudioPlayerDecorator), new UIPropertyMetadata(TimeSpan.Zero));
        
        public bool IsPlayingDP
        {
            get
            {
                return (bool)GetValue(IsPlayingDPProperty);
            }
            set
            {
                SetValue(IsPlayingDPProperty, value);
            }
        }
        
        private IAudioPlayer player;
        DispatcherTimer timer;
        
        public TimeAudioPlayerDecorator(IAudioPlayer pl)
        {
            player = pl;
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
            
            // player is assigned first because these add accessors go straight to it.
            OnNotify += new NotifyHandler(TimeAudioPlayerDecorator_OnNotify);
            PropertyChanged += new PropertyChangedEventHandler(TimeAudioPlayerDecorator_PropertyChanged);
        }

        void TimeAudioPlayerDecorator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPlaying")
            {
                // Reads IsPlaying through this decorator, which returns the wrapped player's value
                // whoever the sender is.
                IsPlayingDP = IsPlaying;
            }
        }

        void TimeAudioPlayerDecorator_OnNotify(IAudioPlayer handle, NotifyMessage message)
        {
            timer.Stop();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // ElapsedTime counts whole ticks: after three ticks it reads 00:00:03, and a partial
            // second before Pause or Stop is not added.
            ElapsedTime = ElapsedTime.Add(timer.Interval);
        }

        public void LoadFile(string filePath)
        {
            player.LoadFile(filePath);
        }

        public void Close()
        {
            player.Close();
            timer.Stop();
        }

        public void Pause()
        {
            player.Pause();
            timer.Stop();
        }

        public void Play()
        {
            player.Play();
            // Play restarts the count at zero, while Resume keeps the value reached before Pause.
            ElapsedTime = TimeSpan.Zero;
            timer.Start();
        }

        public void Resume()
        {
            player.Resume();
            timer.Start();
        }

        public void Stop()
        {
            player.Stop();
            timer.Stop();
        }

        public long Length
        {
            get { return player.Length; }
        }

        public event NotifyHandler OnNotify
        {
            add { player.OnNotify += value; }
            remove { player.OnNotify -= value; }
        }

        public HwndSource HWnd
        {
            set { player.HWnd = value; }
        }

        /// <summary>
        /// A dependency property so a view can bind to it; ticks run on the dispatcher of the
        /// thread that built the decorator, which is the thread allowed to set it.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get
            {
                return (TimeSpan)GetValue(ElapsedTimeProperty);
            }
            set
            {
                SetValue(ElapsedTimeProperty, value);
            }
        }

        public bool IsPlaying
        {
            get { return player.IsPlaying; }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { player.PropertyChanged += value; }
            remove { player.PropertyChanged -= value; }
        }
    }

}
