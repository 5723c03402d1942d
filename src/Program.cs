/*
 * Entry point: it reads an optional model number and input path from the arguments, loads the data
 * through InputDateReader, runs Solve and writes its results with OutputDataWriter. The exit code
 * tells where it stopped: 1 if reading the input failed, 2 if solving or writing failed, and 0 on
 * success. Every step reports to one log file created at start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyOIL
{
    class Program
    {
        static int Main(string[] args)
        {
            
            int method = 0;


            // The sortable "s" timestamp contains colons, which are replaced so the value can be
            // part of a file name.
            string logName = DateTime.Now.ToString("s").Replace(':', '.');
            MyLogger log = new MyLogger("log" + logName + ".txt");

           

            if (args.Length >= 1)
            {
                try
                {
                    // A non-numeric first argument lands in the catch and falls back to model 0.
                    // Any number outside 0–4 reaches the switch default, which picks the same
                    // model as 0.
                    method = Int32.Parse(args[0]);
                    if (method > 5 && method < 0)
                    {
                        method = 0;
                    }
                    log.Message = "Parsing method from 1 argument: OK";
                }
                catch
                {
                    log.Message = "Error while parsing 1 argument! Set up default method = 0";
                    method = 0;
                }
            }

            // Without a second argument, the input is read from input.txt in the working
            // directory.
            string filename = "input.txt";
            if (args.Length >= 2)
            {
                filename = args[1];
                log.Message = "Parsing filename from argument 2: OK";
            }

            double[] qnnr, qvnr, qenr, qfnr;
            double alpha1, alpha2, omega1, omega2;
            int basePeriodTime, basePeriodStart, basePeriodEnd;
            try
            {
                InputDateReader.GetData(filename, log, out qnnr, out qvnr, out qenr, out qfnr, out alpha1, out alpha2, out omega1, out omega2,
                    out basePeriodTime, out basePeriodStart, out basePeriodEnd);
            }
            catch (Exception ex)
            {
                log.Message = "Error while reading data from file: " + filename;
                log.Message = ex.Message;
                return 1;
            }

            string model = "";
            switch (method)
            {
                case 0:
                    model = "Сазонов";
                    break;
                case 1:
                    model = "Камбаров";
                    break;
                case 2:
                    model = "Пирвердян";
                    break;
                case 3:
                    model = "Гайсин";
                    break;
                case 4:
                    model = "Максимов";
                    break;
                default:
                    model = "Сазонов";
                    break;
            }

            // The arrays are copied into lists for Solve. qnnr and qvnr become the oil and liquid
            // series Solve trains on, and qenr and qfnr become the expert series.
            List<double> voil = new List<double>();
            List<double> vwater = new List<double>();
            List<double> _voil = new List<double>();
            List<double> _vwater = new List<double>();

            for (int i = 0; i < qnnr.Length; i++)
            {
                voil.Add(qnnr[i]);
                _voil.Add(qenr[i]);
                vwater.Add(qvnr[i]);
                _vwater.Add(qfnr[i]);
            }

            try
            {
                // basePeriodTime becomes Solve's n, and the inclusive start-to-end span becomes
                // its m; with start 11 and end 12, m is 2. Solve reads the expert values from
                // index n onward.
                Solve solve = new Solve(model, voil, vwater, _voil, _vwater, alpha1, alpha2, omega1, omega2, basePeriodTime, basePeriodEnd - basePeriodStart + 1);

                log.Message = "Solving: OK";

                OutputDataWriter.WriteOutputData(solve, log);
            }
            catch (Exception ex)
            {
                log.Message = "Error while solving or outputing data";
                log.Message = ex.Message;

                return 2;
            }

            return 0;
        }
    }
}
