namespace PrepaidMini
{
    using System;

    public class TimerTimeout : Interfaces.ITimer
    {
        private DateTime timer;
        public TimerTimeout(DateTime timer)
        {
            this.timer = timer;
        }

        public DateTime Current()
        {
            return this.timer;
        }

        public void Reset()
        {
            this.timer = DateTime.Now;
        }

        public void Expire()
        {
            this.timer = DateTime.MaxValue;
        }
    }
}
