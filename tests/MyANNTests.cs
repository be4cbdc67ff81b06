/*
 * Checks the mini-batch and network helpers against small hand-worked cases: grouping rows by
 * label, building batches, softmax outputs, one-hot targets, the output delta, weight packing and
 * the loss. The two helpers build three labelled classes and verify that every batch row still
 * sits beside its own label.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace DFP_LSSVR_UBSP.Tests
{
    public class MyANNTests
    {
        // Class c holds 3 rows whose first feature is 10c + r, so a feature row names its label.
        static void ThreeClasses(out List<double[,]> Features, out List<double[,]> Labels)
        {
            Features = new List<double[,]>();
            Labels = new List<double[,]>();
            for (int c = 0; c < 3; c++)
            {
                // Class 2, for example, holds first features 20, 21 and 22, so dividing by 10 and
                // flooring gives back the label 2.
                Features.Add(new double[,] { { 10 * c, -1 }, { 10 * c + 1, -1 }, { 10 * c + 2, -1 } });
                Labels.Add(new double[,] { { c }, { c }, { c } });
            }
        }

        /// <summary>
        /// Checks both pairing and order: each label must equal floor(first feature / 10), and row
        /// k must belong to class k / RowsPerClass, so with two rows a class, row 3 must be class
        /// 1.
        /// </summary>
        static void EachFeatureBesideItsLabel(double[,] X, double[,] T, int RowsPerClass)
        {
            Assert.Equal(T.GetLength(0), X.GetLength(0));
            for (int k = 0; k < X.GetLength(0); k++)
            {
                Assert.Equal(Math.Floor(X[k, 0] / 10), T[k, 0]);
                Assert.Equal(k / RowsPerClass, T[k, 0]);
            }
        }

        [Fact]
        public void FeatureLabelListsGroupRowsByLabel()
        {
            List<double[,]> Features = new List<double[,]>();
            List<double[,]> Labels = new List<double[,]>();
            double[,] X = { { 1, 2 }, { 3, 4 }, { 5, 6 }, { 7, 8 } };
            double[,] T = { { 2 }, { 0 }, { 2 }, { 0 } };
            // Labels 2, 0, 2, 0 give three groups indexed by label value. Label 1 never occurs, so
            // its group has no rows, and each group keeps the input order.
            MyANN.CreateFeatureLabelLists(ref Features, ref Labels, X, T);
            Assert.Equal(3, Features.Count);
            Assert.Equal(new double[,] { { 3, 4 }, { 7, 8 } }, Features[0]);
            Assert.Equal(0, Features[1].GetLength(0));
            Assert.Equal(new double[,] { { 1, 2 }, { 5, 6 } }, Features[2]);
            Assert.Equal(new double[,] { { 2 }, { 2 } }, Labels[2]);
        }

        [Fact]
        public void RandomBatchKeepsEveryFeatureBesideItsLabel()
        {
            ThreeClasses(out List<double[,]> Features, out List<double[,]> Labels);
            // These are 1 x 1 placeholders, and the call hands back new matrices by ref: six rows,
            // two from each class.
            double[,] Batch_X = new double[1, 1];
            double[,] Batch_T = new double[1, 1];
            MyANN.AssignBatch_X_Batch_T(ref Batch_X, ref Batch_T, Features, Labels, 2);
            Assert.Equal(6, Batch_X.GetLength(0));
            EachFeatureBesideItsLabel(Batch_X, Batch_T, 2);
        }

        [Fact]
        public void IndexedBatchKeepsEveryFeatureBesideItsLabel()
        {
            ThreeClasses(out List<double[,]> Features, out List<double[,]> Labels);
            int[] Idx = { 2, 0 };
            double[,] X = MyANN.Create_Batch_Feature(2, 2, 3, Features, Idx);
            double[,] T = MyANN.Create_Batch_Label(2, 3, Labels, Idx);
            Assert.Equal(6, X.GetLength(0));
            EachFeatureBesideItsLabel(X, T, 2);
            // Idx picks row 2 and then row 0 inside every class, so the first column reads 2, 0,
            // then 12, 10, then 22, 20.
            Assert.Equal(new double[] { 2, 0, 12, 10, 22, 20 }, MyMatrix.ConvertMatrixToVector(MyMatrix.ExtractMatrixColumn(X, 0)));
        }

        [Fact]
        public void ForwardPredictGivesSoftMaxProbabilities()
        {
            // Zero input weights give hidden outputs of 0.5; the second output's bias is ln 3.
            double[,] W = new double[2, 3];
            double[,] G = { { 0, 0, 0 }, { 0, 0, Math.Log(3) } };
            double[,] P = MyANN.MultiClassForwardPredict(new double[,] { { 1 }, { -2 } }, W, G);
            // The hidden-to-output weights are zero, so the outputs before softmax are 0 and ln 3,
            // and the ratio 1 : 3 gives 0.25 and 0.75.
            Assert.Equal(0.25, P[0, 0], 12);
            Assert.Equal(0.75, P[1, 0], 12);
            // Each sample column of a mini-batch gets its own softmax.
            P = MyANN.MultiClassForwardPredict_MiniBatch(new double[,] { { 1, 5 }, { -2, 0 } }, W, G);
            for (int k = 0; k < 2; k++)
            {
                Assert.Equal(0.25, P[0, k], 12);
                Assert.Equal(0.75, P[1, k], 12);
            }

            // Seed 1 keeps the draws repeatable, and for any weights the softmax outputs must sum
            // to 1.
            Random rand = new Random(1);
            P = MyANN.MultiClassForwardPredict(MyMatrix.GenerateRandMatrix(3, 1, rand),
                MyMatrix.GenerateStandardGaussianRandMatrix(4, 4, 0, 1, rand), MyMatrix.GenerateStandardGaussianRandMatrix(3, 5, 0, 1, rand));
            Assert.Equal(1, MyMatrix.SumMatrixElement(P), 12);
        }

        [Fact]
        public void OneToManyOutputSetsTheLabelsRow()
        {
            // Labels start at 1, so label l sets row l - 1 in that sample's column; for example,
            // label 3 in column 1 sets row 2.
            double[,] Y = MyANN.Convert1ToManyOutput(new double[,] { { 1, 3, 2 } }, 3);
            Assert.Equal(new double[,] { { 1, 0, 0 }, { 0, 0, 1 }, { 0, 1, 0 } }, Y);
        }

        [Fact]
        public void DeltaIsTheCrossEntropyDerivativeAndFiniteAtZeroAndOne()
        {
            // The expected values match -t / y + (1 - t) / (1 - y). With y = 0.5, t = 1 gives -2
            // and t = 0 gives 2. At y = 0 or y = 1 the value must be huge yet finite.
            double[,] Delta = MyANN.ComputeDelta(new double[,] { { 1 }, { 0 }, { 1 }, { 0 } }, new double[,] { { 0.5 }, { 0.5 }, { 0 }, { 1 } });
            Assert.Equal(-2, Delta[0, 0], 12);
            Assert.Equal(2, Delta[1, 0], 12);
            Assert.True(Delta[2, 0] < -1e20 && !double.IsInfinity(Delta[2, 0]));
            Assert.True(Delta[3, 0] > 1e20 && !double.IsInfinity(Delta[3, 0]));
        }

        [Fact]
        public void WeightsPackIntoOneVectorAndBack()
        {
            double[,] IW = { { 1, 2, 3 }, { 4, 5, 6 } };
            double[,] QW = { { 7, 8, 9 } };
            double[] V = MyANN.ConvertAnnMatricesToVector(IW, QW);
            Assert.Equal(new double[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, V);
            Assert.Equal(IW, MyANN.ConvertVectorToAnnMatrix_IW(V, 2, 2));
            Assert.Equal(QW, MyANN.ConvertVectorToAnnMatrix_QW(V, 2, 2));
        }

        [Fact]
        public void ModelEvaluationIsRmsePlusThePenalty()
        {
            // Zero input weights give hidden outputs of 0.5, so every prediction is 1 + 2 * 0.5 + 2 * 0.5 = 3.
            double[] V = MyANN.ConvertAnnMatricesToVector(new double[2, 3], new double[,] { { 1, 2, 2 } });
            double[,] X = { { 0.3, -1 }, { 2, 4 } };
            // The errors are 0 and 2, so the RMSE is sqrt((0 + 4) / 2) = sqrt 2. The added 9 /
            // 1000 equals the squared weights 1 + 4 + 4 over 1000.
            double Loss = MyANN.EvaluateAnnRegModel(V, X, new double[,] { { 3 }, { 5 } }, 2);
            Assert.Equal(Math.Sqrt(2) + 9 / 1000.0, Loss, 12);
        }
    }
}
