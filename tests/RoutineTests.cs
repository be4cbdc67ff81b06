/*
 * End-to-end tests that start Program.Main with a routine name and arguments, capture what it
 * prints, and check printed numbers and the CSV files it writes. Each test instance copies the
 * data folder into a fresh temporary directory and works there, so every routine starts from the
 * same files and its output is removed afterwards. The tests read and write paths beginning with
 * E:/ and D:/, which the copy supplies as folders. Helpers parse the printed text, read CSV
 * columns and recompute MAPE and R² from saved targets and predictions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The routine tests change the working directory and the console, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DFP_LSSVR_UBSP.Tests
{
    /// <summary>
    /// Each routine run through Program.Main, as a user starts it, on a copy of data/ that is the
    /// working directory.
    /// </summary>
    public class RoutineTests : IDisposable
    {
        readonly string Work;
        /// <summary>
        /// Read during field initialisation, before the constructor changes the directory, so
        /// Dispose can return to it.
        /// </summary>
        readonly string PreviousDir = Directory.GetCurrentDirectory();
        /// <summary>
        /// The tests treat this file as 40 rows of 5 columns with the target in the last column.
        /// </summary>
        const string Pv = "E:/ResearchData/PlasticViscosity.csv";

        public RoutineTests()
        {
            string Root = AppContext.BaseDirectory;
            // Climbs one folder at a time from the test binaries; if no ancestor holds data/E:,
            // Root ends up null and the constructor throws.
            while (!Directory.Exists(Path.Combine(Root, "data", "E:")))
            {
                // BaseDirectory ends with a separator, and GetDirectoryName of "a/b/" is "a/b"
                // itself, so without the trim the loop would not climb.
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            }
            // A new GUID per test instance keeps each test's copy apart.
            Work = Path.Combine(Path.GetTempPath(), "dfp_" + Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(Root, "data"), Work);
            Directory.SetCurrentDirectory(Work);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(PreviousDir);
            // The recursive delete also removes every file the routine wrote.
            Directory.Delete(Work, true);
        }

        static void CopyFolder(string From, string To)
        {
            Directory.CreateDirectory(To);
            foreach (string f in Directory.GetFiles(From))
            {
                // The target folder is newly created, so File.Copy never meets an existing file.
                File.Copy(f, Path.Combine(To, Path.GetFileName(f)));
            }
            foreach (string d in Directory.GetDirectories(From))
            {
                CopyFolder(d, Path.Combine(To, Path.GetFileName(d)));
            }
        }

        /// <summary>
        /// Runs Main and returns what it printed.
        /// </summary>
        static string Run(params string[] args)
        {
            TextWriter Previous = Console.Out;
            StringWriter Output = new StringWriter();
            Console.SetOut(Output);
            try
            {
                Program.Main(args);
            }
            finally
            {
                // Restored in finally, so a routine that throws still leaves the console as it was
                // before the exception reaches the test.
                Console.SetOut(Previous);
            }
            return Output.ToString();
        }

        /// <summary>
        /// The number printed after the last occurrence of Label.
        /// </summary>
        static double Printed(string Output, string Label)
        {
            // Matches the label, optional whitespace and the shortest non-space run before an
            // optional period and whitespace or end, so "R2 = 0.97." yields "0.97". The last match
            // is used because a routine may print the same label more than once. With no match,
            // m[-1] throws and the test fails.
            MatchCollection m = Regex.Matches(Output, Regex.Escape(Label) + @"\s*(\S+?)\.?(\s|$)");
            // Parsed with the current culture, the culture that default number formatting uses.
            return double.Parse(m[m.Count - 1].Groups[1].Value, CultureInfo.CurrentCulture);
        }

        static double[,] Csv(string FileLoc)
        {
            return MyMatrix.ReadCsvFile(FileLoc);
        }

        static double[] Column(double[,] M, int j)
        {
            return MyMatrix.ConvertMatrixToVector(MyMatrix.ExtractMatrixColumn(M, j));
        }

        /// <summary>
        /// Every value of Values is one of the targets (last column) of the PlasticViscosity file.
        /// </summary>
        static void AllAreFileTargets(double[] Values)
        {
            double[,] Data = Csv(Pv);
            double[] Targets = Column(Data, Data.GetLength(1) - 1);
            foreach (double v in Values)
            {
                // A tolerance rather than equality, because the values pass through CSV text.
                Assert.Contains(Targets, t => Math.Abs(t - v) < 1e-9);
            }
        }

        /// <summary>
        /// MAPE and R² of the predictions Yp are measured against the targets Y.
        /// </summary>
        static void MeasuredAgainstTheTargets(double[] Y, double[] Yp, double Mape, double R2)
        {
            double Mean = Y.Average();
            double SSres = Y.Select((y, i) => (y - Yp[i]) * (y - Yp[i])).Sum();
            double SStot = Y.Sum(y => (y - Mean) * (y - Mean));
            // R² = 1 - SSres/SStot over the given pairs, checked to 9 decimals.
            Assert.Equal(1 - SSres / SStot, R2, 9);
            // MAPE in percent: 100 times the mean of |(y - yp)/y|.
            Assert.Equal(100 * Y.Select((y, i) => Math.Abs((y - Yp[i]) / y)).Average(), Mape, 9);
        }

        [Fact]
        public void NoNameListsTheRoutines()
        {
            string Output = Run();
            Assert.Contains("CrossFoldSeparation_MultiClass DataLoc FoldNumber", Output);
            // An unknown routine name prints the same listing as no name.
            Assert.Equal(Output, Run("NoSuchRoutine"));
        }

        [Fact]
        public void PsoSearchReachesTheMinimum()
        {
            // 100 is the minimum cost of OptProb.CF_Eval, reached at (3, -5).
            Assert.Equal(100, Printed(Run("Pso_Search_Interface"), "Current GlobalBest_F is"), 6);
        }

        [Fact]
        public void SingleModelEvaluationSavesTheFilesTargetsAndFits()
        {
            Run("SingleModelEvaluationV2");
            string Saved = "E:/Saved_Lssvr_ModelResult_RunCase_SingleRun1/";
            double[,] Testing = Csv(Saved + "TestingOutcomes.csv");
            Assert.Equal(4, Testing.GetLength(0));
            // Every saved target must equal a raw file value, so the outcomes are in the file's
            // units; columns 4 and 5 are used as targets and predictions.
            AllAreFileTargets(Column(Testing, 4));
            AllAreFileTargets(Column(Csv(Saved + "Tte.csv"), 0));
            double[,] Result = Csv(Saved + "Model_Result_Mat.csv");
            // Training RMSE in the target's units, against noise of standard deviation 1.
            Assert.InRange(Result[0, 0], 0, 2);
            // Rows 5 and 7 of the result matrix must equal the MAPE and R² recomputed from those
            // columns.
            MeasuredAgainstTheTargets(Column(Testing, 4), Column(Testing, 5), Result[5, 0], Result[7, 0]);
        }

        [Fact]
        public void MultipleModelEvaluationAveragesTwentyRuns()
        {
            Run("MultipleModelEvaluationV2");
            string Saved = "E:/Saved_Lssvr_ModelResult_RunCase1/";
            // One column per run, 20 columns in all.
            Assert.Equal(20, Csv(Saved + "CombinePerf.csv").GetLength(1));
            double[,] AllTte = Csv(Saved + "All_Tte.csv");
            // 20 runs of 4 test rows each give 80 rows.
            Assert.Equal(80, AllTte.GetLength(0));
            AllAreFileTargets(Column(AllTte, 0));
            Assert.InRange(Csv(Saved + "MeanPerf.csv")[3, 0], 0.9, 1);
        }

        [Fact]
        public void PsoTunedLssvrRecordsANonIncreasingBest()
        {
            string Output = Run("PSO_Lssvr_Template");
            double[] Best = Column(Csv("E:/Record_GlobalBest_F.csv"), 0);
            Assert.Equal(5, Best.Length);
            for (int i = 1; i < Best.Length; i++)
            {
                // Each recorded best must be no larger than the one before it.
                Assert.True(Best[i] <= Best[i - 1]);
            }
            // Cross-validated RMSE of the z-scored target.
            Assert.InRange(Best[4], 0, 0.5);
            Assert.InRange(Printed(Output, "R2_Test ="), 0, 1);
        }

        [Fact]
        public void MiniBatchNetworkFitsTheFlyAshData()
        {
            string Output = Run("Template_1Run_ANR_MiniBatch");
            // The standard deviation of the target is printed and must be 2.457.
            Assert.Equal(2.457, Printed(Output, "Std of T ="), 9);
            Assert.InRange(Printed(Output, "R2tr ="), 0, 1);
            // An RMSE no larger than the target's standard deviation, which is the error of
            // predicting the mean.
            Assert.InRange(Printed(Output, "RMSEtr ="), 0, 2.457);
        }

        [Fact]
        public void MiniBatchDemoFitsTheLine()
        {
            Assert.InRange(Printed(Run("Demo_Train_ANR_miniBatch"), "R2 ="), 0.9, 1);
        }

        [Fact]
        public void LinearNeuronDemoFitsTheLine()
        {
            string Output = Run("Demo_Train_LinearNeuron");
            Assert.InRange(Printed(Output, "R2 ="), 0.95, 1);
        }

        [Fact]
        public void TwoClassSeparationCountsEachLabel()
        {
            string Output = Run("SeperateData_2Class_Template");
            // Column 8 of the demo file holds the labels -1 and 1.
            double[] Labels = Column(Csv("D:/DataSet/DataSetDemo.csv"), 8);
            Assert.Equal(Labels.Count(l => l == -1), Printed(Output, "Sum_C1 ="));
            Assert.Equal(Labels.Count(l => l == 1), Printed(Output, "Sum_C2 ="));
        }

        [Fact]
        public void MultipleRunLssvrWritesMeansAndTheFilesTargets()
        {
            Run("MultipleRun_ModelEva", Pv, "3", "40", "4", "92.612", "4.354", "0.1");
            Assert.InRange(Csv("D:/DataSet/Lssvr_Multiple_Run/ModelResultMeanTraining.csv")[0, 0], 0, 2);
            Assert.Equal(3, Csv("D:/DataSet/Lssvr_Multiple_Run/StdTesting.csv").GetLength(0));
            double[,] TestResult = Csv("D:/DataSet/TestResult.csv");
            // The first column of the test result must hold raw targets of the file.
            AllAreFileTargets(Column(TestResult, 0));
            double[,] Perf = Csv("D:/DataSet/ModelPerformance_SingleRun.csv");
            // Rows 4 and 5 of the performance file must equal the MAPE and R² of the saved pairs.
            MeasuredAgainstTheTargets(Column(TestResult, 0), Column(TestResult, 1), Perf[4, 0], Perf[5, 0]);
        }

        [Fact]
        public void MultipleRunBpAnnReportsErrorsInTheTargetsUnits()
        {
            Run("Multiple_Run_BpAnnReg_Online", "1", Pv, "4", "40", "5", "200", "0.01", "0.0001", "1");
            string Saved = "D:/BpAnnReg/Multiple_Run/ModelResult/";
            // The best scaled training RMSE is the smallest non-zero entry of the track.
            double BestScaledRmse = Column(Csv(Saved + "RecordRmseTrBest.csv"), 0).Where(v => v > 0).Min();
            double TargetStd = MyMatrix.ComputeVectorStd(Column(Csv(Pv), 4));
            // Undoing a z-score multiplies errors by the target's standard deviation, so the mean
            // training RMSE must be the best scaled RMSE times it.
            Assert.Equal(BestScaledRmse * TargetStd, Csv(Saved + "MeanTraining.csv")[0, 0], 6);
        }

        [Fact]
        public void FixedDataBpAnnSavesTheFilesTargets()
        {
            // Train and test files z-scored with the statistics of the whole file: rows 0-35 and 36-39.
            double[,] Raw = Csv(Pv);
            // Arrays are allocated here and filled by ZScoreNormalizeData through ref.
            double[,] Z = new double[40, 5];
            double[] Mean = new double[5];
            double[] Std = new double[5];
            MyML.ZScoreNormalizeData(Raw, ref Z, ref Mean, ref Std);
            double[,] Train = MyMatrix.ConvertListToMatrix(Enumerable.Range(0, 36).Select(i => MyMatrix.ExtractMatrixRow(Z, i)).ToList());
            double[,] Test = MyMatrix.ConvertListToMatrix(Enumerable.Range(36, 4).Select(i => MyMatrix.ExtractMatrixRow(Z, i)).ToList());
            MyMatrix.WriteMatrixToCsvFile(Train, "Train.csv");
            MyMatrix.WriteMatrixToCsvFile(Test, "Test.csv");

            string Output = Run("SingleRun_BpAnnReg_FixedData", Pv, "Train.csv", "Test.csv", "4", "36", "4", "100", "5", "0.01", "0.0001", "1");
            string Saved = "D:/BpAnnReg/SingleRun/ModelResult/";
            double[,] Ytr = Csv(Saved + "YtrYtrpMatrix.csv");
            double[,] Yte = Csv(Saved + "YteYtepMatrix.csv");
            for (int i = 0; i < 36; i++)
            {
                // The saved targets must equal the raw values, so the routine undoes the scaling
                // before saving.
                Assert.Equal(Raw[i, 4], Ytr[i, 0], 9);
            }
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(Raw[36 + i, 4], Yte[i, 0], 9);
            }
            // 100 rows, the same count as the seventh argument.
            Assert.Equal(100, Csv(Saved + "Track_Rmse_Tr_Best.csv").GetLength(0));
            double[,] Perf = Csv(Saved + "ModelPerformance.csv");
            // Rows 1 and 2 are training MAPE and R², rows 4 and 5 their test counterparts.
            MeasuredAgainstTheTargets(Column(Ytr, 0), Column(Ytr, 1), Perf[1, 0], Perf[2, 0]);
            MeasuredAgainstTheTargets(Column(Yte, 0), Column(Yte, 1), Perf[4, 0], Perf[5, 0]);
            Assert.Equal(Perf[2, 0], Printed(Output, "R2tr ="), 9);
            Assert.Equal(Perf[5, 0], Printed(Output, "R2te ="), 9);
        }

        [Fact]
        public void CreateTrainTestDataMapsLabelsAsItsFlagsSay()
        {
            double[] Labels = Column(Csv("D:/DataSet/DataSetDemo.csv"), 8);
            Run("CreateTrainTestData", "8", "40", "30", "10", "D:/DataSet/DataSetDemo.csv", "D:/DataSet/", "true", "false");
            double[] Mapped = Column(Csv("D:/DataSet/Ytr.csv"), 0).Concat(Column(Csv("D:/DataSet/Yte.csv"), 0)).ToArray();
            Assert.Equal(30, Csv("D:/DataSet/Xtr.csv").GetLength(0));
            Assert.Equal(8, Csv("D:/DataSet/Xte.csv").GetLength(1));
            // With the flags true, false the labels -1 and 1 must come out as 0 and 1.
            Assert.Equal(Labels.Count(l => l == -1), Mapped.Count(l => l == 0));
            Assert.Equal(Labels.Count(l => l == 1), Mapped.Count(l => l == 1));

            Run("CreateTrainTestData", "8", "40", "30", "10", "D:/DataSet/DataSetDemo.csv", "D:/DataSet/", "false", "true");
            Mapped = Column(Csv("D:/DataSet/Ytr.csv"), 0).Concat(Column(Csv("D:/DataSet/Yte.csv"), 0)).ToArray();
            // With the flags false, true the labels -1 and 1 must come out as -2 and 0.
            Assert.Equal(Labels.Count(l => l == -1), Mapped.Count(l => l == -2));
            Assert.Equal(Labels.Count(l => l == 1), Mapped.Count(l => l == 0));
        }

        [Fact]
        public void MultiClassFoldsPartitionTheRows()
        {
            // Three classes 0, 1 and 2 over the 40 rows of the demo features.
            double[,] Raw = Csv("D:/DataSet/DataSetDemo.csv");
            for (int i = 0; i < 40; i++)
            {
                // i % 3 gives 14 rows of class 0 and 13 each of classes 1 and 2.
                Raw[i, 8] = i % 3;
            }
            MyMatrix.WriteMatrixToCsvFile(Raw, "Classes.csv");
            Run("CrossFoldSeparation_MultiClass", "Classes.csv", "5");

            List<string> AllTest = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                // Each CSV line stands for one row, so rows are compared as text.
                string[] Test = File.ReadAllLines("E:/Xte" + i + ".csv");
                string[] Train = File.ReadAllLines("E:/Xtr" + i + ".csv");
                Assert.Empty(Test.Intersect(Train));
                // Each fold's test and training files hold all 40 rows between them.
                Assert.Equal(40, Test.Length + Train.Length);
                Assert.Equal(Test.Length, File.ReadAllLines("E:/Tte" + i + ".csv").Length);
                AllTest.AddRange(Test);
            }
            Assert.Equal(40, AllTest.Distinct().Count());
            // 40 distinct lines over 40 in all means each row is a test row in exactly one fold.
            Assert.Equal(40, AllTest.Count);
        }
    }
}
