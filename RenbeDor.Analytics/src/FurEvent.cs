/*
 * Times one operation and reports it once as a FUR event, adding success and duration in
 * milliseconds. Calling Send records success. Disposing without sending records a failure, so a
 * using block left by an exception reports success=false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;

namespace RenbeDor.Analytics
{
    public sealed class FurEvent : IDisposable
    {
        private readonly string _eventName;
        private readonly IFurReporter _furReporter;
        private readonly Stopwatch _stopwatch;
        private bool _sent;
        private bool _success = true;

        public FurEvent(IFurReporter furReporter, string eventName)
        {
            _furReporter = furReporter;
            _eventName = eventName;
            _stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            _success = false;
            Send();
        }

        public void Send()
        {
            Send(new Dictionary<string, object>());
        }

        public void Send(string propertyName, object propertyValue)
        {
            Send(new Dictionary<string, object> { { propertyName, propertyValue } });
        }

        public void Send(Dictionary<string, object> dictionary)
        {
            // Every Send or Dispose call after the first is ignored, including the Dispose at the
            // end of a using block.
            if (_sent)
            {
                return;
            }
            _stopwatch.Stop();
            // Adds to the caller's dictionary, and Add throws if it already holds a "success" or
            // "duration" key.
            dictionary.Add("success", _success);
            dictionary.Add("duration", _stopwatch.ElapsedMilliseconds);
            _furReporter.RecordFurEvent(_eventName, dictionary);
            _sent = true;
        }
    }
}
