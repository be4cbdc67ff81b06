/*
 * Trains and scores one-hidden-layer regression networks, plus a single linear neuron, on matrices
 * read from CSV files. One path is mini-batch training: TrainANR_MiniBatch feeds
 * PredictANR_MiniBatch, and the two demo methods repeat the same steps inline, keeping hidden
 * weights G, whose row 0 is held at zero, and output weights W. The other path is online training:
 * BpAnnRegTrain_Online updates after every sample with momentum, L2 decay, weight clamping and
 * early stopping, and it returns its best weights through ref parameters for BpAnnRegPredict_Batch
 * to use. SingleRun_BpAnnReg_RandomData and SingleRun_BpAnnReg_FixedData build the data, train,
 * rescale outputs and return a six-row metric column. Multiple_Run_BpAnnReg_Online repeats the
 * random-data run and writes the mean and spread of these metrics to CSV.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DFP_LSSVR_UBSP
{
    /// <summary>
    /// Only static methods and no fields, so state moves between methods through arguments, ref
    /// parameters, return values and CSV files on disk.
    /// </summary>
    class MyBpAnnReg
    {
        //Goal: Prepare dataset conatining concrete and FA for training and testing
        public static void Template_1Run_ANR_MiniBatch()
        {
            // The code treats these targets as standardized values, because they are mapped back
            // below as stdT * value + meanT. The four data files, MeanData and StdData must
            // therefore come from the same scaling.
            double[,] Xtr = MyMatrix.ReadCsvFile("E:/FlyAshConcreteCar/TrainInput.csv");
            // The row and column counts are printed before training so a wrong file shape shows up
            // at once.
            double[,] Xtr_size = MyMatrix.GetMatrixSize(Xtr);
            Console.WriteLine("Size of Xtr");
            MyMatrix.PrintMatrix(Xtr_size);

            double[,] Ttr = MyMatrix.ReadCsvFile("E:/FlyAshConcreteCar/TrainOutput.csv");
            double[,] Ttr_size = MyMatrix.GetMatrixSize(Ttr);
            Console.WriteLine("Size of Ttr");
            MyMatrix.PrintMatrix(Ttr_size);


            double[,] Xte = MyMatrix.ReadCsvFile("E:/FlyAshConcreteCar/TestInput.csv");
            double[,] Xte_size = MyMatrix.GetMatrixSize(Xte);
            Console.WriteLine("Size of Xte");
            MyMatrix.PrintMatrix(Xte_size);

            double[,] Tte = MyMatrix.ReadCsvFile("E:/FlyAshConcreteCar/TestOutput.csv");
            double[,] Tte_size = MyMatrix.GetMatrixSize(Tte);
            Console.WriteLine("Size of Tte");
            MyMatrix.PrintMatrix(Tte_size);

            double[,] meanData = MyMatrix.ReadCsvFile("E:/FlyAshConcreteCar/MeanData.csv");
            double[,] stdData = MyMatrix.ReadCsvFile("E:/FlyAshConcreteCar/StdData.csv");

            // Batch size 30, four hidden neurons, 300 epochs, step 0.01. Each epoch runs N / 30
            // batches by integer division, so 95 training rows give 3 batches of 30 randomly
            // chosen rows.
            int BS = 30;
            int M = 4;
            int MaxEp = 300;
            double Lr = 1e-2;


            //Goal: Train BPANN-R
            List<double[,]> ANN_Par_List = TrainANR_MiniBatch(Xtr, Ttr, M, BS, MaxEp, Lr);
            // The trainer returns G (input weights) first and W (output weights) second.
            double[,] W = ANN_Par_List[1];
            double[,] G = ANN_Par_List[0];
            Console.WriteLine("W");
            MyMatrix.PrintMatrix(W);

            Console.WriteLine("G");
            MyMatrix.PrintMatrix(G);

            //Goal: Evaluae BPANN performance, i.e., RMSE, MAPE, R2
            double meanT = meanData[0, Xtr.GetLength(1)];
            Console.WriteLine("Mean of T = {0}", meanT);

            // Both statistics are read from row 0 at column index D, the feature count. MeanData
            // and StdData must therefore hold the target's statistics in the column right after
            // the D feature columns; with 8 features that is index 8.
            double stdT = stdData[0, Xtr.GetLength(1)];
            Console.WriteLine("Std of T = {0}", stdT);

            // Predictions come back on the standardized scale. The loop maps each one to std * y +
            // mean and rescales Ttr in place as well, so afterwards Ttr no longer holds the values
            // read from the file. One index walks both matrices, so they must have the same row
            // count.
            double[,] Yp_tr = PredictANR_MiniBatch(ANN_Par_List, Xtr);
            for (int i = 0; i < Yp_tr.GetLength(0); i++)
            {

                Yp_tr[i, 0] = stdT * Yp_tr[i, 0] + meanT;
                Ttr[i, 0] = stdT * Ttr[i, 0] + meanT;
            }
            // Metrics are taken on the original scale. RMSE and R2 receive the prediction first,
            // while MAPE receives the target first.
            double RMSEtr = MyML.ComputeRmse(Yp_tr, Ttr);
            double MAPEtr = MyML.ComputeMape(Ttr, Yp_tr);
            double R2tr = MyML.ComputeRSquare(Yp_tr, Ttr);
            Console.WriteLine("RMSEtr = {0}. MAPEtr = {1}. R2tr = {2}", RMSEtr, MAPEtr, R2tr);



            // The test set is rescaled the same way, and Tte is overwritten in place too.
            double[,] Yp_Te = PredictANR_MiniBatch(ANN_Par_List, Xte);

            for (int i = 0; i < Yp_Te.GetLength(0); i++)
            {

                Yp_Te[i, 0] = stdT * Yp_Te[i, 0] + meanT;
                Tte[i, 0] = stdT * Tte[i, 0] + meanT;
            }
            double RMSEte = MyML.ComputeRmse(Yp_Te, Tte);
            double MAPEte = MyML.ComputeMape(Tte, Yp_Te);
            double R2te = MyML.ComputeRSquare(Yp_Te, Tte);
            Console.WriteLine("RMSEte = {0}. MAPEte = {1}. R2te = {2}", RMSEte, MAPEte, R2te);

        }


        /// <summary>
        /// Mini-batch gradient descent on squared error for D inputs, M sigmoid hidden units and
        /// one linear output. G is (M + 1) x (D + 1): row 0 is a placeholder that stays zero, and
        /// rows 1..M hold each unit's bias in column 0 followed by its input weights. W is 1 x (M +
        /// 1). Only column 0 of T is used. The result is the list [G, W] in that order.
        /// </summary>
        public static List<double[,]> TrainANR_MiniBatch(double[,] X, double[,] T, int M, int BS, int MaxEp, double Lr)
        {
            int N = X.GetLength(0);
            int D = X.GetLength(1);

            // The generator is unseeded, so repeated calls start from different weights and draw
            // different batches.
            Random RandGen = new Random();

            double[,] W = MyMatrix.GenerateStandardGaussianRandMatrix(1, M + 1, 0, 1, RandGen);
            double[,] GradW = new double[1, M + 1];

            // Both weight sets start from N(0, 1) draws. Row 0 of G is then zeroed, and because no
            // gradient is ever accumulated into GradG row 0, it stays zero for the whole run.
            double[,] G = MyMatrix.GenerateStandardGaussianRandMatrix(M + 1, D + 1, 0, 1, RandGen);
            for (int i = 0; i < D + 1; i++)
            {
                G[0, i] = 0;
            }
            double[,] GradG = new double[M + 1, D + 1];


            for (int ep = 0; ep < MaxEp; ep++)
            {
                Console.WriteLine("ep = {0}.", ep);




                // N / BS is integer division, so N = 95 and BS = 30 give 3 batches per epoch. If
                // BS > N the count is 0 and the weights never change. Convert.ToInt16 throws
                // OverflowException once the count exceeds 32767.
                for (int r = 0; r < Convert.ToInt16(N / BS); r++)
                {
                    // Each batch sums its own gradients, starting from zero.
                    GradW = MyMatrix.GenerateZerosMatrix(1, M + 1);
                    GradG = MyMatrix.GenerateZerosMatrix(M + 1, D + 1);
                    //Rand subset samples for current batch
                    int[] RandSubsetIdx = MyMatrix.RandPerm(N, RandGen);
                    double[,] CurXBatch = CreateBatch_X_Reg(X, RandSubsetIdx, BS);
                    double[,] CurTBatch = CreateBatch_T_Reg(T, RandSubsetIdx, BS);

                    //Train ANR for current batch of samples
                    for (int ix = 0; ix < BS; ix++)
                    {

                        // Forward pass. A leading 1 is placed before the features, so column 0 of
                        // each G row acts as that hidden unit's bias.
                        double[,] Xtr_k = MyMatrix.ExtractMatrixRow(CurXBatch, ix);

                        double[,] Xtr_k_Bias = new double[1, D + 1];
                        Xtr_k_Bias[0, 0] = 1;
                        for (int j = 1; j < D + 1; j++)
                        {
                            Xtr_k_Bias[0, j] = Xtr_k[0, j - 1];
                        }


                        // Slot 0 is a fixed constant rather than a weighted sum, so W[0, 0]
                        // multiplies a value that does not depend on the input. The loop starts at
                        // j = 1, which is why G's row 0 never reaches the output.
                        double[,] G_Xtr_k = new double[1, M + 1];
                        G_Xtr_k[0, 0] = 1;
                        for (int j = 1; j < M + 1; j++)
                        {
                            double[,] CurExtract_G = MyMatrix.ExtractMatrixRow(G, j);
                            G_Xtr_k[0, j] = MyMatrix.DotProduct2Matrix(CurExtract_G, Xtr_k_Bias);
                        }


                        double[,] G_Xtr_k_Sigmoid = MyANN.SigmoidFunctionMatrixV2(G_Xtr_k);

                        // Fx is the linear output and e = target - Fx. GradW sums -e times each
                        // hidden activation, which is the gradient of 0.5 * e^2 with respect to W.
                        // dW = 1 is the slope of the linear output.
                        double Fx = MyMatrix.DotProduct2Matrix(W, G_Xtr_k_Sigmoid);
                        double e = CurTBatch[ix, 0] - Fx;
                        double dW = 1;
                        for (int k_w = 0; k_w < M + 1; k_w++)
                        {
                            GradW[0, k_w] += -e * dW * G_Xtr_k_Sigmoid[0, k_w];
                        }

                        // This backpropagates through hidden unit k as -e * W[k] * h * (1 - h) *
                        // x_j, with h(1 - h) as the slope of a logistic unit. The W used is the
                        // one from before this batch's step, because all updates wait until the
                        // sample loop ends. Starting k_G at 1 keeps G's row 0 at zero.
                        for (int k_G = 1; k_G < M + 1; k_G++)
                        {
                            for (int k_G_index = 0; k_G_index < D + 1; k_G_index++)
                            {
                                GradG[k_G, k_G_index] += -e * dW * W[0, k_G] * G_Xtr_k_Sigmoid[0, k_G] * (1 - G_Xtr_k_Sigmoid[0, k_G]) * Xtr_k_Bias[0, k_G_index];
                            }
                        }

                    }


                    //Scaling gradient by current batch size
                    for (int i = 0; i < M + 1; i++)
                    {
                        // Dividing the summed gradients by BS gives batch means, so Lr keeps the
                        // same scale whatever the batch size.
                        for(int j=0; j< D + 1; j++)
                            GradG[i, j] = GradG[i, j] / BS;
                    }
                    for (int i = 0; i < M + 1; i++)
                    {
                        GradW[0, i] = GradW[0, i] / BS;
                    }


                    //weights update
                    for (int i = 0; i < M + 1; i++)
                    {
                        // A plain gradient step with no momentum or decay. Both gradients were
                        // computed before either weight set changes, so updating G before W has no
                        // effect on the result.
                        for(int j=0; j< D + 1; j++)
                            G[i, j] += -Lr*GradG[i, j];
                    }

                    for (int i = 0; i < M + 1; i++)
                    {
                        W[0, i] += -Lr * GradW[0, i];
                    }

                } //end internal loop for batch size


            }//end main loop for epoch ep

            // Callers rely on this order, G then W: PredictANR_MiniBatch reads index 0 as G, and
            // the template method reads index 1 as W.
            List<double[,]> ANN_Par_List = new List<double[,]>();
            ANN_Par_List.Add(G);
            ANN_Par_List.Add(W);
            return ANN_Par_List;

        }

        /// <summary>
        /// Runs the training forward pass on every row of X and returns an N x 1 column. M is
        /// recovered as G's row count minus one. X must have the training column count D, so that
        /// each row plus its leading 1 matches G's D + 1 columns.
        /// </summary>
        public static double[,] PredictANR_MiniBatch(List<double[,]> ANR_Par_List, double[,] X)
        {
            int N = X.GetLength(0);
            int D = X.GetLength(1);

            double[,] Output = new double[N, 1];
            double[,] G = ANR_Par_List[0];
            double[,] W = ANR_Par_List[1];


            int M = G.GetLength(0) - 1;

            for (int n = 0; n < N; n++)
            {
                double[,] CurXtr = MyMatrix.ExtractMatrixRow(X, n);

                double[,] Xtr_k_Bias = new double[1, D + 1];
                Xtr_k_Bias[0, 0] = 1;
                for (int j = 1; j < D + 1; j++)
                {
                    Xtr_k_Bias[0, j] = CurXtr[0, j - 1];
                }

                double[,] G_Xtr_k = new double[1, M + 1];
                G_Xtr_k[0, 0] = 1;
                for (int j = 1; j < M + 1; j++)
                {
                    double[,] CurExtract_G = MyMatrix.ExtractMatrixRow(G, j);
                    G_Xtr_k[0, j] = MyMatrix.DotProduct2Matrix(CurExtract_G, Xtr_k_Bias);
                }

                double[,] G_Xtr_k_Sigmoid = MyANN.SigmoidFunctionMatrixV2(G_Xtr_k);

                double Fx = MyMatrix.DotProduct2Matrix(W, G_Xtr_k_Sigmoid);

                Output[n, 0] = Fx;
            }

            return Output;
        }


        //Goal: Demo BPANN with mini batch
        public static void Demo_Train_ANR_miniBatch()
        {
            // Self-contained copy of TrainANR_MiniBatch followed by the PredictANR_MiniBatch
            // forward pass. It uses M = 2, batch size 5, step 0.1 and 100 epochs, and it is scored
            // on its own training rows with no rescaling.
            double[,] X = MyMatrix.ReadCsvFile("E:/ResearchData/SimpleLinearRegData/TrainInput.csv");
            double[,] X_size = MyMatrix.GetMatrixSize(X);
            Console.WriteLine("Size of X");
            MyMatrix.PrintMatrix(X_size);


            double[,] T = MyMatrix.ReadCsvFile("E:/ResearchData/SimpleLinearRegData/TrainOutput.csv");
            double[,] T_size = MyMatrix.GetMatrixSize(T);
            Console.WriteLine("Size of T");
            MyMatrix.PrintMatrix(T_size);



            // With BS = 5 and 50 rows, for example, each epoch makes 10 updates, each from 5
            // random rows.
            int BS = 5;
            int M = 2;
            int N = X.GetLength(0);
            int D = X.GetLength(1);

            Random RandGen = new Random();

            double[,] W = MyMatrix.GenerateStandardGaussianRandMatrix(1, M + 1, 0, 1, RandGen);
            double[,] GradW = new double[1, M + 1];

            // As in TrainANR_MiniBatch, row 0 of G is zeroed and receives no gradient later.
            double[,] G = MyMatrix.GenerateStandardGaussianRandMatrix(M + 1, D + 1, 0, 1, RandGen);
            for (int i = 0; i < D + 1; i++)
            {
                G[0, i] = 0;
            }
            double[,] GradG = new double[M + 1, D + 1];

            double Rho = 1e-1;
            int MaxEpoch = 100;

            for (int ep = 0; ep < MaxEpoch; ep++)
            {
                Console.WriteLine("ep = {0}.", ep);




                // The batch count is the integer N / BS. A per-batch line is printed here in
                // addition to the per-epoch one.
                for (int r = 0; r < Convert.ToInt16(N / BS); r++)
                {
                    Console.WriteLine("r = {0}.", r);
                    // Each batch sums its own gradients, starting from zero.
                    GradW = MyMatrix.GenerateZerosMatrix(1, M + 1);
                    GradG = MyMatrix.GenerateZerosMatrix(M + 1, D + 1);
                    //Rand subset samples for current batch
                    int[] RandSubsetIdx = MyMatrix.RandPerm(N, RandGen);
                    double[,] CurXBatch = CreateBatch_X_Reg(X, RandSubsetIdx, BS);
                    double[,] CurTBatch = CreateBatch_T_Reg(T, RandSubsetIdx, BS);

                    //Train ANR for current batch of samples
                    for (int ix = 0; ix < BS; ix++)
                    {

                        double[,] Xtr_k = MyMatrix.ExtractMatrixRow(CurXBatch, ix);

                        double[,] Xtr_k_Bias = new double[1, D + 1];
                        Xtr_k_Bias[0, 0] = 1;
                        for (int j = 1; j < D + 1; j++)
                        {
                            Xtr_k_Bias[0, j] = Xtr_k[0, j - 1];
                        }


                        // The hidden sums are computed for units 1..M only. Slot 0 is fixed and
                        // does not depend on the input.
                        double[,] G_Xtr_k = new double[1, M + 1];
                        G_Xtr_k[0, 0] = 1;
                        for (int j = 1; j < M + 1; j++)
                        {
                            double[,] CurExtract_G = MyMatrix.ExtractMatrixRow(G, j);
                            G_Xtr_k[0, j] = MyMatrix.DotProduct2Matrix(CurExtract_G, Xtr_k_Bias);
                        }


                        double[,] G_Xtr_k_Sigmoid = MyANN.SigmoidFunctionMatrixV2(G_Xtr_k);

                        // The error sign is target minus output, so the gradients below carry -e
                        // and the update subtracts them.
                        double Fx = MyMatrix.DotProduct2Matrix(W, G_Xtr_k_Sigmoid);
                        double e = CurTBatch[ix, 0] - Fx;
                        double dW = 1;
                        for (int k_w = 0; k_w < M + 1; k_w++)
                        {
                            GradW[0, k_w] += -e * dW * G_Xtr_k_Sigmoid[0, k_w];
                        }

                        // The hidden-layer gradient uses W from before this batch's step. Row 0 is
                        // excluded.
                        for (int k_G = 1; k_G < M + 1; k_G++)
                        {
                            for (int k_G_index = 0; k_G_index < D + 1; k_G_index++)
                            {
                                GradG[k_G, k_G_index] += -e * dW * W[0, k_G] * G_Xtr_k_Sigmoid[0, k_G] * (1 - G_Xtr_k_Sigmoid[0, k_G]) * Xtr_k_Bias[0, k_G_index];
                            }
                        }

                    }


                    //Scaling gradient by current batch size
                    for (int i = 0; i < M + 1; i++)
                    {
                        // The sums become batch means before the step is taken.
                        for (int j = 0; j < D + 1; j++)
                            GradG[i, j] = GradG[i, j] / BS;
                    }
                    for (int i = 0; i < M + 1; i++)
                    {
                        GradW[0, i] = GradW[0, i] / BS;
                    }


                    //weights update
                    for (int i = 0; i < M + 1; i++)
                    {
                        // Step against the mean gradient with rate Rho = 0.1.
                        for (int j = 0; j < D + 1; j++)
                            G[i, j] += -Rho * GradG[i, j];
                    }

                    for (int i = 0; i < M + 1; i++)
                    {
                        W[0, i] += -Rho * GradW[0, i];
                    }





                } //end internal loop for batch size


            }//end main loop for epoch ep



            // Forward pass over all training rows with the final weights, the same computation as
            // PredictANR_MiniBatch.
            double[,] Output = new double[N, 1];
            for (int n = 0; n < N; n++)
            {
                double[,] CurXtr = MyMatrix.ExtractMatrixRow(X, n);

                double[,] Xtr_k_Bias = new double[1, D + 1];
                Xtr_k_Bias[0, 0] = 1;
                for (int j = 1; j < D + 1; j++)
                {
                    Xtr_k_Bias[0, j] = CurXtr[0, j - 1];
                }

                double[,] G_Xtr_k = new double[1, M + 1];
                G_Xtr_k[0, 0] = 1;
                for (int j = 1; j < M + 1; j++)
                {
                    double[,] CurExtract_G = MyMatrix.ExtractMatrixRow(G, j);
                    G_Xtr_k[0, j] = MyMatrix.DotProduct2Matrix(CurExtract_G, Xtr_k_Bias);
                }

                double[,] G_Xtr_k_Sigmoid = MyANN.SigmoidFunctionMatrixV2(G_Xtr_k);

                double Fx = MyMatrix.DotProduct2Matrix(W, G_Xtr_k_Sigmoid);

                Output[n, 0] = Fx;
            }

        
            // Both metrics are on the scale of the CSV targets. MAPE takes the target first and R2
            // takes the prediction first.
            double Mape = MyML.ComputeMape(T, Output);
            double R2 = MyML.ComputeRSquare(Output, T);


            Console.WriteLine("MAPE = {0}. R2 = {1}", Mape, R2);



        }



        //*********************************************//
        //Goal: Demo simple BPNNR with one linear neuron
        //*********************************************
        public static void Demo_Train_LinearNeuron()
        {


            //Read datasets
            double[,] X = MyMatrix.ReadCsvFile("E:/SimpleLinearRegData/TrainInput.csv");
            // Fits a single linear neuron y = w · [1, x] by mini-batch gradient descent on squared
            // error. It then prints the weights, target and prediction pairs, and MAPE and R2 on
            // the training rows.
            double[,] X_size = MyMatrix.GetMatrixSize(X);
            Console.WriteLine("Size of X");
            MyMatrix.PrintMatrix(X_size);


            double[,] T = MyMatrix.ReadCsvFile("E:/SimpleLinearRegData/TrainOutput.csv");
            double[,] T_size = MyMatrix.GetMatrixSize(T);
            Console.WriteLine("Size of T");
            MyMatrix.PrintMatrix(T_size);






            int BS = 5;
            int N = X.GetLength(0);


            // A column of ones is prepended, so W[0, 0] becomes the intercept and D counts it: 3
            // feature columns give D = 4.
            X = MyMatrix.Append_Two_Matrix_Xaxis(MyMatrix.GenerateOnesMatrix(N, 1), X);
            int D = X.GetLength(1);
            Console.WriteLine("D = {0}", D);


            //Initialize weight vector w, with D elements, zero-mean Gaussian distribution N(x;0, 1)
            Random RandGen = new Random();
            // Weights start from N(0, 1) draws of an unseeded generator, so each run differs.
            double[,] W = MyMatrix.GenerateStandardGaussianRandMatrix(1, D, 0, 1, RandGen);



            double[,] Grad = new double[1, D];

            double Rho = 1e-1;


            //epoch iteration
            int MaxEpoch = 10;
            for (int ep = 0; ep < MaxEpoch; ep++)
            {
                Console.WriteLine("ep = {0}.", ep);


                // The batch count is the integer N / BS, and a fresh random subset of BS rows is
                // drawn per batch.
                for (int r = 0; r < Convert.ToInt16(N / BS); r++)
                {

                    // Each batch sums its own gradient, starting from zero.
                    Grad = MyMatrix.GenerateZerosMatrix(1, D);
                    //Create random subset sample with size of BS
                    int[] RandSubsetIdx = MyMatrix.RandPerm(N, RandGen);
                    double[,] CurXBatch = CreateBatch_X_Reg(X, RandSubsetIdx, BS);
                    double[,] CurTBatch = CreateBatch_T_Reg(T, RandSubsetIdx, BS);

                    // All BS outputs are computed first with the current weights. Every gradient
                    // component below therefore uses the same predictions, and W changes only
                    // after the whole gradient is built.
                    double[,] Curr_Output = new double[BS, 1];
                    for (int ix = 0; ix < BS; ix++)
                    {


                        Curr_Output[ix, 0] = MyMatrix.DotProduct2Matrix(MyMatrix.ExtractMatrixRow(CurXBatch, ix), W);





                    }//end loop of each sample in current batch  k


                    // Component j is the batch mean of -(t - y) * x_j, the gradient of 0.5 * (t -
                    // y)^2. For example, BS = 2 with errors 1 and -0.5 and x_j = 2 and 4 gives (-2
                    // + 2) / 2 = 0.
                    for (int j_it = 0; j_it < D; j_it++)
                    {
                        //Compute Gradient
                        for (int ix = 0; ix < BS; ix++)
                        {

                            double[,] Xtr_k = MyMatrix.ExtractMatrixRow(CurXBatch, ix);
                            Grad[0, j_it] += -(CurTBatch[ix, 0] - Curr_Output[ix, 0]) * 1 * Xtr_k[0, j_it];
                        }

                        //The sum of gradients is divided by BS
                        Grad[0, j_it] = Grad[0, j_it] / BS;
                    }


                    //Update weights
                    for (int j_it = 0; j_it < D; j_it++)
                    {
                        // Step against the gradient with rate Rho = 0.1.
                        W[0, j_it] = W[0, j_it] - Rho * Grad[0, j_it];
                    }



                } //end internal loop for batch size


            }//end main loop for epoch ep
            Console.WriteLine("W");
            MyMatrix.PrintMatrix(W);


            // Predictions for every row with the final W, including the intercept column added
            // above.
            double[,] Output = new double[N, 1];
            for (int n = 0; n < N; n++)
            {
                double Curr_Output = MyMatrix.DotProduct2Matrix(MyMatrix.ExtractMatrixRow(X, n), W);
                Output[n, 0] = Curr_Output;

            }

            // AllRes holds the target in column 0 and the prediction in column 1.
            double[,] AllRes = MyMatrix.Append_Two_Matrix_Xaxis(T, Output);
            Console.WriteLine("Result");
            MyMatrix.PrintMatrix(AllRes);

            //Goal: Compute MAPE and determination coefficient
            double MAPE = MyML.ComputeMape(T, Output);
            double R2 = MyML.ComputeRSquare(Output, T);

            Console.WriteLine("MAPE = {0}", MAPE);
            Console.WriteLine("R2 = {0}", R2);







        }

        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        //Goal: Create minibatch dataset//
        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        public static double[,] CreateBatch_X_Reg(double[,] X, int[] RandIdx, int BS)
        {
            // Copies the rows named by the first BS entries of RandIdx into a BS x D matrix.
            // RandIdx must hold at least BS entries, each a valid row index of X. Entries past BS
            // are ignored, and a repeated index copies the same row twice.
            int D = X.GetLength(1);
            double[,] Output = new double[BS, D];
            for (int i = 0; i < BS; i++)
            {
                for (int j = 0; j < D; j++)
                {

                    Output[i, j] = X[RandIdx[i], j];
                }
            }
            return Output;
        }


        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        //Goal: Create minibatch dataset//
        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        public static double[,] CreateBatch_T_Reg(double[,] T, int[] RandIdx, int BS)
        {
            // Only column 0 of T is copied, so the batch is BS x 1 whatever T's width. The same
            // RandIdx prefix as CreateBatch_X_Reg keeps inputs and targets aligned row by row.
            int D = T.GetLength(1);
            double[,] Output = new double[BS, 1];
            for (int i = 0; i < BS; i++)
            {

                Output[i, 0] = T[RandIdx[i], 0];

            }
            return Output;
        }


        //**********************************************************************//
        //Goal: Evaluate the performance of Bpnnr for multiple runs
        //Input:                                                                //
        //      - RunNumber: Number of simulation                               //
        //                                                                      //
        //                                                                      //
        //Output:  Record mean and standard deviation for the performance       //
        //         of training and testing prediction accuracy                  //
        //                                                                      //
        //**********************************************************************//

        public static void Multiple_Run_BpAnnReg_Online(int RunNumber, string DataLoc, int Dx, int Nd, int NR,
            int MaxEpoch, double LR, double Lamda, int AdaptiveLR)
        {
            //Create folder store current results.



            if (!System.IO.Directory.Exists("D:/BpAnnReg/Multiple_Run"))
            {
                // Output folders are created before any CSV is written; folders that already exist
                // are left as they are.
                System.IO.Directory.CreateDirectory("D:/BpAnnReg/Multiple_Run");

            }


            if (!System.IO.Directory.Exists("D:/BpAnnReg/Multiple_Run/ModelResult"))
            {
                System.IO.Directory.CreateDirectory("D:/BpAnnReg/Multiple_Run/ModelResult");
            }


            // Per-run metric arrays with one slot per run. Slot i is filled from run i's six-row
            // result: rows 0-2 are training RMSE, MAPE and R2, and rows 3-5 are the testing ones.
            double[] RMSEtr_store = new double[RunNumber];
            double[] MAPEtr_store = new double[RunNumber];
            double[] R2tr_store = new double[RunNumber];



            double[] RMSEte_store = new double[RunNumber];
            double[] MAPEte_store = new double[RunNumber];
            double[] R2te_store = new double[RunNumber];

            // MaxEpoch x RunNumber matrix in which column i holds run i's best-so-far training
            // RMSE after each epoch.
            double[,] RecordRmseTrBest_Matrix = new double[MaxEpoch, RunNumber];



            for (int i = 0; i < RunNumber; i++)
            {
                Console.WriteLine("Current run = {0}/{1}.", i + 1, RunNumber);
                double[,] Curr_Result_Vec = new double[6, 1];

                // Starts as zeros. If training stops early, the rows after the stopping epoch stay
                // 0 in this run's column.
                double[,] Track_Rmse_Tr_Best = new double[MaxEpoch, 1];

                // Each call trains from fresh random weights, so the runs differ from one another.
                Curr_Result_Vec = SingleRun_BpAnnReg_RandomData(DataLoc, Dx, Nd, MaxEpoch, NR,
                LR, Lamda, AdaptiveLR, ref Track_Rmse_Tr_Best);



                //Record Track_Rmse_Tr_Best
                for (int j = 0; j < MaxEpoch; j++)
                {
                    RecordRmseTrBest_Matrix[j, i] = Track_Rmse_Tr_Best[j, 0];
                }

                // The whole matrix is rewritten after every run. The file on disk therefore holds
                // every finished run, with zero columns for runs not yet done.
                string RecordRmseTrBest_FileLoc = "D:/BpAnnReg/Multiple_Run/ModelResult/RecordRmseTrBest.csv";
                MyMatrix.WriteMatrixToCsvFile(RecordRmseTrBest_Matrix, RecordRmseTrBest_FileLoc);


                RMSEtr_store[i] = Curr_Result_Vec[0, 0];
                MAPEtr_store[i] = Curr_Result_Vec[1, 0];
                R2tr_store[i] = Curr_Result_Vec[2, 0];

                RMSEte_store[i] = Curr_Result_Vec[3, 0];
                MAPEte_store[i] = Curr_Result_Vec[4, 0];
                R2te_store[i] = Curr_Result_Vec[5, 0];

            }

            // Test RMSE is saved run by run here; the other five metrics are reduced to mean and
            // standard deviation below.
            double[,] RMSEte_Store_Matrix = new double[RunNumber, 1];
            RMSEte_Store_Matrix = MyMatrix.ConvertVectorToMatrix(RMSEte_store);
            MyMatrix.WriteMatrixToCsvFile(RMSEte_Store_Matrix, "D:/BpAnnReg/Multiple_Run/ModelResult/RMSEte_Store_Matrix.csv");



            double RMSEtr_Mean = 0;
            double MAPEtr_Mean = 0;
            double R2tr_Mean = 0;

            double RMSEtr_Std = 0;
            double MAPEtr_Std = 0;
            double R2tr_Std = 0;

            // Mean and spread are computed across runs, one value per metric per run.
            RMSEtr_Mean = MyMatrix.ComputeVectorMean(RMSEtr_store);
            MAPEtr_Mean = MyMatrix.ComputeVectorMean(MAPEtr_store);
            R2tr_Mean = MyMatrix.ComputeVectorMean(R2tr_store);

            RMSEtr_Std = MyMatrix.ComputeVectorStd(RMSEtr_store);
            MAPEtr_Std = MyMatrix.ComputeVectorStd(MAPEtr_store);
            R2tr_Std = MyMatrix.ComputeVectorStd(R2tr_store);


            double RMSEte_Mean = 0;
            double MAPEte_Mean = 0;
            double R2te_Mean = 0;

            double RMSEte_Std = 0;
            double MAPEte_Std = 0;
            double R2te_Std = 0;

            RMSEte_Mean = MyMatrix.ComputeVectorMean(RMSEte_store);
            MAPEte_Mean = MyMatrix.ComputeVectorMean(MAPEte_store);
            R2te_Mean = MyMatrix.ComputeVectorMean(R2te_store);

            RMSEte_Std = MyMatrix.ComputeVectorStd(RMSEte_store);
            MAPEte_Std = MyMatrix.ComputeVectorStd(MAPEte_store);
            R2te_Std = MyMatrix.ComputeVectorStd(R2te_store);

            // Printed without labels, in the order RMSE, MAPE, R2.
            Console.WriteLine("***************************");
            Console.WriteLine("Average Training Result");
            Console.WriteLine(RMSEtr_Mean);
            Console.WriteLine(MAPEtr_Mean);
            Console.WriteLine(R2tr_Mean);

            Console.WriteLine("***************************");
            Console.WriteLine("Average Testing Result");
            Console.WriteLine(RMSEte_Mean);
            Console.WriteLine(MAPEte_Mean);
            Console.WriteLine(R2te_Mean);

            Console.WriteLine("***************************");

            // Each summary file is a 3 x 1 column in the order RMSE, MAPE, R2.
            double[,] Mean_vec_tr = new double[3, 1];
            Mean_vec_tr[0, 0] = RMSEtr_Mean;
            Mean_vec_tr[1, 0] = MAPEtr_Mean;
            Mean_vec_tr[2, 0] = R2tr_Mean;


            double[,] Std_vec_tr = new double[3, 1];
            Std_vec_tr[0, 0] = RMSEtr_Std;
            Std_vec_tr[1, 0] = MAPEtr_Std;
            Std_vec_tr[2, 0] = R2tr_Std;

            double[,] Mean_vec_te = new double[3, 1];
            Mean_vec_te[0, 0] = RMSEte_Mean;
            Mean_vec_te[1, 0] = MAPEte_Mean;
            Mean_vec_te[2, 0] = R2te_Mean;

            double[,] Std_vec_te = new double[,]
              { {RMSEte_Std},
                {MAPEte_Std},
                {R2te_Std}};



            string Mean_tr_FileLoc = "D:/BpAnnReg/Multiple_Run/ModelResult/MeanTraining.csv";
            MyMatrix.WriteMatrixToCsvFile(Mean_vec_tr, Mean_tr_FileLoc);

            string Mean_te_FileLoc = "D:/BpAnnReg/Multiple_Run/ModelResult/MeanTesting.csv";
            MyMatrix.WriteMatrixToCsvFile(Mean_vec_te, Mean_te_FileLoc);


            string Std_tr_FileLoc = "D:/BpAnnReg/Multiple_Run/ModelResult/StdTraining.csv";
            MyMatrix.WriteMatrixToCsvFile(Std_vec_tr, Std_tr_FileLoc);

            string Std_te_FileLoc = "D:/BpAnnReg/Multiple_Run/ModelResult/StdTesting.csv";
            MyMatrix.WriteMatrixToCsvFile(Std_vec_te, Std_te_FileLoc);

        }


        /// <summary>
        /// Trains the online network on fixed train and test CSV files and reports metrics on the
        /// original scale. The CreateRegTrainTestDataSets call on the full data file, with Nd_tr +
        /// Nd_te samples, supplies the per-column mean and standard deviation used for rescaling.
        /// Training and testing run on matrices reloaded from TrainDataLoc and TestDataLoc. Returns
        /// a six-row metric column and writes weights, RMSE track, predictions and metrics to the
        /// SingleRun result folder.
        /// </summary>
        public static double[,] SingleRun_BpAnnReg_FixedData(string AllDataLoc, string TrainDataLoc, string TestDataLoc,
                                                            int Dx, int Nd_tr, int Nd_te, int MaxEpoch, int NR,
                                                            double LR, double Lamda, int AdaptiveLR, ref double[,] Track_Rmse_Tr_Best)
        {
            //Goal, create folder store results
            if (!System.IO.Directory.Exists("D:/BpAnnReg/SingleRun"))
            {
                System.IO.Directory.CreateDirectory("D:/BpAnnReg/SingleRun");
            }

            if (!System.IO.Directory.Exists("D:/BpAnnReg/SingleRun/ModelResult"))
            {
                System.IO.Directory.CreateDirectory("D:/BpAnnReg/SingleRun/ModelResult");
            }

            //Step 1, set learning rates
            double LR_OL = LR;
            // Both layers share one rate. Since the two values are equal, their order in the
            // BpAnnRegTrain_Online call makes no difference.
            double LR_HL = LR;



            //Step 2, create training and testing dataset from all datasets
            double[,] Xtr1 = new double[Nd_tr, Dx];
            double[,] Ytr1 = new double[Nd_tr, 1];

            double[,] Xte1 = new double[Nd_te, Dx];
            double[,] Yte1 = new double[Nd_te, 1];

            // Dx + 1 entries: one per feature column plus one for the target.
            double[] Xyte_Std = new double[Dx + 1];
            double[] Xyte_Mean = new double[Dx + 1];




            int TotalSample = Nd_tr + Nd_te;
            MyML.CreateRegTrainTestDataSets(AllDataLoc, Dx, TotalSample, ref Xtr1, ref Ytr1,
                                            ref Xte1, ref Yte1, ref Xyte_Mean, ref Xyte_Std);



            //Step 3, create training and testing dataset from saved datasets
            double[,] AllTestingData_Reload = new double[Nd_te, Dx + 1];

            // Each reloaded file must have exactly Nd_tr or Nd_te rows and Dx + 1 columns, because
            // these counts are passed to the reader.
            double[,] AllTrainingData_Reload = MyMatrix.GetMatrixFromCsvFile(TrainDataLoc, Nd_tr, Dx + 1);
            AllTestingData_Reload = MyMatrix.GetMatrixFromCsvFile(TestDataLoc, Nd_te, Dx + 1);


            double[,] Xtr = new double[Nd_tr, Dx];
            double[,] Ytr = new double[Nd_tr, 1];
            double[,] Xte = new double[Nd_te, Dx];
            double[,] Yte = new double[Nd_te, 1];

            // Splits each reloaded matrix into feature columns and a one-column target, filled
            // through ref.
            MyML.CreateXtrYtrXteYte(AllTrainingData_Reload, AllTestingData_Reload, ref Xtr, ref Ytr, ref Xte, ref Yte);


            //Step 4, training BPNNR
            double[,] W_HL_Best = new double[NR, Dx + 1];
            // These zero matrices are placeholders; BpAnnRegTrain_Online replaces both through ref
            // with the best weights it found.
            double[,] G_OL_Best = new double[1, NR + 1];
            W_HL_Best = MyMatrix.GenerateZerosMatrix(NR, Dx + 1);
            G_OL_Best = MyMatrix.GenerateZerosMatrix(1, NR + 1);

            BpAnnRegTrain_Online(Xtr, Ytr, NR, MaxEpoch, LR_OL, LR_HL, ref W_HL_Best, ref G_OL_Best,
                                Lamda, AdaptiveLR, ref Track_Rmse_Tr_Best);    //function


            //Save parameters of W_HL_Best
            MyMatrix.WriteMatrixToCsvFile(W_HL_Best, "D:/BpAnnReg/SingleRun/ModelResult/W_HL_Best.csv");
            MyMatrix.WriteMatrixToCsvFile(G_OL_Best, "D:/BpAnnReg/SingleRun/ModelResult/G_OL_Best.csv");
            MyMatrix.WriteMatrixToCsvFile(Track_Rmse_Tr_Best, "D:/BpAnnReg/SingleRun/ModelResult/Track_Rmse_Tr_Best.csv");



            //Step 5, Evaluate performance
            double[,] Output_Train_Original_BestModel = new double[Nd_tr, 1];

            // Predictions are made on the standardized scale and mapped back with the stored mean
            // and std before scoring. Ytr is replaced by its rescaled copy, so everything after
            // this sees original-scale targets.
            Output_Train_Original_BestModel = BpAnnRegPredict_Batch(W_HL_Best, G_OL_Best, Xtr);

            //Convert to original scale
            Ytr = MyML.ConvertOutputToOriginalRange(Xyte_Mean, Xyte_Std, Ytr);
            Output_Train_Original_BestModel = MyML.ConvertOutputToOriginalRange(Xyte_Mean, Xyte_Std, Output_Train_Original_BestModel);
            MyML.DispRegTrainPerf(Ytr, Output_Train_Original_BestModel);



            double[,] Output_Test_Original = new double[Nd_te, 1];
            Output_Test_Original = BpAnnRegPredict_Batch(W_HL_Best, G_OL_Best, Xte);



            //Convert to original scale
            Yte = MyML.ConvertOutputToOriginalRange(Xyte_Mean, Xyte_Std, Yte);
            Output_Test_Original = MyML.ConvertOutputToOriginalRange(Xyte_Mean, Xyte_Std, Output_Test_Original);



            MyML.DispRegTestPerf(Yte, Output_Test_Original);



            //Save predicted output
            double[,] YtrYtrpMatrix = new double[Nd_tr, 2];
            // Two-column matrices with the target first and the prediction second, both on the
            // original scale.
            for (int i = 0; i < Nd_tr; i++)
            {
                YtrYtrpMatrix[i, 0] = Ytr[i, 0];
                YtrYtrpMatrix[i, 1] = Output_Train_Original_BestModel[i, 0];
            }

            double[,] YteYtepMatrix = new double[Nd_te, 2];
            for (int i = 0; i < Nd_te; i++)
            {
                YteYtepMatrix[i, 0] = Yte[i, 0];
                YteYtepMatrix[i, 1] = Output_Test_Original[i, 0];
            }

            MyMatrix.WriteMatrixToCsvFile(YtrYtrpMatrix, "D:/BpAnnReg/SingleRun/ModelResult/YtrYtrpMatrix.csv");
            MyMatrix.WriteMatrixToCsvFile(YteYtepMatrix, "D:/BpAnnReg/SingleRun/ModelResult/YteYtepMatrix.csv");

            //Save Performance


            double RMSEtr = MyML.ComputeRmse(Ytr, Output_Train_Original_BestModel);
            double MAPEtr = MyML.ComputeMape(Ytr, Output_Train_Original_BestModel);
            double R2tr = MyML.ComputeRSquare(Output_Train_Original_BestModel, Ytr);


            // Here RMSE and MAPE take the target first, while R2 takes the prediction first.
            double RMSEte = MyML.ComputeRmse(Yte, Output_Test_Original);
            double MAPEte = MyML.ComputeMape(Yte, Output_Test_Original);
            double R2te = MyML.ComputeRSquare(Output_Test_Original, Yte);

            // Same six-row layout that SingleRun_BpAnnReg_RandomData returns: rows 0-2 for
            // training and rows 3-5 for testing.
            double[,] PerformanceMat = new double[,]
              { {RMSEtr},
                {MAPEtr},
                {R2tr},

                {RMSEte},
                {MAPEte},
                {R2te}};

            MyMatrix.WriteMatrixToCsvFile(PerformanceMat, "D:/BpAnnReg/SingleRun/ModelResult/ModelPerformance.csv");




            return PerformanceMat;

        }


        //**********************************************************************//
        //Goal: Evaluate the performance of Bpnnr for SingleRun results         //
        //Input:                                                                //
        //      - DataLoc: Data Location                                        //
        //                                                                      //
        //Output:  Training and testing performance (RMSE, MAPE, R2)            //
        //                                                                      //
        //                                                                      //
        //**********************************************************************//

        public static double[,] SingleRun_BpAnnReg_RandomData(string DataLoc, int Dx, int Nd, int MaxEpoch, int NR,
            double LR, double Lamda, int AdaptiveLR, ref double[,] Track_Rmse_Tr_Best)
        {


            //Step 1, set learning rates
            double LR_OL = LR;
            // One learning rate is shared by both layers.
            double LR_HL = LR;



            //Step 2, create training and testing dataset from all datasets

            //Xtr (matrix Nd_tr * Dx), Ytr (Nd_tr * 1), 
            //Xte (matrix Nd_te * Dx), Yte (Nd_te * 1))

            int Nd_te = Convert.ToInt32(Math.Round(Nd * 0.1)); //number of testing samples
            // The test share is 10% rounded by Math.Round, which rounds halves to the even
            // integer. Nd = 1030 gives 103 test and 927 training rows; Nd = 25 gives 2.5, rounded
            // to 2 test and 23 training rows.
            int Nd_tr = Nd - Nd_te; //number of training samples

            // These buffers are passed by ref and filled by CreateRegTrainTestDataSets, together
            // with the per-column mean and std used for rescaling later.
            double[,] Xtr1 = new double[Nd_tr, Dx];
            double[,] Ytr1 = new double[Nd_tr, 1];

            double[,] Xte1 = new double[Nd_te, Dx];
            double[,] Yte1 = new double[Nd_te, 1];

            double[] Xyte_Std = new double[Dx + 1];
            double[] Xyte_Mean = new double[Dx + 1];

            MyML.CreateRegTrainTestDataSets(DataLoc, Dx, Nd, ref Xtr1, ref Ytr1,
                                            ref Xte1, ref Yte1, ref Xyte_Mean, ref Xyte_Std);



            //Step 3, training BPNNR
            double[,] W_HL_Best = new double[NR, Dx + 1];
            // Placeholders only; the trainer replaces both through ref.
            double[,] G_OL_Best = new double[1, NR + 1];
            W_HL_Best = MyMatrix.GenerateZerosMatrix(NR, Dx + 1);
            G_OL_Best = MyMatrix.GenerateZerosMatrix(1, NR + 1);

            BpAnnRegTrain_Online(Xtr1, Ytr1, NR, MaxEpoch, LR_OL, LR_HL, ref W_HL_Best, ref G_OL_Best,
                                Lamda, AdaptiveLR, ref Track_Rmse_Tr_Best);    //function


            //Step 4, Evaluate performance
            double[,] Output_Train_Original = new double[Nd_tr, 1];
            // Scoring is on the original scale: predictions and targets are both mapped back with
            // the stored statistics. Ytr1 and Yte1 are replaced by their rescaled copies.
            Output_Train_Original = BpAnnRegPredict_Batch(W_HL_Best, G_OL_Best, Xtr1);

            //Convert to original scale
            Ytr1 = MyML.ConvertOutputToOriginalRange(Xyte_Mean, Xyte_Std, Ytr1);
            Output_Train_Original = MyML.ConvertOutputToOriginalRange(Xyte_Mean, Xyte_Std, Output_Train_Original);
            MyML.DispRegTrainPerf(Ytr1, Output_Train_Original);



            double[,] Output_Test_Original = new double[Nd_te, 1];
            Output_Test_Original = BpAnnRegPredict_Batch(W_HL_Best, G_OL_Best, Xte1);


            //Convert to original scale
            Yte1 = MyML.ConvertOutputToOriginalRange(Xyte_Mean, Xyte_Std, Yte1);
            Output_Test_Original = MyML.ConvertOutputToOriginalRange(Xyte_Mean, Xyte_Std, Output_Test_Original);

            MyML.DispRegTestPerf(Yte1, Output_Test_Original);


            double RMSEtr = MyML.ComputeRmse(Ytr1, Output_Train_Original);
            double MAPEtr = MyML.ComputeMape(Ytr1, Output_Train_Original);
            double R2tr = MyML.ComputeRSquare(Output_Train_Original, Ytr1);


            double RMSEte = MyML.ComputeRmse(Yte1, Output_Test_Original);
            double MAPEte = MyML.ComputeMape(Yte1, Output_Test_Original);
            double R2te = MyML.ComputeRSquare(Output_Test_Original, Yte1);


            // Rows 0-2 hold training RMSE, MAPE and R2, and rows 3-5 the testing ones.
            // Multiple_Run_BpAnnReg_Online reads them by these indices.
            double[,] Curr_Result_Vec = new double[,]
              { {RMSEtr},
                {MAPEtr},
                {R2tr},

                {RMSEte},
                {MAPEte},
                {R2te}};

            return Curr_Result_Vec;



        }






        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        //Goal: BPANN predict for batch datasets       //
        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        public static double[,] BpAnnRegPredict_Batch(double[,] W_HL_Best, double[,] G_OL_Best,
                                                     double[,] Xte)
        {

            // Applies BpAnnRegPredict to each row of Xte and collects the outputs into an Nd_te x
            // 1 column. The hidden activations each call writes are discarded.
            int Nd_te = Xte.GetLength(0);
            double[,] Yt_pred = new double[Nd_te, 1];

            int Dx = Xte.GetLength(1);
            // NR comes from the hidden weight rows. O_HN_Temp is allocated NR x 1 for every sample
            // because BpAnnRegPredict writes into it rather than allocating it.
            int NR = W_HL_Best.GetLength(0);
            for (int ix = 0; ix < Nd_te; ix++)
            {
                double[,] Curr_X_Sample = new double[1, Dx];
                Curr_X_Sample = MyMatrix.ExtractMatrixRow(Xte, ix);

                double[,] O_HN_Temp = new double[NR, 1];
                Yt_pred[ix, 0] = BpAnnRegPredict(Curr_X_Sample, W_HL_Best, G_OL_Best, ref O_HN_Temp);

            }


            return Yt_pred;

        }



        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        //Goal: BPANN online training                  //
        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        public static void BpAnnRegTrain_Online(double[,] Xtr, double[,] Ytr, int NR, int MaxEpoch,
                                                double LR_HL, double LR_OL,
                                                ref double[,] W_HL_Best, ref double[,] G_OL_Best,
                                                double Lamda, int AdaptiveLR, ref double[,] Track_Rmse_Tr_Best)
        {

            //**************************************
            //Goal, initial weight and bias matrices
            //**************************************
            Console.WriteLine("Training BPANN Regression. Developed by Jane Roe");
            Console.WriteLine("jroe@mail.example");
            Console.WriteLine("***************************");
            // Online backpropagation. Each epoch visits every training row in stored order,
            // updates the output weights G_OL and then the hidden weights W_HL from that row's
            // error. It then scores the whole training set and copies the weights with the lowest
            // training RMSE so far. W_HL is NR x (NT + 1), with one extra column for the bias
            // input added by AddBiasToXtr. G_OL is 1 x (NR + 1). The best weights and the
            // per-epoch best RMSE leave through the ref parameters.
            int NT = Xtr.GetLength(1); //number of features
            int Nd = Xtr.GetLength(0); //number of training samples


            var RandGen = new Random();


            double[,] W_HL = new double[NR, NT + 1];
            // Both weight sets start from N(0, 1) draws of an unseeded generator.
            W_HL = MyMatrix.GenerateStandardGaussianRandMatrix(NR, NT + 1, 0, 1, RandGen); //initial hidden layer synaptic weights


            double[,] G_OL = new double[1, NR + 1];//initial output layer synaptic weights, one output with (NR + 1) weights incl. bias
            G_OL = MyMatrix.GenerateStandardGaussianRandMatrix(1, NR + 1, 0, 1, RandGen);


            // Starts at 1e5, so the first epoch with RMSE below it becomes the best. The best
            // matrices are reset to random values here and keep them if no epoch ever scores under
            // 1e5.
            double Best_RMSEtr_With_Min_Index = 1e5; //keep track of the lowest RMSE so far based on index
            // Starts at 0, so a negative R2 is never recorded as best. It only feeds the progress
            // printout.
            double Best_R2_Tr_Max = 0; //keep track of the highest R2 so far

            W_HL_Best = MyMatrix.GenerateRandMatrix(NR, NT + 1, RandGen);
            G_OL_Best = MyMatrix.GenerateRandMatrix(1, NR + 1, RandGen);


            double[,] EstimateOutput1 = new double[Nd, 1];
            EstimateOutput1 = MyMatrix.GenerateRandMatrix(Nd, 1, RandGen);

            // Clamp range for every weight. A weight that passes 10 or -10 is reset to a random
            // point within (10 - (-10)) / 100 = 0.2 inside the bound, so 10.4 becomes a value in
            // (9.8, 10].
            double RandMin = -10.0;
            double RandMax = 10.0;

            // Each step adds 0.8 times the previous step of the same weight. The previous steps
            // are kept in Y_Ot_temp_Prev and Y_Oh_temp_Prev, start at zero, and carry over across
            // samples and epochs.
            double MomentumRate = 0.8;

            double[,] Y_Ot_temp_Prev = new double[NR, NT + 1];
            double[,] Y_Oh_temp_Prev = new double[1, NR + 1];

            Y_Ot_temp_Prev = MyMatrix.GenerateZerosMatrix(NR, NT + 1);
            Y_Oh_temp_Prev = MyMatrix.GenerateZerosMatrix(1, NR + 1);



            //Goal, train ANN with different epochs
            //loop through each epoch
            double[,] RMSEtr_Step = new double[MaxEpoch, 1];
            // Nintervals counts consecutive epochs without a new best RMSE and drives early
            // stopping below.
            int Nintervals = 0;

            double LR_OL_ini = LR_OL;
            for (int ep_it = 0; ep_it < MaxEpoch; ep_it++) //loop start for epoch level
            {

                if (AdaptiveLR == 1)
                {

                    // With AdaptiveLR == 1, both rates decay from the initial output-layer rate as
                    // LR * exp(-0.01 * epoch); at epoch 100 they are about 0.368 * LR. Any other
                    // value leaves the rates as passed in.
                    LR_OL = LR_OL_ini * Math.Exp(-0.01 * ep_it);
                    LR_HL = LR_OL_ini * Math.Exp(-0.01 * ep_it);

                }




                //****************************
                //Goal: Update G_OL         
                //****************************
                for (int i = 0; i < Nd; i++) //loop through all samples
                {

                    //Goal: Feedforward the first part
                    double[,] CurX_tr = new double[1, NT];
                    // Samples are visited in their stored order, without shuffling.
                    CurX_tr = MyMatrix.ExtractMatrixRow(Xtr, i);

                    double[,] CurY_tr = new double[1, 1];
                    CurY_tr = MyMatrix.ExtractMatrixRow(Ytr, i);

                    double[,] Yest_ANN = new double[1, 1];
                    double[,] O_HN_First_Loop = new double[NR, 1];
                    // The forward pass also fills O_HN_First_Loop with the NR hidden activations,
                    // which both update blocks below need.
                    Yest_ANN[0, 0] = BpAnnRegPredict(CurX_tr, W_HL, G_OL, ref O_HN_First_Loop);

                    //Goal: Update G_OL
                    double[,] Y_Oh_temp = new double[1, NR + 1];
                    double[,] E_vec = new double[1, 1];
                    // The updates subtract LR times this error times the input, which lowers
                    // squared error when the error is prediction minus target.
                    E_vec = MyMatrix.Substract2Matrix(Yest_ANN, CurY_tr);


                    // Input to the output layer: 1 in slot 0 for the bias weight G_OL[0, 0], then
                    // the hidden activations shifted by one.
                    double[,] Xtr_k1 = new double[NR + 1, 1];
                    for (int i_k = 0; i_k < NR + 1; i_k++)
                    {
                        if (i_k == 0)
                            Xtr_k1[0, 0] = 1;

                        if (i_k > 0)
                            Xtr_k1[i_k, 0] = O_HN_First_Loop[i_k - 1, 0];
                    }

                    for (int j = 0; j < NR + 1; j++) //adjust weight of neurons
                    {




                        // Step = LR_OL * (error * input + Lamda * weight), then momentum is added.
                        // For example, LR 0.01, error 0.5, input 0.8, Lamda 0 and previous step
                        // 0.002 give 0.004 + 0.0016 = 0.0056, which is subtracted from the weight.
                        Y_Oh_temp[0, j] = LR_OL * (E_vec[0, 0] * Xtr_k1[j, 0] +
                                          Lamda * G_OL[0, j]);   //regularlization
                                                                 //Adding momentum
                        Y_Oh_temp[0, j] += MomentumRate * Y_Oh_temp_Prev[0, j];
                        G_OL[0, j] -= Y_Oh_temp[0, j];

                        //Keep weights within bounds
                        if (G_OL[0, j] > RandMax)
                            G_OL[0, j] = RandMax - RandGen.NextDouble() * ((RandMax - RandMin) / 100);

                        if (G_OL[0, j] < RandMin)
                            G_OL[0, j] = RandMin + RandGen.NextDouble() * ((RandMax - RandMin) / 100);

                        //Store G_OL temp outside,and then use for next loop
                        Y_Oh_temp_Prev[0, j] = Y_Oh_temp[0, j];
                    }

                    //****************************
                    //Goal: Update W_HL         
                    //****************************

                    double[,] X_tr_1 = new double[1, NT + 1];
                    // The same bias-augmented input that BpAnnRegPredict builds, with NT + 1
                    // entries.
                    X_tr_1 = MyML.AddBiasToXtr(CurX_tr);

                    double[,] Y_Ot_temp = new double[NR, NT + 1];
                    // The hidden gradient reads G_OL[0, j + 1] after the output weights were
                    // already updated for this sample, so swapping the two blocks changes the
                    // result. Factors (A)-(E) are the error, the outgoing weight shifted past its
                    // bias slot, the h(1 - h) slope and the input.
                    for (int j = 0; j < NR; j++) //loop through all neurons
                    {
                        for (int j1 = 0; j1 < NT + 1; j1++) //adjust weight of neurons
                        {
                            //gradient
                            Y_Ot_temp[j, j1] = LR_HL * (
                                                    E_vec[0, 0] *       //(A)

                                                    G_OL[0, j + 1] *    //(B)

                                                    O_HN_First_Loop[j, 0] *   //(C)

                                                    (1 - O_HN_First_Loop[j, 0]) * //(D)

                                                    X_tr_1[0, j1] //(E)

                                                        + (Lamda * W_HL[j, j1]) //regularization
                                                   );
                                                      //Adding momentum
                            Y_Ot_temp[j, j1] += MomentumRate * Y_Ot_temp_Prev[j, j1];


                            // The step is subtracted, and the weight is then clamped to the same
                            // bounds as the output layer.
                            W_HL[j, j1] -= Y_Ot_temp[j, j1];   //negative gradient direction

                            //Keep weights within bounds
                            if (W_HL[j, j1] > RandMax)
                                W_HL[j, j1] = RandMax - RandGen.NextDouble() * ((RandMax - RandMin) / 100);

                            if (W_HL[j, j1] < RandMin)
                                W_HL[j, j1] = RandMin + RandGen.NextDouble() * ((RandMax - RandMin) / 100);

                            // The step is stored before any clamping, so momentum follows the
                            // computed step even when the weight was reset.
                            Y_Ot_temp_Prev[j, j1] = Y_Ot_temp[j, j1];

                        }


                    }

                }





                //*************                    
                //Evaluate training performance in term of RMSE
                double[,] EstimateOutput = new double[Nd, 1];
                // After each epoch, the whole training set is re-predicted with the current
                // weights to score it.
                for (int ix = 0; ix < Nd; ix++)
                {
                    double[,] Xtr_k = new double[1, NT];
                    Xtr_k = MyMatrix.ExtractMatrixRow(Xtr, ix);

                    double[,] O_HN_second_loop = new double[NR, 1];
                    EstimateOutput[ix, 0] = BpAnnRegPredict(Xtr_k, W_HL, G_OL, ref O_HN_second_loop);

                }

                double RMSEtr = MyML.ComputeRmse(Ytr, EstimateOutput);
                double R2_tr = MyML.ComputeRSquare(EstimateOutput, Ytr);


                // Only a strictly lower RMSE copies the weights and resets the stagnation count; a
                // tie counts as no improvement.
                if (RMSEtr < Best_RMSEtr_With_Min_Index)
                {
                    Best_RMSEtr_With_Min_Index = RMSEtr;
                    W_HL_Best = MyMatrix.CopyMatrixValue(W_HL);
                    G_OL_Best = MyMatrix.CopyMatrixValue(G_OL);
                    Nintervals = 0;
                }

                else
                {
                    Nintervals = Nintervals + 1;
                }





                if (R2_tr > Best_R2_Tr_Max)
                {


                    Best_R2_Tr_Max = R2_tr;
                }


                // DivRem gives the remainder of ep_it / 100, so progress prints at epochs 0, 100,
                // 200 and so on.
                int Disp_Step = 0;
                Math.DivRem(ep_it, 100, out Disp_Step);
                if (Disp_Step == 0)
                {
                    Console.WriteLine("ep = " + ep_it.ToString());
                    Console.WriteLine("RMSEtr_Best = " + Best_RMSEtr_With_Min_Index.ToString());
                    Console.WriteLine("R2tr_Best = " + Best_R2_Tr_Max.ToString());
                    Console.WriteLine("StagCount = " + Nintervals.ToString());

                }

                // Row ep_it records the best RMSE so far, so this column never rises from one
                // epoch to the next.
                Track_Rmse_Tr_Best[ep_it, 0] = Best_RMSEtr_With_Min_Index;
                RMSEtr_Step[ep_it, 0] = RMSEtr;


                // Training stops early once more than a quarter of MaxEpoch epochs pass without
                // improvement; with MaxEpoch = 1000, the 251st such epoch in a row ends it.
                if (Nintervals > MaxEpoch * 0.25)
                    break;



            } //end loop of all epoch iterations

            // If AdaptiveLR was 1, these are the decayed rates from the last epoch run.
            Console.WriteLine("Final Learning Rate LR_OL = " + LR_OL);
            Console.WriteLine("Final Learning Rate LR_HL = " + LR_HL);

        }



        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        //Goal: Predict BPANN                 //
        //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%//
        public static double BpAnnRegPredict(double[,] Xtr_k, double[,] W_HL, double[,] G_OL, ref double[,] O_HN)
        {


            // Forward pass for one 1 x NT row. Each of the NR hidden units applies
            // SigmoidFunctionScalar to its weighted sum of the bias-augmented input, and the
            // output is G_OL dotted with [1, hidden activations]. The caller must allocate O_HN as
            // NR x 1; it is written in place so the trainer can reuse the activations.
            int NR = W_HL.GetLength(0);
            int NT = Xtr_k.GetLength(1);

            // The allocation is replaced by the matrix AddBiasToXtr returns, with NT + 1 entries.
            double[,] X_k_bias = new double[1, NT + 1];

            //add bias into Xtr_k
            X_k_bias = MyML.AddBiasToXtr(Xtr_k);

            double[,] G_Xtr_k = new double[NR, 1];

            //Part A: Prediction

            for (int i_part_A = 0; i_part_A < NR; i_part_A++)
            {
                double[,] W_CurRow = new double[1, NT + 1];
                W_CurRow = MyMatrix.ExtractMatrixRow(W_HL, i_part_A);
                G_Xtr_k[i_part_A, 0] = MyMatrix.DotProduct2Matrix(W_CurRow, X_k_bias);
                O_HN[i_part_A, 0] = MyANN.SigmoidFunctionScalar(G_Xtr_k[i_part_A, 0]);
            }

            //Part B: Calculate output layer
            double[,] O_HN_2 = new double[NR + 1, 1];

            // Prepends the constant 1 that pairs with G_OL[0, 0], then copies the NR activations
            // after it.
            for (int i_part_A = 0; i_part_A < NR + 1; i_part_A++)
            {

                if (i_part_A == 0)
                {
                    O_HN_2[i_part_A, 0] = 1;
                }

                if (i_part_A > 0)
                {
                    O_HN_2[i_part_A, 0] = O_HN[i_part_A - 1, 0];
                }
            }
            // Transposed to 1 x (NR + 1) so it has the same shape as G_OL for the dot product.
            O_HN_2 = MyMatrix.TransposeMatrix(O_HN_2);



            //Part C: Estimated output
            return MyMatrix.DotProduct2Matrix(G_OL, O_HN_2);



        }

    }
}
