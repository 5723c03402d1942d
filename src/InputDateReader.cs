/*
 * Reads the model inputs from a text file of name/value line pairs and returns them through out
 * parameters. Each of the eleven loop passes reads one name line, matched after trimming and
 * lower-casing, and then its value line. The four series lines are split into tokens, and the
 * scalars are kept as text. After the loop the code checks that the four series have the same
 * count, parses the scalars, and clamps the three base-period integers against that count. Only
 * then does it parse the series. Any exception reaches the caller, which logs it and exits with 1.
 */
using System;
using System.Linq;
using System.IO;
using System.Globalization;

namespace MyOIL
{
    class InputDateReader
    {

        static public void GetData(
            string filename,
            MyLogger log,

            out double[] qnnr,
            out double[] qvnr,
            out double[] qenr,
            out double[] qfnr,
            out double alpha1,
            out double alpha2,
            out double omega1,
            out double omega2,
            out int basePeriodTime,
            out int basePeriodStart,
            out int basePeriodEnd

            )
        {
            try
            {
                // These are the values for names that never appear. An empty series makes the
                // length check compare against zero, and an empty string makes the matching Parse
                // call throw a FormatException.
                string[] qnnrStr = new string[] { };
                string[] qvnrStr = new string[] { };
                string[] qenrStr = new string[] { };
                string[] qfnrStr = new string[] { };
                string alpha1Str = "";
                string alpha2Str = "";
                string omega1Str = "";
                string omega2Str = "";
                string basePeriodTimeStr = "";
                string basePeriodStartStr = "";
                string basePeriodEndStr = "";

                using StreamReader sr = new StreamReader(filename);

                // Exactly 11 name lines are consumed, in any order. A name that matches no case
                // still uses up a pass, and its value line is not read, so that value line is
                // taken as the next name. A repeated name overwrites the earlier value, and a
                // missing one keeps its default.
                for (int i = 0; i < 11; i++)
                {
                    // At end of file ReadLine returns null and Trim throws a
                    // NullReferenceException, so a file with fewer lines than the loop needs fails
                    // here.
                    string varName = sr.ReadLine().Trim();
                    if (varName.ToLower() == "qnnr")
                    {
                        string line = sr.ReadLine();

                        // Split on spaces, skipping the empty fields of double or trailing spaces.
                        qnnrStr = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        log.Message = "QNNR exists in file.";
                    }
                    else if (varName.ToLower() == "qvnr")
                    {
                        string line = sr.ReadLine();
                        qvnrStr = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        log.Message = "QVNR exists in file.";

                    }
                    else if (varName.ToLower() == "qenr")
                    {
                        string line = sr.ReadLine();
                        qenrStr = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        log.Message = "QENR exists in file.";

                    }
                    else if (varName.ToLower() == "qfnr")
                    {
                        string line = sr.ReadLine();
                        qfnrStr = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        log.Message = "QFNR exists in file.";

                    }
                    else if (varName.ToLower() == "alpha1")
                    {
                        alpha1Str = sr.ReadLine();
                        log.Message = "alpha1 exists in file.";
                    }
                    else if (varName.ToLower() == "alpha2")
                    {
                        alpha2Str = sr.ReadLine();
                        log.Message = "alpha2 exists in file.";

                    }
                    else if (varName.ToLower() == "omega1")
                    {
                        omega1Str = sr.ReadLine();
                        log.Message = "omega1 exists in file.";

                    }
                    else if (varName.ToLower() == "omega2")
                    {
                        omega2Str = sr.ReadLine();
                        log.Message = "omega2 exists in file.";
                    }
                    else if (varName.ToLower() == "baseperiodtime")
                    {
                        basePeriodTimeStr = sr.ReadLine();
                        log.Message = "BasePeriodTime exists in file.";
                    }
                    else if (varName.ToLower() == "baseperiodstart")
                    {
                        basePeriodStartStr = sr.ReadLine();
                        log.Message = "BasePeriodStart exists in file.";
                    }
                    else if (varName.ToLower() == "baseperiodend")
                    {
                        basePeriodEndStr = sr.ReadLine();
                        log.Message = "BasePeriodEnd exists in file.";
                    }

                }

                // The qnnr token count sets the series length. The other three series must match
                // it exactly, or the read fails before any number is parsed.
                int length = qnnrStr.GetLength(0);

                if (length != qenrStr.GetLength(0) ||
                    length != qvnrStr.GetLength(0) ||
                    length != qfnrStr.GetLength(0))
                {
                    log.Message = "Length is not equal! Throw exception";
                    throw new Exception("Length is not equal");
                }

                // Numbers are parsed in the invariant culture, so '.' is the decimal separator on
                // every machine.
                alpha1 = Double.Parse(alpha1Str, CultureInfo.InvariantCulture);
                log.Message = "Alpha1 parsing: OK";
                alpha2 = Double.Parse(alpha2Str, CultureInfo.InvariantCulture);
                log.Message = "Alpha2 parsing: OK";
                omega1 = Double.Parse(omega1Str, CultureInfo.InvariantCulture);
                log.Message = "Omega1 parsing: OK";
                omega2 = Double.Parse(omega2Str, CultureInfo.InvariantCulture);
                log.Message = "Omega2 parsing: OK";
                // Integers are parsed with the current culture, unlike the doubles above.
                basePeriodTime = Int32.Parse(basePeriodTimeStr);
                log.Message = "BasePeriodTime parsing: OK";
                // basePeriodTime must lie in [5, length-5], and a value outside that range falls
                // back to the midpoint. Example: length 20 and a value of 3 give 20/2 = 10.
                if(basePeriodTime < 5 || basePeriodTime > length - 5)
                {
                    basePeriodTime = length / 2;
                }

                basePeriodStart = Int32.Parse(basePeriodStartStr);
                log.Message = "BasePeriodStart parsing: OK";

                basePeriodEnd = Int32.Parse(basePeriodEndStr);
                log.Message = "BasePeriodEnd parsing: OK";

                // Caps come first: the end may not pass length, and the start may not pass
                // length-1.
                if (basePeriodEnd > length)
                {
                    basePeriodEnd = length;
                }

                if (basePeriodStart > length - 1)
                {
                    basePeriodStart = length - 1;
                }

                // Lower bounds follow: the start must come after basePeriodTime and the end at
                // least one step later, each bound limited by the series end. Example: length 20
                // and basePeriodTime 10 give min 11 and max 12. A start of 3 then becomes 11 and
                // an end of 5 becomes 12, which the caller turns into a period of 12-11+1 = 2
                // points.
                int min = Math.Min(length - 4, basePeriodTime + 1);

                int max = Math.Min(length - 3, basePeriodTime + 2);

                if (basePeriodStart < min)
                {
                    basePeriodStart = min;
                }

                if (basePeriodEnd < max)
                {
                    basePeriodEnd = max;
                }

                // The series are parsed only after every scalar has parsed. One bad token in any
                // series throws before the out arrays are returned.
                qenr = new double[length];
                qfnr = new double[length];
                qnnr = new double[length];
                qvnr = new double[length];

                for (int i = 0; i < length; i++)
                {
                    qenr[i] = Double.Parse(qenrStr[i], CultureInfo.InvariantCulture);
                    qfnr[i] = Double.Parse(qfnrStr[i], CultureInfo.InvariantCulture);
                    qnnr[i] = Double.Parse(qnnrStr[i], CultureInfo.InvariantCulture);
                    qvnr[i] = Double.Parse(qvnrStr[i], CultureInfo.InvariantCulture);
                }
                log.Message = "Arrays parsing: OK";

            }
            catch
            {
                // Rethrows the original exception with its stack trace, and the messages already
                // logged show how far the read got.
                throw;
            }
        }

    }
}
