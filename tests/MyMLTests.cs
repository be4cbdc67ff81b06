/*
 * Unit tests of MyML on small hand-built matrices: fold separation, least-squares regression, a
 * perceptron trained from a seeded Random, two-class and multi-class performance vectors, and
 * per-class counts. Each test builds its own inputs, so no state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DFP_LSSVR_UBSP.Tests
{
    public class MyMLTests
    {
        [Fact]
        public void RegressionFoldsPartitionTheRows()
        {
            // Targets i*i are distinct for i from 0 to 19, so a target value identifies its row
            // and folds can be compared by value.
            double[,] Data = new double[20, 2];
            for (int i = 0; i < 20; i++)
            {
                Data[i, 0] = i;
                Data[i, 1] = i * i;
            }
            List<double[,]> Xtr = new List<double[,]>(), Ttr = new List<double[,]>(), Xte = new List<double[,]>(), Tte = new List<double[,]>();
            MyML.CrossFoldSeparation_Reg(ref Xtr, ref Ttr, ref Xte, ref Tte, Data, 5);
            List<double> AllTest = new List<double>();
            for (int f = 0; f < 5; f++)
            {
                double[] Test = MyMatrix.ConvertMatrixToVector(Tte[f]);
                double[] Train = MyMatrix.ConvertMatrixToVector(Ttr[f]);
                Assert.Equal(4, Test.Length);
                Assert.Equal(16, Train.Length);
                Assert.Empty(Test.Intersect(Train));
                Assert.Equal(Xte[f].GetLength(0), Test.Length);
                AllTest.AddRange(Test);
            }
            // Five folds of 4 give 20 test values, and all 20 being distinct means every row is
            // tested in exactly one fold.
            Assert.Equal(20, AllTest.Distinct().Count());
        }

        [Fact]
        public void LinearRegressionRecoversExactCoefficients()
        {
            // y = 1 + 2 x1 - 3 x2; the bias column comes first.
            double[,] X = { { 0, 1 }, { 1, 0 }, { 2, 3 }, { 3, 1 } };
            // Each row fits exactly, for example 1 + 2*2 - 3*3 = -4, so least squares over four
            // rows and three unknowns returns the exact coefficients.
            double[,] Y = { { -2 }, { 3 }, { -4 }, { 4 } };
            double[,] B = MyML.MultLinearReg(MyML.AddBiasToXtr(X), Y);
            Assert.Equal(1, B[0, 0], 9);
            Assert.Equal(2, B[1, 0], 9);
            Assert.Equal(-3, B[2, 0], 9);
        }

        [Fact]
        public void PerceptronFitsALinearRelation()
        {
            double[,] X = new double[10, 1];
            double[,] Y = new double[10, 1];
            for (int i = 0; i < 10; i++)
            {
                X[i, 0] = i / 10.0;
                Y[i, 0] = 0.5 + X[i, 0];
            }
            double[,] Xb = MyML.AddBiasToXtr(X);
            double[,] W = MyML.LinearPerceptronTrain(Xb, Y, 500, new Random(3));
            // Targets run from 0.5 to 1.4, so an RMSE of at most 0.01 is a close fit; the seeded
            // Random keeps the run repeatable.
            Assert.InRange(MyML.ComputeRmse(Y, MyML.LinearPerceptron_Batch_Predict(W, Xb)), 0, 0.01);
        }

        [Fact]
        public void TwoClassMeasuresInTheirRowOrder()
        {
            // TP 2, FN 1, FP 2, TN 2.
            double[,] L = { { 1 }, { 1 }, { 1 }, { -1 }, { -1 }, { -1 }, { -1 } };
            double[,] Lp = { { 1 }, { 1 }, { -1 }, { 1 }, { 1 }, { -1 }, { -1 } };
            double[] V1 = MyMatrix.ConvertMatrixToVector(MyML.TwoClassPerformance(L, Lp, -1, 1));
            // Accuracy as a percentage, 100*4/7; then the counts, where only FN is 1, at index 4;
            // then TP/(TP+FP) = 2/4, TP/(TP+FN) = 2/3, TN/(TN+FP) = 2/4 and 2*0.5*(2/3)/(0.5+2/3)
            // = 4/7.
            double[] Expected = { 400.0 / 7, 2, 2, 2, 1, 0.5, 2.0 / 3, 0.5, 4.0 / 7 };
            Assert.Equal(Expected.Length, V1.Length);
            for (int i = 0; i < Expected.Length; i++)
            {
                Assert.Equal(Expected[i], V1[i], 12);
            }
            double[] V2 = MyMatrix.ConvertMatrixToVector(MyML.TwoClassPerformanceV2(L, Lp, -1, 1));
            Assert.Equal(new[] { V1[0], V1[5], V1[6], V1[7], V1[8] }, V2);
        }

        [Fact]
        public void TwoClassMeasuresMarkAZeroDenominator()
        {
            double[,] Neg = { { -1 }, { -1 } };
            // With no positive rows the three ratios built on TP are 0/0 and read -1000, while
            // TN/(TN+FP) is 1; with no negative rows only TN/(TN+FP) is 0/0.
            Assert.Equal(new double[] { 100, -1000, -1000, 1, -1000 }, MyMatrix.ConvertMatrixToVector(MyML.TwoClassPerformanceV2(Neg, Neg, -1, 1)));
            double[,] Pos = { { 1 }, { 1 } };
            Assert.Equal(new double[] { 100, 2, 0, 0, 0, 1, 1, -1000, 1 }, MyMatrix.ConvertMatrixToVector(MyML.TwoClassPerformance(Pos, Pos, -1, 1)));
        }

        [Fact]
        public void MultiClassAccuracyOverallThenPerClass()
        {
            double[,] L = { { 0 }, { 0 }, { 1 }, { 1 }, { 2 } };
            double[,] Lp = { { 0 }, { 1 }, { 1 }, { 1 }, { 0 } };
            // Overall 3 of 5 gives 60; class 0 has 1 of 2 right, class 1 has 2 of 2 and class 2
            // has 0 of 1.
            Assert.Equal(new double[,] { { 60 }, { 50 }, { 100 }, { 0 } }, MyML.MultiClassPerformance(L, Lp, 3));
        }

        [Fact]
        public void SamplesEachClassCountsTheFirstRowsOnly()
        {
            double[,] L = { { 0 }, { 1 }, { 0 }, { 5 }, { 1 }, { 2 } };
            // Only the first rows, as many as the second argument, are counted: 6 rows give 2, 2,
            // 1 with label 5 ignored; 4 rows give 2, 1, 0.
            Assert.Equal(new[] { 2, 2, 1 }, MyML.NumberDataSampleEachClass(3, 6, L));
            Assert.Equal(new[] { 2, 1, 0 }, MyML.NumberDataSampleEachClass(3, 4, L));
        }
    }
}
