/*
 * Holds one last-activity timestamp that callers can read, set to the current local time, or push
 * to the latest representable time.
 */
using System;

namespace PrepaidMini {

    public class TimerTimeout : Interfaces.ITimer {

        private DateTime lastActivity;
        public TimerTimeout(DateTime lastActivity) {
            this.lastActivity = lastActivity;
        }
        public DateTime Current() {
            return lastActivity;
        }
        public void Reset() {
            lastActivity = DateTime.Now;
        }
        public void Expire() {
            // MaxValue is later than any real clock reading.
            lastActivity = DateTime.MaxValue;
        }
    }

}
