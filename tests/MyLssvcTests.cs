/*
 * Checks the Gaussian kernel matrix and the conjugate-gradient solver on cases small enough to
 * work by hand.
 */
using System;
using Xunit;

namespace DFP_LSSVR_UBSP.Tests
{
    public class MyLssvcTests
    {
        [Fact]
        public void KernelMatrixPairsRowsOfBothInputs()
        {
            double[,] K = MyLssvc.ConstructGaussKernelMatrix(new double[,] { { 0, 0 }, { 3, 4 } }, new double[,] { { 0, 0 } }, 5);
            Assert.Equal(2, K.GetLength(0));
            Assert.Equal(1, K.GetLength(1));
            Assert.Equal(1, K[0, 0], 12);
            // Distance 5 and Sigma 5: exp(-25 / 50).
            Assert.Equal(Math.Exp(-0.5), K[1, 0], 12);
        }

        [Fact]
        public void ConjugateGradientSolvesASymmetricSystem()
        {
            double[,] A = { { 4, 1 }, { 1, 3 } };
            // By Cramer's rule, with determinant 4 * 3 - 1 * 1 = 11, the solution is (3 - 2) / 11
            // and (8 - 1) / 11.
            double[,] X = MyLssvc.ConjugateGradientLinearSystem(A, new double[,] { { 1 }, { 2 } }, new double[,] { { 2 }, { 1 } }, 1e-30, 10);
            Assert.Equal(1.0 / 11, X[0, 0], 12);
            Assert.Equal(7.0 / 11, X[1, 0], 12);
        }
    }
}
