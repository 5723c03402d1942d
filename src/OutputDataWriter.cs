/*
 * Writes the results held by a finished Solve into nine text files in the working directory, in a
 * fixed order and under fixed names that each run overwrites. Four files hold one value series on
 * a line, followed by its sum or average. Two hold paired forecast values and named scalars, and
 * three hold x-y columns for plotting. A log line follows each of the first six files.
 */
using System;

namespace MyOIL
{
    class OutputDataWriter
    {
        static public void WriteOutputData(Solve solve, MyLogger log)

        {
            // On any failure the open writer is closed and the exception goes on to the caller,
            // which logs it and exits with 2. Files written before the failure remain, later ones
            // are skipped.
            System.IO.StreamWriter sw = null;
            try 
            { 
                string filename = "studyOilRange.out";
                sw = new System.IO.StreamWriter(filename);
                
                foreach (double d in solve.studyOilRange)
                {
                    // Doubles are written with the current culture, so the decimal separator here
                    // may differ from the '.' that the input is read with.
                    sw.Write(d + " ");
                }
                sw.WriteLine("");
                sw.WriteLine(solve.summOilRange);
                
                log.Message = "Study Oil Range output: OK";
                
                sw.Flush();
                sw.Close();

                filename = "studyWaterRange.out";
                sw = new System.IO.StreamWriter(filename);
                foreach (double d in solve.studyWaterRange)
                {
                    sw.Write(d + " ");
                }
                sw.WriteLine("");
                sw.WriteLine(solve.summWaterRange);
                
                log.Message = "Study Water Range output: OK";

                sw.Flush();
                sw.Close();


                filename = "expertOilForecast.out";
                sw = new System.IO.StreamWriter(filename);
                foreach (double d in solve.expertOilForecast)
                {
                    sw.Write(d + " ");
                }
                sw.WriteLine("");
                sw.WriteLine(solve.summExpertOil);
                
                log.Message = "Expert Oil Forecast output: OK";

                sw.Flush();
                sw.Close();

                filename = "expertWaterForecast.out";
                sw = new System.IO.StreamWriter(filename);
                foreach (double d in solve.expertWaterForecast)
                {
                    sw.Write(d + " ");
                }
                sw.WriteLine("");
                // This file ends with the expert average, not a sum like the three before it.
                sw.WriteLine(solve.averageExpertWater);
                
                log.Message = "Expert water Forecast output: OK";

                sw.Flush();
                sw.Close();

                filename = "forecastOil_and_error.out";
                sw = new System.IO.StreamWriter(filename);
                // One line per forecast point: the forecast and its relative error, in the order
                // Solve computed them.
                for (int i = 0; i < solve.m; i++)
                {

                    sw.WriteLine(solve.forecastOil[i].ToString() + " " + solve.errorForecast[i].ToString());
                }
                log.Message = "Forecast oil and error output: OK";

                sw.Flush();
                sw.Close();

                filename = "otherVariables.out";
                sw = new System.IO.StreamWriter(filename);

                sw.Write(solve.n1); sw.WriteLine(" n1");
                sw.Write(solve.n2); sw.WriteLine(" n2");
                sw.Write(solve.summWaterAverage); sw.WriteLine(" SummWaterAverage");
                sw.Write(solve.summOilAverage); sw.WriteLine(" SummOilAverage");
                // This is the intercept Solve derived from the input alpha1 and alpha2, not the
                // raw input value.
                sw.Write(solve.alpha1); sw.WriteLine(" alpha1");
                sw.Write(solve.alpha2); sw.WriteLine(" alpha2");
                sw.Write(solve.ratingAlpha1); sw.WriteLine(" ratingAlpha1");
                sw.Write(solve.ratingAlpha2); sw.WriteLine(" ratingAlpha2");

                log.Message = "Variables output: OK";
                sw.Flush();
                sw.Close();

                filename = "gnuplot1.out";
                sw = new System.IO.StreamWriter(filename);
                for (int i = 0; i < solve.m; i++)
                {
                    // The x column continues the series index after the base period. With n = 10,
                    // the first forecast point is plotted at 11 and the second at 12.
                    int k = i + 1 + solve.n;
                    sw.WriteLine(k.ToString() + " " + solve.forecastOil[i].ToString());
                }

                sw.Flush();
                sw.Close();

                filename = "gnuplot2.out";
                sw = new System.IO.StreamWriter(filename);
                for (int i = 0; i < solve.m; i++)
                {
                    int k = i + 1 + solve.n;
                    // realValues holds the expert oil values for the same points, so this file and
                    // gnuplot1 share x values and can be plotted together.
                    sw.WriteLine(k.ToString() + " " + solve.realValues[i].ToString());
                }

                sw.Flush();
                sw.Close();


                filename = "gnuplot3.out";
                sw = new System.IO.StreamWriter(filename);
                for (int i = 0; i < solve.m; i++)
                {
                    int k = i + 1 + solve.n;
                    sw.WriteLine(k.ToString() + " " + solve.errorForecast[i].ToString());
                }

                sw.Flush();
                sw.Close();
            }
            catch
            {
                // sw is null only if the first StreamWriter constructor failed; otherwise the last
                // writer opened is closed.
                if (sw != null)
                    sw.Close();
                throw;
            } 

        }
    }
}
