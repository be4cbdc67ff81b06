using System;

namespace DFP_LSSVR_UBSP
{
    class OptProb
    {
        /// <summary>
        /// Determine how many decison variables in the optimization problem
        /// </summary>
        public static int GetDecisonVarNumber()
        {
            // Must match the length of the arrays from GetLB and GetUB and the two variables
            // CF_Eval reads.
            int Dim = 2;
            return Dim;
        }
        /// <summary>
        /// return lower bound of the decison variables
        /// </summary>
        public static double[] GetLB()
        {
            // Bounds differ per variable, so each LB[d] goes with UB[d] at the same index.
            double[] LB=new double[] {-10, -12};
            return LB;
        }

        /// <summary>
        /// return upper bound of the decsion variables
        /// </summary>
        public static double[] GetUB()
        {
            double[] UB = new double[] { 8, 15 };
            return UB;
        }

        /// <summary>
        /// Objective function in optimization problem
        /// x is a row of matrix, and Dim is equal to the number of column count
        /// </summary>
        /// <param name="x">Matrix of any size, but x is a row</param>
        /// <returns>return a double type value</returns>
        public static double CF_Eval(double[,] x)
        {
            double x1, x2;
            x1 = x[0, 0];
            x2 = x[0, 1];
            // Only row 0, columns 0 and 1 are read. Minimum is 100 at (3, -5), which lies inside
            // the bounds here.
            return 100 + 2 * Math.Pow(x1 - 3, 2) + 5 * Math.Pow(x2 + 5, 2);
        }


        /// <summary>
        /// overload the function, and change the dependent variables into one dimensional array
        /// </summary>
        /// <param name="x">std array</param>
        /// <returns>return a double type value</returns>
        public static double CF_Eval(double[] x)
        {
            double x1, x2;
            x1 = x[0];
            x2 = x[1];
            // Same formula as the matrix overload; keep the two in step when changing the cost.
            return 100 + 2 * Math.Pow(x1 - 3, 2) + 5 * Math.Pow(x2 + 5, 2);
        }
    }
}
