/*
 * Wraps an engine execution block, exposing its stream and saving it to a file as UTF-8 through
 * the engine's BlockSaver.
 */
using System;
using System.IO;
using System.Text;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareExecutionBlock : IExecutionBlock
    {
        public SqlCompareExecutionBlock(ZalriLio.SQLCompare.Engine.IExecutionBlock block)
        {
            Block = block;
        }

        private ZalriLio.SQLCompare.Engine.IExecutionBlock Block { get; }

        /// <summary>
        /// Dispose does nothing when the block is null.
        /// </summary>
        public void Dispose() => Block?.Dispose();

        public Stream GetStream() => Block.GetStream();
        public void SaveToFile(string filename) => new ZalriLio.SQLCompare.Engine.BlockSaver(filename, Encoding.UTF8, Block).SaveToFile();
    }
}
