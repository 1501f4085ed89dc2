/*
 * Turns ScriptDom trees back into T-SQL text in one of two ways. It either regenerates the text
 * with a version-specific script generator or joins the text of the fragment's original parser
 * tokens. Regenerated output is formatted by the generator. Token copying reproduces the parsed
 * source, comments and spacing included, into a string or a UTF-8 file.
 */
using System.IO;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace RenbeDor.TransactSql
{

    public static class TSqlWriter
    {
        public static string WriteScriptToString(TSqlScript script, RenbeDor.Entities.SqlDSP sqlDSP)
        {
            using (var stringWriter = new StringWriter())
            {
                WriteScriptToStream(script, sqlDSP, stringWriter);
                return stringWriter.ToString();
            }
        }

        public static void WriteScriptToStream(TSqlScript script, Entities.SqlDSP sqlDSP, TextWriter textWriter)
        {
            var generator = RenbeDor.Scripts.ScriptGeneratorFactory.GetSqlScriptGeneratorWithOptions(sqlDSP);

            foreach (var batch in script.Batches)
            {
                generator.GenerateScript(batch, textWriter);
                // A GO line follows every batch, including the last, which separates the batches
                // when the text is run or parsed again.
                textWriter.WriteLine("GO");
            }
        }

        public static string WriteFragmentToString(TSqlFragment fragment, RenbeDor.Entities.SqlDSP sqlDsp)
        {
            var scriptGenerator = Scripts.ScriptGeneratorFactory.GetScriptGenerator(sqlDsp);
            // The SQL version is set from sqlDsp here, and semicolons are turned on, so each
            // statement ends with one.
            scriptGenerator.Options.SqlVersion = SqlVersionFactory.GetSqlVersion(sqlDsp);
            scriptGenerator.Options.IncludeSemicolons = true;
            string script;

            scriptGenerator.GenerateScript(fragment, out script);

            return script;
        }
        /// <summary>
        /// No generator is involved: the result is the fragment's token text, unchanged.
        /// </summary>
        public static string WriteFragmentToString(TSqlFragment fragment)
        {
            using (var stringWriter = new StringWriter())
            {
                _writeTokenStream(fragment, stringWriter);
                return stringWriter.ToString();
            }
        }

        public static void WriteFragmentToFile(TSqlFragment fragment, FileInfo migrationFile)
        {
            // Passing false overwrites any existing file.
            using (var streamWriter = new StreamWriter(migrationFile.FullName, false, Encoding.UTF8))
            {
                _writeTokenStream(fragment, streamWriter);
            }
        }

        private static void _writeTokenStream(TSqlFragment fragment, TextWriter writer)
        {
            try
            {
                foreach (var token in fragment.ScriptTokenStream)
                {
                    writer.Write(token.Text);
                }
            }
            finally
            {
                // The writer is closed even when writing fails, so it cannot be used again
                // afterwards; both callers create a fresh writer for each call.
                writer.Close();
            }
        }
    }

}
