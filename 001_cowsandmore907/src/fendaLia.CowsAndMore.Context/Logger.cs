using System;
using System.IO;

namespace fendaLia.CowsAndMore.Context
{
    /// <summary>
    /// Plain log file under logs/ of the working directory. Nothing is written before Open.
    /// </summary>
    public static class Logger
    {
        private static TextWriter writer = TextWriter.Null;

        //-------------------------------------------------------------
        public static void Open()
        {
            Directory.CreateDirectory("logs");
            string path = Path.Combine("logs", string.Format("CowsAndMore-{0:yyyy-MM-dd}.log", DateTime.Now));
            writer = TextWriter.Synchronized(new StreamWriter(path, true) { AutoFlush = true });
        }

        //-------------------------------------------------------------
        public static void WriteProperty(string name, object value)
        {
            Write(string.Format("{0,-30}: {1}", name, value));
        }

        public static void WriteSubProperty(string name, object value)
        {
            Write(string.Format("    {0,-26}: {1}", name, value));
        }

        public static void WriteMessage(string message)
        {
            Write(message);
        }

        public static void WriteError(string message)
        {
            Write("ERROR: " + message);
        }

        public static void WriteException(Exception exception)
        {
            Write("EXCEPTION: " + exception);
        }

        private static void Write(string line)
        {
            writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, line);
        }
    }
}
