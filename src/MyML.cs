/*
 * Prepares numeric tables and scores models built on them, as static helpers over double[,]
 * matrices whose last column is the target or class label. Tables are loaded through MyMatrix and
 * z-scored column by column in ZScoreNormalizeData. Rows are then shuffled and cut either into one
 * train/test split or into cross-validation folds. The mean and standard deviation arrays handed
 * back let predictions be mapped to original units with the ConvertOutputToOriginalRange methods.
 * A least-squares linear model and a momentum-updated linear perceptron train on these splits, and
 * the Compute methods score n×1 label or output columns. Many methods fill ref arrays that the
 * caller must size beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace DFP_LSSVR_UBSP
{
    /// <summary>
    /// Has no fields and every method is static, so calls share no state beyond the arrays passed
    /// to them.
    /// </summary>
    class MyML
    {
        /// <summary>
        /// Builds FoldNum regression folds. Every column, the target included, is z-scored, the
        /// rows are shuffled once, and the permutation is sliced into FoldNum contiguous blocks.
        /// For each fold i, block i goes to the test lists, and the blocks listed in Ci other than
        /// i are stacked into the training lists. Results are appended to the four ref lists, so
        /// any earlier entries stay in front of the new ones.
        /// </summary>
        public static void CrossFoldSeparation_Reg(ref List<double[,]> Xtr_Folds, 
                                                   ref List<double[,]> Ttr_Folds,
                                                   ref List<double[,]> Xte_Folds, 
                                                   ref List<double[,]> Tte_Folds,
                                                   double[,] RawData, 
                                                   int FoldNum)
        {
            
            int nRow = RawData.GetLength(0);
            int nCol = RawData.GetLength(1);
            // Dx is the feature count, with the target taken to be the last column: a 5-column
            // table gives 4 features.
            int Dx = nCol - 1;
            // Column means and standard deviations, the target's included, are filled by
            // ZScoreNormalizeData but stay local, so fold targets remain in z-score units with no
            // way back from here.
            double[,] NormalizedData = new double[nRow, nCol];
            double[] MeanData = new double[nCol];
            double[] StdData = new double[nCol];

            //Step1: Normalized X and Y
            MyML.ZScoreNormalizeData(RawData, ref NormalizedData, ref MeanData, ref StdData);

            //Step2: Seperate X and Y
            double[,] N_Y = MyMatrix.ExtractMatrixColumn(NormalizedData, (nCol - 1));


            //Step3: Extract X columns
            int[] ColOrderListn = MyMatrix.OrderList(nCol - 1);
            // The training stacks below seed with a 1×Dx row, so the columns chosen by
            // OrderList(nCol - 1) must number Dx for the blocks to stack under it.
            double[,] N_X = MyMatrix.ExtractMultipleColumns(NormalizedData, ColOrderListn);
           


            //Step4: Create Each Fold Sample for X and Y
            List<double[,]> X_RawC = new List<double[,]>();
            // X_RawC[i] and Y_RawC[i] hold fold i's features and targets in the same shuffled
            // order, so row k of one pairs with row k of the other.
            List<double[,]> Y_RawC = new List<double[,]>();

            
            

            // One order for all folds, so the folds partition the rows.
            int[] R = MyMatrix.RandPermV2(nRow);
            // Fold i covers permutation positions FoldList[i] up to, but not including, FoldList[i
            // + 1]. FoldList therefore needs FoldNum + 1 entries, and every row lands in exactly
            // one fold only if those boundaries run from 0 to nRow without gaps.
            for (int i = 0; i < FoldNum; i++)
            {
                List<int> FoldList = MyMatrix.Linspace(0, nRow, FoldNum);
                int SampleLowestIdx = FoldList[i];
                int SampleUpperIdx = FoldList[i + 1];

                List<double[,]> X_Fold = new List<double[,]>();
                List<double[,]> Y_Fold = new List<double[,]>();
                for (int j = SampleLowestIdx; j < SampleUpperIdx; j++)
                {
                    // R maps a shuffled position to an original row index, so a fold made of
                    // consecutive positions picks scattered rows of the table.
                    int RIdx = R[j];
                    double[,] X_Row = MyMatrix.ExtractMatrixRow(N_X, RIdx);
                    double[,] Y_Row = MyMatrix.ExtractMatrixRow(N_Y, RIdx);

                    X_Fold.Add(X_Row);
                    Y_Fold.Add(Y_Row);
                }
                // Each extracted row is a 1×D matrix; ConvertListToMatrix stacks them into a
                // single fold matrix with one row per sample.
                double[,] X_FoldM = MyMatrix.ConvertListToMatrix(X_Fold);
                double[,] Y_FoldM = MyMatrix.ConvertListToMatrix(Y_Fold);

                X_RawC.Add(X_FoldM);
                Y_RawC.Add(Y_FoldM);
            }

            //Step 5: Separate X and Y to n Fold
            List<int> Ci = MyMatrix.Linspace(0, FoldNum - 1, FoldNum - 1);

            //In this step, we will seperate our data to training and test 

            for (int i = 0; i < FoldNum; i++)
            {
                //Dataset for test
                double[,] X_Te_Fold = X_RawC[i];
                double[,] Y_Te_Fold = Y_RawC[i];

                // The test lists receive block i directly, so entry i of each output list belongs
                // to fold i.
                Xte_Folds.Add(X_Te_Fold);
                Tte_Folds.Add(Y_Te_Fold);

                //Dataset for train

                double[,] X_Tr_Fold = new double[1, Dx];
                // Both training matrices start with one zero seed row so Append_Two_Matrix_Yaxis
                // always has a matrix to stack onto; RemoveFirstRow strips that row afterwards.
                double[,] Y_Tr_Fold = new double[1, 1];


                // C_Append is rebuilt as a fresh copy of Ci for each fold because Remove edits it,
                // and Ci must stay whole for the later folds.
                List<int> C_Append = new List<int>();
                for (int ci = 0; ci < Ci.Count; ci++)
                {
                    C_Append.Add(Ci[ci]);
                }
                // List.Remove drops only the first entry equal to i and does nothing if i is
                // absent, so fold i is kept out of its own training set only when Ci lists it.
                C_Append.Remove(i);
                for (int j = 0; j < C_Append.Count; j++)
                {
                    int Cidx = C_Append[j];
                    // Blocks stack in C_Append order: if C_Append holds 0 and 2, training is block
                    // 0's rows followed by block 2's rows.
                    X_Tr_Fold = MyMatrix.Append_Two_Matrix_Yaxis(X_Tr_Fold, X_RawC[Cidx]);
                    Y_Tr_Fold = MyMatrix.Append_Two_Matrix_Yaxis(Y_Tr_Fold, Y_RawC[Cidx]);
                }

                // Drops the zero seed row so only real samples remain.
                double[,] X_Tr_Fold_Get = MyMatrix.RemoveFirstRow(X_Tr_Fold);
                double[,] Y_Tr_Fold_Get = MyMatrix.RemoveFirstRow(Y_Tr_Fold);

                Xtr_Folds.Add(X_Tr_Fold_Get);
                Ttr_Folds.Add(Y_Tr_Fold_Get);
            }
        }

        /// <summary>
        /// Builds FoldNumber class-stratified folds. Features are z-scored while labels stay raw,
        /// and the rows are split into per-class matrices, each shuffled once. Fold i takes the
        /// i-th slice of every class, so each fold draws its rows class by class. As in the
        /// regression version, test and training matrices are appended to the ref lists. Each one
        /// is also written to a CSV file named after its fold index.
        /// </summary>
        public static void CrossFoldSeparation_MultiClass(ref List<double[,]> Xtr_Folds,
                                                              ref List<double[,]> Ttr_Folds,
                                                              ref List<double[,]> Xte_Folds,
                                                              ref List<double[,]> Tte_Folds,
                                                              double[,] RawData,
                                                              int FoldNumber)
        {

            // X_RawC[i] and Y_RawC[i] receive fold i's stacked features and labels, one entry per
            // fold, in fold order.
            List<double[,]> X_RawC = new List<double[,]>();
            List<double[,]> Y_RawC = new List<double[,]>();

            //Step1 : Zscore_Normalized;
            int nRow = RawData.GetLength(0);
            int nCol = RawData.GetLength(1);
            // NormalizedData, NormalizedData_X, MeanX and StdX are sized here because the
            // normalizer writes into them rather than creating them; NormalizedData_Y is replaced
            // by the callee.
            double[,] NormalizedData = new double[nRow, nCol];
            double[,] NormalizedData_X = new double[nRow, (nCol-1)];
            double[,] NormalizedData_Y = new double[nRow, 1];
            double[] MeanX = new double[nCol - 1];
            double[] StdX = new double[nCol - 1];

            ZscoreNormalized_ForClass_V2(RawData, ref NormalizedData, ref NormalizedData_X, ref NormalizedData_Y,ref MeanX,ref StdX);

            //Step2: Prepare X for each class and append to the list
            List<double[,]> X_ForClass = new List<double[,]>();
            List<double[,]> Y_ForClass = new List<double[,]>();

            // Entry ci of X_ForClass and Y_ForClass is treated below as all rows of one class,
            // with both lists holding matching entries.
            MyANN.CreateFeatureLabelLists(ref X_ForClass, ref Y_ForClass, NormalizedData_X, NormalizedData_Y);

            //Step3: After got training data for each class, we will get the number of training data sample
            int nCl = Y_ForClass.Count;
            // Per-class row counts are read from the X entries; the Y entries must have the same
            // counts, since one permutation indexes both.
            int Dx = NormalizedData_X.GetLength(1);
            int[] NdataC = new int[nCl];

            for (int ci = 0; ci < nCl; ci++)
            {
                double[,] YFromClass = X_ForClass[ci];
                NdataC[ci] = YFromClass.GetLength(0);
            }

            //Step4: Extracted 
            int Nfold = FoldNumber;

            List<int[]> IdxC = new List<int[]>();
            // One order per class for all folds, so the folds partition each class's rows.
            for (int ci = 0; ci < nCl; ci++)
            {
                IdxC.Add(MyMatrix.RandPermV2(NdataC[ci]));
            }

            for (int i = 0; i < Nfold; i++)
            {

                // Seed row for stacking; each class's slice is appended beneath it, and the seed
                // is removed after the class loop.
                double[,] X_Fold = new double[1, Dx];
                double[,] Y_Fold = new double[1, 1];
                for (int ci = 0; ci < nCl; ci++)
                {

                    // Boundaries are recomputed for each class because each class has its own
                    // size. If a class's boundaries are 0, 2, 4, then fold 1 takes positions 2 and
                    // 3 of that class's permutation.
                    List<int> FoldList = MyMatrix.Linspace(0, NdataC[ci], Nfold);
                    int[] R = IdxC[ci];

                    int SampleLowestIdx = FoldList[i];
                    int SampleUpperIdx = FoldList[i + 1];

                    
                    
                    List<double[,]> X_Fold_SplitRow = new List<double[,]>();
                    List<double[,]> Y_Fold_SplitRow = new List<double[,]>();
                    for (int j = SampleLowestIdx; j < SampleUpperIdx; j++)
                    {
                        int RIdx = R[j];
                        double[,] X_Row = MyMatrix.ExtractMatrixRow(X_ForClass[ci], RIdx);
                        double[,] Y_Row = MyMatrix.ExtractMatrixRow(Y_ForClass[ci], RIdx);

                        X_Fold_SplitRow.Add(X_Row);
                        Y_Fold_SplitRow.Add(Y_Row);
                    }
                    // The class slice becomes one matrix before joining the fold, so rows inside a
                    // fold come grouped by class in class order rather than interleaved.
                    double[,] X_Fold_AssemableRow = MyMatrix.ConvertListToMatrix(X_Fold_SplitRow);
                    double[,] Y_Fold_AssemableRow = MyMatrix.ConvertListToMatrix(Y_Fold_SplitRow);
                    X_Fold = MyMatrix.Append_Two_Matrix_Yaxis(X_Fold, X_Fold_AssemableRow);
                    Y_Fold = MyMatrix.Append_Two_Matrix_Yaxis(Y_Fold, Y_Fold_AssemableRow);
                }
                // Removes the seed row, leaving only the class slices.
                double[,] X_FoldM = MyMatrix.RemoveFirstRow(X_Fold);
                double[,] Y_FoldM = MyMatrix.RemoveFirstRow(Y_Fold);
                X_RawC.Add(X_FoldM);
                Y_RawC.Add(Y_FoldM);
            }

            //Step 5: Separate X and Y to n Fold
            List<int> Ci = MyMatrix.Linspace(0, FoldNumber - 1, FoldNumber - 1);

            //In this step, we will seperate our data to training and test 

            for (int i = 0; i < FoldNumber; i++)
            {
                //Dataset for test
                double[,] X_Te_Fold = X_RawC[i];
                double[,] Y_Te_Fold = Y_RawC[i];

                // Test fold i is the stacked i-th slices of all classes.
                Xte_Folds.Add(X_Te_Fold);
                Tte_Folds.Add(Y_Te_Fold);

                // Each test fold is written to CSV as well as returned, keyed by fold index i;
                // training folds are written the same way further down.
                MyMatrix.WriteMatrixToCsvFile(X_Te_Fold, "E:/Xte" + i + ".csv");
                MyMatrix.WriteMatrixToCsvFile(Y_Te_Fold, "E:/Tte" + i + ".csv");

                //Dataset for train
                double[,] X_Tr_Fold = new double[1, Dx];
                // Zero seed row again; it is removed after the selected folds are appended.
                double[,] Y_Tr_Fold = new double[1, 1];

                //Step for appending the fold
                List<int> C_Append = new List<int>();
                // Fresh copy of Ci for each fold, because Remove below edits the list.
                for (int ci = 0; ci < Ci.Count; ci++)
                {
                    C_Append.Add(Ci[ci]);
                }
                // Only the first entry equal to i is removed, and nothing happens if i is absent.
                C_Append.Remove(i);

                for (int j = 0; j < C_Append.Count; j++)
                {
                    int Cidx = C_Append[j];
                    X_Tr_Fold = MyMatrix.Append_Two_Matrix_Yaxis(X_Tr_Fold, X_RawC[Cidx]);
                    Y_Tr_Fold = MyMatrix.Append_Two_Matrix_Yaxis(Y_Tr_Fold, Y_RawC[Cidx]);

                }

                // Drops the seed row before the training fold is saved and returned.
                double[,] X_Tr_Fold_Get = MyMatrix.RemoveFirstRow(X_Tr_Fold);
                double[,] Y_Tr_Fold_Get = MyMatrix.RemoveFirstRow(Y_Tr_Fold);

                MyMatrix.WriteMatrixToCsvFile(X_Tr_Fold_Get, "E:/Xtr" + i + ".csv");
                MyMatrix.WriteMatrixToCsvFile(Y_Tr_Fold_Get, "E:/Ttr" + i + ".csv");

                Xtr_Folds.Add(X_Tr_Fold_Get);
                Ttr_Folds.Add(Y_Tr_Fold_Get);
            }
        }

        /// <summary>
        /// Maps z-scored features back to original units. It recomputes the mean and standard
        /// deviation of RawData's feature columns (all but the last), then applies x·std + mean
        /// column by column. Xtr must follow RawData's column order and have at most nCol - 1
        /// columns. With mean 5 and std 2, a value of -1 becomes 3.
        /// </summary>
        public static double[,] DeZscoreNormalize(double[,] RawData,double[,] Xtr)
            {
            int nRow = RawData.GetLength(0);
            int nCol = RawData.GetLength(1);
            double[,] NormalizedData = new double[nRow, nCol];
            double[,] NormalizedData_X = new double[nRow, (nCol - 1)];
            double[,] NormalizedData_Y = new double[nRow, 1];
            double[] MeanX = new double[nCol - 1];
            double[] StdX = new double[nCol - 1];
            // Only MeanX and StdX are used from this call; the normalized matrices it fills are
            // discarded.
            MyML.ZscoreNormalized_ForClass_V2(RawData, ref NormalizedData, ref NormalizedData_X, ref NormalizedData_Y, ref MeanX, ref StdX);
            double[,] Xtr_ReScale = new double[Xtr.GetLength(0),Xtr.GetLength(1)];

            for(int i = 0;i<Xtr.GetLength(0);i++)
            {
                for (int j =0;j<Xtr.GetLength(1);j++)
                {
                    Xtr_ReScale[i,j] = ((Xtr[i,j]* StdX[j])+MeanX[j]);
                }
            }

            return Xtr_ReScale;
        }

        /// <summary>
        /// Counts how many of the first Nd_tr rows of Ltr carry each label 0 to CN - 1, using exact
        /// equality. Labels outside that range, or non-integer ones, are not counted. Labels 0, 2,
        /// 2, 1 with CN = 3 give counts 1, 1, 2.
        /// </summary>
        public static int[] NumberDataSampleEachClass(int CN, int Nd_tr, double[,] Ltr)
             {

            int[] Cc = new int[CN];
            for (int i = 0; i < CN; i++)
            {
                Cc[i] = i;
            }
            int[] NdataC = new int[CN];
            for (int i = 0; i < Nd_tr; i++)
            {
                for (int j = 0; j < CN; j++)
                {
                    if (Ltr[i, 0] == Cc[j])
                    {
                        NdataC[j] = NdataC[j] + 1;
                    }
                }

            }
            return NdataC;
            }

        /// <summary>
        /// Splits Data_N into features (all but the last column) and target (last column). Xtr and
        /// Ytr must already be at least nData×(D-1) and nData×1, since they are filled in place,
        /// not replaced.
        /// </summary>
        public static void CreateXtrYtrFromData(ref double[,] Xtr, ref double[,] Ytr, double[,] Data_N)
            {
            int D, nData, Dx;
            D = Data_N.GetLength(1);
            nData = Data_N.GetLength(0);
            Dx = D - 1;
            for (int i = 0; i < nData; i++)
            {
                for (int j = 0; j < Dx; j++)
                {
                    Xtr[i, j] = Data_N[i, j];
                }
            }
            for (int i = 0; i < nData; i++)
            {
                Ytr[i, 0] = Data_N[i, D - 1];
            }
        }

        /// <summary>
        /// Demonstration routine: it loads a fixed 40-row, 9-column CSV and z-scores the 8 feature
        /// columns. It then splits the rows into a -1 class matrix and a +1 class matrix and prints
        /// the class counts and both matrices. Rows with any other label are counted in neither
        /// class and copied nowhere.
        /// </summary>
        public static void SeperateData_2Class_Template()
        {
            int NL, D;
            double neg_label, pos_label;
            int NegativeClass_N, PositiveClass_N;
            int NL_C1, NL_C2;

            neg_label = -1.0; pos_label = 1.0;
            NL = 40; D = 8;
            // The file must hold NL rows of D features plus one label column.
            double[,] LandData = MyMatrix.GetMatrixFromCsvFile("D:/DataSet/" + "DataSetDemo.csv", NL, (D + 1));
            double[,] LandDataN = new double[NL, D + 1];
            double[,] LandData_X = new double[NL, D];
            double[,] LandData_Y = new double[NL, 1];
            MyML.ZscoreNormalized_ForClass(LandData, ref LandDataN, ref LandData_X, ref LandData_Y);

            //Seperate Training Matrix to be 2 matrix
            //To be Class 1 and 2 
            NegativeClass_N = 0;
            PositiveClass_N = 0;
            for (int i = 0; i < NL; i++)
            {
                if (LandData_Y[i, 0] == neg_label)
                {
                    NegativeClass_N = NegativeClass_N + 1;
                }
                if (LandData_Y[i, 0] == pos_label)
                {
                    PositiveClass_N = PositiveClass_N + 1;
                }

            }
            Console.WriteLine("Sum_C1 = {0}", NegativeClass_N);
            Console.WriteLine("Sum_C2 = {0}", PositiveClass_N);
            // The class matrices are sized from the first counting pass, so the second pass fills
            // them using NL_C1 and NL_C2 as write cursors.
            double[,] LandData_C1 = new double[NegativeClass_N, D + 1];
            double[,] LandData_C2 = new double[PositiveClass_N, D + 1];


            NL_C1 = 0;
            NL_C2 = 0;
            for (int i = 0; i < NL; i++)
            {
                if (LandData_Y[i, 0] == neg_label)
                {
                    for (int j = 0; j < D + 1; j++)
                    {
                        // Copies the normalized row, whose last column is still the raw label.
                        LandData_C1[NL_C1, j] = LandDataN[i, j];
                    }
                    NL_C1 = NL_C1 + 1;
                }

                if (LandData_Y[i, 0] == pos_label)
                {
                    for (int j = 0; j < D + 1; j++)
                    {
                        LandData_C2[NL_C2, j] = LandDataN[i, j];
                    }
                    NL_C2 = NL_C2 + 1;
                }
            }

            Console.WriteLine("NormalizedData_C1");
            MyMatrix.PrintMatrix(LandData_C1);
            Console.WriteLine("NormalizedData_C2");
            MyMatrix.PrintMatrix(LandData_C2);
        }

        /// <summary>
        /// Z-scores every column except the last and leaves the last (the label) unchanged. It
        /// returns the features alone, the labels alone, and both rebound into NormalizedData.
        /// NormalizedData and NormalizedData_X must be preallocated to nRow×(nCol+1) and nRow×nCol,
        /// while NormalizedData_Y is replaced by a new column. The statistics stay local here;
        /// ZscoreNormalized_ForClass_V2 returns them.
        /// </summary>
        public static void ZscoreNormalized_ForClass(double[,] RawData, ref double[,] NormalizedData, ref double[,] NormalizedData_X, ref double[,] NormalizedData_Y)
        {
            int nRow = RawData.GetLength(0);
            // nCol here is the feature count, one less than the table width, so index nCol is the
            // label column.
            int nCol = (RawData.GetLength(1) - 1);

            // Features are copied out first so the label never enters the mean and std
            // computation.
            double[,] RawData_X = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
            {
                for (int j = 0; j < nCol; j++)
                {
                    RawData_X[i, j] = RawData[i, j];
                }
            }

            double[] MeanData = new double[nCol];
            double[] StdData = new double[nCol];
            MyML.ZScoreNormalizeData(RawData_X, ref NormalizedData_X, ref MeanData, ref StdData);
            NormalizedData_Y = MyMatrix.ExtractMatrixColumn(RawData, nCol);
            //Bind and Add to the matrix
            for (int i = 0; i < nRow; i++)
            {
                // Features go back into columns 0 to nCol - 1 and the raw label into column nCol.
                for (int j = 0; j < (nCol + 1); j++)
                {
                    if (j < nCol)
                    {
                        NormalizedData[i, j] = NormalizedData_X[i, j];
                    }
                    else
                    {
                        NormalizedData[i, j] = NormalizedData_Y[i, 0];
                    }
                }
            }
        }

        /// <summary>
        /// Same as ZscoreNormalized_ForClass, but each feature column's mean and standard deviation
        /// also come back through MeanX and StdX. Those arrays need one entry per feature column,
        /// and DeZscoreNormalize relies on them to undo the scaling.
        /// </summary>
        public static void ZscoreNormalized_ForClass_V2(double[,] RawData, 
                                                        ref double[,] NormalizedData, 
                                                        ref double[,] NormalizedData_X, 
                                                        ref double[,] NormalizedData_Y,
                                                        ref double[] MeanX,
                                                        ref double[] StdX)
        {
            int nRow = RawData.GetLength(0);
            int nCol = (RawData.GetLength(1) - 1);

            double[,] RawData_X = new double[nRow, nCol];
            for (int i = 0; i < nRow; i++)
            {
                for (int j = 0; j < nCol; j++)
                {
                    RawData_X[i, j] = RawData[i, j];
                }
            }
            
            
            // MeanX and StdX are written in place by ZScoreNormalizeData, which is how the caller
            // receives them.
            MyML.ZScoreNormalizeData(RawData_X, ref NormalizedData_X, ref MeanX, ref StdX);
            NormalizedData_Y = MyMatrix.ExtractMatrixColumn(RawData, nCol);
            //Bind and Add to the matrix
            for (int i = 0; i < nRow; i++)
            {
                for (int j = 0; j < (nCol + 1); j++)
                {
                    if (j < nCol)
                    {
                        NormalizedData[i, j] = NormalizedData_X[i, j];
                    }
                    else
                    {
                        NormalizedData[i, j] = NormalizedData_Y[i, 0];
                    }
                }
            }
        }

        //Before start LSSVR, we need to create data set to be train and test ratio
        public static void CreateTrainTestData(int Dx, int Nd, int Nd_tr, int Nd_te, string DataLoc, 
                                                string DataWriteLoc, bool LabelCaseNegPos,bool LabelCase12)
        {
            // Xtr is sized by the caller's Nd_tr, while the callee takes the training count as Nd
            // - Nd_te, so Nd_tr + Nd_te must equal Nd. Features are z-scored and labels kept raw.
            // Labels are then optionally remapped, and all four matrices are written as CSV files.
            // DataWriteLoc is joined to each file name by plain concatenation, so it needs its own
            // trailing separator.
            double[,] Xtr = new double[Nd_tr, Dx];
            double[,] Xte = new double[Nd_te, Dx];
            double[,] Ytr = new double[Nd_tr, 1];
            double[,] Yte = new double[Nd_te, 1];
            // These receive the feature statistics, which are not written out with the matrices.
            double[] MeanData = new double[Dx];
            double[] StdData = new double[Dx];
            MyML.CreateTrainTestDataSets_2Class(DataLoc, Dx, Nd, ref Xtr, ref Ytr, ref Xte, ref Yte, ref MeanData, ref StdData);

            // -1 will be mapped to 0  
            if (LabelCaseNegPos == true)
            {
                // Only labels exactly equal to -1 change, so {-1, 1} becomes {0, 1}.
                for (int i = 0; i < Nd_tr; i++)
                {
                    if (Ytr[i, 0] == -1)
                    {
                        Ytr[i, 0] = 0;
                    }
                }
                for (int i = 0; i < Nd_te; i++)
                {
                    if (Yte[i, 0] == -1)
                    {
                        Yte[i, 0] = 0;
                    }
                }
            }

            // 1 2 3 will be mapped to 0 1 2 
            if (LabelCase12 == true)
            {
                // Every label drops by one. The two remappings run in sequence, so with both flags
                // set a -1 label becomes 0 and then -1, and 1 becomes 0.
                for (int i = 0; i < Nd_tr; i++)
                {
                    Ytr[i, 0] = Ytr[i, 0] - 1;
                }
                for (int i = 0; i < Nd_te; i++)
                {
                    Yte[i, 0] = Yte[i, 0] - 1;
                }
            }


            // The four CSV files use fixed names under DataWriteLoc.
            MyMatrix.WriteMatrixToCsvFile(Xtr, DataWriteLoc + "Xtr.csv");
            MyMatrix.WriteMatrixToCsvFile(Xte, DataWriteLoc + "Xte.csv");
            MyMatrix.WriteMatrixToCsvFile(Ytr, DataWriteLoc + "Ytr.csv");
            MyMatrix.WriteMatrixToCsvFile(Yte, DataWriteLoc + "Yte.csv");
        }

        //Algorithm Part: 
        public static double RBF_Kernel(double[,] X1, double[,] X2, double Sigma)
        {
            // Gaussian kernel exp(-d²/(2σ²)) on the distance from Distance2Vector. With d = 1 and
            // σ = 1 it gives exp(-0.5) ≈ 0.607, and identical inputs give 1. With Sigma = 0, any d
            // > 0 gives 0 and d = 0 gives NaN.
            double Dist = MyMatrix.Distance2Vector(X1, X2);
            double DistSQ = Dist * Dist;
            DistSQ = DistSQ / 2 / (Sigma * Sigma);
            DistSQ = (-1) * DistSQ;
            return Math.Exp(DistSQ);
        }
        /// <summary>
        /// Returns a 9×1 column: CAR (percent), TP, TN, FP, FN, precision, recall, specificity and
        /// F1. Any ratio whose denominator is zero is set to -1000 instead, so -1000 means
        /// undefined. For example, TP = 3, FP = 1, FN = 2 and TN = 4 give PPV 0.75, TPR 0.6, TNR
        /// 0.8 and F1 6/9 ≈ 0.667. CAR compares every label, while the four counts see only
        /// NegLabel and PosLabel.
        /// </summary>
        public static double[,] TwoClassPerformance(double[,] L, double[,] Lp, double NegLabel,double PosLabel)
        {
            //Compute CAR
            double CAR = ComputeCAR(L, Lp);
            double TP = ComputeTP(L, Lp, PosLabel);
            double TN = ComputeTN(L, Lp, NegLabel);
            double FP = ComputeFP(L, Lp, NegLabel, PosLabel);
            double FN = ComputeFN(L, Lp, NegLabel, PosLabel);
            double PPV,TPR,TNR,F1;

            if ((TP + FP) != 0)
                { PPV = TP / (TP + FP); }
            else
                { PPV = -1000; }

            if ((TP + FN) != 0)
                { TPR = TP / (TP + FN); }
            else
                { TPR = -1000; }

            if ((TN + FP) != 0)
                { TNR = TN / (TN + FP); }
            else
                { TNR = -1000; }

            if (((2 * TP) + FP + FN) != 0)
                { F1 = (2 * TP) / (2 * TP + FP + FN); }
            else
                { F1 = -1000; }

            double[,] MatrixPerf = new double[,] { { CAR }, { TP }, { TN }, { FP }, { FN }, { PPV }, { TPR }, { TNR }, { F1 } };

            return MatrixPerf;
        }

        /// <summary>
        /// Same computation as TwoClassPerformance, returning only the 5×1 column CAR, PPV, TPR,
        /// TNR, F1 with the same -1000 marker for undefined ratios.
        /// </summary>
        public static double[,] TwoClassPerformanceV2(double[,] L, double[,] Lp, double NegLabel, double PosLabel)
        {
            //Compute CAR
            double CAR = ComputeCAR(L, Lp);
            double TP = ComputeTP(L, Lp, PosLabel);
            double TN = ComputeTN(L, Lp, NegLabel);
            double FP = ComputeFP(L, Lp, NegLabel, PosLabel);
            double FN = ComputeFN(L, Lp, NegLabel, PosLabel);
            double PPV, TPR, TNR, F1;

            if ((TP + FP) != 0)
            { PPV = TP / (TP + FP); }
            else
            { PPV = -1000; }

            if ((TP + FN) != 0)
            { TPR = TP / (TP + FN); }
            else
            { TPR = -1000; }

            if ((TN + FP) != 0)
            { TNR = TN / (TN + FP); }
            else
            { TNR = -1000; }

            if (((2 * TP) + FP + FN) != 0)
            { F1 = (2 * TP) / (2 * TP + FP + FN); }
            else
            { F1 = -1000; }

            double[,] MatrixPerf = new double[,] { { CAR }, { PPV }, { TPR }, { TNR }, { F1 } };

            return MatrixPerf;
        }


        /// <summary>
        /// Per-class and overall accuracy for labels coded 0 to No - 1, compared by exact equality.
        /// Labels outside that range count only toward the overall figure.
        /// </summary>
        public static double[,] MultiClassPerformance(double[,] Ltr, double[,] Ltrp, int No)
        {
            int N = Ltr.GetLength(0);
            double[,] CA = new double[No, 1];
            double[,] NC = new double[No, 1];

            for (int i = 0; i < N; i++)
            {
                for (int j = 0; j < No; j++)
                {
                    // NC counts true rows per class, and CA counts those also predicted correctly.
                    if (Ltr[i, 0] == j)
                    {
                        NC[j, 0]++;
                    }
                    if ((Ltr[i, 0] == j) && (Ltrp[i, 0] == j))
                    {
                        CA[j, 0]++;
                    }
                }
            }
            double[,] CARC = new double[No, 1];
            for (int i = 0; i < No; i++)
            {
                // A class with no true rows gives 0·100/0, which is NaN.
                CARC[i, 0] = (CA[i, 0] * 100) / NC[i, 0];
            }
            // Overall accuracy in percent. Equality is symmetric, so the swapped argument order
            // only means the row count is taken from Ltrp.
            double CARALL = ComputeCAR(Ltrp, Ltr);

            // Layout: row 0 holds the overall accuracy and rows 1 to No the per-class ones. True
            // labels 0, 0, 1 predicted as 0, 1, 1 with No = 2 give 66.67, 50, 100.
            double[,] CARFinal = new double[(No+1), 1];
            CARFinal[0, 0] = CARALL;
            for (int i = 1; i < (No+1); i++)
            {
                CARFinal[i, 0] = CARC[i-1,0] ;
            }
            return CARFinal;
        }
        public static bool CheckFileExist(string FileLoc)
        {
            if (System.IO.File.Exists(FileLoc))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders.
        /// </summary>
        public static void CreateFolder(string FolderLoc)
        {
            string path = FolderLoc;
            if (!(System.IO.Directory.Exists(path)))
            {
                System.IO.Directory.CreateDirectory(path);
            }
        }

        //Display Regression Training and Testing Performance
        public static void DispRegTestPerf(double[,] Yte, double[,] Ytep)
        {
            // Prints test RMSE, MAPE and R². ComputeMape divides by Yte and overwrites any exact
            // zero in Yte or Ytep with 0.00001, so the caller's arrays can change. ComputeRSquare
            // takes predictions first and its mean from Yte.
            double RmseTe = MyML.ComputeRmse(Yte, Ytep);
            double MapeTe = MyML.ComputeMape(Yte, Ytep);
            double R2Te = MyML.ComputeRSquare(Ytep, Yte);
            Console.WriteLine("RMSEte = " + RmseTe.ToString());
            Console.WriteLine("MAPEte = " + MapeTe.ToString());
            Console.WriteLine("R2te = " + R2Te.ToString());
        }
        public static void DispRegTrainPerf(double[,] Ytr, double[,] Ytrp)
        {
            // Training counterpart of DispRegTestPerf, with the same argument orders and the same
            // in-place zero replacement.
            double RmseTr = MyML.ComputeRmse(Ytr, Ytrp);
            double MapeTr = MyML.ComputeMape(Ytr, Ytrp);
            double R2Tr = MyML.ComputeRSquare(Ytrp, Ytr);

            Console.WriteLine("RMSEtr = " + RmseTr.ToString());
            Console.WriteLine("MAPEtr = " + MapeTr.ToString());
            Console.WriteLine("R2tr = " + R2Tr.ToString());
        }

        /// <summary>
        /// Reads Nd rows of Dx features plus a label from CSV, z-scores only the features, and
        /// keeps the raw label as the last column. It then shuffles and fills Xtr, Ytr, Xte and
        /// Yte, which must be preallocated. The test size is Xte's row count and the rest train: Nd
        /// = 100 with a 20-row Xte gives 80 training rows. MeanData and StdData receive Dx feature
        /// statistics.
        /// </summary>
        public static void CreateTrainTestDataSets_2Class(string DataLoc, int Dx, int Nd, ref double[,] Xtr, ref double[,] Ytr,
                                                       ref double[,] Xte, ref double[,] Yte, ref double[] MeanData, ref double[] StdData)
        {
            int Nd_te = Xte.GetLength(0);
            int Nd_tr = Nd - Nd_te;
            double[,] RawData = new double[Nd, Dx + 1];
            RawData = MyMatrix.GetMatrixFromCsvFile(DataLoc, Nd, Dx + 1);
            double[,] NormalizedData = new double[Nd, Dx];
            double[,] RawData_N = new double[Nd, Dx];
            //Step for normalized 
            for (int i = 0; i < Nd; i++)
            {
                for (int j = 0; j < Dx; j++)
                {
                    RawData_N[i, j] = RawData[i, j];
                }
            }

            MyML.ZScoreNormalizeData(RawData_N, ref NormalizedData, ref MeanData, ref StdData);

            //Step Create that contain class label
            double[,] Data_N = new double[Nd, Dx + 1];
            for (int i = 0; i < Nd; i++)
            {
                for (int j = 0; j < (Dx + 1); j++)
                {
                    if (j < Dx)
                    {
                        Data_N[i, j] = NormalizedData[i, j];
                    }
                    else
                    {
                        // The label is copied unnormalized so class values stay exact for the
                        // equality checks in the scoring methods.
                        Data_N[i, j] = RawData[i, j];
                    }
                }
            }


            double[,] TrainDataSet = new double[Nd_tr, Dx + 1];
            double[,] TestDataSet = new double[Nd_te, Dx + 1];
            // The unseeded Random makes the split differ from run to run.
            Random rand = new Random();
            MyML.RandomSamplingTrTeData(Data_N, rand, Nd_tr, Nd_te, ref TrainDataSet, ref TestDataSet);
            MyML.CreateXtrYtrXteYte(TrainDataSet, TestDataSet, ref Xtr, ref Ytr, ref Xte, ref Yte);

        }
        /// <summary>
        /// Regression counterpart with a fixed 10% test share. It also z-scores the target column,
        /// so MeanData and StdData need Dx + 1 entries. ConvertOutputToOriginalRange then undoes
        /// the target scaling from their last entries. Nd = 150 gives Nd_te = 15 and Nd_tr = 135.
        /// </summary>
        public static void CreateRegTrainTestDataSets(string DataLoc, int Dx, int Nd, ref double[,] Xtr, ref double[,] Ytr,
                                               ref double[,] Xte, ref double[,] Yte, ref double[] MeanData, ref double[] StdData)
        {
            int Nd_te = Convert.ToInt32(Math.Round(Nd * 0.1));
            int Nd_tr = Nd - Nd_te;

            double[,] RawData = new double[Nd, Dx + 1];
            RawData = MyMatrix.GetMatrixFromCsvFile(DataLoc, Nd, Dx + 1);
            double[,] NormalizedData = new double[Nd, Dx + 1];

            MyML.ZScoreNormalizeData(RawData, ref NormalizedData, ref MeanData, ref StdData);

            double[,] TrainDataSet = new double[Nd_tr, Dx + 1];
            double[,] TestDataSet = new double[Nd_te, Dx + 1];
            Random rand = new Random();
            MyML.RandomSamplingTrTeData(NormalizedData, rand, Nd_tr, Nd_te, ref TrainDataSet, ref TestDataSet);
            MyML.CreateXtrYtrXteYte(TrainDataSet, TestDataSet, ref Xtr, ref Ytr, ref Xte, ref Yte);
        }
       
        /// <summary>
        /// Same as CreateRegTrainTestDataSets, with the test share given by TestRate. Math.Round
        /// rounds halves to even, so Nd = 25 with TestRate = 0.5 gives 12.5, which becomes 12 test
        /// rows and 13 training rows.
        /// </summary>
        public static void CreateRegTrainTestDataSetsVer2(string DataLoc, int Dx, int Nd, ref double[,] Xtr, ref double[,] Ytr,
                                               ref double[,] Xte, ref double[,] Yte, ref double[] MeanData, ref double[] StdData,double TestRate)
        {
            int Nd_te = Convert.ToInt32(Math.Round(Nd * TestRate));
            int Nd_tr = Nd - Nd_te;

            double[,] RawData = new double[Nd, Dx + 1];
            RawData = MyMatrix.GetMatrixFromCsvFile(DataLoc, Nd, Dx + 1);
            double[,] NormalizedData = new double[Nd, Dx + 1];

            MyML.ZScoreNormalizeData(RawData, ref NormalizedData, ref MeanData, ref StdData);

            double[,] TrainDataSet = new double[Nd_tr, Dx + 1];
            double[,] TestDataSet = new double[Nd_te, Dx + 1];
            Random rand = new Random();
            MyML.RandomSamplingTrTeData(NormalizedData, rand, Nd_tr, Nd_te, ref TrainDataSet, ref TestDataSet);
            MyML.CreateXtrYtrXteYte(TrainDataSet, TestDataSet, ref Xtr, ref Ytr, ref Xte, ref Yte);
        }
        //Linear Algebra for Perceptron 
        //Perceptron Data Test
        public static double[,] LinearPerceptron_Batch_Predict(double[,] W, double[,] X)
        {
            // Predicts one output per row as the dot product of W with that row. X must carry the
            // same columns as the training input, including any bias column added by AddBiasToXtr.
            int nRow = X.GetLength(0);
            int nCol = X.GetLength(1);
            double[,] Y = new double[nRow, 1];
            for (int i = 0; i < nRow; i++)
            {
                double[,] X_i = new double[1, nCol];
                X_i = MyMatrix.ExtractMatrixRow(X, i);
                Y[i, 0] = LinearPerceptronPredict(W, X_i);
            }
            return Y;

        }

        /// <summary>
        /// Euclidean distance over all entries, sized by A, so B needs at least A's shape; [0, 0]
        /// and [3, 4] give 5.
        /// </summary>
        public static double EuDist_Matrix(double[,] A, double[,] B)
        {
            double EuDist = 0;
            for (int i = 0; i < A.GetLength(0); i++)
            {
                for (int j = 0; j < A.GetLength(1); j++)
                {
                    EuDist = EuDist + (A[i, j] - B[i, j]) * (A[i, j] - B[i, j]);
                }
            }
            EuDist = Math.Sqrt(EuDist);
            return EuDist;
        }


        /// <summary>
        /// Trains a 1×(Dx+1) weight row by per-sample steps on the squared error with momentum.
        /// Each step adds 0.01·error·x plus 0.8 times the previous step. Weights start from
        /// GenerateStandardGaussianRandMatrix with rand. After each pass, that pass's RMSE is
        /// compared with the best so far, and a copy of the best W is returned. Xtr_bias must
        /// already contain its bias column.
        /// </summary>
        public static double[,] LinearPerceptronTrain(double[,] Xtr_bias, double[,] Ytr, int MaxIter, Random rand)
        {
            int nData_Tr = Xtr_bias.GetLength(0);
            int Dx = Xtr_bias.GetLength(1) - 1;
            double[,] X_i = new double[1, Dx + 1];
            double yp_i = 0;
            double[,] Yp = new double[nData_Tr, 1];
            double[,] WUpdate = new double[1, Dx + 1];
            double[,] WPrev = new double[1, Dx + 1];
            double LearningRate = 0.01;
            double PrevWRate = 0.8;
            double[,] W = new double[1, Dx + 1];
            W = MyMatrix.GenerateStandardGaussianRandMatrix(1, Dx + 1, 0, 1, rand);
            int CountMaxIterPerT = 0;
            // Starting best RMSE: if no pass scores below 10000, or MaxIter is 0, the all-zero
            // WBest is returned.
            double TempRmse = 10000;
            int NIter = 2;
            double[,] WBest = new double[1, Dx + 1];
            int Nt = 0;
            while (Nt < NIter)
            {
                while (CountMaxIterPerT < MaxIter)
                {
                    for (int i = 0; i < nData_Tr; i++)
                    {
                        for (int j = 0; j < (Dx + 1); j++)
                        {
                            X_i[0, j] = Xtr_bias[i, j];
                        }
                        yp_i = LinearPerceptronPredict(W, X_i);
                        // Yp holds predictions made while W is still changing within the pass, so
                        // the pass RMSE mixes weights from different steps.
                        Yp[i, 0] = yp_i;
                        double Error_i = Ytr[i, 0] - yp_i;
                        for (int j = 0; j < (Dx + 1); j++)
                        {
                            // WPrev starts as zeros, so the first step has no momentum. After the
                            // first sample WPrev and WUpdate are the same array, and each
                            // component reads its own previous step just before overwriting it.
                            WUpdate[0, j] = LearningRate * Error_i * X_i[0, j] + WPrev[0, j] * PrevWRate;
                            W[0, j] = W[0, j] + WUpdate[0, j];
                        }
                        // Assigns the reference, not a copy, so WPrev and WUpdate share storage
                        // from here on.
                        WPrev = WUpdate;
                    }
                    double Rmse = ComputeRmse(Ytr, Yp);
                    if (Rmse < TempRmse)
                    {
                        TempRmse = Rmse;
                        // Clone copies the weights, so later updates to W leave the saved best
                        // unchanged.
                        WBest = (double[,])W.Clone();
                    }
                    CountMaxIterPerT = CountMaxIterPerT + 1;
                }
                Nt = Nt + 1;
            }

            return WBest;
        }
        /// <summary>
        /// Plain dot product with no threshold, so outputs are real-valued rather than class
        /// labels.
        /// </summary>
        public static double LinearPerceptronPredict(double[,] W, double[,] Xtr_i)
        {
            return MyMatrix.DotProduct2Matrix(W, Xtr_i);
        }

        /// <summary>
        /// Adds a ones column to Xtr through AppendColLeftMatrix, giving nData×(Dx+1); that column
        /// serves as the bias input for the perceptron weights.
        /// </summary>
        public static double[,] AddBiasToXtr(double[,] Xtr)
        {
            int nData = Xtr.GetLength(0);
            int Dx = Xtr.GetLength(1);
            double[,] Onz = new double[nData, 1];
            Onz = MyMatrix.GenerateOnesMatrix(nData, 1);
            return MyMatrix.AppendColLeftMatrix(Xtr, Onz);
        }

        /// <summary>
        /// Ordinary least squares through the normal equations, β = (XᵀX)⁻¹XᵀY, returning one
        /// coefficient per column of Xtr (Dx×1 for a single target). An intercept appears only if
        /// Xtr carries a ones column like the one AddBiasToXtr adds. XᵀX must be invertible, which
        /// needs at least Dx rows and linearly independent columns.
        /// </summary>
        public static double[,] MultLinearReg(double[,] Xtr, double[,] Ytr)
        {
            int nData = Xtr.GetLength(0);
            int Dx = Xtr.GetLength(1);
            double[,] Xtr_t = new double[Dx, nData];
            Xtr_t = MyMatrix.TransposeMatrix(Xtr);

            double[,] XtX = new double[Dx, Dx];
            XtX = MyMatrix.MultiplyMatrix(Xtr_t, Xtr);

            double[,] XtXI = new double[Dx, Dx];
            XtXI = MyMatrix.MatrixInverse(XtX);

            double[,] ImP = new double[Dx, nData];
            ImP = MyMatrix.MultiplyMatrix(XtXI, Xtr_t);

            return MyMatrix.MultiplyMatrix(ImP, Ytr);
        }

        //For classifier 
        public static double ComputeTP(double[,] Ca, double[,] Cp, double PosLabel)
        {
            // Counts rows whose true and predicted labels both equal PosLabel. Ca and Cp are n×1
            // columns compared by exact double equality, and the count is returned as a double.
            int CountTP = 0;
            for (int i = 0; i < Ca.GetLength(0); i++)
            {
                if ((Ca[i, 0] == PosLabel) && (Cp[i, 0] == PosLabel))
                {
                    CountTP++;
                }
            }
            return CountTP;
        }

        public static double ComputeFP(double[,] Ca, double[,] Cp, double NegLabel, double PosLabel)
        {
            // Counts rows that are truly NegLabel but predicted PosLabel.
            int CountFP = 0;
            for (int i = 0; i < Ca.GetLength(0); i++)
            {
                if ((Ca[i, 0] == NegLabel) && (Cp[i, 0] == PosLabel))
                {
                    CountFP++;
                }
            }
            return CountFP;
        }

        public static double ComputeTN(double[,] Ca, double[,] Cp, double NegLabel)
        {
            // Counts rows where both the true and the predicted label equal NegLabel.
            int CountTN = 0;
            for (int i = 0; i < Ca.GetLength(0); i++)
            {
                if ((Ca[i, 0] == NegLabel) && (Cp[i, 0] == NegLabel))
                {
                    CountTN++;
                }
            }
            return CountTN;
        }

        public static double ComputeFN(double[,] Ca, double[,] Cp, double NegLabel, double PosLabel)
        {
            // Counts rows that are truly PosLabel but predicted NegLabel.
            int CountFN = 0;
            for (int i = 0; i < Ca.GetLength(0); i++)
            {
                if ((Ca[i, 0] == PosLabel) && (Cp[i, 0] == NegLabel))
                {
                    CountFN++;
                }
            }
            return CountFN;
        }

        public static double ComputeCAR(double[,] Ca, double[,] Cp)
        {
            // Accuracy in percent: 3 matches out of 4 give 75.0. Multiplying by 100.0 keeps the
            // division in floating point, and an empty Ca gives 0/0, which is NaN.
            int CountCAR = 0;
            for (int i = 0; i < Ca.GetLength(0); i++)
            {
                if (Ca[i, 0] == Cp[i, 0])
                {
                    CountCAR++;
                }
            }
            return (CountCAR * 100.0 / Ca.GetLength(0));

        }
        //For Regression 

        public static double ComputeRmse(double[,] Y_O, double[,] Data_Y)
        {
            // Root mean squared error over the rows of Y_O, where argument order does not matter.
            // Errors 1 and -3 give sqrt((1 + 9) / 2) = sqrt(5) ≈ 2.236.
            double Rmse = 0;
            for (int i = 0; i < Y_O.GetLength(0); i++)
            {
                Rmse = Rmse + (Y_O[i, 0] - Data_Y[i, 0]) * (Y_O[i, 0] - Data_Y[i, 0]);
            }
            Rmse = Rmse / Y_O.GetLength(0);
            Rmse = Math.Sqrt(Rmse);
            return Rmse;
        }

        public static double ComputeMAE(double[,] Y_O, double[,] Data_Y)
        {
            // Mean absolute error: errors 1 and -3 give (1 + 3) / 2 = 2.
            double MAE = 0;
            for (int i = 0; i < Y_O.GetLength(0); i++)
            {
                MAE = MAE + (Math.Abs(Y_O[i, 0] - Data_Y[i, 0]));
            }
            MAE = MAE / Y_O.GetLength(0);
            return MAE;
        }

        public static double ComputeMape(double[,] Data_Y, double[,] Y_O)
        {
            // Mean absolute percentage error relative to Data_Y: actual 2 and predicted 1.5
            // contribute 25%. Exact zeros in either array are overwritten in place with 0.00001
            // before dividing, so the caller's arrays change.
            double Mape = 0;
            for (int i = 0; i < Data_Y.GetLength(0); i++)
            {
                if (Data_Y[i, 0] == 0)
                {
                    Data_Y[i, 0] = 0.00001;
                }
                if (Y_O[i, 0] == 0)
                {
                    Y_O[i, 0] = 0.00001;
                }
                Mape = Mape + Math.Abs((Data_Y[i, 0] - Y_O[i, 0]) / Data_Y[i, 0]);
            }
            Mape = Mape * 100 / Data_Y.GetLength(0);
            return Mape;
        }

        public static void ZScoreNormalizeData(double[,] RawData, ref double[,] NormalizedData, ref double[] MeanData, ref double[] StdData)
        {
            // Works in two passes: the mean and standard deviation of every column via MyMatrix,
            // then (x - mean)/std per entry. NormalizedData, MeanData and StdData are written, not
            // replaced, so they must already match RawData's shape and column count. A column
            // whose std is zero yields NaN or infinity.
            int nData = RawData.GetLength(0);

            for (int i = 0; i < (RawData.GetLength(1)); i++)
            {
                double[] Xi = new double[nData];
                for (int j = 0; j < RawData.GetLength(0); j++)
                {
                    Xi[j] = RawData[j, i];
                }
                MeanData[i] = MyMatrix.ComputeVectorMean(Xi);
                StdData[i] = MyMatrix.ComputeVectorStd(Xi);
            }
            for (int i = 0; i < (RawData.GetLength(0)); i++)
            {
                for (int j = 0; j < RawData.GetLength(1); j++)
                {
                    NormalizedData[i, j] = (RawData[i, j] - MeanData[j]) / StdData[j];
                }
            }

        }

        public static void CreateXtrYtrXteYte(double[,] TrainDataSet, double[,] TestDataSet, ref double[,] Xtr, ref double[,] Ytr, ref double[,] Xte, ref double[,] Yte)
        {
            // Copies features (all but the last column) and target (last column) of each set into
            // the preallocated ref matrices.
            int Nd_tr = TrainDataSet.GetLength(0);
            int Nd_te = TestDataSet.GetLength(0);
            int Dx = TrainDataSet.GetLength(1) - 1;

            for (int i = 0; i < Nd_tr; i++)
            {
                for (int j = 0; j < Dx; j++)
                {
                    Xtr[i, j] = TrainDataSet[i, j];
                }
            }
            for (int i = 0; i < Nd_tr; i++)
            {
                Ytr[i, 0] = TrainDataSet[i, Dx];
            }
            for (int i = 0; i < Nd_te; i++)
            {
                for (int j = 0; j < Dx; j++)
                {
                    Xte[i, j] = TestDataSet[i, j];
                }
            }
            for (int i = 0; i < Nd_te; i++)
            {
                Yte[i, 0] = TestDataSet[i, Dx];
            }
        }

        public static void RandomSamplingTrTeData(double[,] RawData, Random rand, int Nd_tr, int Nd_te, ref double[,] TrainDataSet, ref double[,] TestDataSet)
        {
            // Shuffles row indices with RandPerm and puts the first Nd_tr shuffled rows in
            // TrainDataSet and the rest in TestDataSet, copying whole rows including the target.
            // Nd_tr + Nd_te should equal the row count. If it is smaller, writing Idx_Te throws
            // IndexOutOfRangeException. If it is larger, unfilled Idx_Te entries stay 0 and repeat
            // row 0.
            int nData = RawData.GetLength(0);
            int nCol = RawData.GetLength(1) - 1;
            int[] R = new int[nData];
            R = MyMatrix.RandPerm(nData, rand);


            int[] Idx_Tr = new int[Nd_tr];
            int[] Idx_Te = new int[Nd_te];
            for (int i = 0; i < nData; i++)
            {
                // With 10 rows and Nd_tr = 8, shuffled positions 0 to 7 train and positions 8 to 9
                // test.
                if (i < Idx_Tr.Length)
                {
                    Idx_Tr[i] = R[i];
                }
                if (i >= Idx_Tr.Length)
                {
                    Idx_Te[i - Idx_Tr.Length] = R[i];
                }
            }


            for (int i = 0; i < Idx_Tr.Length; i++)
            {
                for (int j = 0; j < (nCol + 1); j++)
                {
                    int TrIdx = Idx_Tr[i];
                    TrainDataSet[i, j] = RawData[TrIdx, j];
                }
            }

            for (int i = 0; i < Idx_Te.Length; i++)
            {
                for (int j = 0; j < (nCol + 1); j++)
                {
                    int TeIdx = Idx_Te[i];
                    TestDataSet[i, j] = RawData[TeIdx, j];
                }
            }
        }

        public static double ComputeRSquare(double[,] Y_O, double[,] Data_Y)
        {
            // Coefficient of determination 1 - SSres/SStot, with the mean taken from Data_Y, so
            // the actual values go second. A perfect fit gives 1, and predicting the mean
            // everywhere gives 0. A constant Data_Y makes SStot zero, giving -∞ or NaN.
            double SumY = 0;
            double YMean, SStot, SSres;

            for (int i = 0; i < Data_Y.GetLength(0); i++)
            {
                SumY = SumY + Data_Y[i, 0];
            }
            YMean = SumY / Data_Y.GetLength(0);

            SStot = 0;
            for (int i = 0; i < Data_Y.GetLength(0); i++)
            {
                SStot = SStot + (Math.Pow((Data_Y[i, 0] - YMean), 2));
            }

            SSres = 0;
            for (int i = 0; i < Data_Y.GetLength(0); i++)
            {
                SSres = SSres + (Math.Pow((Data_Y[i, 0] - Y_O[i, 0]), 2));
            }

            return (1 - (SSres / SStot));
        }
        public static double ConvertInputVarToOriginalRange(double[] MeanData, double[] StdData, double Xz, int VarIdx)
        {
            // Inverse z-score for one input variable: with mean 10 and std 2, Xz = 1.5 becomes 13.
            double Xm;
            Xm = (Xz * StdData[VarIdx]) + MeanData[VarIdx];
            return Xm;
        }

        public static double[,] ConvertOutputToOriginalRange(double[] MeanData, double[] StdData, double[,] Yz)
        {
            // Undoes the z-score using the last entries of MeanData and StdData. Those hold the
            // target's statistics when they came from CreateRegTrainTestDataSets over Dx + 1
            // columns; Dx here is only that array length.
            int Ndata = Yz.GetLength(0);
            int Dx = MeanData.Length;
            double[,] Ym = new double[Ndata, 1];
            for (int i = 0; i < Ym.GetLength(0); i++)
            {
                Ym[i, 0] = (Yz[i, 0] * StdData[Dx - 1]) + MeanData[Dx - 1];
            }
            return Ym;
        }

        public static double[,] ConvertOutputToOriginalRangeV2(double MeanData, double StdData, double[,] Yz)
        {
            // Same inverse scaling, with the target's mean and std passed directly: Yz = -0.5 with
            // mean 4 and std 2 gives 3.
            double[,] Ym = new double[Yz.GetLength(0), 1];
            for (int i = 0; i < Ym.GetLength(0); i++)
            {
                Ym[i, 0] = (Yz[i, 0] * StdData) + MeanData;
            }
            return Ym;
        }
    }
}
