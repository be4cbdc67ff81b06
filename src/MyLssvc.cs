using System;
using System.Collections.Generic;

namespace DFP_LSSVR_UBSP
{
    /// <summary>
    /// Kernel and linear-system pieces that the LSSVR training and prediction in MyLssvr call.
    /// </summary>
    class MyLssvc
    {
        /// <summary>
        /// n1 x n2 matrix whose entry (i, j) is the RBF kernel of row i of X1 and row j of X2.
        /// </summary>
        public static double[,] ConstructGaussKernelMatrix(double[,] X1, double[,] X2, double Sigma)
        {
            int n1 = X1.GetLength(0);
            int n2 = X2.GetLength(0);
            double[,] K = new double[n1, n2];
            // Each row of X2 is extracted once, not once for every row of X1.
            List<double[,]> X2_Rows = new List<double[,]>();
            for (int j = 0; j < n2; j++)
            {
                X2_Rows.Add(MyMatrix.ExtractMatrixRow(X2, j));
            }
            for (int i = 0; i < n1; i++)
            {
                double[,] X1_Row = MyMatrix.ExtractMatrixRow(X1, i);
                for (int j = 0; j < n2; j++)
                {
                    K[i, j] = MyML.RBF_Kernel(X1_Row, X2_Rows[j], Sigma);
                }
            }
            return K;
        }

        /// <summary>
        /// Solves A x = B (B a column) by conjugate gradients from the start point X0. Stops once
        /// the residual norm is below Epsilon or after MaxIter iterations.
        /// </summary>
        public static double[,] ConjugateGradientLinearSystem(double[,] A, double[,] B, double[,] X0, double Epsilon, int MaxIter)
        {
            double[,] X = MyMatrix.CopyMatrixValue(X0);
            double[,] R = MyMatrix.Substract2Matrix(B, MyMatrix.MultiplyMatrix(A, X));
            double[,] P = MyMatrix.CopyMatrixValue(R);
            double RsOld = MyMatrix.DotProduct2Matrix(R, R);
            for (int Iter = 0; Iter < MaxIter; Iter++)
            {
                if (Math.Sqrt(RsOld) < Epsilon)
                {
                    break;
                }
                double[,] AP = MyMatrix.MultiplyMatrix(A, P);
                double Alpha = RsOld / MyMatrix.DotProduct2Matrix(P, AP);
                X = MyMatrix.Add2Matrix(X, MyMatrix.MultiplyMatrixWithScalar(P, Alpha));
                R = MyMatrix.Substract2Matrix(R, MyMatrix.MultiplyMatrixWithScalar(AP, Alpha));
                double RsNew = MyMatrix.DotProduct2Matrix(R, R);
                P = MyMatrix.Add2Matrix(R, MyMatrix.MultiplyMatrixWithScalar(P, RsNew / RsOld));
                RsOld = RsNew;
            }
            return X;
        }
    }
}
