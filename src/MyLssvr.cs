/*
 * Trains and scores least-squares support vector regression models with a Gaussian kernel, and
 * uses particle swarm optimisation to search their two hyperparameters, Gama and Sigma. Training
 * assembles a bordered (n+1)×(n+1) linear system and passes it to MyLssvc's conjugate gradient
 * solver. The solution is split into a bias Beta and weights Alpha, kept either in
 * LssvrModelStruct or in a six-entry list whose index order PredictLssvr_V2 relies on. The
 * evaluation drivers split data through MyML, train, predict, map values back to their original
 * range, compute metrics and write CSV files. The PSO driver builds cross-validation folds once
 * and scores each particle by average fold RMSE.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DFP_LSSVR_UBSP
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state except the files they write
    /// and read.
    /// </summary>
    class MyLssvr
    {
        /// <summary>
        /// Model form used by TrainLssvr and PredictLssvr; the V2 methods carry the same values in
        /// a List instead.
        /// </summary>
        public struct LssvrModelStruct
        {
            /// <summary>
            /// Training inputs, one sample per row; prediction evaluates the kernel between each
            /// new row and every row here.
            /// </summary>
            public double[,] Xtr_m;
            /// <summary>
            /// Training targets as an n×1 column; PredictLssvr does not read them.
            /// </summary>
            public double[,] Ytr_m;
            /// <summary>
            /// Regularisation value whose reciprocal is added to the kernel diagonal during
            /// training.
            /// </summary>
            public double Gama;
            /// <summary>
            /// Kernel width handed to ConstructGaussKernelMatrix both when training and when
            /// predicting.
            /// </summary>
            public double Sigma;
            /// <summary>
            /// Per-sample weights, n×1, in the same row order as Xtr_m.
            /// </summary>
            public double[,] Alpha;
            /// <summary>
            /// Bias added to every kernel-weighted sum.
            /// </summary>
            public double Beta;
        }

        /// <summary>
        /// Runs one train/test evaluation on a fixed data set and writes metrics plus per-sample
        /// outcomes to a folder named after RunCase.
        /// </summary>
        public static void SingleModelEvaluationV2()
        {
            string DataLoc = "";
            double Gama = 0;
            double Sigma = 0;
            // Selects the data file and hyperparameters below; any value other than 0 or 1 leaves
            // DataLoc empty and Gama and Sigma at zero.
            int RunCase = 1;
            if (RunCase == 0)
            {
                DataLoc = "E:/ResearchData/InterfaceYieldStress.csv";
                Gama = 101.403;
                Sigma = 2.384;
            }
            if (RunCase == 1)
            {
                DataLoc = "E:/ResearchData/PlasticViscosity.csv";
                Gama = 92.612;
                Sigma = 4.354;
            }

            //Constructing a new dataset through Z-Score normalization
            double[,] matrix_rawData;
            matrix_rawData = MyMatrix.ReadCsvFile(DataLoc);
            double[,] matrix_dataset_zNorm = new double[1, 1];
            matrix_dataset_zNorm = MyMatrix.CopyMatrixValue(matrix_rawData);
            int countOfNormLine = matrix_rawData.GetLength(1);
            double[] vec_mean = new double[countOfNormLine];
            double[] vec_std = new double[countOfNormLine];

            // Fills vec_mean and vec_std with one entry per raw column, the target column
            // included; the back-conversions below use these full-data statistics.
            MyML.ZScoreNormalizeData(matrix_rawData, ref matrix_dataset_zNorm, ref vec_mean, ref vec_std);

            //******************************************************
            Console.WriteLine("Data Case = {0}", RunCase);

            //Read Dataset Size (Nd = # of Data Sample)
            int Nd;
            Nd = matrix_rawData.GetLength(0);

            //Initialize Parameters
            double TestRate = 0.1;
            // The last CSV column is the target, so every other column is an input.
            int DimX = (matrix_rawData.GetLength(1) - 1);
            // Math.Round uses banker's rounding by default: Nd = 100 gives 10 test rows, while Nd
            // = 25 gives 2.5, which rounds to 2.
            int numberTest = Convert.ToInt32(Math.Round(Nd * TestRate));
            int numberTrain = Nd - numberTest;

            //Intialize Return Data
            double[,] Xtr = new double[numberTrain, DimX];
            double[,] Ttr = new double[numberTrain, 1];
            double[,] Xte = new double[numberTest, DimX];
            double[,] Tte = new double[numberTest, 1];

            double[] vec_mean_OriginalRange = new double[DimX + 1];
            double[] vec_std_OriginalRange = new double[DimX + 1];

            // Fills the four preallocated arrays by reference; the inputs come back z-scored,
            // which is why Xtr and Xte are later reversed with vec_mean and vec_std.
            MyML.CreateRegTrainTestDataSetsVer2(DataLoc, DimX, Nd, ref Xtr, ref Ttr, ref Xte, ref Tte, ref vec_mean_OriginalRange, ref vec_std_OriginalRange, TestRate);

            // Call function to Train LSSVR model
           List<double[,]> LSSVR_Model = TrainLssvr_V2(Xtr, Ttr, Gama, Sigma);

            //Prediction 

            double[,] Yhat_Training = PredictLssvr_V2(LSSVR_Model, Xtr);
            double[,] Yhat_Testing = PredictLssvr_V2(LSSVR_Model, Xte);


            //Convert Results to Original Range
            Yhat_Training = MyML.ConvertOutputToOriginalRange(vec_mean, vec_std, Yhat_Training);
            Yhat_Testing = MyML.ConvertOutputToOriginalRange(vec_mean, vec_std, Yhat_Testing);

            // Observed targets go through the same conversion as the predictions, so every metric
            // compares values in one unit.
            Ttr = MyML.ConvertOutputToOriginalRange(vec_mean, vec_std, Ttr);
            Tte = MyML.ConvertOutputToOriginalRange(vec_mean, vec_std, Tte);

            //Evaluation of Training 
            double rmse_Training = MyML.ComputeRmse(Yhat_Training, Ttr);
            // The argument order differs between metrics (MAPE takes observed first), so keep each
            // call's order when editing.
            double mape_Training = MyML.ComputeMape(Ttr, Yhat_Training);
            double mae_Training = MyML.ComputeMAE(Yhat_Training, Ttr);
            double r2_Training = MyML.ComputeRSquare(Yhat_Training, Ttr);
            Console.WriteLine("Training Phase");
            Console.WriteLine("RMSE = {0}", rmse_Training);
            Console.WriteLine("MAPE = {0}", mape_Training);
            Console.WriteLine("MAE = {0}", mae_Training);
            Console.WriteLine("R^2 = {0}", r2_Training);

            //Evaluation of Testing
            double rmse_Testing = MyML.ComputeRmse(Yhat_Testing, Tte);
            double mape_Testing = MyML.ComputeMape(Tte, Yhat_Testing);
            double mae_Testing = MyML.ComputeMAE(Yhat_Testing, Tte);
            double r2_Testing = MyML.ComputeRSquare(Yhat_Testing, Tte);
            Console.WriteLine("Testing Phase");
            Console.WriteLine("RMSE = {0}", rmse_Testing);
            Console.WriteLine("MAPE = {0}", mape_Testing);
            Console.WriteLine("MAE = {0}", mae_Testing);
            Console.WriteLine("R^2 = {0}", r2_Testing);

            //Save Outcomes
            double[,] matrix_modelResult = { { rmse_Training }, { mape_Training }, { mae_Training }, { r2_Training },
            { rmse_Testing }, { mape_Testing }, { mae_Testing }, { r2_Testing }};


            //Create a saving folder at folder Data
            char switchDriver;

            // The output folder sits at the root of the drive whose letter opens DataLoc; an empty
            // DataLoc would throw IndexOutOfRangeException here.
            switchDriver = DataLoc[0];
            string saved_Folder_Path = (switchDriver + ":/" + "Saved_Lssvr_ModelResult_RunCase_SingleRun" + RunCase);

            MyML.CreateFolder(saved_Folder_Path);

            // Rows are train RMSE, MAPE, MAE and R², then the same four for testing.
            MyMatrix.WriteMatrixToCsvFile(matrix_modelResult, saved_Folder_Path + "/Model_Result_Mat.csv");

            // Inputs are saved still z-scored; the outcome files further down hold them in the
            // original units.
            MyMatrix.WriteMatrixToCsvFile(Xtr, saved_Folder_Path + "/Xtr_z.csv");
            MyMatrix.WriteMatrixToCsvFile(Xte, saved_Folder_Path + "/Xte_z.csv");

            MyMatrix.WriteMatrixToCsvFile(Ttr, saved_Folder_Path + "/Ttr.csv");
            MyMatrix.WriteMatrixToCsvFile(Tte, saved_Folder_Path + "/Tte.csv");

            double[,] Xte_Original_Data = new double[numberTest, DimX];
            for (int i = 0; i < numberTest; i++)
            {
                for (int j = 0; j < DimX; j++)
                {
                    // Reverses the z-score per input column: z = 1.5 with std 2 and mean 10 gives
                    // 1.5·2 + 10 = 13.
                    Xte_Original_Data[i, j] = Xte[i, j] * vec_std[j] + vec_mean[j];
                }
            }

            double[,] Xtr_Original_Data = new double[numberTrain, DimX];
            for (int i = 0; i < numberTrain; i++)
            {
                for (int j = 0; j < DimX; j++)
                {
                    Xtr_Original_Data[i, j] = Xtr[i, j] * vec_std[j] + vec_mean[j];
                }
            }


            // Columns are the DimX original-unit inputs, then the observed target, then the
            // prediction.
            double[,] matrix_Testing_Out = MyMatrix.Append_Two_Matrix_Xaxis(MyMatrix.Append_Two_Matrix_Xaxis(Xte_Original_Data, Tte), Yhat_Testing);


            MyMatrix.WriteMatrixToCsvFile(MyMatrix.Append_Two_Matrix_Xaxis(MyMatrix.Append_Two_Matrix_Xaxis(Xtr_Original_Data, Ttr), Yhat_Training), saved_Folder_Path + "/TrainingOutcomes.csv");

            MyMatrix.WriteMatrixToCsvFile(matrix_Testing_Out, saved_Folder_Path + "/TestingOutcomes.csv");


        }

        /// <summary>
        /// Repeats the single evaluation numberOfRun times, then writes each metric's mean and
        /// standard deviation across runs, the per-run metrics, and all stacked targets and
        /// predictions.
        /// </summary>
        public static void MultipleModelEvaluationV2()
        {
            //It is a revised evaluation steps.
            //The prediction results of outputs are conducted in the original ranges.Therefore, the model performances are truer. 
            //And we can know the data steps more clear.

            string DataLoc = "";
            double Gama = 0;
            double Sigma = 0;

            // Each run retrains with a fresh random conjugate gradient start, so runs need not
            // agree.
            int numberOfRun = 20;
            int RunCase = 1;
            if (RunCase == 0)
            {
                DataLoc = "E:/ResearchData/InterfaceYieldStress.csv";
                Gama = 101.403;
                Sigma = 2.384;
            }
            if (RunCase == 1)
            {
                DataLoc = "E:/ResearchData/PlasticViscosity.csv";
                Gama = 92.612;
                Sigma = 4.354;
            }

            //Constructing a new dataset through Z-Score normalization
            double[,] matrix_rawData;
            matrix_rawData = MyMatrix.ReadCsvFile(DataLoc);
            double[,] matrix_dataset_zNorm = new double[1, 1];
            matrix_dataset_zNorm = MyMatrix.CopyMatrixValue(matrix_rawData);
            int countOfNormLine = matrix_rawData.GetLength(1);
            double[] vec_mean = new double[countOfNormLine];
            double[] vec_std = new double[countOfNormLine];

            MyML.ZScoreNormalizeData(matrix_rawData, ref matrix_dataset_zNorm, ref vec_mean, ref vec_std);

            int numberOfModelEvaPar = 8;
            // Starts as an 8×1 zero column so the first horizontal append has a matching row
            // count; that column is removed after the loop.
            double[,] matrix_result = new double[numberOfModelEvaPar, 1];
            // Each 1×1 seed matches the single column of the target and prediction arrays for
            // vertical appends; the extra leading zero row is removed after the loop.
            double[,] All_Ttr = new double[1, 1];
            double[,] All_Tte = new double[1, 1];
            double[,] All_Ytr = new double[1, 1];
            double[,] All_Yte = new double[1, 1];
            for (int i = 0; i < numberOfRun; i++)
            {
                Console.WriteLine("Data Case = {0}", RunCase);
                Console.WriteLine("Current run  = {0}", i);

                //Read Dataset Size (Nd = # of Data Sample)
                int Nd;
                Nd = matrix_rawData.GetLength(0);

                //Initialize Parameters
                double TestRate = 0.1;
                int DimX = (matrix_rawData.GetLength(1) - 1);
                int numberTest = Convert.ToInt32(Math.Round(Nd * TestRate));
                int numberTrain = Nd - numberTest;

                //Intialize Return Data
                double[,] Xtr = new double[numberTrain, DimX];
                double[,] Ttr = new double[numberTrain, 1];
                double[,] Xte = new double[numberTest, DimX];
                double[,] Tte = new double[numberTest, 1];

                double[] vec_mean_OriginalRange = new double[DimX + 1];
                double[] vec_std_OriginalRange = new double[DimX + 1];

                // The split is rebuilt on every run by calling the data-set builder again.
                MyML.CreateRegTrainTestDataSetsVer2(DataLoc, DimX, Nd, ref Xtr, ref Ttr, ref Xte, ref Tte, ref vec_mean_OriginalRange, ref vec_std_OriginalRange, TestRate);

                // Call function to Train LSSVR model
                List<double[,]> LSSVR_Model = TrainLssvr_V2(Xtr, Ttr, Gama, Sigma);


                //Prediction 
                double[,] Yhat_Training = PredictLssvr_V2(LSSVR_Model, Xtr);
                double[,] Yhat_Testing = PredictLssvr_V2(LSSVR_Model, Xte);


                //Convert Results to Original Range
                Yhat_Training = MyML.ConvertOutputToOriginalRange(vec_mean, vec_std, Yhat_Training);
                Yhat_Testing = MyML.ConvertOutputToOriginalRange(vec_mean, vec_std, Yhat_Testing);

                Ttr = MyML.ConvertOutputToOriginalRange(vec_mean, vec_std, Ttr);
                Tte = MyML.ConvertOutputToOriginalRange(vec_mean, vec_std, Tte);


                //Evaluation of Training 
                double rmse_Training = MyML.ComputeRmse(Yhat_Training, Ttr);
                double mape_Training = MyML.ComputeMape(Ttr, Yhat_Training);
                double mae_Training = MyML.ComputeMAE(Yhat_Training, Ttr);
                double r2_Training = MyML.ComputeRSquare(Yhat_Training, Ttr);
                Console.WriteLine("Training Phase");
                Console.WriteLine("RMSE = {0}", rmse_Training);
                Console.WriteLine("MAPE = {0}", mape_Training);
                Console.WriteLine("MAE = {0}", mae_Training);
                Console.WriteLine("R^2 = {0}", r2_Training);

                //Evaluation of Testing
                double rmse_Testing = MyML.ComputeRmse(Yhat_Testing, Tte);
                double mape_Testing = MyML.ComputeMape(Tte, Yhat_Testing);
                double mae_Testing = MyML.ComputeMAE(Yhat_Testing, Tte);
                double r2_Testing = MyML.ComputeRSquare(Yhat_Testing, Tte);
                Console.WriteLine("Testing Phase");
                Console.WriteLine("RMSE = {0}", rmse_Testing);
                Console.WriteLine("MAPE = {0}", mape_Testing);
                Console.WriteLine("MAE = {0}", mae_Testing);
                Console.WriteLine("R^2 = {0}", r2_Testing);

                double[,] matrix_modelResult = new double[numberOfModelEvaPar, 1];
                matrix_modelResult[0, 0] = rmse_Training;
                matrix_modelResult[1, 0] = mape_Training;
                matrix_modelResult[2, 0] = mae_Training;
                matrix_modelResult[3, 0] = r2_Training;

                matrix_modelResult[4, 0] = rmse_Testing;
                matrix_modelResult[5, 0] = mape_Testing;
                matrix_modelResult[6, 0] = mae_Testing;
                matrix_modelResult[7, 0] = r2_Testing;

                // Adds this run's 8×1 metrics as a new column; after 20 runs the matrix is 8×21
                // before the seed column is dropped.
                matrix_result = MyMatrix.Append_Two_Matrix_Xaxis(matrix_result, matrix_modelResult);

                //Save CSV File of Testing Outcomes
                All_Ttr = MyMatrix.Append_Two_Matrix_Yaxis(All_Ttr, Ttr);
                All_Tte = MyMatrix.Append_Two_Matrix_Yaxis(All_Tte, Tte);
                All_Ytr = MyMatrix.Append_Two_Matrix_Yaxis(All_Ytr, Yhat_Training);
                All_Yte = MyMatrix.Append_Two_Matrix_Yaxis(All_Yte, Yhat_Testing);


            }

            //Remove Excess Zero for Tr_YObserve_Mat
            All_Ttr = MyMatrix.RemoveFirstRow(All_Ttr);


            //Remove Excess Zero for Te_YObserve_Mat
            All_Tte = MyMatrix.RemoveFirstRow(All_Tte);

            //Remove Excess Zero for Tr_YObserve_Mat
            All_Ytr = MyMatrix.RemoveFirstRow(All_Ytr);


            //Remove Excess Zero for Te_YObserve_Mat
            All_Yte = MyMatrix.RemoveFirstRow(All_Yte);

            //Remove Excess Zero
            matrix_result = MyMatrix.RemoveFirstColumn(matrix_result);


            //Compute the mean and std for matrix_result
            double[,] mean_Perf;
            double[,] std_Perf;
            mean_Perf = new double[numberOfModelEvaPar, 1];
            std_Perf = new double[numberOfModelEvaPar, 1];
            // After the seed column is removed, row i holds metric i for all runs; with 20 runs
            // each mean and std is taken over 20 values.
            for (int i = 0; i < numberOfModelEvaPar; i++)
            {
                // Pulls one metric row and flattens it to a vector for the mean and std helpers.
                double[] rowVector = MyMatrix.ConvertMatrixToVector(MyMatrix.ExtractMatrixRow(matrix_result, i));
                double perfMean = MyMatrix.ComputeVectorMean(rowVector);
                double perfStd = MyMatrix.ComputeVectorStd(rowVector);
                mean_Perf[i, 0] = perfMean;
                std_Perf[i, 0] = perfStd;
            }
            Console.WriteLine("Mean Performances");
            MyMatrix.PrintMatrix(mean_Perf);
            Console.WriteLine("Std Performances");
            MyMatrix.PrintMatrix(std_Perf);

            //Create a saving folder at folder Data
            char switchDriver;

            switchDriver = DataLoc[0];
            // Folder name differs from the single-run folder, so the two drivers keep separate
            // outputs.
            string saved_Folder_Path = (switchDriver + ":/" + "Saved_Lssvr_ModelResult_RunCase" + RunCase);

            MyML.CreateFolder(saved_Folder_Path);

            MyMatrix.WriteMatrixToCsvFile(std_Perf, saved_Folder_Path + "/StdPerf.csv");

            MyMatrix.WriteMatrixToCsvFile(mean_Perf, saved_Folder_Path + "/MeanPerf.csv");

            // Eight rows by one column per run, in the same metric order as the per-run vector.
            MyMatrix.WriteMatrixToCsvFile(matrix_result, saved_Folder_Path + "/CombinePerf.csv");


            // With 10 test rows per run and 20 runs, All_Tte ends with 200 rows after its seed row
            // is removed.
            MyMatrix.WriteMatrixToCsvFile(All_Ttr, saved_Folder_Path + "/All_Ttr.csv");
            MyMatrix.WriteMatrixToCsvFile(All_Tte, saved_Folder_Path + "/All_Tte.csv");
            MyMatrix.WriteMatrixToCsvFile(All_Ytr, saved_Folder_Path + "/All_Ytr.csv");
            MyMatrix.WriteMatrixToCsvFile(All_Yte, saved_Folder_Path + "/All_Yte.csv");
        }

        /// <summary>
        /// Runs SingleRun_ModelEva RunNumber times, collects train and test RMSE, MAPE and R², and
        /// writes their means and standard deviations to a fixed folder. Nd and DimX come from the
        /// caller and must match the data file.
        /// </summary>
        public static void MultipleRun_ModelEva(string DataLoc, int RunNumber, int Nd, int DimX,
            double Gama, double Sigma, double TestRate)
        {


            // Created before any run so the four summary CSV paths below can be written.
            if (Directory.Exists("D:/DataSet/Lssvr_Multiple_Run") == false)//如果不存在就创建file文件夹
            {
                Directory.CreateDirectory("D:/DataSet/Lssvr_Multiple_Run"); //Create a folder for multiple run
            }

            //Create Outcome Folder
            //Create a line to save RMSE_Mean
            double[] RMSE_Tr_Records = new double[RunNumber];    //for Training
            double[] MAPE_Tr_Records = new double[RunNumber];
            double[] R2_Tr_Records = new double[RunNumber];

            double[] RMSE_Te_Records = new double[RunNumber];    //for Testing
            double[] MAPE_Te_Records = new double[RunNumber];
            double[] R2_Te_Records = new double[RunNumber];

            //Multiple Run and save each run data
            for (int record = 0; record < RunNumber; record++)
            {
                Console.WriteLine("Current run = {0}/{1}.", record + 1, RunNumber);

                double[,] matrix_singleResult = new double[6, 1];
                /// <summary>
                /// The returned 6×1 vector holds train RMSE, MAPE and R², then test RMSE, MAPE and
                /// R², which is why rows 0–5 are read below.
                /// </summary>
                matrix_singleResult = SingleRun_ModelEva(DataLoc, Nd, DimX, Gama, Sigma, TestRate);
                RMSE_Tr_Records[record] = matrix_singleResult[0, 0];
                MAPE_Tr_Records[record] = matrix_singleResult[1, 0];
                R2_Tr_Records[record] = matrix_singleResult[2, 0];

                RMSE_Te_Records[record] = matrix_singleResult[3, 0];
                MAPE_Te_Records[record] = matrix_singleResult[4, 0];
                R2_Te_Records[record] = matrix_singleResult[5, 0];
            }

            //Compute the Average
            double aveRMSE_Tr = 0;
            double aveMAPE_Tr = 0;
            double aveR2_Tr = 0;

            double stdRMSE_Tr = 0;
            double stdMAPE_Tr = 0;
            double stdR2_Tr = 0;


            // Each statistic is taken over RunNumber values, one per run.
            aveRMSE_Tr = MyMatrix.ComputeVectorMean(RMSE_Tr_Records);
            aveMAPE_Tr = MyMatrix.ComputeVectorMean(MAPE_Tr_Records);
            aveR2_Tr = MyMatrix.ComputeVectorMean(R2_Tr_Records);

            stdRMSE_Tr = MyMatrix.ComputeVectorStd(RMSE_Tr_Records);
            stdMAPE_Tr = MyMatrix.ComputeVectorStd(MAPE_Tr_Records);
            stdR2_Tr = MyMatrix.ComputeVectorStd(R2_Tr_Records);


            double aveRMSE_Te = 0;
            double aveMAPE_Te = 0;
            double aveR2_Te = 0;


            double stdRMSE_Te = 0;
            double stdMAPE_Te = 0;
            double stdR2_Te = 0;


            aveRMSE_Te = MyMatrix.ComputeVectorMean(RMSE_Te_Records);
            aveMAPE_Te = MyMatrix.ComputeVectorMean(MAPE_Te_Records);
            aveR2_Te = MyMatrix.ComputeVectorMean(R2_Te_Records);


            stdRMSE_Te = MyMatrix.ComputeVectorStd(RMSE_Te_Records);
            stdMAPE_Te = MyMatrix.ComputeVectorStd(MAPE_Te_Records);
            stdR2_Te = MyMatrix.ComputeVectorStd(R2_Te_Records);


            Console.WriteLine("***************************");
            Console.WriteLine("Average Training Result");
            Console.WriteLine(aveRMSE_Tr);
            Console.WriteLine(aveMAPE_Tr);
            Console.WriteLine(aveR2_Tr);
            Console.WriteLine("***************************");
            Console.WriteLine("Average Testing Result");
            Console.WriteLine(aveRMSE_Te);
            Console.WriteLine(aveMAPE_Te);
            Console.WriteLine(aveR2_Te);

            Console.WriteLine("***************************");


            //Convert to CSV file for Mean
            double[,] data_Mean_Result_Tr = new double[3, 1];
            // Each summary is a 3×1 column: RMSE, MAPE, R².
            data_Mean_Result_Tr[0, 0] = aveRMSE_Tr;
            data_Mean_Result_Tr[1, 0] = aveMAPE_Tr;
            data_Mean_Result_Tr[2, 0] = aveR2_Tr;

            double[,] data_Std_Result_Tr = new double[3, 1];
            data_Std_Result_Tr[0, 0] = stdRMSE_Tr;
            data_Std_Result_Tr[1, 0] = stdMAPE_Tr;
            data_Std_Result_Tr[2, 0] = stdR2_Tr;

            double[,] data_Mean_Result_Te = new double[3, 1];
            data_Mean_Result_Te[0, 0] = aveRMSE_Te;
            data_Mean_Result_Te[1, 0] = aveMAPE_Te;
            data_Mean_Result_Te[2, 0] = aveR2_Te;

            double[,] data_Std_Result_Te = new double[3, 1];
            data_Std_Result_Te[0, 0] = stdRMSE_Te;
            data_Std_Result_Te[1, 0] = stdMAPE_Te;
            data_Std_Result_Te[2, 0] = stdR2_Te;

            // Paths are fixed, not derived from DataLoc, so repeated calls write to the same
            // files.
            string DataPath_Mean_Result_Tr = "D:/DataSet/Lssvr_Multiple_Run/ModelResultMeanTraining.csv";
            MyMatrix.WriteMatrixToCsvFile(data_Mean_Result_Tr, DataPath_Mean_Result_Tr);

            string DataPath_Mean_Result_Te = "D:/DataSet/Lssvr_Multiple_Run/MeanTesting.csv";
            MyMatrix.WriteMatrixToCsvFile(data_Mean_Result_Te, DataPath_Mean_Result_Te);

            string DataPath_Std_Result_Tr = "D:/DataSet/Lssvr_Multiple_Run/StdTraining.csv";
            MyMatrix.WriteMatrixToCsvFile(data_Std_Result_Tr, DataPath_Std_Result_Tr);

            string DataPath_Std_Result_Te = "D:/DataSet/Lssvr_Multiple_Run/StdTesting.csv";
            MyMatrix.WriteMatrixToCsvFile(data_Std_Result_Te, DataPath_Std_Result_Te);

        }

        /// <summary>
        /// Performs one split, trains the struct-based model, converts outputs back to the original
        /// range, writes observed-versus-predicted files and returns six metrics in a fixed order.
        /// </summary>
        public static double[,] SingleRun_ModelEva(string DataLoc, int Nd, int DimX,
    double Gama, double Sigma, double TestRate)
        {



            //Intialize Parameters
            int numberTest = Convert.ToInt32(Math.Round(Nd * TestRate));
            // Small data sets can round the test size to zero: Nd = 4 with TestRate 0.1 gives 0.4,
            // which rounds to 0 test rows.
            int numberTrain = Nd - numberTest;

            //Intialize Return Data
            double[,] Xtr = new double[numberTrain, DimX];
            double[,] Ttr = new double[numberTrain, 1];
            double[,] Xte = new double[numberTest, DimX];
            double[,] Tte = new double[numberTest, 1];

            double[] vec_mean_OriginalRange = new double[DimX + 1];
            double[] vec_std_OriginalRange = new double[DimX + 1];

            // Besides the splits, fills vec_mean_OriginalRange and vec_std_OriginalRange (DimX + 1
            // entries each), which this method uses for every back-conversion.
            MyML.CreateRegTrainTestDataSetsVer2(DataLoc, DimX, Nd, ref Xtr, ref Ttr, ref Xte, ref Tte, ref vec_mean_OriginalRange, ref vec_std_OriginalRange, TestRate);

            // Call function to Train LSSVR model
            LssvrModelStruct LSSVR_Model;
            // Uses the struct form; the model must be passed to PredictLssvr, not the V2
            // predictor.
            LSSVR_Model = TrainLssvr(Xtr, Ttr, Gama, Sigma);

            //Prediction 
            double[,] matrix_Yhat_Training = PredictLssvr(LSSVR_Model, Xtr);
            double[,] matrix_Yhat_Testing = PredictLssvr(LSSVR_Model, Xte);


            //Convert Results to Original Range
            Ttr = MyML.ConvertOutputToOriginalRange(vec_mean_OriginalRange, vec_std_OriginalRange, Ttr);
            // Targets and predictions are both converted before metrics, so the metrics are in
            // original units.
            matrix_Yhat_Training = MyML.ConvertOutputToOriginalRange(vec_mean_OriginalRange, vec_std_OriginalRange, matrix_Yhat_Training);
            Tte = MyML.ConvertOutputToOriginalRange(vec_mean_OriginalRange, vec_std_OriginalRange, Tte);
            matrix_Yhat_Testing = MyML.ConvertOutputToOriginalRange(vec_mean_OriginalRange, vec_std_OriginalRange, matrix_Yhat_Testing);

            //Save the predicted results
            double[,] matrix_Tr_Out = MyMatrix.Append_Two_Matrix_Xaxis(Ttr, matrix_Yhat_Training);
            // Each output row pairs the observed target with its prediction.
            double[,] matrix_Te_Out = MyMatrix.Append_Two_Matrix_Xaxis(Tte, matrix_Yhat_Testing);

            // Paths are fixed, so every call, including each loop pass in MultipleRun_ModelEva,
            // writes to the same two files.
            MyMatrix.WriteMatrixToCsvFile(matrix_Tr_Out, "D:/DataSet/TrainResult.csv");
            MyMatrix.WriteMatrixToCsvFile(matrix_Te_Out, "D:/DataSet/TestResult.csv");

            // MAPE takes (observed, predicted) and R² takes (predicted, observed), as in the V2
            // evaluators, so both measure against the observed values.
            double rmse_Training = MyML.ComputeRmse(Ttr, matrix_Yhat_Training);
            double mape_Training = MyML.ComputeMape(Ttr, matrix_Yhat_Training);
            double r2_Training = MyML.ComputeRSquare(matrix_Yhat_Training, Ttr);

            double rmse_Testing = MyML.ComputeRmse(Tte, matrix_Yhat_Testing);
            double mape_Testing = MyML.ComputeMape(Tte, matrix_Yhat_Testing);
            double r2_Testing = MyML.ComputeRSquare(matrix_Yhat_Testing, Tte);


            //Save Outcomes
            double[,] matrix_modelResult = { { rmse_Training }, { mape_Training }, { r2_Training },
            { rmse_Testing }, { mape_Testing }, { r2_Testing }};
            // Row order here is what MultipleRun_ModelEva relies on when it reads rows 0–5.
            MyMatrix.WriteMatrixToCsvFile(matrix_modelResult, "D:/DataSet/ModelPerformance_SingleRun.csv");
            Console.WriteLine("Model Performance");
            MyMatrix.PrintMatrix(matrix_modelResult);
            return matrix_modelResult;
        }

        //The function is used to predict the output given
        //the LSSVR model and the testing input data. 
        //Because Xtr is included in the LSSVR model,  particular Xtr cannot be an input in this function.
        //We only predict given the rest inputs (Xte)
        public static double[,] PredictLssvr(LssvrModelStruct LssvrModel, double[,] Xte)
        {

            //Read how many data samples are to be predicted.
            int numTest = Xte.GetLength(0);
            // One prediction per row of Xte; an input with zero rows yields a 0×1 result.
            double[,] Ypred_test = new double[numTest, 1];

            // Prediction needs every stored training row, because the kernel is evaluated against
            // each one.
            int numTrain = LssvrModel.Xtr_m.GetLength(0);

            double[,] matrix_Ktest = new double[1, numTrain];
            double[,] matrix_temp3 = new double[1, numTrain];

            // For each test row, a 1×numTrain kernel row is built against all training rows; Xte
            // must therefore have the same column count as Xtr_m.
            for (int i = 0; i < numTest; i++)
            {
                //Construct Gaussian Kernel Matrix for Training Data
                matrix_Ktest = MyLssvc.ConstructGaussKernelMatrix(MyMatrix.ExtractMatrixRow(Xte, i),
                        LssvrModel.Xtr_m, LssvrModel.Sigma);

                double tempVal = 0;
                for (int j = 0; j < numTrain; j++)
                {
                    // Weighted kernel sum: kernel [0.5, 0.2] with Alpha [2, −1] gives 1.0 − 0.2 =
                    // 0.8, and Beta 0.3 then makes the prediction 1.1.
                    matrix_temp3[0, j] = matrix_Ktest[0, j] * LssvrModel.Alpha[j, 0];
                    tempVal = tempVal + matrix_temp3[0, j];
                }

                Ypred_test[i, 0] = tempVal + LssvrModel.Beta;
            }

            return Ypred_test;
        }

        /// <summary>
        /// Fits the model by solving the LSSVR linear system for bias and weights, and returns them
        /// in LssvrModelStruct with copies of the training data and hyperparameters.
        /// </summary>
        public static LssvrModelStruct TrainLssvr(double[,] Xtr, double[,] Ytr,
            double Gama, double Sigma)
        {
            // Step 1. Obtain how many data samples in Xtr
            int numSamples = Xtr.GetLength(0);

            // Step 2. Get Eye Matrix with size numSamples
            double[,] matrix_E = MyMatrix.CreateEyeMatrix(numSamples);

            // Step 3. Construct Gaussian Kernel Matrix for (Xtr, Xtr)
            double[,] temp_Xtr_1 = MyMatrix.CopyMatrixValue(Xtr);
            double[,] temp_Xtr_2 = MyMatrix.CopyMatrixValue(Xtr);
            // Produces the n×n kernel matrix between all pairs of training rows.
            double[,] matrix_omega = MyLssvc.ConstructGaussKernelMatrix(temp_Xtr_1, temp_Xtr_2, Sigma);

            // Step 4. Compute
            double[,] matrix_numerator_one = MyMatrix.MultiplyMatrixWithScalar(matrix_E, 1 / Gama);
            // Adds 1/Gama to each diagonal entry: with Gama = 100 every diagonal gains 0.01, and a
            // larger Gama adds less.
            double[,] matrix_sum_of_On_and_Identity = MyMatrix.Add2Matrix(matrix_omega, matrix_numerator_one);

            // Step 5. Construct (A & b) matrices in Conjugate Gradient for Linear System
            //       It is to solve a linear system (A*x = b) and obtain parameters (Alpha & Beta).

            //Step 5-1 Construct A matrix
            //           [      0    1            1            1          ... ;
            //            1   [1 ]   Kernel_MAT(1,1), Kernel_MAT(1,2),   ... ; 
            //            1   Kernel_MAT(2,1),        [1] + (1 / Gama),  ... ; 
            //            1   Kernel_MAT(3,1),        Kernel_MAT(3,2),   ... ; ...]
            double[,] matrix_temp5_1 = new double[1, numSamples + 1];
            // First row of A: a 0 in the bias column and a 1 under each weight, which imposes that
            // the weights sum to zero.
            for (int i = 0; i < numSamples + 1; i++)
            {
                if (i == 0)
                {
                    matrix_temp5_1[0, i] = 0;
                }

                if (i > 0)
                {
                    matrix_temp5_1[0, i] = 1;
                }
            }

            // Rows 2 to n+1 of A: a leading column of ones for the bias, followed by the
            // regularised kernel.
            double[,] matrix_temp5_2 = MyMatrix.Append_Two_Matrix_Xaxis(MyMatrix.GenerateOnesMatrix(numSamples, 1),
            matrix_sum_of_On_and_Identity);

            // For n = 2, A becomes [[0,1,1],[1,K11+1/Gama,K12],[1,K21,K22+1/Gama]], a 3×3 system.
            double[,] CG_Matrix_A = MyMatrix.Append_Two_Matrix_Yaxis(matrix_temp5_1, matrix_temp5_2);



            // Step 5-2: Construct b Matrix
            //   [0; Ytr ]
            double[,] CG_Matrix_B = new double[numSamples + 1, 1];
            // b matches A row for row: 0 for the constraint row, then each training target.
            for (int i = 0; i < numSamples + 1; i++)
            {
                if (i == 0)
                {
                    CG_Matrix_B[i, 0] = 0;
                }

                if (i > 0)
                {
                    CG_Matrix_B[i, 0] = Ytr[i - 1, 0];
                }

            }


            // Step 5-3. Construct Initial Guess
            double Epsilon = 1e-30;
            // Passed to the solver as its tolerance and iteration count.
            int numIteration = 10;

            Random rand = new Random();
            // The start vector comes from an unseeded Random, so two trainings on the same data
            // can return different Alpha and Beta.
            double[,] Dst_Guess_X = MyMatrix.GenerateRandMatrix(numSamples + 1, 1, rand);

            // The solution vector is ordered like A's columns: bias first, then one weight per
            // training sample.
            double[,] matrix_tempy_comp = MyLssvc.ConjugateGradientLinearSystem(CG_Matrix_A, CG_Matrix_B, Dst_Guess_X, Epsilon, numIteration);

            //Step 6. Assign values for (Alpha & Beta)
            double Beta = matrix_tempy_comp[0, 0];

            double[,] Alpha = new double[numSamples, 1];
            for (int i = 0; i < numSamples; i++)
            {
                // Shifts by one to skip the bias entry in position 0.
                Alpha[i, 0] = matrix_tempy_comp[i + 1, 0];
            }


            //Step 7 Construct LSSVR Model
            LssvrModelStruct LSSVR_Model = new LssvrModelStruct();

            LSSVR_Model.Beta = Beta;
            // Alpha and training data are stored through CopyMatrixValue rather than assigned
            // directly.
            LSSVR_Model.Alpha = MyMatrix.CopyMatrixValue(Alpha);
            LSSVR_Model.Gama = Gama;
            LSSVR_Model.Sigma = Sigma;
            LSSVR_Model.Xtr_m = MyMatrix.CopyMatrixValue(Xtr);
            LSSVR_Model.Ytr_m = MyMatrix.CopyMatrixValue(Ytr);

            return LSSVR_Model;
        }

        /// <summary>
        /// Solves the same system as TrainLssvr but returns the model as a List, which
        /// PredictLssvr_V2 and ObjFun_Lssvr_CrossValid consume.
        /// </summary>
        public static List<double[,]> TrainLssvr_V2(double[,] Xtr, double[,] Ytr,
      double Gama, double Sigma)
        {
            //In this revised function, a LSSVR model is represented by a List<T> 

            // Step 1. Obtain how many data samples in Xtr
            int numSamples = Xtr.GetLength(0);

            // Step 2. Get Eye Matrix with size numSamples
            double[,] matrix_E = MyMatrix.CreateEyeMatrix(numSamples);

            // Step 3. Construct Gaussian Kernel Matrix for (Xtr, Xtr)
            double[,] temp_Xtr_1 = MyMatrix.CopyMatrixValue(Xtr);
            double[,] temp_Xtr_2 = MyMatrix.CopyMatrixValue(Xtr);
            double[,] matrix_omega = MyLssvc.ConstructGaussKernelMatrix(temp_Xtr_1, temp_Xtr_2, Sigma);

            // Step 4. Compute
            double[,] matrix_numerator_one = MyMatrix.MultiplyMatrixWithScalar(matrix_E, 1 / Gama);
            // Regularised kernel: kernel matrix plus 1/Gama on the diagonal.
            double[,] matrix_sum_of_On_and_Identity = MyMatrix.Add2Matrix(matrix_omega, matrix_numerator_one);

            // Step 5. Construct (A & b) matrices in Conjugate Gradient for Linear System
            //       It is to solve a linear system (A*x = b) and obtain parameters (Alpha & Beta).

            //Step 5-1 Construct A matrix
            //           [      0    1            1            1          ... ;
            //            1   [1 ]   Kernel_MAT(1,1), Kernel_MAT(1,2),   ... ; 
            //            1   Kernel_MAT(2,1),        [1] + (1 / Gama),  ... ; 
            //            1   Kernel_MAT(3,1),        Kernel_MAT(3,2),   ... ; ...]
            double[,] matrix_temp5_1 = new double[1, numSamples + 1];
            for (int i = 0; i < numSamples + 1; i++)
            {
                if (i == 0)
                {
                    matrix_temp5_1[0, i] = 0;
                }

                if (i > 0)
                {
                    matrix_temp5_1[0, i] = 1;
                }
            }

            double[,] matrix_temp5_2 = MyMatrix.Append_Two_Matrix_Xaxis(MyMatrix.GenerateOnesMatrix(numSamples, 1),
            matrix_sum_of_On_and_Identity);

            // Bordered system matrix: constraint row on top, then the ones column beside the
            // regularised kernel.
            double[,] CG_Matrix_A = MyMatrix.Append_Two_Matrix_Yaxis(matrix_temp5_1, matrix_temp5_2);



            // Step 5-2: Construct b Matrix
            //   [0; Ytr ]
            double[,] CG_Matrix_B = new double[numSamples + 1, 1];
            for (int i = 0; i < numSamples + 1; i++)
            {
                if (i == 0)
                {
                    CG_Matrix_B[i, 0] = 0;
                }

                if (i > 0)
                {
                    CG_Matrix_B[i, 0] = Ytr[i - 1, 0];
                }

            }


            // Step 5-3. Construct Initial Guess
            double Epsilon = 1e-30;
            int numIteration = 10;

            Random rand = new Random();
            // Random starting point for the solver; results can vary between calls.
            double[,] Dst_Guess_X = MyMatrix.GenerateRandMatrix(numSamples + 1, 1, rand);

            double[,] matrix_tempy_comp = MyLssvc.ConjugateGradientLinearSystem(CG_Matrix_A, CG_Matrix_B, Dst_Guess_X, Epsilon, numIteration);

            //Step 6. Assign values for (Alpha & Beta)
            double Beta = matrix_tempy_comp[0, 0];

            double[,] Alpha = new double[numSamples, 1];
            for (int i = 0; i < numSamples; i++)
            {
                // Entry 0 of the solution is the bias, so weights start at entry 1.
                Alpha[i, 0] = matrix_tempy_comp[i + 1, 0];
            }


            //Step 7 Construct LSSVR Model
            List<double[,]> LSSVR_Model = new List<double[,]>();
            // Index order is fixed: 0 Alpha, 1 Beta, 2 Gama, 3 Sigma, 4 Xtr, 5 Ytr.
            // PredictLssvr_V2 reads entries 0, 1, 3 and 4 by position, so reordering breaks
            // prediction.
            LSSVR_Model.Add(Alpha);
            double[,] Beta_Mat = new double[1, 1];
            Beta_Mat[0, 0] = Beta;
            LSSVR_Model.Add(Beta_Mat);
            double[,] Gama_Mat = new double[1, 1];
            Gama_Mat[0, 0] = Gama;
            LSSVR_Model.Add(Gama_Mat);
            double[,] Sigma_Mat = new double[1, 1];
            Sigma_Mat[0, 0] = Sigma;
            LSSVR_Model.Add(Sigma_Mat);
            // The list holds the caller's own Xtr and Ytr arrays, so later writes to them change
            // the stored model.
            LSSVR_Model.Add(Xtr);
            LSSVR_Model.Add(Ytr);

            return LSSVR_Model;
        }


        /// <summary>
        /// Predicts from the List form of the model, reading entries by the positions TrainLssvr_V2
        /// uses.
        /// </summary>
        public static double[,] PredictLssvr_V2(List<double[,]> LSSVR_Model, double[,] Xte)
        {
            //Read hyper-parameters
            double[,] Xtr;
            double Sigma;
            double Beta;
            double[,] Alpha;

            // Scalar entries are 1×1 matrices, so their value is read at [0, 0].
            Xtr = LSSVR_Model[4];
            Sigma = LSSVR_Model[3][0, 0];
            Alpha = LSSVR_Model[0];
            Beta = LSSVR_Model[1][0, 0];

            //Read how many data samples are to be predicted.
            int numTest = Xte.GetLength(0);
            double[,] Ypred_test = new double[numTest, 1];

            int numTrain = Xtr.GetLength(0);

            double[,] matrix_Ktest = new double[1, numTrain];
            double[,] matrix_temp3 = new double[1, numTrain];

            // Same per-row kernel-weighted sum as PredictLssvr; Xte needs the training column
            // count.
            for (int i = 0; i < numTest; i++)
            {
                //Construct Gaussian Kernel Matrix for Training Data
                matrix_Ktest = MyLssvc.ConstructGaussKernelMatrix(MyMatrix.ExtractMatrixRow(Xte, i),
                        Xtr, Sigma);

                double tempVal = 0;
                for (int j = 0; j < numTrain; j++)
                {
                    matrix_temp3[0, j] = matrix_Ktest[0, j] * Alpha[j, 0];
                    tempVal = tempVal + matrix_temp3[0, j];
                }

                // Bias added once per prediction.
                Ypred_test[i, 0] = tempVal + Beta;
            }

            return Ypred_test;
        }


        //It is a object fun for solving optmization problem for LSSVR
        //Input: gama, sigma
        //Input: training data, testing data
        //Output: obj = RMSE for test data
        public static double ObjFun_Lssvr_CrossValid(double Gama, double Sigma, List<double[,]> Xtr_Folds, List<double[,]> Ttr_Folds,
     List<double[,]> Xte_Folds, List<double[,]> Tte_Folds)
        {

            // The fold count is fixed at five, so each fold list must hold at least five matrices,
            // or indexing throws ArgumentOutOfRangeException.
            int numCrossValidFold = 5;

            // Accumulates fold RMSEs before dividing by the fold count.
            double aveRMSE = 0;
            //Cross Validation
            //for training each candidate model, k-fold-cross-validation is employed
            for (int i = 0; i < numCrossValidFold; i++)
            {
                //Read the ith fold validation
                double[,] matrix_Xtr_crossValid = Xtr_Folds[i];
                double[,] matrix_Ttr_crossValid = Ttr_Folds[i];

                //Training
                List<double[,]> LSSVR_Model = TrainLssvr_V2(matrix_Xtr_crossValid, matrix_Ttr_crossValid, Gama, Sigma);

                double[,] matrix_Xte_crossValid = Xte_Folds[i];
                double[,] matrix_Tte_crossValid = Tte_Folds[i];

                //Testing phase
                double[,] matrix_yhat = PredictLssvr_V2(LSSVR_Model, matrix_Xte_crossValid);

                //Computing rmse
                double rmse = MyML.ComputeRmse(matrix_yhat, matrix_Tte_crossValid);

                // Fold RMSEs of 1, 2, 3, 4 and 5 sum to 15, and dividing by 5 gives an objective
                // of 3.
                aveRMSE = aveRMSE + rmse;
            }

            //compute aveRMSE
            aveRMSE = aveRMSE / numCrossValidFold;

            // Average held-out RMSE for this (Gama, Sigma) pair.
            return aveRMSE;
        }


        /// <summary>
        /// Searches Gama and Sigma with PSO, then trains once on a fresh split with the best pair
        /// and prints test R², RMSE and MAPE in original units.
        /// </summary>
        public static void PSO_Lssvr_Template()
        {
            string DataLoc = "E:/ResearchData/PlasticViscosity.csv";

            //Constructing a new dataset through Z-Score normalization
            double[,] matrix_rawData;
            matrix_rawData = MyMatrix.ReadCsvFile(DataLoc);
            double[,] matrix_dataset_zNorm = new double[1, 1];
            matrix_dataset_zNorm = MyMatrix.CopyMatrixValue(matrix_rawData);
            int countOfNormLine = matrix_rawData.GetLength(1);
            double[] vec_mean = new double[countOfNormLine];
            double[] vec_std = new double[countOfNormLine];

            MyML.ZScoreNormalizeData(matrix_rawData, ref matrix_dataset_zNorm, ref vec_mean, ref vec_std);

            // With 5 particles, 5 generations and 5 folds, the search trains 125 LSSVR models,
            // plus the initial objective call made inside.
            double[] par = PSO_Optimized_Lssvr_Par(DataLoc, 5, 5);


            // Inputs are all columns except the last.
            int DimX = matrix_rawData.GetLength(1) - 1;

            //Read Dataset Size (Nd = # of Data Sample)
            int Nd = matrix_rawData.GetLength(0);

            //Initialize Parameters
            double TestRate = 0.1;
            int numberTest = Convert.ToInt32(Math.Round(Nd * TestRate));
            int numberTrain = Nd - numberTest;

            //Intialize Return Data
            double[,] Xtr = new double[numberTrain, DimX];
            double[,] Ttr = new double[numberTrain, 1];
            double[,] Xte = new double[numberTest, DimX];
            double[,] Tte = new double[numberTest, 1];

            // The statistics are passed by reference, so the builder may overwrite the full-data
            // values computed above before the conversions below.
            MyML.CreateRegTrainTestDataSetsVer2(DataLoc, DimX, Nd, ref Xtr, ref Ttr, ref Xte, ref Tte, ref vec_mean, ref vec_std, TestRate);

            double Gama = par[0];
            double Sigma = par[1];

            List<double[,]> Lssvr_Model = TrainLssvr_V2(Xtr, Ttr, Gama, Sigma);

            double[,] Yhat_Testing = PredictLssvr_V2(Lssvr_Model, Xte);

            // Index DimX is the last column, the target, since both arrays hold DimX + 1 entries.
            double[,] Yhat_Testing_Ori = MyML.ConvertOutputToOriginalRangeV2(vec_mean[DimX], vec_std[DimX], Yhat_Testing);
            double[,] Tte_Ori = MyML.ConvertOutputToOriginalRangeV2(vec_mean[DimX], vec_std[DimX], Tte);

            // Predictions and targets are converted the same way before scoring.
            double r2_Test = MyML.ComputeRSquare(Yhat_Testing_Ori, Tte_Ori);
            Console.WriteLine("R2_Test = {0}", r2_Test);


            double rmse_Test = MyML.ComputeRmse(Yhat_Testing_Ori, Tte_Ori);
            Console.WriteLine("RMSE_Test = {0}", rmse_Test);

            double mape_Test = MyML.ComputeMape(Tte_Ori, Yhat_Testing_Ori);
            Console.WriteLine("MAPE_Test = {0}", mape_Test);
        }

        /// <summary>
        /// Runs PSO over (Gama, Sigma) within [0.1, 1000] for MaxG generations, scoring each
        /// particle by five-fold cross-validation RMSE, and returns the global best pair.
        /// Per-generation best and average objective values are written to the data drive's root.
        /// </summary>
        public static double[] PSO_Optimized_Lssvr_Par(string DataLoc, int PopSize, int MaxG)
        {
            //Constructing a new dataset through Z-Score normalization
            double[,] matrix_rawData;
            matrix_rawData = MyMatrix.ReadCsvFile(DataLoc);
            double[,] matrix_dataset_zNorm = new double[1, 1];
            matrix_dataset_zNorm = MyMatrix.CopyMatrixValue(matrix_rawData);
            int countOfNormLine = matrix_rawData.GetLength(1);
            double[] vec_mean = new double[countOfNormLine];
            double[] vec_std = new double[countOfNormLine];

            MyML.ZScoreNormalizeData(matrix_rawData, ref matrix_dataset_zNorm, ref vec_mean, ref vec_std);

            //Initialize parameters of PSO
            double[] Var_Min = new double[2];
            double[] Var_Max = new double[2];

            // Both variables share the same bounds; column 0 is Gama and column 1 is Sigma
            // everywhere below.
            Var_Min = MyMatrix.CreateVectorIdenticalVal(2, 0.1);
            Var_Max = MyMatrix.CreateVectorIdenticalVal(2, 1000);

            //Create a vector to record the results
            double[] Dst_GlobalBest_X = new double[2];

            //Create a vector to record Dst_GlobalBest_F
            double Dst_GlobalBest_F = 0;

            //Initialize the random seed
            Random rand = new Random();

            // Inertia weight falls linearly from w_Max toward w_Min over the generations.
            double w_Max = 1.0;
            double w_Min = 0.1;
            double w_new;

            //Compute k-fold cross-validation index
            int numCrossValidFold = 5;

            //To construct dataset used for cross fold validation
            List<double[,]> Xtr_Folds = new List<double[,]>();
            List<double[,]> Ttr_Folds = new List<double[,]>();
            List<double[,]> Xte_Folds = new List<double[,]>();
            List<double[,]> Tte_Folds = new List<double[,]>();

            // The folds are built from matrix_rawData, which CrossFoldSeparation_Reg z-scores
            // itself, so the searched Gama and Sigma apply to z-scored inputs.
            MyML.CrossFoldSeparation_Reg(ref Xtr_Folds, ref Ttr_Folds, ref Xte_Folds, ref Tte_Folds, matrix_rawData, numCrossValidFold);

            // Initialize Particle Swarms
            //1. Velocity and Position of Each Particle

            double[,] Pop_X = new double[PopSize, 2];

            // Initial positions are drawn between the per-variable lower and upper bounds.
            Pop_X = MyMatrix.GenerateRandMatrixLbUb(Var_Min ,Var_Max, PopSize, 2, rand);

            //Initialize PbestObjFun
            double[] PbestObjFun = new double[PopSize];
            // Starting objective values come from MyPSO's own objective, not the cross-validation
            // one, and they seed the personal and global bests.
            PbestObjFun = MyPSO.ComputePopObjFun(Pop_X);

            //2. Initialize the first cite of each Particle as its Pbest;
            double[,] Pop_Pbest_X = new double[PopSize, 2];
            // Each particle's starting position is its first personal best.
            Pop_Pbest_X = MyMatrix.CopyMatrixValue(Pop_X);


            double[] Pop_Pbest_F = new double[PopSize];
            Pop_Pbest_F = MyMatrix.CopyArrayValue(PbestObjFun);


            //3. Identify (X,F) of GlobalBest Based on Pbest; 
            double[,] Dst_GlobalBest_X_Mat = MyMatrix.ExtractMatrixRow(Pop_X, 0);
            double[] Dst_GlobalBest_X_temp = new double[2];
            Dst_GlobalBest_X_temp = MyMatrix.CopyArrayValue(MyMatrix.ConvertMatrixToVector(Dst_GlobalBest_X_Mat));
            // Particle 0 seeds the global best candidate before IdentifyGlobalBest_X_F compares it
            // with the whole population.
            Dst_GlobalBest_F = PbestObjFun[0];
            MyPSO.IdentifyGlobalBest_X_F(Pop_X, PbestObjFun, ref Dst_GlobalBest_X_temp, ref Dst_GlobalBest_F);
            Dst_GlobalBest_X = MyMatrix.CopyArrayValue(Dst_GlobalBest_X_temp);

            //4. Initialize Velocity of AGENT (Evolving the position of members)
            double[,] Pop_velocity = new double[PopSize, 2];
            // Initial velocities come from GenerateRandMatrix, not from the position bounds.
            Pop_velocity = MyMatrix.GenerateRandMatrix(PopSize, 2, rand);

            // 5. Set inertial weight for 
            int G = 0;
            // At G = 0 this is w_Max, so the pre-loop velocity update uses weight 1.0.
            w_new = w_Max - (w_Max - w_Min) * G / MaxG;

            //6. Update Velocity
            MyPSO.UpdateParticleVelocity(ref Pop_velocity, Pop_X, Pop_Pbest_X, Dst_GlobalBest_X, 2.05, rand, w_new);

            //Outcome Record
            double[,] matrix_BestRecord = new double[MaxG, 1];
            // One row per generation for the global-best value and for the population average.
            double[,] matrix_AveRecord = new double[MaxG, 1];

            // Each generation evaluates, records the average, updates personal and then global
            // bests, and only afterward moves velocities and positions; the first pass therefore
            // scores the initial swarm.
            while (G < MaxG)
            {
                // Replaces the objective values with the cross-validation RMSE of each particle's
                // current position.
                PbestObjFun = ComputePopObjFun_Lssvr(Pop_X, Xtr_Folds, Ttr_Folds, Xte_Folds, Tte_Folds);

                // Taken before any best update, so it reflects this generation's positions.
                matrix_AveRecord[G, 0] = MyMatrix.ComputeVectorMean(PbestObjFun);

                //9. Update (Pbest, PbestObjFun)
                MyPSO.UpdateLocalBest(ref Pop_Pbest_X, ref Pop_Pbest_F, Pop_X, PbestObjFun);

                //10. Update(Dst_GlobalBest_X, Dst_GlobalBest_F)
                MyPSO.IdentifyGlobalBest_X_F(Pop_X, PbestObjFun, ref Dst_GlobalBest_X, ref Dst_GlobalBest_F);


                // Set inertial weight for 
                w_new = w_Max - (w_Max - w_Min) * G / MaxG;

                //10. Update Velocity
                MyPSO.UpdateParticleVelocity(ref Pop_velocity, Pop_X, Pop_Pbest_X, Dst_GlobalBest_X, 2.05, rand, w_new);

                //11. Update Position for Each Particle
                MyPSO.UpdateParticlePosition(ref Pop_X, Pop_velocity, Var_Min, Var_Max, rand);


                // With a divisor of 1 the remainder is always 0, so progress is printed every
                // generation.
                int mynum;
                int mydiv = 1;

                Math.DivRem(G, mydiv, out mynum);
                if (mynum == 0)
                {
                    Console.WriteLine("Current Iter is " + G.ToString());
                    Console.WriteLine("Current GlobalBest_F is " + Dst_GlobalBest_F.ToString());
                }

                // Recorded after the global best update for generation G.
                matrix_BestRecord[G, 0] = Dst_GlobalBest_F;

                //Counter of Iter++
                G = G + 1;
            }

            //Create a saving folder at folder Data
            char switchDriver;

            // Files go to the root of the drive lettered by DataLoc's first character; an empty
            // DataLoc throws here.
            switchDriver = DataLoc[0];
            MyMatrix.WriteMatrixToCsvFile(matrix_BestRecord, switchDriver + ":/" + "Record_GlobalBest_F.csv");

            MyMatrix.WriteMatrixToCsvFile(matrix_AveRecord, switchDriver + ":/" + "Record_Average_F.csv");

            Console.WriteLine("GlobalBest_X = ");
            MyMatrix.PrintVector(Dst_GlobalBest_X);

            // Element 0 is Gama and element 1 is Sigma, as PSO_Lssvr_Template reads them.
            return Dst_GlobalBest_X;
        }


        /// <summary>
        /// Scores each row of Pop_X as one particle by running five-fold cross-validation with that
        /// row's Gama and Sigma, and returns one objective per particle.
        /// </summary>
        public static double[] ComputePopObjFun_Lssvr(double[,] Pop_X, List<double[,]> Xtr_Folds, List<double[,]> Ttr_Folds,
         List<double[,]> Xte_Folds, List<double[,]> Tte_Folds)
        {
            int Nvar = Pop_X.GetLength(1);
            int PopSize = Pop_X.GetLength(0);
            double[] ReturnArray = new double[PopSize];


            for (int j = 0; j < ReturnArray.Length; j++)
            {
                // Copies the whole row, though only the first two entries are read.
                double[] tempVar = new double[Nvar];
                for (int i = 0; i < Nvar; i++)
                {
                    tempVar[i] = Pop_X[j, i];
                }

                // Column 0 is Gama and column 1 is Sigma, matching the bounds set in
                // PSO_Optimized_Lssvr_Par.
                double gama = tempVar[0];
                double sigma = tempVar[1];

                ReturnArray[j] = ObjFun_Lssvr_CrossValid(gama, sigma, Xtr_Folds, Ttr_Folds, Xte_Folds, Tte_Folds);
            }



            // Length equals PopSize, in the same order as Pop_X's rows.
            return ReturnArray;
        }
    }
}
