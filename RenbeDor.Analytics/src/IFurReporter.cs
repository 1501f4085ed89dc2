/*
 * Per-component reporter: records FUR events, PUR events and exceptions, and creates timed
 * FurEvent objects that report through it.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace RenbeDor.Analytics
{
    public interface IFurReporter
    {
        FurEvent CreateFurEvent(string eventName);
        void RecordPurEvent(PurEvent purEvent);
        void RecordFurEvent(string eventName);
        void RecordFurEvent(string eventName, Dictionary<string, object> dictionary);
        void RecordFurException(string furEventName, Exception exception);
    }
}
