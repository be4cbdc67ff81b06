using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DFP_LSSVR_UBSP
{
    /// <summary>
    /// Matrix toolbox used by every part of the program. Matrices are double[,] with rows first,
    /// and a row vector is a 1 x n matrix.
    /// </summary>
    class MyMatrix
    {
        //Files and console

        /// <summary>
        /// Reads every row and column of a comma-separated numeric file with no header. Blank lines
        /// are skipped.
        /// </summary>
        public static double[,] ReadCsvFile(string FileLoc)
        {
            List<string[]> Rows = new List<string[]>();
            foreach (string Line in File.ReadAllLines(FileLoc))
            {
                if (Line.Trim().Length > 0)
                {
                    Rows.Add(Line.Split(','));
                }
            }
            int nCol = Rows.Count > 0 ? Rows[0].Length : 0;
            double[,] M = new double[Rows.Count, nCol];
            for (int i = 0; i < Rows.Count; i++)
            {
                for (int j = 0; j < nCol; j++)
                {
                    M[i, j] = double.Parse(Rows[i][j].Trim(), CultureInfo.InvariantCulture);
                }
            }
            return M;
        }

        /// <summary>
        /// Returns the first nRow rows and nCol columns of a comma-separated numeric file.
        /// </summary>
        public static double[,] GetMatrixFromCsvFile(string FileLoc, int nRow, int nCol)
        {
            double[,] All = ReadCsvFile(FileLoc);
            double[,] M = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
            {
                for (int j = 0; j < nCol; j++)
                {
                    M[i, j] = All[i, j];
                }
            }
            return M;
        }

        /// <summary>
        /// Writes a line a row with commas between values, and replaces an existing file. The
        /// folder must exist.
        /// </summary>
        public static void WriteMatrixToCsvFile(double[,] M, string FileLoc)
        {
            using (StreamWriter Writer = new StreamWriter(FileLoc, false))
            {
                for (int i = 0; i < M.GetLength(0); i++)
                {
                    string[] Values = new string[M.GetLength(1)];
                    for (int j = 0; j < M.GetLength(1); j++)
                    {
                        Values[j] = M[i, j].ToString(CultureInfo.InvariantCulture);
                    }
                    Writer.WriteLine(string.Join(",", Values));
                }
            }
        }

        public static void PrintMatrix(double[,] M)
        {
            for (int i = 0; i < M.GetLength(0); i++)
            {
                string[] Values = new string[M.GetLength(1)];
                for (int j = 0; j < M.GetLength(1); j++)
                {
                    Values[j] = M[i, j].ToString();
                }
                Console.WriteLine(string.Join("\t", Values));
            }
        }

        public static void PrintVector(double[] V)
        {
            for (int i = 0; i < V.Length; i++)
            {
                Console.WriteLine(V[i]);
            }
        }

        //Shape

        /// <summary>
        /// Returns a 1 x 2 matrix: the row count, then the column count.
        /// </summary>
        public static double[,] GetMatrixSize(double[,] M)
        {
            return new double[,] { { M.GetLength(0), M.GetLength(1) } };
        }

        public static double[,] ExtractMatrixRow(double[,] M, int RowIdx)
        {
            double[,] Row = new double[1, M.GetLength(1)];
            for (int j = 0; j < M.GetLength(1); j++)
            {
                Row[0, j] = M[RowIdx, j];
            }
            return Row;
        }

        public static double[,] ExtractMatrixColumn(double[,] M, int ColIdx)
        {
            return ExtractMultipleColumns(M, new int[] { ColIdx });
        }

        public static double[,] ExtractMultipleColumns(double[,] M, int[] ColIdx)
        {
            double[,] Cols = new double[M.GetLength(0), ColIdx.Length];
            for (int i = 0; i < M.GetLength(0); i++)
            {
                for (int j = 0; j < ColIdx.Length; j++)
                {
                    Cols[i, j] = M[i, ColIdx[j]];
                }
            }
            return Cols;
        }

        /// <summary>
        /// Returns 0, 1, ..., n - 1.
        /// </summary>
        public static int[] OrderList(int n)
        {
            int[] Order = new int[n];
            for (int i = 0; i < n; i++)
            {
                Order[i] = i;
            }
            return Order;
        }

        /// <summary>
        /// Puts B's rows under A's. B may have no rows, and the result then equals A.
        /// </summary>
        public static double[,] Append_Two_Matrix_Yaxis(double[,] A, double[,] B)
        {
            int nRowA = A.GetLength(0);
            int nCol = A.GetLength(1);
            double[,] C = new double[nRowA + B.GetLength(0), nCol];
            for (int i = 0; i < C.GetLength(0); i++)
            {
                for (int j = 0; j < nCol; j++)
                {
                    C[i, j] = i < nRowA ? A[i, j] : B[i - nRowA, j];
                }
            }
            return C;
        }

        /// <summary>
        /// Puts B's columns to the right of A's. Both must have the same row count.
        /// </summary>
        public static double[,] Append_Two_Matrix_Xaxis(double[,] A, double[,] B)
        {
            int nColA = A.GetLength(1);
            double[,] C = new double[A.GetLength(0), nColA + B.GetLength(1)];
            for (int i = 0; i < C.GetLength(0); i++)
            {
                for (int j = 0; j < C.GetLength(1); j++)
                {
                    C[i, j] = j < nColA ? A[i, j] : B[i, j - nColA];
                }
            }
            return C;
        }

        /// <summary>
        /// Puts the columns of Col to the left of X.
        /// </summary>
        public static double[,] AppendColLeftMatrix(double[,] X, double[,] Col)
        {
            return Append_Two_Matrix_Xaxis(Col, X);
        }

        public static double[,] RemoveFirstRow(double[,] M)
        {
            double[,] C = new double[M.GetLength(0) - 1, M.GetLength(1)];
            for (int i = 0; i < C.GetLength(0); i++)
            {
                for (int j = 0; j < C.GetLength(1); j++)
                {
                    C[i, j] = M[i + 1, j];
                }
            }
            return C;
        }

        public static double[,] RemoveFirstColumn(double[,] M)
        {
            return TransposeMatrix(RemoveFirstRow(TransposeMatrix(M)));
        }

        /// <summary>
        /// Stacks the list's matrices in order. An empty list gives a matrix with no rows.
        /// </summary>
        public static double[,] ConvertListToMatrix(List<double[,]> MatrixList)
        {
            if (MatrixList.Count == 0)
            {
                return new double[0, 0];
            }
            double[,] C = new double[0, MatrixList[0].GetLength(1)];
            foreach (double[,] M in MatrixList)
            {
                C = Append_Two_Matrix_Yaxis(C, M);
            }
            return C;
        }

        /// <summary>
        /// Reads the matrix row by row into a vector, the inverse of ConvertVectorToMatrix(V, nRow,
        /// nCol).
        /// </summary>
        public static double[] ConvertMatrixToVector(double[,] M)
        {
            int nCol = M.GetLength(1);
            double[] V = new double[M.Length];
            for (int k = 0; k < V.Length; k++)
            {
                V[k] = M[k / nCol, k % nCol];
            }
            return V;
        }

        /// <summary>
        /// Fills an nRow x nCol matrix row by row from the vector.
        /// </summary>
        public static double[,] ConvertVectorToMatrix(double[] V, int nRow, int nCol)
        {
            double[,] M = new double[nRow, nCol];
            for (int k = 0; k < nRow * nCol; k++)
            {
                M[k / nCol, k % nCol] = V[k];
            }
            return M;
        }

        /// <summary>
        /// Returns the vector as an n x 1 column.
        /// </summary>
        public static double[,] ConvertVectorToMatrix(double[] V)
        {
            return ConvertVectorToMatrix(V, V.Length, 1);
        }

        public static double[,] CopyMatrixValue(double[,] M)
        {
            return (double[,])M.Clone();
        }

        public static double[] CopyArrayValue(double[] V)
        {
            return (double[])V.Clone();
        }

        public static double[] CreateVectorIdenticalVal(int n, double Value)
        {
            double[] V = new double[n];
            for (int i = 0; i < n; i++)
            {
                V[i] = Value;
            }
            return V;
        }

        //Making matrices

        public static double[,] GenerateZerosMatrix(int nRow, int nCol)
        {
            return new double[nRow, nCol];
        }

        public static double[,] GenerateOnesMatrix(int nRow, int nCol)
        {
            double[,] M = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
            {
                for (int j = 0; j < nCol; j++)
                {
                    M[i, j] = 1;
                }
            }
            return M;
        }

        public static double[,] CreateEyeMatrix(int n)
        {
            double[,] E = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                E[i, i] = 1;
            }
            return E;
        }

        /// <summary>
        /// Uniform values in [0, 1).
        /// </summary>
        public static double[,] GenerateRandMatrix(int nRow, int nCol, Random rand)
        {
            return GenerateRandMatrixLbUb(CreateVectorIdenticalVal(nCol, 0), CreateVectorIdenticalVal(nCol, 1), nRow, nCol, rand);
        }

        /// <summary>
        /// Column d is uniform in [LB[d], UB[d]].
        /// </summary>
        public static double[,] GenerateRandMatrixLbUb(double[] LB, double[] UB, int nRow, int nCol, Random rand)
        {
            double[,] M = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
            {
                for (int d = 0; d < nCol; d++)
                {
                    M[i, d] = LB[d] + rand.NextDouble() * (UB[d] - LB[d]);
                }
            }
            return M;
        }

        /// <summary>
        /// Normal draws with the given mean and standard deviation, by the Box-Muller transform.
        /// </summary>
        public static double[,] GenerateStandardGaussianRandMatrix(int nRow, int nCol, double Mean, double Std, Random rand)
        {
            double[,] M = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
            {
                for (int j = 0; j < nCol; j++)
                {
                    // 1 - NextDouble lies in (0, 1], so the logarithm is finite.
                    double U1 = 1 - rand.NextDouble();
                    double U2 = rand.NextDouble();
                    M[i, j] = Mean + Std * Math.Sqrt(-2 * Math.Log(U1)) * Math.Cos(2 * Math.PI * U2);
                }
            }
            return M;
        }

        /// <summary>
        /// A random order of 0, 1, ..., n - 1 (Fisher-Yates shuffle).
        /// </summary>
        public static int[] RandPerm(int n, Random rand)
        {
            int[] Perm = OrderList(n);
            for (int i = n - 1; i > 0; i--)
            {
                int j = rand.Next(i + 1);
                int Temp = Perm[i];
                Perm[i] = Perm[j];
                Perm[j] = Temp;
            }
            return Perm;
        }

        public static int[] RandPermV2(int n)
        {
            return RandPerm(n, new Random());
        }

        /// <summary>
        /// n + 1 evenly spaced whole numbers from start to end, both included. Linspace(0, 40, 5)
        /// gives 0, 8, 16, 24, 32, 40.
        /// </summary>
        public static List<int> Linspace(int Start, int End, int n)
        {
            List<int> Points = new List<int>();
            for (int i = 0; i <= n; i++)
            {
                Points.Add(Start + (End - Start) * i / n);
            }
            return Points;
        }

        //Arithmetic

        public static double[,] MultiplyMatrix(double[,] A, double[,] B)
        {
            int nInner = A.GetLength(1);
            double[,] C = new double[A.GetLength(0), B.GetLength(1)];
            for (int i = 0; i < C.GetLength(0); i++)
            {
                for (int j = 0; j < C.GetLength(1); j++)
                {
                    double Sum = 0;
                    for (int k = 0; k < nInner; k++)
                    {
                        Sum += A[i, k] * B[k, j];
                    }
                    C[i, j] = Sum;
                }
            }
            return C;
        }

        public static double[,] TransposeMatrix(double[,] M)
        {
            double[,] T = new double[M.GetLength(1), M.GetLength(0)];
            for (int i = 0; i < M.GetLength(0); i++)
            {
                for (int j = 0; j < M.GetLength(1); j++)
                {
                    T[j, i] = M[i, j];
                }
            }
            return T;
        }

        /// <summary>
        /// Inverse of a square matrix by Gauss-Jordan elimination with partial pivoting.
        /// </summary>
        public static double[,] MatrixInverse(double[,] M)
        {
            int n = M.GetLength(0);
            double[,] A = Append_Two_Matrix_Xaxis(M, CreateEyeMatrix(n));
            for (int c = 0; c < n; c++)
            {
                int Pivot = c;
                for (int r = c + 1; r < n; r++)
                {
                    if (Math.Abs(A[r, c]) > Math.Abs(A[Pivot, c]))
                    {
                        Pivot = r;
                    }
                }
                for (int j = 0; j < 2 * n; j++)
                {
                    double Temp = A[c, j];
                    A[c, j] = A[Pivot, j];
                    A[Pivot, j] = Temp;
                }
                double PivotVal = A[c, c];
                for (int j = 0; j < 2 * n; j++)
                {
                    A[c, j] = A[c, j] / PivotVal;
                }
                for (int r = 0; r < n; r++)
                {
                    double Factor = A[r, c];
                    if (r != c && Factor != 0)
                    {
                        for (int j = 0; j < 2 * n; j++)
                        {
                            A[r, j] = A[r, j] - Factor * A[c, j];
                        }
                    }
                }
            }
            double[,] Inv = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    Inv[i, j] = A[i, j + n];
                }
            }
            return Inv;
        }

        public static double[,] Add2Matrix(double[,] A, double[,] B)
        {
            double[,] C = new double[A.GetLength(0), A.GetLength(1)];
            for (int i = 0; i < C.GetLength(0); i++)
            {
                for (int j = 0; j < C.GetLength(1); j++)
                {
                    C[i, j] = A[i, j] + B[i, j];
                }
            }
            return C;
        }

        /// <summary>
        /// Returns A - B.
        /// </summary>
        public static double[,] Substract2Matrix(double[,] A, double[,] B)
        {
            return Add2Matrix(A, MultiplyMatrixWithScalar(B, -1));
        }

        public static double[,] MultiplyMatrixWithScalar(double[,] M, double s)
        {
            double[,] C = new double[M.GetLength(0), M.GetLength(1)];
            for (int i = 0; i < C.GetLength(0); i++)
            {
                for (int j = 0; j < C.GetLength(1); j++)
                {
                    C[i, j] = M[i, j] * s;
                }
            }
            return C;
        }

        /// <summary>
        /// Sum of the element-wise products of two matrices of the same shape, such as two 1 x n
        /// rows.
        /// </summary>
        public static double DotProduct2Matrix(double[,] A, double[,] B)
        {
            double Sum = 0;
            for (int i = 0; i < A.GetLength(0); i++)
            {
                for (int j = 0; j < A.GetLength(1); j++)
                {
                    Sum += A[i, j] * B[i, j];
                }
            }
            return Sum;
        }

        public static double SumMatrixElement(double[,] M)
        {
            double Sum = 0;
            foreach (double Value in M)
            {
                Sum += Value;
            }
            return Sum;
        }

        public static double FindMaxMatrix(double[,] M)
        {
            double Max = double.NegativeInfinity;
            foreach (double Value in M)
            {
                Max = Math.Max(Max, Value);
            }
            return Max;
        }

        /// <summary>
        /// Euclidean distance of two rows of the same shape.
        /// </summary>
        public static double Distance2Vector(double[,] A, double[,] B)
        {
            return MyML.EuDist_Matrix(A, B);
        }

        public static double ComputeVectorMean(double[] V)
        {
            double Sum = 0;
            for (int i = 0; i < V.Length; i++)
            {
                Sum += V[i];
            }
            return Sum / V.Length;
        }

        /// <summary>
        /// Sample standard deviation, with n - 1 in the denominator.
        /// </summary>
        public static double ComputeVectorStd(double[] V)
        {
            double Mean = ComputeVectorMean(V);
            double SumSq = 0;
            for (int i = 0; i < V.Length; i++)
            {
                SumSq += (V[i] - Mean) * (V[i] - Mean);
            }
            return Math.Sqrt(SumSq / (V.Length - 1));
        }
    }
}
