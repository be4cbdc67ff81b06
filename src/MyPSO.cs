using System;

namespace DFP_LSSVR_UBSP
{
    class MyPSO
    {
        /// <summary>
        /// Fixed driver: two variables each bounded to [-10, 10], 20 particles and 301 iterations;
        /// the best position and value come back through the ref arguments and are then dropped.
        /// </summary>
        public static void Pso_Search_Interface()
        {
            double[] LB = new double[2];
            double[] UB = new double[2];


            LB = MyMatrix.CreateVectorIdenticalVal(2, -10);
            UB = MyMatrix.CreateVectorIdenticalVal(2, 10);


            double[] GlobalBest_X = new double[2];
            double GlobalBest_F = 0.0;
            Pso_Search(20, 2, 301, LB, UB,ref GlobalBest_X,ref GlobalBest_F);
        }
        /// <summary>
        /// Standard PSO implementation, which is consistent with the pseudo-code here: https://zh.wikipedia.org/wiki/%E7%B2%92%E5%AD%90%E7%BE%A4%E4%BC%98%E5%8C%96#cite_note-gbest_lbest-4
        /// However, we don't use the V_MAX here, because we can use the LB and UB to mimic its functionalituy
        /// Particle's velocity is always updated based on C=2.05
        /// </summary>
        /// <param name="PS">population size</param>
        /// <param name="Dim">decison variable number</param>
        /// <param name="MaxIter">Max Iteration</param>
        /// <param name="LB">the lower bound</param>
        /// <param name="UB">the upper bound</param>
        /// <param name="GlobalBest_X">global best X to return</param>
        /// <param name="GlobalBest_F">globa best X's corresponding objective function value</param>
        public static void Pso_Search(int PS, int Dim, int MaxIter, double[] LB, double[] UB, ref double[] GlobalBest_X, ref double GlobalBest_F)
        {
            // Get a random seed tick to generate random
            System.Random R = new System.Random();

            //alpha parameter used for the inertial weight (inventted by Shi and Eberhart) 
            //used to balance the global exploration ability and local exploitation ability
            //if alpha is large, then global exploration will play a key role; otherwise, local exploitation will play a key role
            double Aph_max = 1.0, Aph_min = 0.1;
            double alpha;

            //random generate candidate solutions
            double[,] Pop_X = new double[PS, Dim];
            // Positions start inside [LB, UB]; velocities below come from a separate random matrix
            // not tied to the bounds.
            Pop_X = MyMatrix.GenerateRandMatrixLbUb(LB, UB, PS, Dim, R);

            // calculate the objective function values
            double[] Pop_F = new double[PS];
            Pop_F = ComputePopObjFun(Pop_X);

            // update the population best solution, which can be used for the local best replacement 
            double[,] LocalBest_X = new double[PS, Dim];
            // Each particle's personal best starts as its own starting position and value, so the
            // first UpdateLocalBest can only replace it with a strictly lower value.
            LocalBest_X = MyMatrix.CopyMatrixValue(Pop_X);
            double[] LocalBest_F = new double[PS];
            LocalBest_F = MyMatrix.CopyArrayValue(Pop_F);

            // Get all population's global best X
            double[] GlobalBest_X_temp = new double[Dim];

            //just copy the first population best (global best)
            double[,] Pop_X_temp = new double[Dim, 1];
            Pop_X_temp = MyMatrix.ExtractMatrixRow(Pop_X, 0);
            GlobalBest_X_temp = MyMatrix.ConvertMatrixToVector(Pop_X_temp);

            // The global best starts as particle 0 so IdentifyGlobalBest_X_F has a real value to
            // compare against rather than the 0.0 passed in, which would beat every objective
            // value above zero.
            GlobalBest_X = MyMatrix.CopyArrayValue(GlobalBest_X_temp);

            // Get the first GlobalBest_F
            GlobalBest_F = Pop_F[0];

            // Find the Real BB GlobalBest_F, and copy the Pop_X into GlobalBest_X
            // Other Pop_F are compared agisnt the GlobalBest_F, and then update the GlobalBest_X
            IdentifyGlobalBest_X_F(Pop_X, Pop_F, ref GlobalBest_X, ref GlobalBest_F);

            // Initialize the particle velocity
            double[,] Veloc_X = new double[PS, Dim];
            // The loop recomputes Pop_F from the unchanged Pop_X, so iteration 0 evaluates the
            // same positions as the setup above.
            Veloc_X = MyMatrix.GenerateRandMatrix(PS, Dim, R);

            //compute the Aph parameter, where Iter is 0, and MaxIter is used
            int Iter = 0;
            // With Iter at 0 this gives alpha = Aph_max = 1.0; inside the loop alpha falls
            // linearly toward Aph_min, e.g. about 0.55 at Iter 150 of 301, and never quite reaches
            // 0.1.
            alpha = Aph_max - (Aph_max - Aph_min) * Iter / MaxIter;


            //update particles' velocity on the 0 iteration
            UpdateParticleVelocity(ref Veloc_X, Pop_X, LocalBest_X, GlobalBest_X, 2.05, R, alpha);

            double[,] BestFitness = new double[MaxIter, 1];

            // start the iteration
            for (Iter = 0; Iter < MaxIter; Iter++)
            {
                // compute the obj functions
                Pop_F = ComputePopObjFun(Pop_X);// step 1

                // update the localBest (localBest_X and localBest_F)
                UpdateLocalBest(ref LocalBest_X, ref LocalBest_F, Pop_X, Pop_F); // step 2

                //update GlobalBest_X and GlobalBest_F
                IdentifyGlobalBest_X_F(Pop_X, Pop_F, ref GlobalBest_X, ref GlobalBest_F); //step 2

                //compute the Aph parameter
                alpha = Aph_max - (Aph_max - Aph_min) * Iter / MaxIter;

                // update particles's velocity
                UpdateParticleVelocity(ref Veloc_X, Pop_X, LocalBest_X, GlobalBest_X, 2.05, R, alpha); // step 3

                // update particles's position based on their velocity
                UpdateParticlePosition(ref Pop_X, Veloc_X, LB, UB, R); // step 4
                
                // Progress prints at iterations 0, 10, 20 and so on; with MaxIter 301 the last
                // print is at 300.
                if(Iter%10==0)
                {
                    Console.WriteLine("Current Iter is " + Iter);
                    Console.WriteLine("Current GlobalBest_F is " + GlobalBest_F);
                }
                // BestFitness records the global best after each iteration but is local and is not
                // returned.
                BestFitness[Iter, 0] = GlobalBest_F;
            }
        }

        /// <summary>
        /// Update particles position based on their velocity
        /// Need to check whether the updated position is within the LB and UB
        /// If the position is out of range, we need to reset it by using LB and UB
        /// </summary>
        /// <param name="Pop_X">The matrix of position</param>
        /// <param name="Veloc_X">The matrix of velocity</param>
        /// <param name="LB">lower bound</param>
        /// <param name="UB">upper bound</param>
        /// <param name="rand">the random seed</param>
        public static void UpdateParticlePosition(ref double[,] Pop_X, double[,] Veloc_X, double[] LB, double[] UB, Random rand)
        {

            int PS = Pop_X.GetLength(0);
            int Dim = Pop_X.GetLength(1);
            for (int i = 0; i < PS; i++)
            {
                for (int d = 0; d < Dim; d++)
                {
                    Pop_X[i, d] = Pop_X[i, d] + Veloc_X[i, d];

                    // if the updated position is beyond upper bound, then we need to reset it within the UB
                    if (Pop_X[i, d] > UB[d])
                    {
                        // Overshooting UB lands at a random point in the top tenth of the range,
                        // not on UB itself. With bounds -10..10 the new value falls in (8, 10].
                        Pop_X[i, d] = UB[d] - rand.NextDouble() * (UB[d] - LB[d]) / 10;
                    }

                    // if the updated position is beyond lower bound, then we need to reset it within the LB
                    if (Pop_X[i, d] < LB[d])
                    {
                        // This test runs after the UB reset, but a value reset below UB is at
                        // least UB - (UB-LB)/10, so it never also fails this check when LB < UB.
                        Pop_X[i, d] = LB[d] + rand.NextDouble() * (UB[d] - LB[d]) / 10;
                    }
                }
            }
        }
        /// <summary>
        /// Update local best, and copy the position and objective function value (minimization)
        /// </summary>
        /// <param name="LocalBest_X">Local Best X</param>
        /// <param name="LocalBest_F">Local Best F</param>
        /// <param name="Pop_X">Population X (position)</param>
        /// <param name="Pop_F">Population F (objective function value)</param>
        public static void UpdateLocalBest(ref double[,] LocalBest_X, ref double[] LocalBest_F, double[,] Pop_X, double[] Pop_F)
        {
            int PS = Pop_F.Length;
            int Dim = Pop_X.GetLength(1);
            for (int i = 0; i < PS; i++)
            {
                // Strict less-than: a tie leaves the earlier personal best in place.
                if (Pop_F[i] < LocalBest_F[i])
                {
                    LocalBest_F[i] = Pop_F[i];
                    for (int d = 0; d < Dim; d++)
                    {
                        LocalBest_X[i, d] = Pop_X[i, d];
                    }
                }
            }
        }

        /// <summary>
        /// Update particles' velocity, which is based on the original PSO method in CEC1995 
        /// Y.-h. Shi and R. C. Eberhart, A Modified Particle Swarm Optimizer, IEEE World Congress on
/// Computational Intelligence, Anchorage, 4-9 May 1998, pp. 69-73.
        /// </summary>
        /// <param name="Veloc_X">Particle velocity</param>
        /// <param name="Pop_X">Particle position (X)</param>
        /// <param name="LocalBest_X">Local best particle position</param>
        /// <param name="GlobalBest_X">Global best particel position</param>
        /// <param name="c">c is an acceleration constant and is normally 2 for PSO, but in this code, we use 2.05 to ensure the conversion (indicated by CEC1905)</param>
        /// <param name="rand">random seed</param>
        /// <param name="alpha">alpha is the inertial weight</param>
        /// <remarks>alpha parameter is introduced by Y. Shi and R. C. Eberhart, see the implementaion details in ref: Y.-h. Shi and R. C. Eberhart, A Modified Particle Swarm Optimizer, IEEE World Congress on  Computational Intelligence, Anchorage, 4-9 May 1998, pp. 69-73.</remarks>
        public static void UpdateParticleVelocity(ref double[,] Veloc_X, double[,] Pop_X, double[,] LocalBest_X, double[] GlobalBest_X, double c, Random rand, double alpha)
        {
            int PS = Pop_X.GetLength(0);
            int Dim = Pop_X.GetLength(1);
            for (int i = 0; i < PS; i++)
            {
                for (int d = 0; d < Dim; d++)
                {
                    double rnd = rand.NextDouble();
                    // The personal and the global pull each take their own random number.
                    Veloc_X[i, d] = alpha * Veloc_X[i, d] + c * rnd * (LocalBest_X[i, d] - Pop_X[i, d]) + c * rand.NextDouble() * (GlobalBest_X[d] - Pop_X[i, d]);
                }
            }
        }

        /// <summary>
        /// Identify the Global Best X and existing population's GlobalBest_F (GBEST)
        /// </summary>
        /// <param name="Pop_X">Existing population position</param>
        /// <param name="Pop_F">Existing population obj function values</param>
        /// <param name="GlobalBest_X">Existing GlobalBest_X</param>
        /// <param name="GlobalBest_F">Existing GlobalBest_F</param>
        public static void IdentifyGlobalBest_X_F(double[,] Pop_X, double[] Pop_F, ref double[] GlobalBest_X, ref double GlobalBest_F)
        {
            for (int i = 0; i < Pop_X.GetLength(0); i++)
            {
                // Strict less-than again, so with equal values the first particle found keeps the
                // global best, and a population with nothing better leaves GlobalBest_X unchanged.
                if (Pop_F[i] < GlobalBest_F)
                {
                    GlobalBest_F = Pop_F[i];
                    for (int d = 0; d < Pop_X.GetLength(1); d++)
                    {
                        // Copies element by element into the caller's array rather than replacing
                        // it, so every holder of that array sees the update.
                        GlobalBest_X[d] = Pop_X[i, d];
                    }
                }
            }
        }

        /// <summary>
        /// Compute the population's objective function value. Direction is set to minimization
        /// </summary>
        /// <param name="Pop_X">The matrix of particle position</param>
        /// <returns>Return all population's objective function vlaue in an array (double)</returns>
        public static double[] ComputePopObjFun(double[,] Pop_X)
        {
            int PS = Pop_X.GetLength(0);
            int Dim = Pop_X.GetLength(1);
            double[] Pop_X_F = new double[PS];
            for (int i = 0; i < Pop_X_F.Length; i++)
            {
                // A fresh row array per particle, so ObjFun can never change Pop_X through x.
                double[] x = new double[Dim];
                for (int d = 0; d < Dim; d++)
                {
                    x[d] = Pop_X[i, d];
                }
                Pop_X_F[i] = MyPSO.ObjFun(x);
            }
            return Pop_X_F;
        }

        /// <summary>
        /// Just simple obj fun as an example (to be replaced by real problem)
        /// </summary>
        /// <param name="x">decison variable</param>
        /// <returns>obj function value</returns>
        public static double ObjFun(double[] x)
        {
            double fitness;
            // Minimum is 100 at x = (2, -3), inside the default bounds. Only x[0] and x[1] are
            // read, so Dim must be at least 2 and any extra dimensions are ignored.
            fitness = Math.Pow(x[0] - 2, 2) + 2 * Math.Pow(x[1] + 3, 2) + 100;
            return fitness;
        }
    }
}
