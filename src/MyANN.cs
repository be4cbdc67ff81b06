/*
 * Supports a small neural network with one sigmoid hidden layer. Labelled rows are split into
 * per-class lists, and class-balanced mini-batches are drawn from those lists, with feature and
 * label rows kept aligned by reusing the same indices. Forward passes add a bias row of ones
 * before each weight multiplication and end in a column-wise softmax. The two weight matrices can
 * be packed into one flat vector and unpacked again, so EvaluateAnnRegModel can score a model held
 * in a single array as RMSE plus a scaled sum-of-squares penalty.
 */
using System;
using System.Collections.Generic;

namespace DFP_LSSVR_UBSP
{
    class MyANN
    {
        /// <summary>
        /// Groups rows of X by their label in column 0 of T, adding one feature matrix and one
        /// label matrix per class, in class order from 0 to the largest label. Example: labels
        /// {0,2,0} give three classes, and class 1 gets no matching rows.
        /// </summary>
        public static void CreateFeatureLabelLists(ref List<double[,]> List_Feature, ref List<double[,]> List_Label,
            double[,] X, double [,]T)
        {
            int Dx = X.GetLength(1);
            int Ndata = X.GetLength(0);
            // The largest label is rounded to an integer and 1 is added, so labels are taken as
            // 0-based class indices.
            int NR = Convert.ToInt16(MyMatrix.FindMaxMatrix(T)) + 1 ;

            double[,] Xtr_d_class, Ttr_d_class;

            for (int i = 0; i < NR; i++)
            {
                // Each class starts from a one-row placeholder so that rows can be appended. The
                // placeholder is dropped after the loop.
                Xtr_d_class = new double[1, Dx];
                Ttr_d_class = new double[1, 1];
                for (int j = 0; j < Ndata; j++)
                {
                    // Exact equality with the loop index, so only labels that are exact whole
                    // numbers are collected.
                    if (T[j, 0] == i)
                    {
                        double[,] Xaug_temp = MyMatrix.ExtractMatrixRow(X, j);
                        double[,] Taug_temp = MyMatrix.ExtractMatrixRow(T, j);
                        Xtr_d_class = MyMatrix.Append_Two_Matrix_Yaxis(Xtr_d_class, Xaug_temp);
                        Ttr_d_class = MyMatrix.Append_Two_Matrix_Yaxis(Ttr_d_class, Taug_temp);
                    }
                }
                Xtr_d_class = MyMatrix.RemoveFirstRow(Xtr_d_class);
                Ttr_d_class = MyMatrix.RemoveFirstRow(Ttr_d_class);
                List_Feature.Add(Xtr_d_class);
                List_Label.Add(Ttr_d_class);
            }
        }
        /// <summary>
        /// Builds a class-balanced batch of ClassBS rows from each class, stacked in class order.
        /// Example: 3 classes and ClassBS = 4 give a 12-row Batch_X and a 12-row Batch_T.
        /// </summary>
        public static void AssignBatch_X_Batch_T(ref double[,] Batch_X, ref double[,] Batch_T, 
            List<double[,]> List_Feature, List<double[,]> List_Label, int ClassBS)
        {
            int No = List_Feature.Count;
            int Dx = List_Feature[0].GetLength(1);

            Random rand = new Random();

            List<int[]> Idx_random = new List<int[]>();
            // One random index order is drawn per class and reused for both features and labels,
            // so row j of Batch_X always matches row j of Batch_T.
            for (int i = 0; i < No; i++)
            {
                int[] Rand_vec = MyMatrix.RandPerm(List_Feature[i].GetLength(0), rand);
                Idx_random.Add(Rand_vec);
            }
            double[,] Batch_X_temp = new double[1, Dx];
            for (int i = 0; i < No; i++)
            {
                double[,] Batch_X_sub = new double[ClassBS, Dx];
                double[,] Feature_X = List_Feature[i];
                int[] Idx_vec = Idx_random[i];
                // ClassBS must not exceed the length of any class's index array, or Idx_vec[j]
                // goes out of range.
                for (int j = 0; j < ClassBS; j++)
                {
                    for (int k = 0; k < Dx; k++)
                    {
                        int index_batch = Idx_vec[j];
                        Batch_X_sub[j, k] = Feature_X[index_batch, k];
                    }
                }
                Batch_X_temp = MyMatrix.Append_Two_Matrix_Yaxis(Batch_X_temp, Batch_X_sub);
            }
            Batch_X_temp = MyMatrix.RemoveFirstRow(Batch_X_temp);

            double[,] Batch_T_temp = new double[1, 1];
            for (int i = 0; i < No; i++)
            {
                double[,] Batch_T_sub = new double[ClassBS, 1];
                double[,] Label_T = List_Label[i];
                int[] Idx_vec = Idx_random[i];
                for (int j = 0; j < ClassBS; j++)
                {
                    int index_batch = Idx_vec[j];
                    Batch_T_sub[j, 0] = Label_T[index_batch, 0];
                }
                Batch_T_temp = MyMatrix.Append_Two_Matrix_Yaxis(Batch_T_temp, Batch_T_sub);
            }

            Batch_T_temp = MyMatrix.RemoveFirstRow(Batch_T_temp);
            Batch_X = MyMatrix.CopyMatrixValue(Batch_X_temp);
            Batch_T = MyMatrix.CopyMatrixValue(Batch_T_temp);

        }
        /// <summary>
        /// Unlike AssignBatch_X_Batch_T, one index array Rand_Idx_Ci is applied to every class.
        /// Each class therefore needs more rows than the largest index used. Each class block is
        /// also printed to the console.
        /// </summary>
        public static double[,] Create_Batch_Feature(int ClassBatchSize, int Dx, int No ,
            List<double[,]> List_Feature, int[] Rand_Idx_Ci)
        {
            double[,] Batch_feature_temp = new double[1, Dx];

            for (int i = 0; i < No; i++)
            {
                double[,] Batch_feature_sub = new double[ClassBatchSize, Dx];
                double[,] Feature_sub = List_Feature[i];
                for (int j = 0; j < ClassBatchSize; j++)
                {
                    for (int k = 0; k < Dx; k++)
                    {
                        Batch_feature_sub[j, k] = Feature_sub[Rand_Idx_Ci[j], k];
                    }
                }
                Console.WriteLine("Batch Feature of class {0} = ",i);
                MyMatrix.PrintMatrix(Batch_feature_sub);
                Batch_feature_temp = MyMatrix.Append_Two_Matrix_Yaxis(Batch_feature_temp, Batch_feature_sub);
            }
            Batch_feature_temp = MyMatrix.RemoveFirstRow(Batch_feature_temp);
            return Batch_feature_temp;
        }
        /// <summary>
        /// Uses the same per-class indexing as Create_Batch_Feature, so the two results stay
        /// row-aligned when both get the same Rand_Idx_Ci, ClassBatchSize and No.
        /// </summary>
        public static double[,] Create_Batch_Label(int ClassBatchSize, int No, List<double[,]> List_Label, int[] Rand_Idx_Ci)
        {
            double[,] Batch_label_temp = new double[1, 1];
            for (int i = 0; i < No; i++)
            {
                double[,] Batch_label_sub = new double[ClassBatchSize, 1];
                double[,] Label_sub = List_Label[i];
                for (int j = 0; j < ClassBatchSize; j++)
                {
                    Batch_label_sub[j, 0] = Label_sub[Rand_Idx_Ci[j], 0];
                }
                Batch_label_temp = MyMatrix.Append_Two_Matrix_Yaxis(Batch_label_temp, Batch_label_sub);
            }
            Batch_label_temp = MyMatrix.RemoveFirstRow(Batch_label_temp);
            return Batch_label_temp;
        }

        /// <summary>
        /// Sum of the squares of all entries. Example: [[1,2],[3,0]] gives 1+4+9+0 = 14.
        /// </summary>
        public static double SumSquareWeightMatrix (double [,] W)
        {
            double Reg_val = 0;
            for (int i = 0; i < W.GetLength(0); i++)
            {
                for (int j = 0; j < W.GetLength(1); j++)
                {
                    Reg_val += W[i, j] * W[i, j]; 
                }
            }
            return Reg_val;
        }
      
        /// <summary>
        /// Returns a new matrix and leaves X unchanged. SigmoidFunctionMatrix instead overwrites
        /// its argument.
        /// </summary>
        public static double[,] SigmoidFunctionMatrixV2(double[,] X)
        {
            double[,] Y = new double[X.GetLength(0), X.GetLength(1)];
            for (int i = 0; i < X.GetLength(0); i++)
            {
                for (int j = 0; j < X.GetLength(1); j++)
                {
                    Y[i, j] = 1 / (1 + Math.Exp(-X[i, j]));
                }
            }
            return Y;
        }
        /// <summary>
        /// Per sample, computes the derivative of binary cross-entropy with respect to the output
        /// y, which is -t/y + (1-t)/(1-y). Example: t = 1 and y = 0.8 give -1.25. Only column 0 of
        /// each input is read.
        /// </summary>
        public static double[,] ComputeDelta(double[,] Ttr_d, double[,] Y_O)
        {
            int Ndata = Y_O.GetLength(0);
            double[,] Delta = new double[Ndata,1];
            for (int i = 0; i < Ndata; i++)
            {
                double step = 0;
                // When y is exactly 0 or 1, a tiny offset is added to both denominators to avoid
                // dividing by zero. The result can then be about 1e30 in size, for example t = 0
                // with y = 1.
                if (Y_O[i, 0] == 0 || Y_O[i, 0] == 1) { step = 1e-30; }
                Delta[i, 0] = -Ttr_d[i, 0] / (Y_O[i, 0] + step) - (Ttr_d[i, 0] - 1) / ((1 - Y_O[i, 0])+step);
            }
            return Delta;
        }
        /// <summary>
        /// Forward pass for one sample held as a single column. A 1 is appended below the input for
        /// the bias, then W and an in-place sigmoid give the hidden layer. Another 1 is appended
        /// below that, then G is applied, followed by softmax. W therefore needs Dx+1 columns and G
        /// needs hidden+1 columns.
        /// </summary>
        public static double [,] MultiClassForwardPredict(double [,] Xtr_d , double [,] W , double [,] G)  
        {
            double[,] OneMat = MyMatrix.GenerateOnesMatrix(1, 1);
            double[,] Xtr_d_aug = MyMatrix.Append_Two_Matrix_Yaxis(Xtr_d, OneMat);

            double[,] Y_lin = MyMatrix.MultiplyMatrix(W, Xtr_d_aug);

            SigmoidFunctionMatrix(ref Y_lin);
            double[,] Y_lin_aug = MyMatrix.Append_Two_Matrix_Yaxis(Y_lin, OneMat);

            return SoftMaxLayer(MyMatrix.MultiplyMatrix(G, Y_lin_aug)); 
        }
        /// <summary>
        /// Same pass as MultiClassForwardPredict, with one sample per column. The bias row of ones
        /// is widened to match the number of columns.
        /// </summary>
        public static double[,] MultiClassForwardPredict_MiniBatch(double[,] Xtr_d, double[,] W, double[,] G)
        {
            int ClassBatchSize = Xtr_d.GetLength(1);
            double[,] OneMat = MyMatrix.GenerateOnesMatrix(1, ClassBatchSize);
            double[,] Xtr_d_aug = MyMatrix.Append_Two_Matrix_Yaxis(Xtr_d, OneMat);

            double[,] Y_lin = MyMatrix.MultiplyMatrix(W, Xtr_d_aug);

            // Overwrites Y_lin in place before the bias row is appended.
            SigmoidFunctionMatrix(ref Y_lin);
            double[,] Y_lin_aug = MyMatrix.Append_Two_Matrix_Yaxis(Y_lin, OneMat);

            return SoftMaxLayer(MyMatrix.MultiplyMatrix(G, Y_lin_aug));
        }

        /// <summary>
        /// The input matrix is overwritten with its exponentials, so callers must not reuse it
        /// afterwards. Each column is one sample and is normalised to sum to 1: inputs [0, ln 3]
        /// give [0.25, 0.75].
        /// </summary>
        public static double[,] SoftMaxLayer(double[,] Y_O_Lin)
        {
            int D1 = Y_O_Lin.GetLength(0);
            int D2 = Y_O_Lin.GetLength(1);
            double[,] Y_O_softmax = new double[D1, D2];

            for (int k = 0; k < D2; k++)
            {
                for (int i = 0; i < D1; i++)
                {
                    Y_O_Lin[i, k]= Math.Exp(Y_O_Lin[i, k]);
                }

                double sum_Y = MyMatrix.SumMatrixElement(MyMatrix.ExtractMatrixColumn(Y_O_Lin, k));
                for (int i = 0; i < D1; i++)
                {
                    Y_O_softmax[i, k] = Y_O_Lin[i, k] / sum_Y;
                }
            }
            return Y_O_softmax;
        }
        /// <summary>
        /// Turns a 1 x Ndata row of class labels into an No x Ndata one-hot matrix. Labels here are
        /// 1-based, so label c sets row c-1. Example: [2,1] with No = 3 gives columns (0,1,0) and
        /// (1,0,0).
        /// </summary>
        public static double[,] Convert1ToManyOutput(double[,] Ytr , int No)
        {
            int Ndata = Ytr.GetLength(1);
            double[,] Y_1ToMany = MyMatrix.GenerateZerosMatrix(No , Ndata);
            for (int i = 0; i < Ndata; i++)
            {
                // Any label outside 1..No makes the row index out of range.
                int Class_idx = Convert.ToInt16(Ytr[0, i]);
                Y_1ToMany[Class_idx -1, i] = 1;
            }
            return Y_1ToMany;
        }
        /// <summary>
        /// Unpacks AnnVector into IW and QW and scores their predictions on Data_X against Data_Y.
        /// </summary>
        public static double EvaluateAnnRegModel(double[] AnnVector, double[,] Data_X, double[,] Data_Y, int NR)
        {

            int Data_X_dim = Data_X.GetLength(1);

            double[,] IW = ConvertVectorToAnnMatrix_IW(AnnVector, Data_X_dim, NR);
            double[,] QW = new double[1, NR + 1];
            QW = ConvertVectorToAnnMatrix_QW(AnnVector, Data_X_dim, NR);

            double Loss_model = MyML.ComputeRmse(MyBpAnnReg.BpAnnRegPredict_Batch(IW, QW, Data_X), Data_Y);
            double Loss_r = WeightRegularizationTerm(AnnVector);

            // The weight penalty is divided by 1000 before it is added. Example: RMSE 0.5 and a
            // sum of squares of 200 give 0.5 + 0.2 = 0.7.
            double Loss_reg_eps = 1000.0;
            return Loss_model + (Loss_r / Loss_reg_eps);
        }

        /// <summary>
        /// Sums the squares of every vector entry, counting bias weights as well as ordinary
        /// weights.
        /// </summary>
        public static double WeightRegularizationTerm(double[] AnnVector)
        {
            double Regularizer = 0;
            for (int i = 0; i < AnnVector.Length; i++)
            {
                Regularizer = Regularizer + AnnVector[i] * AnnVector[i];
            }
            return Regularizer;
        }
        /// <summary>
        /// Flat layout: the first NR*(Dx+1) entries come from IW, and the next NR+1 entries come
        /// from row 0 of QW. Example: Dx = 2 and NR = 3 give 9 + 4 = 13 entries.
        /// </summary>
        public static double[] ConvertAnnMatricesToVector(double[,] IW, double[,] QW)
        {
            int NR = IW.GetLength(0);
            int Dx = IW.GetLength(1) - 1;
            int AnnLen1 = NR * (Dx + 1);
            double[] AnnVector_temp = new double[AnnLen1];

            // Unpacking in ConvertVectorToAnnMatrix_IW returns the same IW only if
            // MyMatrix.ConvertVectorToMatrix reads elements in the order that
            // ConvertMatrixToVector writes them.
            AnnVector_temp = MyMatrix.ConvertMatrixToVector(IW);

            int AnnLen2 = NR + 1;
            double[] AnnVector = new double[AnnLen1 + AnnLen2];
            for (int i = 0; i <= AnnLen1 - 1; i++)
            {
                AnnVector[i] = AnnVector_temp[i];
            }
            for (int i = AnnLen1; i <= AnnLen1 + AnnLen2 - 1; i++)
            {
                AnnVector[i] = QW[0, i - AnnLen1];
            }
            return AnnVector;
        }
        /// <summary>
        /// Reads the NR+1 entries that follow the IW block. Example: Dx = 2 and NR = 3 read indices
        /// 9 to 12 into a 1 x 4 matrix.
        /// </summary>
        public static double[,] ConvertVectorToAnnMatrix_QW(double[] AnnVector, int Dx, int NR)
        {
            double[] QW_temp = new double[NR + 1];
            int LenIW = NR * (Dx+1);
            for (int i = LenIW; i < LenIW + (NR + 1); i++)
            {
                QW_temp[i - LenIW] = AnnVector[i];
            }
            return MyMatrix.ConvertVectorToMatrix(QW_temp, 1, NR + 1);
        }
        /// <summary>
        /// Takes the first NR*(Dx+1) entries and shapes them as NR rows of Dx+1 columns. Each row
        /// holds the weights of one hidden unit, including its bias column.
        /// </summary>
        public static double[,] ConvertVectorToAnnMatrix_IW(double[] AnnVector, int Dx, int NR)
        {
            double[] IW = new double[NR * (Dx + 1)];
            for (int i = 0; i < IW.Length; i++)
            {
                IW[i] = AnnVector[i];
            }
            return MyMatrix.ConvertVectorToMatrix(IW, NR, Dx + 1);
        }

        /// <summary>
        /// Applies the sigmoid in place, so the caller's matrix is changed. The forward passes
        /// depend on this.
        /// </summary>
        public static void SigmoidFunctionMatrix(ref double[,] X)
        {
            for (int i = 0; i < X.GetLength(0); i++)
            {
                for (int j = 0; j < X.GetLength(1); j++)
                {
                    X[i, j] = 1 / (1 + Math.Exp(-X[i, j]));
                }
            }
        }
        /// <summary>
        /// Example: an input of 0 gives 0.5, and large negative inputs approach 0.
        /// </summary>
        public static double SigmoidFunctionScalar(double X)
        {
            return 1 / (1 + Math.Exp(-X));
        }



    }
}
