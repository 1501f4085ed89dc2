/*
 * A generated script that can be read as a stream or saved to a file.
 */
using System;
using System.IO;

namespace RenbeDor.Comparison
{
    public interface IExecutionBlock : IDisposable
    {
        Stream GetStream();

        void SaveToFile(string filename);
    }
}
