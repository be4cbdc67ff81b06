using System;
using System.Collections.Generic;
using System.Globalization;

namespace DFP_LSSVR_UBSP
{
    class Program
    {
        // Each routine a user starts, with its parameters in the order Main reads them.
        static readonly string[] Routines = new string[]
        {
            "Pso_Search_Interface",
            "SingleModelEvaluationV2",
            "MultipleModelEvaluationV2",
            "PSO_Lssvr_Template",
            "Template_1Run_ANR_MiniBatch",
            "Demo_Train_ANR_miniBatch",
            "Demo_Train_LinearNeuron",
            "SeperateData_2Class_Template",
            "MultipleRun_ModelEva DataLoc RunNumber Nd DimX Gama Sigma TestRate",
            "Multiple_Run_BpAnnReg_Online RunNumber DataLoc Dx Nd NR MaxEpoch LR Lamda AdaptiveLR",
            "SingleRun_BpAnnReg_FixedData AllDataLoc TrainDataLoc TestDataLoc Dx Nd_tr Nd_te MaxEpoch NR LR Lamda AdaptiveLR",
            "CreateTrainTestData Dx Nd Nd_tr Nd_te DataLoc DataWriteLoc LabelCaseNegPos LabelCase12",
            "CrossFoldSeparation_MultiClass DataLoc FoldNumber"
        };

        /// <summary>
        /// args[0] names the routine to run; the rest are that routine's own parameters.
        /// </summary>
        public static void Main(string[] args)
        {
            // With no arguments Name is empty, which matches no case and prints the list. A listed
            // routine given too few arguments throws IndexOutOfRangeException when it reads a
            // missing position.
            string Name = args.Length > 0 ? args[0] : "";
            switch (Name)
            {
                case "Pso_Search_Interface":
                    MyPSO.Pso_Search_Interface();
                    break;
                case "SingleModelEvaluationV2":
                    MyLssvr.SingleModelEvaluationV2();
                    break;
                case "MultipleModelEvaluationV2":
                    MyLssvr.MultipleModelEvaluationV2();
                    break;
                case "PSO_Lssvr_Template":
                    MyLssvr.PSO_Lssvr_Template();
                    break;
                case "Template_1Run_ANR_MiniBatch":
                    MyBpAnnReg.Template_1Run_ANR_MiniBatch();
                    break;
                case "Demo_Train_ANR_miniBatch":
                    MyBpAnnReg.Demo_Train_ANR_miniBatch();
                    break;
                case "Demo_Train_LinearNeuron":
                    MyBpAnnReg.Demo_Train_LinearNeuron();
                    break;
                case "SeperateData_2Class_Template":
                    MyML.SeperateData_2Class_Template();
                    break;
                case "MultipleRun_ModelEva":
                    // args[1] is DataLoc, followed by RunNumber, Nd and DimX as integers and Gama,
                    // Sigma and TestRate as decimals, in the Routines order.
                    MyLssvr.MultipleRun_ModelEva(args[1], int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]),
                        ToDouble(args[5]), ToDouble(args[6]), ToDouble(args[7]));
                    break;
                case "Multiple_Run_BpAnnReg_Online":
                    MyBpAnnReg.Multiple_Run_BpAnnReg_Online(int.Parse(args[1]), args[2], int.Parse(args[3]), int.Parse(args[4]),
                        int.Parse(args[5]), int.Parse(args[6]), ToDouble(args[7]), ToDouble(args[8]), int.Parse(args[9]));
                    break;
                case "SingleRun_BpAnnReg_FixedData":
                    // The array has one column and one row per epoch, because args[7] is MaxEpoch
                    // in the Routines order, and the routine receives it by ref.
                    double[,] Track_Rmse_Tr_Best = new double[int.Parse(args[7]), 1];
                    MyBpAnnReg.SingleRun_BpAnnReg_FixedData(args[1], args[2], args[3], int.Parse(args[4]), int.Parse(args[5]),
                        int.Parse(args[6]), int.Parse(args[7]), int.Parse(args[8]), ToDouble(args[9]), ToDouble(args[10]),
                        int.Parse(args[11]), ref Track_Rmse_Tr_Best);
                    break;
                case "CreateTrainTestData":
                    // The last two positions go through bool.Parse, which accepts True or False in
                    // any letter case and throws on anything else, such as 1.
                    MyML.CreateTrainTestData(int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]),
                        args[5], args[6], bool.Parse(args[7]), bool.Parse(args[8]));
                    break;
                case "CrossFoldSeparation_MultiClass":
                    // These are created empty and handed over by ref, together with the whole file
                    // read from args[1] and the fold count from args[2].
                    List<double[,]> Xtr_Folds = new List<double[,]>();
                    List<double[,]> Ttr_Folds = new List<double[,]>();
                    List<double[,]> Xte_Folds = new List<double[,]>();
                    List<double[,]> Tte_Folds = new List<double[,]>();
                    MyML.CrossFoldSeparation_MultiClass(ref Xtr_Folds, ref Ttr_Folds, ref Xte_Folds, ref Tte_Folds,
                        MyMatrix.ReadCsvFile(args[1]), int.Parse(args[2]));
                    break;
                default:
                    Console.WriteLine("Routines:");
                    foreach (string Routine in Routines)
                    {
                        Console.WriteLine("  " + Routine);
                    }
                    break;
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so a dot is the decimal separator on any machine and
        /// "0.01" gives 0.01 even where the local culture uses a comma.
        /// </summary>
        static double ToDouble(string Value)
        {
            return double.Parse(Value, CultureInfo.InvariantCulture);
        }
    }
}
