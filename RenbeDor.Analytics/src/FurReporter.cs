/*
 * Prefixes event names with the component given at creation and passes them to the FUR reporting
 * service. FurEvent instances it creates call back into RecordFurEvent when they are sent.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace RenbeDor.Analytics
{
    internal class FurReporter : IFurReporter
    {
        private readonly string _component;
        private readonly IFurReportingService _furReportingService;

        public FurReporter(IFurReportingService furReportingService, string component)
        {
            _component = component;
            _furReportingService = furReportingService;
        }

        public FurEvent CreateFurEvent(string eventName)
        {
            return new FurEvent(this, eventName);
        }

        public void RecordPurEvent(PurEvent purEvent)
        {
            _furReportingService.SendPurEvent(purEvent);
        }

        public void RecordFurEvent(string eventName)
        {
            RecordFurEvent(eventName, new Dictionary<string, object>());
        }

        public void RecordFurEvent(string eventName, Dictionary<string, object> dictionary)
        {
            // For example, component "Build" and event "TaskRun" give "Build.TaskRun", which the
            // reporting service then turns into "build.task-run".
            var formattedEventName = $"{_component}.{eventName}";
            _furReportingService.SendFurEvent(formattedEventName, dictionary);
        }

        public void RecordFurException(string furEventName, Exception exception)
        {
            // Only the exception's type name, stack trace and source are sent; its message is not
            // included.
            var properties = new Dictionary<string, object>
            {
                {"exception_type", exception.GetType().FullName},
                {"exception_stack_trace", exception.StackTrace},
                {"exception_source", exception.Source},
            };
            RecordFurEvent(furEventName, properties);
        }
    }
}
