/*
 * Abstracts a clock that reports the current time and can be reset or expired.
 */
using System;

namespace PrepaidMini.Interfaces
{
    public interface ITimer
    {
        DateTime Current();

        void Reset();

        void Expire();
    }
}
