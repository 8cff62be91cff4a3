/*
 * Wraps an IAudioRecorder and counts recording time in a bindable ElapsedTime. StartRecording
 * resets the count to zero and starts a one-second DispatcherTimer. Pause and Stop halt the timer,
 * and Resume restarts it from the current value. SaveRecord and CloseRecord pass straight through
 * and leave the timer and count as they are.
 */
using System;
using CapSure2.AssociatedAudio.Interfaces;
using System.Windows;
using System.Windows.Threading;

namespace CapSure2.AssociatedAudio.Model
{
    public class TimeAudioRecorderDecorator : DependencyObject, IAudioRecorder, ITimeElapser
    {
        public static readonly DependencyProperty ElapsedTimeProperty = DependencyProperty.Register("ElapsedTime", typeof(TimeSpan), typeof(TimeAudioRecorderDecorator), new UIPropertyMetadata(TimeSpan.Zero));

        private IAudioRecorder decoratedItem;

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


        DispatcherTimer timer = new DispatcherTimer(); 
        
        public TimeAudioRecorderDecorator(IAudioRecorder rec)
        {
            decoratedItem = rec;
      
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);   
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Each tick adds one second, so ten seconds of recording shows 00:00:10; time between
            // the last tick and a pause is not counted.
            ElapsedTime = ElapsedTime.Add(timer.Interval);
        }

        public void PauseRecording()
        {
            decoratedItem.PauseRecording();
            timer.Stop();
        }

        public void ResumeRecording()
        {
            decoratedItem.ResumeRecording();
            timer.Start();
        }

        public void SaveRecord(string path)
        {
            decoratedItem.SaveRecord(path);
        }

        public void StartRecording()
        {
            decoratedItem.StartRecording();
            // Reset after the wrapped start, so the count covers the new take only.
            ElapsedTime = TimeSpan.Zero;
            timer.Start();
        }

        public void StopRecording()
        {
            decoratedItem.StopRecording();
            timer.Stop();
        }

        public void CloseRecord()
        {
            decoratedItem.CloseRecord();
        }
    }

}
