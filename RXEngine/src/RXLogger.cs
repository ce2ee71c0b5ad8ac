/*
 * Writes log text to RX.log in the working directory, creating or overwriting it. Each call
 * flushes, so text reaches the file right away.
 */
using System.IO;

namespace RXEngine
{
    public class RXLogger
    {
        public RXLogger()
        {
           mWriter = new StreamWriter("RX.log");
           WriteLine("Logger Started");
        }

        public void WriteLine(string logMsg)
        {
            mWriter.WriteLine(logMsg);
            mWriter.Flush();
        }

        public void Write(string logMsg)
        {
            mWriter.Write(logMsg);
            mWriter.Flush();
        }

        private StreamWriter mWriter;
    }
}
