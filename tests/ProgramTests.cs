/*
 * Runs the built program as a child process through dotnet and checks its exit code and output
 * files. Run writes input.txt into a new temporary directory, passes the assembly path and then
 * the test's arguments, lets a callback adjust the start, and waits for exit. Lines reads the one
 * file that matches a pattern, and Number parses invariant-culture doubles. The tests cover the
 * forecast arithmetic, the method argument, input read in any order, case and culture, the
 * BasePeriodTime fallback, and exit codes 1 and 2.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace MyOIL.Tests
{
    /// <summary>
    /// Runs the built MyOIL.dll as its users do, each run in a fresh working directory, and reads
    /// the exit code and the files that the run wrote.
    /// </summary>
    public class ProgramTests
    {
        // 12 periods. Training (first 7): oil 10…70, liquid 2…8. Expert window n = 7, m = 2: oil
        // 90 and 100, liquid 9 and 11.
        const string Series =
            "QNNR\n10 20 30 40 50 60 70 80 90 100 110 120\n" +
            "QVNR\n2 3 4 5 6 7 8 9 10 11 12 13\n" +
            "QENR\n10 20 30 40 50 60 70 90 100 110 120 130\n" +
            "QFNR\n2 3 4 5 6 7 8 9 11 12 13 14\n";
        /// <summary>
        /// Each entry is a name line followed by a value line; BasePeriodStart 8 and BasePeriodEnd
        /// 9 are the period numbers that the default run's plot files list.
        /// </summary>
        const string Parameters =
            "alpha1\n0\nalpha2\n10\nomega1\n1\nomega2\n1\nBasePeriodTime\n7\nBasePeriodStart\n8\nBasePeriodEnd\n9\n";

        /// <summary>
        /// This overload passes a no-op callback, so the start is used as built.
        /// </summary>
        static (int Code, string Dir) Run(string input, params string[] args) => Run(input, start => { }, args);

        // prepare sets up the start, such as its environment or working directory, before the run.
        static (int Code, string Dir) Run(string input, Action<ProcessStartInfo> prepare, params string[] args)
        {
            // The "N" format gives 32 hex digits with no hyphens, so runs never share a directory
            // or see each other's output.
            string dir = Path.Combine(Path.GetTempPath(), "myoil-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "input.txt"), input);
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir };
            // dotnet takes the dll path as its first argument, so every later entry reaches the
            // program as its own argument.
            start.ArgumentList.Add(typeof(Solve).Assembly.Location);
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            // The callback runs after the arguments are added and before the process starts, so it
            // can set the environment or place a folder in the working directory ahead of the run.
            prepare(start);
            using (Process process = Process.Start(start))
            {
                // ExitCode can only be read once the process has exited.
                process.WaitForExit();
                return (process.ExitCode, dir);
            }
        }

        /// <summary>
        /// Single throws unless exactly one file matches, so a run must write a single log*.txt.
        /// </summary>
        static string[] Lines(string dir, string pattern) =>
            File.ReadAllLines(Directory.GetFiles(dir, pattern).Single());

        /// <summary>
        /// Parsing is fixed to a dot decimal, so comma output is converted before it reaches this
        /// helper.
        /// </summary>
        static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        [Fact]
        public void GaisinForecastBlendsFitWithExperts()
        {
            // The arguments are the method, then the input file name; method 3 gives the identity
            // transform used in the arithmetic below.
            var (code, dir) = Run(Series + Parameters, "3", "input.txt");
            Assert.Equal(0, code);

            // f(Q) = Q. Training: mean f 5, Σoil 280, Σ(f−5)² 28, Σoil·(f−5) 280; α1 = 0 + 10·5.
            // Experts (m = 2): Σoil 190, mean f 10, Σ(f−10)² 2, Σoil·(f−10) 10; ω1 = ω2 = 1.
            double alpha1 = 50, rating1 = (280 + alpha1 + 190) / (7 + 1 + 1.0 * 2);
            // rating1 = 520 / 10 = 52 and rating2 = 300 / 31. For the first expert period, the
            // forecast is 52 + (300 / 31)·4 ≈ 90.71, and the error is |90 − 90.71| / 90 ≈ 0.0079.
            double rating2 = (280 + 10 + 10) / (28 + 1 + 2.0);
            double[] liquid = { 9, 11 }, oil = { 90, 100 };
            string[] rows = Lines(dir, "forecastOil_and_error.out");
            string report = File.ReadAllText(Path.Combine(dir, "report.htm"));
            Assert.Equal(2, rows.Length);
            for (int i = 0; i < 2; i++)
            {
                string[] cells = rows[i].Split(' ');
                double forecast = rating1 + rating2 * (liquid[i] - 5);
                Assert.Equal(forecast, Number(cells[0]), 9);
                Assert.Equal(Math.Abs((oil[i] - forecast) / oil[i]), Number(cells[1]), 9);
                // The report must hold the same text that the .out file does, not just the same
                // value.
                Assert.Contains(cells[0], report);
                Assert.Contains(cells[1], report);
            }

            // Only the BasePeriod parsing lines are compared, and they must appear in this order.
            Assert.Equal(new[] { "BasePeriodTime parsing: OK", "BasePeriodStart parsing: OK", "BasePeriodEnd parsing: OK" },
                Lines(dir, "log*.txt").Where(line => line.StartsWith("BasePeriod") && line.Contains("parsing")));
        }

        [Theory]
        [InlineData("0", 0)]
        [InlineData("1", 1)]
        [InlineData("2", 2)]
        [InlineData("4", 0)]
        [InlineData("9", 0)]
        [InlineData("abc", 0)]
        public void MethodPicksTransformOfLiquid(string method, int transform)
        {
            var (code, dir) = Run(Series + Parameters, method, "input.txt");
            double ln = Math.Log(2);
            Assert.Equal(0, code);
            // Methods 4, 9 and abc expect the same first value as method 0; the three candidates
            // are ln 2, 1/ln 2 and (ln 2)^−0.5.
            Assert.Equal(new[] { ln, 1 / ln, Math.Pow(ln, -0.5) }[transform],
                Number(Lines(dir, "studyWaterRange.out")[0].Split(' ')[0]), 12);
        }

        [Fact]
        public void EntriesReadInAnyOrderCaseAndCulture()
        {
            // A fractional omega1 makes the decimal separator matter when the input is read.
            string parameters = Parameters.Replace("omega1\n1\n", "omega1\n0.5\n");
            // Parameters now come before the series, and names change case.
            string shuffled = parameters.Replace("BasePeriod", "basePERIOD") + Series.Replace("QNNR", "Qnnr");
            string[] expected = Lines(Run(Series + parameters, "3", "input.txt").Dir, "forecastOil_and_error.out");
            Assert.Equal(expected, Lines(Run(shuffled, "3", "input.txt").Dir, "forecastOil_and_error.out"));

            // A comma-decimal culture reads the same file alike; only the output takes its comma.
            var (code, dir) = Run(Series + parameters, start => start.Environment["LC_ALL"] = "de_DE.UTF-8", "3", "input.txt");
            Assert.Equal(0, code);
            // Commas in the German-culture output are turned back into dots before comparing.
            Assert.Equal(expected, Lines(dir, "forecastOil_and_error.out").Select(row => row.Replace(',', '.')));
        }

        [Fact]
        public void BasePeriodTimeOutOfRangeFallsBackToMiddle()
        {
            // With no arguments, the run still reads input.txt from its working directory.
            var (code, dir) = Run(Series + Parameters.Replace("BasePeriodTime\n7", "BasePeriodTime\n99"));
            Assert.Equal(0, code);
            Assert.StartsWith("7 ", Lines(dir, "gnuplot1.out")[0]);
        }

        [Theory]
        [InlineData("input.txt", "Length is not equal")]
        [InlineData("missing.txt", "Could not find file")]
        public void UnreadableInputExits1WithReason(string file, string reason)
        {
            // Dropping the QFNR value 2 leaves 11 values against 12, so input.txt fails the length
            // check, while missing.txt fails before reading.
            var (code, dir) = Run(Series.Replace("QFNR\n2 ", "QFNR\n") + Parameters, "0", file);
            string[] log = Lines(dir, "log*.txt");
            Assert.Equal(1, code);
            Assert.Contains("Error while reading data from file: " + file, log);
            Assert.StartsWith(reason, log.Last());
        }

        [Fact]
        public void FailureWhileSolvingOrWritingExits2()
        {
            string six = "QNNR\n1 2 3 4 5 6\nQVNR\n2 3 4 5 6 7\nQENR\n1 2 3 4 5 6\nQFNR\n2 3 4 5 6 7\n";
            // Fewer than seven periods, then a folder standing where the last data file goes.
            foreach (var (code, dir) in new[] { Run(six + Parameters, "0", "input.txt"),
                Run(Series + Parameters, start => Directory.CreateDirectory(Path.Combine(start.WorkingDirectory, "gnuplot3.out"))) })
            {
                // Both the short series and the blocked output file end with exit code 2.
                Assert.Equal(2, code);
                Assert.Contains("Error while solving or outputing data", Lines(dir, "log*.txt"));
            }
        }

        [Fact]
        public void DefaultRunWritesAllDataFiles()
        {
            var (code, dir) = Run(Series + Parameters);
            Assert.Equal(0, code);
            // An ordinal sort gives a fixed order, so the run must write exactly these nine files
            // and no others.
            Assert.Equal(new[] { "expertOilForecast.out", "expertWaterForecast.out", "forecastOil_and_error.out",
                    "gnuplot1.out", "gnuplot2.out", "gnuplot3.out", "otherVariables.out", "studyOilRange.out", "studyWaterRange.out" },
                Directory.GetFiles(dir, "*.out").Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
            foreach (string plot in new[] { "gnuplot1.out", "gnuplot2.out", "gnuplot3.out" })
                Assert.Equal(new[] { "8", "9" }, Lines(dir, plot).Select(row => row.Split(' ')[0]));
            Assert.Equal("7 n1", Lines(dir, "otherVariables.out")[0]);
        }
    }
}
