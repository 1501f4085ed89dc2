/*
 * Adapts an engine deployment message to IComparisonMessage, passing text and type id through and
 * converting its database object via SqlCompareConvert.
 */
using System;

using ZalriLio.Shared.ComparisonInterfaces.Deployment;

namespace RenbeDor.Comparison.SqlCompare
{
    class SqlCompareMessage : IComparisonMessage
    {
        IDeploymentMessage Message { get; }

        public SqlCompareMessage(IDeploymentMessage message)
        {
            Message = message;
        }

        public string Text => Message.Text;

        public string MessageTypeId => Message.MessageTypeID;

        public ITSqlObject DatabaseObject => SqlCompareConvert.FromOptionalTSqlObject(Message.DatabaseObject);

    }


}
