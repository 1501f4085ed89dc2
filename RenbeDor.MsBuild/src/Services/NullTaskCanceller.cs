/*
 * Meets the canceller contract with a no-op: Cancel does nothing, and nothing here raises
 * Cancelled.
 */
using System;
using ZalriLio.Versioning.Engine.Api;

namespace RenbeDor.MsBuild.Services
{
    internal class NullTaskCanceller : ITaskCanceller
    {
        public event EventHandler<EventArgs> Cancelled;

        public void Cancel()
        {
        }
    }
}
