/*
 * Button that repeatedly executes its bound command on a timer while it is on screen. The timer is
 * created and started on the first Loaded event, stopped on Unloaded, and restarted on each later
 * Loaded. On each tick the command runs only when CanExecute allows it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace fendaLia.CowsAndMore.Pl.WpfUtils
{
    public class TimerButton : Button, IDisposable
    {
        DispatcherTimer clickTimer;

        public TimerButton()
        {
            this.Loaded += this.TimerButton_Loaded;
            this.Unloaded += (sender, e) => this.Stop();
            // Value in milliseconds; it is read only when Start runs, so a change takes effect at
            // the next start.
            this.Interval = 10000;
        }

        private void TimerButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.clickTimer == null)
            {
                this.clickTimer = new DispatcherTimer();
                this.clickTimer.Tick += this.TimerAction;
            }

            Start();
        }

        public void Dispose()
        {
            if (this.clickTimer != null)
            {
                this.clickTimer.Stop();
                // After Dispose, Start returns false until a later Loaded event creates a new
                // timer.
                this.clickTimer = null;
            }
        }

        public int Interval { get; set; }

        public bool Start()
        {
            if (this.clickTimer == null)
            {
                return false;
            }

            this.clickTimer.Interval = TimeSpan.FromMilliseconds(Interval);
            this.clickTimer.Start();
            return true;
        }

        public void Stop()
        {
            if (this.clickTimer != null)
            {
                this.clickTimer.Stop();
            }
        }

        private void TimerAction(object sender, EventArgs e)
        {
            if (this.Command != null)
            {
                object commandParameter = this.CommandParameter;
                if (this.Command.CanExecute(commandParameter))
                {
                    this.Command.Execute(commandParameter);
                }
            }
        }
    }
}
