/*
 * Checks that the matrix and vector overloads of OptProb.CF_Eval agree, giving 100 at the point
 * (3, -5) and 243 at the origin.
 */
using Xunit;

namespace DFP_LSSVR_UBSP.Tests
{
    public class OptProbTests
    {
        [Fact]
        public void BothCostFormsAgreeWithMinimumAtThreeMinusFive()
        {
            Assert.Equal(100, OptProb.CF_Eval(new double[,] { { 3, -5 } }));
            Assert.Equal(100, OptProb.CF_Eval(new double[] { 3, -5 }));
            // 100 + 2 * 9 + 5 * 25
            Assert.Equal(243, OptProb.CF_Eval(new double[,] { { 0, 0 } }));
            Assert.Equal(243, OptProb.CF_Eval(new double[] { 0, 0 }));
        }
    }
}
