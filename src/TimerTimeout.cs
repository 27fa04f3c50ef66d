using System;

namespace PrepaidMini {

    public class TimerTimeout : Interfaces.ITimer {

        private DateTime timer;
        public TimerTimeout(DateTime timer) {
            this.timer = timer;
        }
        public DateTime Current() {
            return timer;
        }
        public void Reset() {
            // Local clock time, not UTC.
            timer = DateTime.Now;
        }
        public void Expire() {
            // Latest representable time; adding any positive TimeSpan to it throws.
            timer = DateTime.MaxValue;
        }
    }

}
