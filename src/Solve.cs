/*
 * Fits a linear relation between cumulative oil production and a function of cumulative liquid
 * production, then forecasts oil over m future points. The constructor stores the inputs and opens
 * report.htm. doSolve then computes training and expert sums, blends a prior pair of coefficients
 * with both samples by the weights omega1 and omega2, and fills the forecast, error and real-value
 * lists. Each step also writes its result into the HTML report, and OutputDataWriter later reads
 * all results from the public fields.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MyOIL
{
    public class Solve
    {
        public List<double> vwater;
        public List<double> voil;
        public List<double> _vwater;
        public List<double> _voil;
        /// <summary>
        /// n is the index where the expert values start, and m is how many forecast points are
        /// computed.
        /// </summary>
        public int n;
        public int m;
        /// <summary>
        /// a1 and a2 are the raw input coefficients; alpha1 and alpha2 below are the ones doSolve
        /// derives from them.
        /// </summary>
        public double a1;
        public int n1;
        public int n2;
        public double a2;
        public double omega1;
        public double omega2;
        public List<double> errorForecast;
        public List<double> forecastOil;
        public List<double> realValues;

        public double averageWaterRange;
        public double summWaterRange;
        public double summOilRange;
        public double summExpertOil;
        public double averageExpertWater;
        public double summExpertWaterAverage;
        public double summOilAverage;
        public double summWaterAverage;

        public double alpha1;
        public double alpha2;
        public double ratingAlpha1;
        public double ratingAlpha2;

        public List<double> studyOilRange;
        public List<double> studyWaterRange;
        public List<double> expertOilForecast;
        public List<double> expertWaterForecast;

        private StreamWriter sw;
        private string curLogText;
        private string Logger
        {
            get
            {
                return curLogText;
            }
            set
            {
                curLogText = value;
                Console.Write(curLogText + "\n");
            }
        }

        /// <summary>
        /// doSolve runs inside the constructor, so a Solve that constructs without throwing already
        /// has every result field filled.
        /// </summary>
        public Solve(string model, List<double> voil, List<double> vwater, List<double> _voil, List<double> _vwater, double a1, double a2, double o1, double o2, int n, int m)
        {
            // The input lists are stored by reference. The result lists are created new and filled
            // by doSolve.
            this.vwater = vwater;
            this.voil = voil;
            this._vwater = _vwater;
            this._voil = _voil;
            this.n = n;
            this.m = m;
            this.a1 = a1;
            this.a2 = a2;
            this.omega1 = o1;
            this.omega2 = o2;
            forecastOil = new List<double>();
            errorForecast = new List<double>();
            realValues = new List<double>();

            // Always overwrites report.htm in the working directory. If doSolve throws, the writer
            // is still closed and the report keeps what was written before the failure.
            sw = new StreamWriter("report.htm");
            sw.WriteLine("<html><body>");
            
            try
            {
                doSolve(model);
            }
            finally
            {
                sw.Close();
            }
        }


        /// <summary>
        /// Each getter returns the list instance itself, so a caller's changes show up in this
        /// object.
        /// </summary>
        public List<double> getForecast()
        {
            return forecastOil;
        }

        public List<double> getRealValue()
        {
            return realValues;
        }

        public List<double> getErrorForecast()
        {
            return errorForecast;
        }

        private void doSolve(string model)
        {
            // The training sample is always the first 7 points of each series, and n2 is what is
            // left of the base period after them.
            this.n1 = 7;

            sw.WriteLine("<h3>Обучающая выборка:</h3>");
            sw.WriteLine("<b>");
            sw.WriteLine(n1);
            sw.WriteLine("</b><br/>");

            n2 = n - n1;

            sw.WriteLine("<h3>Объем контрольной выборки:</h3>");
            sw.WriteLine("<b>");
            sw.WriteLine(n2);
            sw.WriteLine("</b><br/>");

            sw.WriteLine("<h3>Обучающая выборка накопленной добычи нефти:</h3><br/>");
            
            studyOilRange = new List<double>();
            summOilRange = 0;

            for (int i = 0; i < this.n1; i ++)
            {
                sw.WriteLine(voil[i]);
                sw.WriteLine("<br/>");
                studyOilRange.Add(voil[i]);
                summOilRange += voil[i];

            }

            sw.WriteLine("Сумма обучающей выборки: ");
            sw.WriteLine(summOilRange);
            sw.WriteLine("<br/>");

            sw.WriteLine("<h3>Обучающая выборка функции от накапленной добычи жидкости:</h3><br/>");
                

            studyWaterRange = new List<double>();
            averageWaterRange = 0;
            summWaterRange = 0;

            for (int i = 0; i < n1; i++)
            {

             
                // The transform depends on the model string. The models Program picks for 0 and 4,
                // and any other string, take ln x; the ones for 1, 2 and 3 take 1/ln x, (ln
                // x)^-0.5 and x unchanged. Example: x = e² gives 2, 0.5, about 0.707 and e².
                // Math.Log returns -∞ for 0 and NaN for negatives, and those values carry into
                // every later sum.
                if (model == "Сазонов")
                    studyWaterRange.Add(Math.Log(vwater[i], Math.E));
                else if (model == "Камбаров")
                    studyWaterRange.Add(1/Math.Log(vwater[i], Math.E));
                else if (model == "Пирвердян")
                    studyWaterRange.Add(Math.Pow((Math.Log(vwater[i], Math.E)), (-0.5)));
                else if (model == "Гайсин")
                    studyWaterRange.Add(vwater[i]);
                else
                    studyWaterRange.Add(Math.Log(vwater[i], Math.E));
                
                    sw.WriteLine(studyWaterRange[i]);
                    sw.WriteLine("<br/>");
                    summWaterRange += studyWaterRange[i];
                   
            }
            // This is the training mean x̄, which both the centering below and the final forecast
            // use.
            averageWaterRange = summWaterRange / n1;
            sw.WriteLine("Cреднее обучающей выборки функции от накопленной добычи: ");
            sw.WriteLine(averageWaterRange);
            sw.WriteLine("<br/>");

            sw.WriteLine("<h3>Экспертные оценки накопленной добычи нефти в прогнозируемом периоде:</h3><br/>");
            

            expertOilForecast = new List<double>();
            summExpertOil = 0;

            // Expert points are read at indices n to n+m-1, right after the base period.
            // realValues keeps the same oil values for comparison with the forecast.
            for (int i = 0; i < m; i++)
            {
                expertOilForecast.Add(_voil[n + i]);
                sw.WriteLine(expertOilForecast[i]);
                sw.WriteLine("<br/>");
                realValues.Add(_voil[n + i]);
                summExpertOil += expertOilForecast[i];
            }
            sw.WriteLine("Сумма: ");
            sw.WriteLine(summExpertOil);
            sw.WriteLine("<br/>");

            sw.WriteLine("<h3>Экспертные оценки функции накопленой добычи жидкости в прогозируемом периоде:</h3><br/>");
           

            expertWaterForecast = new List<double>();
            averageExpertWater = 0;
            double _summExpertWater = 0;

            for (int i = 0; i < m; i++)
            {
                // Same transform as the training loop, so both samples are on one scale.
                if (model == "Сазонов")
                    expertWaterForecast.Add(Math.Log(_vwater[n + i], Math.E));
                else if (model == "Камбаров")
                    expertWaterForecast.Add(1 / Math.Log(_vwater[n + i], Math.E));
                else if (model == "Пирвердян")
                    expertWaterForecast.Add(Math.Pow((Math.Log(_vwater[n + i], Math.E)), (-0.5)));
                else if (model == "Гайсин")
                    expertWaterForecast.Add(_vwater[n + i]);
                else
                    expertWaterForecast.Add(Math.Log(_vwater[n + i], Math.E));
                sw.WriteLine(expertWaterForecast[i]);
                sw.WriteLine("<br/>");
                _summExpertWater += expertWaterForecast[i];

            }

            // With m = 0 this is 0/0, which gives NaN.
            averageExpertWater = _summExpertWater / m;
            sw.WriteLine("Cреднее: ");
            sw.WriteLine(averageExpertWater);
            sw.WriteLine("<br/>");

            sw.WriteLine("<h3>Квадрат разности от функции накопленной добычи жидкости и среднего значения:</h3><br/>");
            
            summWaterAverage = 0;

            // These loops compute Sxx = Σ(x - x̄)² and Sxy = Σ y(x - x̄) over the training sample.
            // The slope blend below divides by a sum that includes Sxx.
            for (int i = 0; i < n1; i++)
            {
               
                summWaterAverage += Math.Pow((studyWaterRange[i]-averageWaterRange), 2);

            }
            sw.WriteLine(summWaterAverage);
            sw.WriteLine("<br/>");
            sw.WriteLine("<h3>Произведение накопленной добычи нефти на разность функции от накопленной добычи жидкости и среднего значения</h3><br/>");
            
            summOilAverage = 0;

            for (int i = 0; i < n1; i++)
            {
               
                summOilAverage += (studyOilRange[i] * (studyWaterRange[i] - averageWaterRange));
                
            }
            sw.WriteLine(summOilAverage);
            sw.WriteLine("<br/>");

            sw.WriteLine("<h3>Квадрат разности экспертной оценки накопленной добычи жидкости и среднего значения от функции экспертной оценке накопленной добычи жидкости:</h3><br/>");
           
            summExpertWaterAverage = 0;

            // The expert sums are centered on the expert mean, not the training mean.
            for (int i = 0; i < m; i++)
            {  
                summExpertWaterAverage += Math.Pow((expertWaterForecast[i] - averageExpertWater), 2);
            }
            sw.WriteLine(summExpertWaterAverage);
            sw.WriteLine("<br/>");

            sw.WriteLine("<h3>Произведение экспертной оценки накопленной добычи нефти на разность функции от накопленной добычи жидкости и среднего значения:</h3><br/>");

            double sumExpertOilAverage = 0;
            for (int i = 0; i < m; i++)
            {

                sumExpertOilAverage += (expertOilForecast[i] * (expertWaterForecast[i] - averageExpertWater));

            }
            sw.WriteLine(sumExpertOilAverage);
            sw.WriteLine("<br/>");

            sw.WriteLine("<h3>Экспертная оценка параметра номер 1 и 2 преобразованной характеристики вытеснения:</h3><br/>");

            // Converts the prior intercept to the centered form the forecast uses, y = α1 + α2(x -
            // x̄). Example: a1 = 1, a2 = 3 and x̄ = 5 give α1 = 16.
            alpha1 = a1 + (a2 * averageWaterRange);
            alpha2 = a2;

            sw.WriteLine(alpha1);
            sw.WriteLine("<br/>");
            sw.WriteLine(alpha2);
            sw.WriteLine("<br/>");

            // Weighted least squares for the intercept. The n1 training points have weight 1, the
            // prior α1 has weight omega1, and each of the m expert points has weight omega2.
            // Example: sums 70 and 30, α1=16, ω1=ω2=1, n1=7, m=2 gives (70+16+30)/10.
            ratingAlpha1 = (summOilRange + omega1*alpha1 + omega2*summExpertOil) / (n1 + omega1 + omega2 * m);

            // The slope uses the same weighting. Each sample adds its Sxy to the numerator and its
            // Sxx to the denominator, and the prior adds omega1·α2 and omega1. Example: Sxy 20, α2
            // 3, expert Sxy 4, Sxx 5, expert Sxx 1 and ω1 = ω2 = 1 give (20+3+4)/(5+1+1) ≈ 3.857.
            ratingAlpha2 = (summOilAverage + omega1 * alpha2 + omega2 * sumExpertOilAverage) / (summWaterAverage + omega1 + omega2 * summExpertWaterAverage);

            sw.WriteLine(ratingAlpha1);
            sw.WriteLine("<br/>");
            sw.WriteLine(ratingAlpha2);
            sw.WriteLine("<br/>");

            sw.WriteLine("<h3>Прогнозируемые значения и ошибки:</h3><br/>");

            for (int i = 0; i < m; i++)
            {
                // The forecast centers on the training mean x̄ even for expert x values. The error
                // is relative to the expert value: expert 12 and forecast 11.4 give 0.05, and an
                // expert value of 0 gives infinity or NaN.
                forecastOil.Add(ratingAlpha1 + ratingAlpha2 * (expertWaterForecast[i] - averageWaterRange));
                errorForecast.Add(Math.Abs((expertOilForecast[i] - forecastOil[i]) / expertOilForecast[i]));

                sw.WriteLine(forecastOil[i]);
                sw.WriteLine("   ");
                sw.WriteLine(errorForecast[i]);
                sw.WriteLine("<br/>");
            }

            // The closing tags are written only if every step succeeded; after an exception the
            // report ends without them.
            sw.WriteLine("</body></html>");
            sw.Flush();
            sw.Close();
        }
    }
}
