/*
 * Keeps a single last-activity timestamp: Reset stamps the current local time, Expire pushes it to
 * DateTime.MaxValue, and Current returns whatever was last stored.
 */
namespace PrepaidMini
{
    using System;

    public class TimerTimeout : Interfaces.ITimer
    {
        private DateTime lastActivity;
        public TimerTimeout(DateTime lastActivity)
        {
            this.lastActivity = lastActivity;
        }

        public DateTime Current()
        {
            return this.lastActivity;
        }

        public void Reset()
        {
            this.lastActivity = DateTime.Now;
        }

        public void Expire()
        {
            this.lastActivity = DateTime.MaxValue;
        }
    }
}
