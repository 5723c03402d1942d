/*
 * Writes each message assigned to Message as one line of a newly created log file and flushes it
 * at once.
 */
using System.IO;

namespace MyOIL
{
    class MyLogger
    {
        private string fileName;
        private StreamWriter sw;

        public MyLogger(string fileName)
        {
            this.fileName = fileName;
            sw = new StreamWriter(fileName, false);
        }

        public string Message
        {
            set
            {
                sw.WriteLine(value);
                sw.Flush();
            }
        }

    }
}
